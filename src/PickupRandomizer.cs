using UnityEngine;

/// <summary>
/// Spawns one random pickup from MainGame.Instance.Pickups each time this object is enabled, with
/// chance Possibility.
/// </summary>
public class PickupRandomizer : MonoBehaviour
{
    public float Possibility = 0.8f;

    private GameObject pickup;

    private GameObject Choose()
    {
        var pickups = MainGame.Instance.Pickups;
        if (pickups.Length > 0)
        {
            return pickups[Random.Range(0, pickups.Length)];
        }
        return null;
    }

    private void Spawn()
    {
        // Despawns the previous pickup first so a re-enabled spawner never holds two; one that was
        // collected may already belong to another spawner.
        if (pickup && pickup.transform.parent == transform)
        {
            TrashMan.despawn(pickup);
        }

        // The check on this skips spawning if the object was destroyed before the deferred call
        // ran.
        if (this && Random.value <= Possibility)
        {
            pickup = TrashMan.spawn(Choose(), transform.position, Quaternion.identity, transform);
        }
    }

    public void OnEnable()
    {
        // Spawn is deferred by Invoke rather than called directly from OnEnable.
        Invoke("Spawn", 0f);
    }
}
