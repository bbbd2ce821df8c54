/*
 * On pickup, runs a per-frame coroutine that pushes the player's rigidbody forward for Duration
 * seconds while a smoke effect, parented to the player, follows it.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class BoostPickup : PickupBase
{
	public float Force = 200f;
	public float Duration = 5f;
	public GameObject Smoke;

	protected override void OnPickedUp()
	{
		Timing.RunCoroutine(this.Boost(), Segment.Update);
	}

	private IEnumerator<float> Boost()
	{
		GameObject effect = TrashMan.spawn(this.Smoke, MainGame.Instance.Player.transform.position, this.Smoke.transform.localRotation * MainGame.Instance.Player.transform.rotation, MainGame.Instance.Player.transform);
		effect.transform.localPosition = this.Smoke.transform.localPosition;
		GameObject player = MainGame.Instance.Player;
		Rigidbody playerRigidbody = player.GetComponent<Rigidbody>();
		// Real time is measured, so the boost lasts the same whatever Time.timeScale is.
		float lastUsed = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - lastUsed <= this.Duration)
		{
			// If the player object is destroyed and replaced during the boost, the new player and
			// its rigidbody are fetched again.
			if (player == null)
			{
				player = MainGame.Instance.Player;
				playerRigidbody = player.GetComponent<Rigidbody>();
			}
			// The force is scaled by frame time; with Force 200 and a 0.02 s frame, the vector
			// passed is 4 units long.
			playerRigidbody.AddForce(player.transform.forward * this.Force * Time.deltaTime, ForceMode.Acceleration);
			yield return 0f;
		}
		TrashMan.despawn(effect);
	}
}
