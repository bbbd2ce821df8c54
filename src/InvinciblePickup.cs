/*
 * On pickup, adds an Invincible component to the player and attaches a pooled Effect to it. Both
 * are removed after Duration seconds.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class InvinciblePickup : PickupBase
{
    public GameObject Effect;
    public float Duration = 10f;

    protected override void OnPickedUp()
    {
        // Timing.RunCoroutine is not tied to this component, so the timer keeps running after
        // PickupBase despawns the pickup.
        Timing.RunCoroutine(Invincible(), Segment.Update);
    }

    private IEnumerator<float> Invincible()
    {
        Invincible invincible = MainGame.Instance.Player.AddComponent<Invincible>();

        GameObject effect = TrashMan.spawn(Effect, MainGame.Instance.Player.transform.position, Effect.transform.rotation, MainGame.Instance.Player.transform);

        yield return Timing.WaitForSeconds(Duration);

        Destroy(invincible);
        TrashMan.despawn(effect);
    }
}
