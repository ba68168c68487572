/*
 * Marks the level Gameover, with no way back, once a Player-tagged collider enters this object's
 * trigger.
 */
using UnityEngine;

public class StateController : MonoBehaviour
{
	public enum State
	{
		Playing,
		Gameover,
	}

	private State currentState = State.Playing;
	public State CurrentState { get { return currentState; } }

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			currentState = State.Gameover;
		}
	}
}
