/*
 * Orbits the main camera around the player horizontally as the pointer moves, as long as Rotate is
 * called on each frame of a drag. EndRotate resets the drag, so the next call only records a
 * starting position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateCamera : MonoBehaviour {

	Transform centre;
	Transform Cameras;
	FollowCamera follow;

	bool isFirstTouch;
	float lastPos;
	[SerializeField]
	float speed;

	EventSystem eventSystem;

	private void Awake()
	{
		isFirstTouch = true;
		centre = GameObject.FindGameObjectWithTag("Player").transform;
		Cameras = GameObject.FindGameObjectWithTag("MainCamera").transform;
		follow = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<FollowCamera>();
		eventSystem = EventSystem.current;
	}

	public void Rotate ()
	{
		// Over UI the drag is reset, and the first-touch branch below then only captures the
		// position, so no rotation happens on this call.
		if (eventSystem.IsPointerOverGameObject())
		{
			EndRotate();
		}
		if (isFirstTouch)
		{
			lastPos = Input.mousePosition.x;
			isFirstTouch = false;
		}
		else
		{
			float deltaX = lastPos - Input.mousePosition.x;
			deltaX *= -1;
			Cameras.RotateAround (centre.position, Vector3.up, deltaX * speed * Time.deltaTime);
			Cameras.LookAt (centre);
			// After LookAt the pitch is forced to 30 degrees, which keeps a fixed downward angle
			// whatever the camera's height.
			Vector3 temp = Cameras.rotation.eulerAngles;
			temp.x = 30;
			Cameras.eulerAngles = temp;
			lastPos = Input.mousePosition.x;
		}
	}

	public void EndRotate()
	{
		isFirstTouch = true;
    }
}
