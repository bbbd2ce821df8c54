/*
 * Gives a cooldown-limited blast that pushes every rigidbody on the chosen layers away from the
 * player and drains a UI mask as the cooldown runs. Launch does the cooldown check, the blast and
 * then starts UpdateCoolDown, which shares LastUsed with it to redraw the mask each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ForceSpell : MonoBehaviour
{
    public LayerMask EffectObjects;
    public float Force = 2000000f;
    public float Radius = 10;
    public float Cooldown = 20f;
    public float Duration = 5f;

    public Image CooldownMask;

    public void Reset()
    {
        // Reset runs when the component is added or reset in the editor, so these layers are only
        // a starting value.
        EffectObjects = LayerMask.GetMask("Player", "Car");
    }

    /// <summary>
    /// Starting far in the past lets the first Launch pass the cooldown check.
    /// </summary>
    float LastUsed = -1000;

    public void Launch()
    {
        if (Time.realtimeSinceStartup - LastUsed <= Cooldown)
            return;
        var player = MainGame.Instance.Player;
        LastUsed = Time.realtimeSinceStartup;
        var from = player.transform.position;
        var objs = Physics.OverlapSphere(from, Radius, EffectObjects);
        foreach (var item in objs)
        {
            var body = item.GetComponent<Rigidbody>();
            if (body)
            {
                // The upwards modifier of 3 lifts the push so bodies are thrown up as well as out.
                body.AddExplosionForce(Force, from, Radius, 3);
            }
        }
        StartCoroutine(UpdateCoolDown());
    }

    IEnumerator UpdateCoolDown()
    {
        while (Time.realtimeSinceStartup - LastUsed <= Cooldown)
        {
            // With a 20 second cooldown, 5 seconds after launch the fill is 1 - 5/20 = 0.75.
            CooldownMask.fillAmount = (1 - ((Time.realtimeSinceStartup - LastUsed) / Cooldown));
            yield return null;
        }
        CooldownMask.fillAmount = 0;
    }
}
