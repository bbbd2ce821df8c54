using UnityEngine;

public class BigBanPickup : PickupBase
{
	public float ExplosionRadius = 10f;
	public LayerMask EffectedObjects;
	public GameObject Effect;

	protected override void OnPickedUp()
	{
		Vector3 position = MainGame.Instance.Player.transform.position;
		GameObject gameObject = TrashMan.spawn(this.Effect, position, Quaternion.identity, null);
		TrashMan.despawnAfterDelay(gameObject, 5f);
		Collider[] array = ArrayPool<Collider>.Get(20);
		int num = Physics.OverlapSphereNonAlloc(position, this.ExplosionRadius, array, this.EffectedObjects);
		for (int i = 0; i < num; i++)
		{
			array[i].SendMessage("OnExploded", SendMessageOptions.DontRequireReceiver);
		}
		ArrayPool<Collider>.Release(array);
	}
}
