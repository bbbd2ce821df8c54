/*
 * A third-person camera that sits behind the player at a fixed distance and looks at the player.
 * Yaw follows only after a large or long-lasting gap, while height eases toward the target
 * independently. LateUpdate fetches the player again whenever the target is missing and skips the
 * frame if it is still absent.
 */
using UnityEngine;

public class TPSFollow : MonoBehaviour
{
	[SerializeField]
	private float distance = 10f;

	[SerializeField]
	private float height = 5f;

	[SerializeField]
	private float minDampingAngle = 30f;

	[SerializeField]
	private float rotationHoldingDurationThreshold = 2f;

	[SerializeField]
	private float rotationDamping;

	[SerializeField]
	private float heightDamping;

	private Transform target;

	/// <summary>
	/// Seconds that a small yaw gap has persisted without following. It is reset on every frame in
	/// which the camera follows.
	/// </summary>
	private float rotationHoldingDuration = 0f;
	/// <summary>
	/// Once following starts, it continues until the gap is within 0.01 degrees, even if the gap
	/// falls below minDampingAngle.
	/// </summary>
	private bool isRotating = false;

	private void Start()
	{
		target = MainGame.Instance.Player.transform;
	}

	private void LateUpdate()
	{
		if (!target) {
			target = MainGame.Instance.Player.transform;
		}

		if (!target)
		{
			return;
		}

		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;

		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;

		// Yaw starts following when the angle gap exceeds minDampingAngle or has lasted past the
		// holding threshold, so small turns do not swing the camera at once, then follows until caught up.
		if (isRotating || Mathf.Abs(Mathf.DeltaAngle(currentRotationAngle, wantedRotationAngle)) > minDampingAngle || rotationHoldingDuration > rotationHoldingDurationThreshold) {
			currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

			rotationHoldingDuration = 0f;
			isRotating = Mathf.Abs(Mathf.DeltaAngle(currentRotationAngle, wantedRotationAngle)) > 0.01f;
		} else {
			// With the defaults, a steady 20 degree gap (below 30) begins following after just
			// over 2 seconds.
			rotationHoldingDuration += Time.deltaTime;
		}

		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		var currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);

		// The position is placed behind the target along the damped yaw. The y value is then
		// replaced by the damped height, so the target's own height only enters through
		// wantedHeight.
		transform.position = target.position;
		transform.position -= currentRotation * Vector3.forward * distance;
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

		transform.LookAt(target);
	}
}
