/*
 * Drives one store item in the UI: it shows the price and cash amount, lets the player choose
 * WeChat or Google Play, and starts the payment. A loading dialog opens when a payment starts and
 * is hidden by whichever callback answers. A reported success adds the item's Money to
 * GameData.Money. BmobPay failures show a localized message, and for some codes the order id is
 * saved with the item id.
 */
using MaterialUI;
using Reign;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItemController : MonoBehaviour
{
	[SerializeField]
	private PurchaseItemModel Info;
	public Text PriceText;
	public Text MoneyText;

	/// <summary>
	/// Subscribes UpdateInfo so that PriceText follows the price the model reports later; each call
	/// adds one more listener to that model.
	/// </summary>
	public void SetData(PurchaseItemModel model)
	{
		Info = model;
		Info.OnInfoUpdated.AddListener(UpdateInfo);
		MoneyText.text = model.Money.ToString();
	}

	public void UpdateInfo(InAppPurchaseInfo info)
	{
		PriceText.text = info.FormattedPrice;
	}

	/// <summary>
	/// Builds a two-entry payment list; choosing WeChat first shows a declaration, and PayInWeChat
	/// goes on only when the reply is OK.
	/// </summary>
	public void Buy()
	{
        DialogSimpleList simpleList = DialogManager.CreateSimpleList();
        OptionDataList list = new OptionDataList();
        list.options.Add(new OptionData(LanguageManager.Instance.GetTextValue("WeChat"), null, delegate
        {
            Reign.MessageBoxManager.Show(string.Empty, LanguageManager.Instance.GetTextValue("WeChatDeclaration"), Reign.MessageBoxTypes.YES_NO, this.PayInWeChat);
        }));
		list.options.Add(new OptionData("Google Play", null, PayInGooglePlay));
        simpleList.Initialize(list, null, LanguageManager.Instance.GetTextValue("Select Payment Method"), MaterialIconHelper.GetIcon(MaterialIconEnum.MONETIZATION_ON));
        simpleList.Show();
	}

	private void PayInWeChat(Reign.MessageBoxResult result)
	{
		if (result != Reign.MessageBoxResult.OK)
		{
			return;
		}
		LoadingDialog.Show();
		// The localized text for PurchaseID.ID and its Price go to BmobPay, and bmobPayCallback
		// receives the outcome.
		BmobPay.Pay(LanguageManager.Instance.GetTextValue(this.Info.PurchaseID.ID), string.Empty, (double) this.Info.PurchaseID.Price, BmobPay.PayMethod.WX, this.bmobPayCallback);
	}

	private void PayInAlipay(Reign.MessageBoxResult result)
	{
		if (result != Reign.MessageBoxResult.OK)
		{
			return;
		}
		LoadingDialog.Show();
		BmobPay.Pay(LanguageManager.Instance.GetTextValue(this.Info.PurchaseID.ID), string.Empty, (double) this.Info.PurchaseID.Price, BmobPay.PayMethod.ALI, this.bmobPayCallback);
	}

	private void PayInGooglePlay()
	{
		LoadingDialog.Show();
        // Buys by ItemID; buyAppCallback hides the dialog and grants the cash.
        InAppPurchaseManager.MainInAppAPI.Buy(Info.ItemID, buyAppCallback);
	}

	private void bmobPayCallback(string orderId, BmobPay.PayResult result)
	{
		LoadingDialog.Hide();
		if (result.IsSucceed)
		{
			// Only success credits cash; every other branch leaves GameData.Money unchanged.
			GameData.Money += Info.Money;
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Congrats"), LanguageManager.Instance.GetTextValue("ChargeSuccessfully"));
			return;
		}
		switch (result.code)
		{
		case (BmobPay.ErrorCode)(-3):
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), LanguageManager.Instance.GetTextValue("Please try again"));
			break;
		}
		case (BmobPay.ErrorCode)(-1):
		case BmobPay.ErrorCode.PluginDisabled:
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), LanguageManager.Instance.GetTextValue("Failed to access remote server"));
			// When an order id came back, it is saved together with ItemID through
			// BmobPay.SavePaymentInfo.
			if (!string.IsNullOrEmpty(orderId))
			{
				BmobPay.SavePaymentInfo(orderId, this.Info.ItemID);
			}
			break;
		}
		case BmobPay.ErrorCode.LAUNCH_WX_FAIL:
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), LanguageManager.Instance.GetTextValue("WeChat is not installed"));
			break;
		}
		case BmobPay.ErrorCode.RET_NO_SUPPORT:
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), LanguageManager.Instance.GetTextValue("Your wechat is not support for payment"));
			break;
		}
		case BmobPay.ErrorCode.INVALID_PRODUCT:
		case BmobPay.ErrorCode.ININT_PAY_WEXIN_SDK_ERROR:
		case BmobPay.ErrorCode.NETWORK_STREAM_ERROR:
		case BmobPay.ErrorCode.NETWORK_CONNECTION_ERROR:
		case BmobPay.ErrorCode.NETWORK_ERROR:
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), "Invalid Product");
			break;
		}
		case BmobPay.ErrorCode.PENDING_FOR_LAST_PAYMENT:
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), "Pending for last payment");
			break;
		}
		// This code shows no message and only saves the order id when one is present.
		case BmobPay.ErrorCode.FORMAT_ERROR:
		{
			if (!string.IsNullOrEmpty(orderId))
			{
				BmobPay.SavePaymentInfo(orderId, this.Info.ItemID);
			}
			break;
		}
		case (BmobPay.ErrorCode)102:
		{
			Reign.MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Failed"), LanguageManager.Instance.GetTextValue("SafetyCheckFailed"));
			if (!string.IsNullOrEmpty(orderId))
			{
				BmobPay.SavePaymentInfo(orderId, this.Info.ItemID);
			}
			break;
		}
		}
	}

	private void buyAppCallback(string inAppID, string receipt, bool succeeded)
	{
        LoadingDialog.Hide();
        int indexForAppID = InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(inAppID);
        // Cash is granted only when the store reports success and also recognizes the returned id.
        if (indexForAppID != -1 && succeeded)
        {
            GameData.Money += Info.Money;
            MessageBoxManager.Show(LanguageManager.Instance.GetTextValue("Congrats"), LanguageManager.Instance.GetTextValue("ChargeSuccessfully"));
        }
	}
}
