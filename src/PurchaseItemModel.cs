/*
 * Describes one shop item: its store ID, its item ID, the money it grants and the latest store
 * info. The setter for that info always raises OnInfoUpdated, even when the value is unchanged or
 * null.
 */
using System;
using Reign;
using UnityEngine.Events;

[Serializable]
public class PurchaseItemModel
{
    [Serializable]
    public class InfoEvent : UnityEvent<InAppPurchaseInfo>
    {
    }

    public InAppPurchaseID PurchaseID;
    public string ItemID;
    public int Money;
    public InfoEvent OnInfoUpdated = new InfoEvent();

    private InAppPurchaseInfo purchaseInfo;

    public InAppPurchaseInfo PurchaseInfo
    {
        get { return purchaseInfo; }
        set
        {
            purchaseInfo = value;
            OnInfoUpdated.Invoke(value);
        }
    }
}
