/*
 * Base for trigger pickups: when a collider tagged Player enters, it plays the optional sound at
 * the player, runs the subclass effect, then returns this object to the TrashMan pool.
 */
using UnityEngine;

public abstract class PickupBase : MonoBehaviour
{
    public AudioClip PickupAudio;

    protected abstract void OnPickedUp();

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (PickupAudio)
            {
                AudioSource.PlayClipAtPoint(PickupAudio, other.transform.position);
            }
            OnPickedUp();
            TrashMan.despawn(gameObject);
        }
    }
}
