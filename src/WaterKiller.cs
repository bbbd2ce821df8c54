/*
 * Sends OnDrowned to any object entering this trigger. A ray is then cast from that object along
 * its forward direction, and if it hits this collider within 50 units, DropEffect is spawned at
 * the hit point.
 */
using UnityEngine;

public class WaterKiller : MonoBehaviour {

    public GameObject DropEffect;

    private Collider m_Collider;

    private void Awake()
    {
        m_Collider = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        other.SendMessage("OnDrowned", SendMessageOptions.DontRequireReceiver);

        RaycastHit hitInfo;
        if (m_Collider.Raycast(new Ray(other.transform.position, other.transform.forward), out hitInfo, 50f))
        {
            TrashMan.spawn(DropEffect, hitInfo.point, Quaternion.identity);
        }
    }

}
