/*
 * Puts a car out of action when the OnExploded, OnScrap or OnDrowned message reaches it
 * (HitExplosion sends OnExploded). Functional turns false, and every InputComponent on the car or
 * its children is switched off.
 */
using UnityEngine;

public class CharacterStatus : MonoBehaviour
{
    public bool Functional = true;

    private void OnExploded()
    {
        BreakDown();
    }

    private void OnScrap()
    {
        BreakDown();
    }

    private void OnDrowned()
    {
        BreakDown();
    }

    private void BreakDown()
    {
        Functional = false;
        foreach (InputComponent input in GetComponentsInChildren<InputComponent>())
        {
            input.enabled = false;
        }
    }
}
