/*
 * Runs a cooldown-gated smoke boost. Launch starts a coroutine that attaches a pooled smoke effect
 * to the player and pushes the player forward for Duration seconds. The same coroutine keeps
 * draining CooldownMask from full to empty over Cooldown seconds of real time, then sets it to
 * zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SmokeSpell : MonoBehaviour
{
    public GameObject Smoke;
    public Image CooldownMask;
    public float Force = 200f;
    public float Cooldown = 20f;
    public float Duration = 5f;

    /// <summary>
    /// Starting far in the past lets the first Launch pass the cooldown check.
    /// </summary>
    private float LastUsed = -1000;

    public void Launch()
    {
        // Measured with realtimeSinceStartup, so slowing Time.timeScale does not lengthen the
        // cooldown.
        if (Time.realtimeSinceStartup - LastUsed <= Cooldown)
        {
            return;
        }

        LastUsed = Time.realtimeSinceStartup;

        StartCoroutine(UpdateCoolDown());
    }

    private IEnumerator UpdateCoolDown()
    {
        GameObject player = MainGame.Instance.Player;
        Rigidbody playerRigidbody = player.GetComponent<Rigidbody>();

        GameObject effect = TrashMan.spawn(Smoke, MainGame.Instance.Player.transform.position, Smoke.transform.localRotation * MainGame.Instance.Player.transform.rotation, MainGame.Instance.Player.transform);
        // Resetting the local position after parenting keeps the prefab's own offset relative to
        // the player.
        effect.transform.localPosition = Smoke.transform.localPosition;
        while (Time.realtimeSinceStartup - LastUsed <= Duration)
        {
            if (player == null)
            {
                player = MainGame.Instance.Player;
                playerRigidbody = player.GetComponent<Rigidbody>();
            }

            // If the player object was replaced, its references are fetched again first. The force
            // is a per-second velocity change scaled by deltaTime.
            playerRigidbody.AddForce(player.transform.forward * Force * Time.deltaTime, ForceMode.VelocityChange);

            // Example: with Cooldown 20 and 5 seconds since use, the mask is 1 - 0.25 = 0.75
            // filled.
            CooldownMask.fillAmount = 1f - (Time.realtimeSinceStartup - LastUsed) / Cooldown;
            yield return null;
        }
        TrashMan.despawn(effect);

        while (Time.realtimeSinceStartup - LastUsed <= Cooldown)
        {
            CooldownMask.fillAmount = 1f - (Time.realtimeSinceStartup - LastUsed) / Cooldown;
            yield return null;
        }

        CooldownMask.fillAmount = 0f;
    }
}
