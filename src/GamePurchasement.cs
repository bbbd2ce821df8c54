/*
 * Runs the in-app purchase dialog. Start clones one button per configured item under ItemRoot and
 * initializes the purchase manager. The static created and products fields let later openings skip
 * initialization and the price query. If prices cannot be fetched, display prices are built from
 * each item's configured ID, symbol and price. After initialization, previous payments are checked
 * through BmobPay, and each matched item credits its money.
 */
using MaterialUI;
using Reign;
using SmartLocalization;
using System;
using UnityEngine;

public class GamePurchasement : MaterialDialog
{
    public const string PrefabPath = "Dialogs/InAppPurchase";

    /// <summary>
    /// Both fields are static, so they persist across dialog instances for the whole run.
    /// </summary>
    static bool created = false;
    static InAppPurchaseInfo[] products;

    public InAppPurchaseDesc PurchaseDesc;
    public PurchaseItemModel[] Items;

    public PurchaseItemController ItemTemplate;
    public Transform ItemRoot;

    public bool VideoAdsEnable { get { return GameData.VideoAdsEnable; } }
    public string VideoOpenTimeRemains { get { return GameData.VideoOpenTimeRemains; } }
    public string VideoReward { get { return VideoAds.VideoReward.ToString(); } }

    public void Start()
    {
        for (int i = 0; i < Items.Length; ++i)
        {
            // 创建按钮
            var item = Instantiate(ItemTemplate);
            // Passing false keeps the template's local layout instead of its world position.
            item.transform.SetParent(ItemRoot, false);
            item.SetData(Items[i]);
            item.gameObject.SetActive(true);
        }

        // 创建Key
        if (created)
        {
            this.OnInit(true);
        }
        else
        {
            // The Google Play IDs come from the items' PurchaseID entries before the first
            // initialization.
            PurchaseDesc.Android_GooglePlay_InAppIDs =
                Array.ConvertAll(Items, item => item.PurchaseID);
            InAppPurchaseManager.Init(PurchaseDesc, this.OnInit);
        }
    }

    void OnInit(bool success)
    {
        if (success)
        {
            created = true;

            // A product list cached by an earlier dialog is reused instead of querying again.
            if (products != null)
            {
                productInfoCallback(products, true);
            }
            else
            {
                InAppPurchaseManager.MainInAppAPI.GetProductInfo(productInfoCallback);
            }
        }
        else
        {
            productInfoCallback(products, false);
        }

        // This runs whether initialization succeeded or failed.
        BmobPay.CheckLastPayments(productBought);
    }

    void productInfoCallback(InAppPurchaseInfo[] priceInfos, bool succeeded)
    {
        if (succeeded && priceInfos != null)
        {
            products = priceInfos;

            foreach (InAppPurchaseInfo info in priceInfos)
            {
                Debug.LogFormat("ID: {0} Price: {1}", info.ID, info.FormattedPrice);

                // Products are matched to items by ItemID. A product with no matching item is
                // ignored.
                var item = Array.Find(Items, model => model.ItemID == info.ID);
                if (item != null)
                    item.PurchaseInfo = info;
            }
        }
        else
        {
            Debug.LogError("Get Price Info Failed!");
            // The fallback entries are cached in products as well, and each display price is the
            // currency symbol concatenated with the configured price.
            products = new InAppPurchaseInfo[Items.Length];
            for (int i = 0; i < Items.Length; ++i)
            {
                var item = Items[i];
                var info = new InAppPurchaseInfo
                {
                    ID = item.PurchaseID.ID,
                    FormattedPrice = item.PurchaseID.CurrencySymbol + item.PurchaseID.Price
                };
                products[i] = info;
                item.PurchaseInfo = info;
            }
        }
    }

    void productBought(string itemId)
    {
        // Unknown IDs are ignored. A match adds its Money and shows a localized congratulation.
        var item = Array.Find(Items, i => i.ItemID == itemId);
        if (item != null)
        {
            GameData.Money += item.Money;
            MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Congrats"),
                                    LanguageManager.Instance.GetTextValue("ChargeSuccessfully"));
        }
    }

    public void ShowRewardedAd()
    {
        VideoAds.ShowRewardedAd();
    }
}
