/*
 * Applies an impulse every physics step to each rigidbody staying in this trigger, pushing it away
 * from this object's origin and stronger near the local z axis.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AfterburnerPhysicsForce : MonoBehaviour {
	private Collider m_Collider;
	public float force = 50000.0f;

	public void Awake()
	{
		m_Collider = GetComponent<Collider>();
	}

	public void OnTriggerStay(Collider other)
	{
		if (other.attachedRigidbody != null)
		{
			// scale force relative to object's position
			Vector3 dir = transform.InverseTransformPoint(other.transform.position);
			dir = Vector3.MoveTowards(dir, new Vector3(0, 0, dir.z), 1.0f);
			// The weight is 1 at zero offset and 0 at the collider's world z size or beyond. For
			// example, a size of 10 and an offset of 5 give 0.5.
			float dist = Mathf.InverseLerp( m_Collider.bounds.size.z, 0.0f, dir.magnitude);

			Vector3 dir2 = (other.transform.position - this.transform.position);
			other.attachedRigidbody.AddForceAtPosition(dir2.normalized * force * dist, Vector3.Lerp(other.transform.position, transform.TransformPoint(0, 0, dir.z), 0.1f), ForceMode.Impulse);
		}
	}
}
