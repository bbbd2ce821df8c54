using UnityEngine;

public class FlyingPickup : PickupBase
{
	public float Force = 2E+06f;
	public float Radius = 10f;
	public LayerMask EffectObjects;

	public void Reset()
	{
		this.EffectObjects = LayerMask.GetMask(new string[]
		{
			"Player",
			"Car"
		});
	}

	protected override void OnPickedUp()
	{
		Vector3 position = MainGame.Instance.Player.transform.position;
		Collider[] array = ArrayPool<Collider>.Get(20);
		int num = Physics.OverlapSphereNonAlloc(position, this.Radius, array, this.EffectObjects);
		for (int i = 0; i < num; i++)
		{
			Rigidbody attachedRigidbody = array[i].attachedRigidbody;
			if (attachedRigidbody)
			{
				attachedRigidbody.AddExplosionForce(this.Force, position, this.Radius, 3f);
			}
		}
		ArrayPool<Collider>.Release(array);
	}
}
