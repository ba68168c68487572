/*
 * Base for objects whose state rolls back with a putt: each one registers itself with the Player's
 * UndoPutt on Awake.
 */
using UnityEngine;

public abstract class Undoable : MonoBehaviour
{
	public abstract UndoPutt.iUndoable getUndoData();
	public abstract void OnUndo(UndoPutt.iUndoable data);

	protected virtual void Awake()
	{
		GameObject.FindGameObjectWithTag("Player").GetComponent<UndoPutt>().register(this);
	}
}
