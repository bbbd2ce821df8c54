/*
 * When a collider tagged Car enters, disables its ConstanceSpeed component if it has one.
 */
using UnityEngine;

public class TrafficLight : MonoBehaviour {
    public int BlockIndex;
    
	public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Car")) {
            var constanceSpeed = other.GetComponent<ConstanceSpeed>();
            if (constanceSpeed != null) {
                constanceSpeed.enabled = false;
            }
        }
    }
}
