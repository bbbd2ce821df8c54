/*
 * On pickup, plays an effect at the player that despawns after 5 seconds, and sends OnExploded to
 * every collider in EffectedObjects within ExplosionRadius, using a pooled array.
 */
using UnityEngine;

public class BigBanPickup : PickupBase
{
	public float ExplosionRadius = 10f;
	public LayerMask EffectedObjects;
	public GameObject Effect;

	protected override void OnPickedUp()
	{
		Vector3 position = MainGame.Instance.Player.transform.position;
		GameObject effect = TrashMan.spawn(this.Effect, position, Quaternion.identity, null);
		TrashMan.despawnAfterDelay(effect, 5f);
		Collider[] colliders = ArrayPool<Collider>.Get(20);
		// Only as many hits as the array holds are stored, and count tells how many entries are
		// filled.
		int count = Physics.OverlapSphereNonAlloc(position, this.ExplosionRadius, colliders, this.EffectedObjects);
		for (int i = 0; i < count; i++)
		{
			colliders[i].SendMessage("OnExploded", SendMessageOptions.DontRequireReceiver);
		}
		ArrayPool<Collider>.Release(colliders);
	}
}
