/*
 * Handles putting the ball. It tracks when the rigidbody comes to rest, and when the putt is
 * released it applies an impulse built from the pointer's screen offset from the ball. OnPutt
 * handlers receive the applied force vector, and playSound is added as one of them in Awake. A
 * putt is allowed only after the ball has stayed below movingThreshold speed for
 * timeStillBeforePuttable seconds.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Putt : Observable
{
    [SerializeField]
	private float maxForce = 14;
    [SerializeField]
    private float timeStillBeforePuttable = 1;
    [SerializeField]
	private float force = 14;
    [SerializeField]
	private LayerMask layerMask;
    [SerializeField]
    private List<AudioClip> puttSounds;
	private Camera mCamera;
	private float movingThreshold = 0.25f;
    [SerializeField]
	private float ScreenFactor = 1.2f;

    public AudioSource audioSource;

	public delegate void OnPuttEvent(Vector3 velocity);
	public OnPuttEvent OnPutt;

	private bool isStill;
	private float stillStartTime;

    private bool isPhone;

	private Rigidbody r3d;
	public Rigidbody Rigidbody3D { get { return r3d; } }

	private bool isBallBeingPutted;
	public bool IsBallBeingPutted { get { return isBallBeingPutted; } }

	/// <summary>
	/// The ball-to-pointer offset is divided by half the screen size, so a drag of half a screen
	/// width gives 1 on that axis. It is then rotated into camera space, negated so the ball moves
	/// away from the drag, flattened onto the ground plane and capped at maxForce. With force 14
	/// and ScreenFactor 1.2, a half-width drag gives 16.8 before flattening and clamping.
	/// </summary>
	public Vector3 calculateForce()
    {
		Vector3 ballScreenPos = mCamera.WorldToScreenPoint(gameObject.transform.position);
        Vector3 diff = Input.mousePosition - ballScreenPos;
        Vector3 normalizedForce = new Vector3(diff.x / (Screen.width / 2), 0 , diff.y / (Screen.height / 2));
			
        Vector3 nF = mCamera.transform.rotation * normalizedForce.normalized * normalizedForce.magnitude * ScreenFactor * -force;
        nF.y = 0;
        nF = (Mathf.Clamp(nF.magnitude, 0, maxForce) * (nF.normalized));
        return nF;
    }

    public bool isMoving()
    {
        return r3d.velocity.magnitude > movingThreshold;
    }

    public bool isMouseOverThis()
    {
        RaycastHit hit;
        Ray mouseRay = mCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(mouseRay, out hit, 512f, layerMask) && hit.transform.gameObject == this.gameObject)
        {
            return true;
        }
        return false;
    }

	protected override void Awake()
	{
        base.Awake();
        audioSource = gameObject.GetComponent<AudioSource>();
		r3d = gameObject.GetComponent<Rigidbody>();
		mCamera = Camera.main;
		isBallBeingPutted = false;
		// The empty handler keeps OnPutt non-null, so PuttBall can invoke it without checking for
		// null.
		OnPutt += ignore;
		OnPutt += playSound;
		isStill = true;
		// Starting the timer at load makes the rest delay apply at the start of a level too.
		stillStartTime = Time.timeSinceLevelLoad;
        isPhone = true;
	}

	public bool isPuttable()
    {
        // Needs both conditions: the ball is slower than the threshold now, and it has rested for
        // at least timeStillBeforePuttable seconds. With the default of 1, a ball that stopped at
        // 3.2 s becomes puttable at 4.2 s.
        return !this.isMoving() && Time.timeSinceLevelLoad - stillStartTime >= timeStillBeforePuttable;
    }

	private void PcPutt()
    {
        if (Input.GetMouseButtonDown(0) && !this.isMoving() && isPuttable())
        {
			StartPutt();
        }

        if (isBallBeingPutted && Input.GetMouseButtonUp(0))
        {
			PuttBall();
        }

		// If the button is no longer held but no release was caught this frame, the pending putt
		// is cancelled without applying any force.
		if (isBallBeingPutted && !(Input.GetMouseButton(0)))
		{
			SolveErroneousPuttState();
		}
    }

	public void StartPutt()
	{
		isBallBeingPutted = true;
	}

	public void PuttBall()
	{
		Vector3 forceVector = calculateForce();
		r3d.AddForce(forceVector, ForceMode.Impulse);
		isBallBeingPutted = false;
		OnPutt(forceVector);
	}

	public void SolveErroneousPuttState()
	{
		Debug.LogWarning("This should not happen.");
		isBallBeingPutted = false;
	}

	void Update()
    {
        if (!isPhone)
        {
            PcPutt();
        }

        // isStill changes only on transitions, so stillStartTime records when the ball last came
        // to rest instead of being reset every frame.
        if (isMoving() && isStill)
        {
            isStill = false;
        }
        else if (!isMoving() && !isStill)
        {
            isStill = true;
            stillStartTime = Time.timeSinceLevelLoad;
        }
    }

	void playSound (Vector3 v)
	{
		// A random pitch between 0.8 and 1.2 makes repeated putts sound different.
		audioSource.pitch = Random.Range(0.8f, 1.2f);
		audioSource.clip = puttSounds[Random.Range(0, 1)];
		audioSource.Play();
	}

	void ignore(Vector3 v)
	{
	}
}
