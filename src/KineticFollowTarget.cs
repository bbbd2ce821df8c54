/*
 * Keeps this object along a fixed unit direction from the player at a distance read from a speed
 * curve. Start places it and aims it once, and LateUpdate then only moves it, easing the distance.
 */
using UnityEngine;

public class KineticFollowTarget : MonoBehaviour
{
	public AnimationCurve heightOffsetBySpeed = AnimationCurve.Linear(0f, 40f, 30f, 60f);

	public Vector3 direction = new Vector3(50f, 60f, -36f);
	public float distanceDamping = 2f;

	private Rigidbody target = null;
	private float currentDistance = 0f;

	private void Awake()
	{
		// The direction is normalized here and in OnValidate so that currentDistance is the true
		// world distance.
		direction = direction.normalized;
	}

	private void Start()
	{
		currentDistance = heightOffsetBySpeed.Evaluate(0);

		var playerTransform = MainGame.Instance.Player.transform;
		
		transform.position = playerTransform.position + direction * currentDistance;
		transform.LookAt(playerTransform);
	}

	private void LateUpdate()
	{
		if (target == null)
		{
			target = MainGame.Instance.Player.GetComponent<Rigidbody>();
		}

		var speed = target.velocity.magnitude;

		// With the default curve, speed 15 gives a target distance of 50, approached by damping
		// times deltaTime each frame.
		currentDistance = Mathf.Lerp(currentDistance, heightOffsetBySpeed.Evaluate(speed), distanceDamping * Time.deltaTime);

		transform.position = target.transform.position + direction * currentDistance;
	}

	public void OnValidate()
	{
		direction = direction.normalized;
	}
}
