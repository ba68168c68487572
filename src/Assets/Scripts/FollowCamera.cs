/*
 * Moves the camera each frame by exactly as far as the Player-tagged ball moved, so their offset
 * stays fixed and the camera never turns.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
	private Transform ball;
	private Vector3 lastBallPosition;

	private void Awake()
	{
		ball = GameObject.FindGameObjectWithTag("Player").transform;
		lastBallPosition = ball.position;
	}

	private void LateUpdate()
	{
		transform.position += ball.position - lastBallPosition;
		lastBallPosition = ball.position;
	}
}
