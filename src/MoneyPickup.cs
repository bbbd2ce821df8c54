/*
 * Adds Amount to GameData.Money when the player collects it.
 */
using UnityEngine;

public class MoneyPickup : PickupBase
{
    public int Amount = 1;

    protected override void OnPickedUp()
    {
        GameData.Money += Amount;
    }
}
