/*
 * Runs a cooldown-gated slow-motion spell. Launch multiplies Time.timeScale by Scale and spawns an
 * effect at the player. After one scaled second, it sends OnScrap to each Car-layer collider found
 * within 20 units, one at a time, and restores the time scale once Duration real seconds have
 * passed. A second coroutine drains CooldownMask over Cooldown seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimeSlower : MonoBehaviour
{
    public Image CooldownMask;
    public GameObject Effect;
    public float Scale = 0.5f;
    public float Cooldown = 20f;
    public float Duration = 3f;

    private float LastUsed = -1000;
    private Collider[] colliderBuffer = new Collider[20];

    public void Launch()
    {
        if (Time.realtimeSinceStartup - LastUsed <= Cooldown)
        {
            return;
        }

        StartCoroutine(Slow());
        StartCoroutine(UpdateCoolDown());
    }

    private IEnumerator Slow()
    {
        Time.timeScale *= Scale;
        // StartCoroutine runs Slow up to its first yield before returning, so LastUsed is already
        // set when UpdateCoolDown starts.
        LastUsed = Time.realtimeSinceStartup;

        var center = MainGame.Instance.Player.transform.position;
        Instantiate(Effect, center, Quaternion.identity);

        // The non-allocating query fills at most the 20 slots of colliderBuffer and returns how
        // many it wrote.
        int length = Physics.OverlapSphereNonAlloc(center, 20f, colliderBuffer, LayerMask.GetMask("Car"));

        yield return new WaitForSeconds(1f);

        // Example: Duration 3 and 4 cars give min(0.5, 0.75) = 0.5, times Scale 0.5 = 0.25 scaled
        // seconds between cars. With no cars the loop below is skipped.
        WaitForSeconds interval = new WaitForSeconds(Mathf.Min(0.5f, Duration / length) * Scale);
        for (int i = 0; i < length; i++)
        {
            colliderBuffer[i].SendMessage("OnScrap", SendMessageOptions.DontRequireReceiver);

            yield return interval;
        }

        while (Time.realtimeSinceStartup - LastUsed <= Duration)
        {
            yield return null;
        }
        // Dividing by the same Scale undoes the multiply made at the start of Slow.
        Time.timeScale /= Scale;
    }

    private IEnumerator UpdateCoolDown()
    {
        while (Time.realtimeSinceStartup - LastUsed <= Cooldown)
        {
            CooldownMask.fillAmount = 1f - (Time.realtimeSinceStartup - LastUsed) / Cooldown;
            yield return null;
        }

        CooldownMask.fillAmount = 0f;
    }
}
