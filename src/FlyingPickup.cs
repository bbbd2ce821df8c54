/*
 * On pickup, pushes every rigidbody in EffectObjects within Radius of the player outward, with an
 * upward bias of 3; the player is included when its layer is in the mask.
 */
using UnityEngine;

public class FlyingPickup : PickupBase
{
	public float Force = 2000000f;
	public float Radius = 10f;
	public LayerMask EffectObjects;

	/// <summary>
	/// Editor default for the mask: the Player and Car layers.
	/// </summary>
	public void Reset()
	{
		this.EffectObjects = LayerMask.GetMask("Player", "Car");
	}

	protected override void OnPickedUp()
	{
		Vector3 position = MainGame.Instance.Player.transform.position;
		Collider[] colliders = ArrayPool<Collider>.Get(20);
		int count = Physics.OverlapSphereNonAlloc(position, this.Radius, colliders, this.EffectObjects);
		for (int i = 0; i < count; i++)
		{
			Rigidbody attachedRigidbody = colliders[i].attachedRigidbody;
			if (attachedRigidbody)
			{
				attachedRigidbody.AddExplosionForce(this.Force, position, this.Radius, 3f);
			}
		}
		ArrayPool<Collider>.Release(colliders);
	}
}
