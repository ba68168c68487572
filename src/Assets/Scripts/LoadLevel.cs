/*
 * Button hook that asks the persistent LevelManager to open the level select page stored in index.
 */
using UnityEngine;

public class LoadLevel : MonoBehaviour
{
	[SerializeField]
	private int index;

	public void loadLevel()
	{
		LevelManager levelManager = FindObjectOfType<LevelManager>();
		levelManager.LoadLevelSelect(index);
	}
}
