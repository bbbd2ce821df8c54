/*
 * Explodes once on the first collision after the object is enabled. It sends OnExploded to every
 * collider within Radius, except colliders that are listed in ExceptionalObjects or whose
 * rigidbody's object is listed there. It then clears that list and despawns the object through
 * TrashMan.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitExplosion : MonoBehaviour
{
    public List<GameObject> ExceptionalObjects = new List<GameObject>();
    public float Radius = 5f;

    private bool exploded;

    private void OnEnable()
    {
        // The flag is reset on every enable, so an object that is despawned and then enabled again
        // can explode once more.
        exploded = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (exploded)
        {
            return;
        }
        exploded = true;

        foreach (Collider hit in Physics.OverlapSphere(transform.position, Radius))
        {
            GameObject body = hit.attachedRigidbody ? hit.attachedRigidbody.gameObject : hit.gameObject;
            if (!ExceptionalObjects.Contains(hit.gameObject) && !ExceptionalObjects.Contains(body))
            {
                hit.SendMessage("OnExploded", SendMessageOptions.DontRequireReceiver);
            }
        }

        ExceptionalObjects.Clear();
        TrashMan.despawn(gameObject);
    }
}
