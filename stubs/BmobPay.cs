// Stand-in for the BmobPay plug-in (WeChat/Alipay payment service): no WeChat on this machine, so
// Pay fails with LAUNCH_WX_FAIL unless a test sets NextResult; kept orders are credited once confirmed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BmobPay
{
    private const string OrdersKey = "BmobPay.Orders";
    private static readonly HashSet<string> confirmed = new HashSet<string>();

    public enum PayMethod
    {
        WX,
        ALI
    }

    public enum ErrorCode
    {
        PluginDisabled = 1,
        LAUNCH_WX_FAIL,
        RET_NO_SUPPORT,
        INVALID_PRODUCT,
        ININT_PAY_WEXIN_SDK_ERROR,
        NETWORK_STREAM_ERROR,
        NETWORK_CONNECTION_ERROR,
        NETWORK_ERROR,
        PENDING_FOR_LAST_PAYMENT,
        FORMAT_ERROR
    }

    public class PayResult
    {
        public bool IsSucceed;
        public ErrorCode code;
    }

    public delegate void PayCallbackMethod(string orderId, PayResult result);

    public static PayResult NextResult;

    public static string LastOrderId { get; private set; }

    /// <summary>
    /// Calls back before returning and ignores title, desc, price and method. The real plug-in
    /// charges that price through the chosen service and answers only after the user pays.
    /// </summary>
    public static void Pay(string title, string desc, double price, PayMethod method, PayCallbackMethod callback)
    {
        PayResult result = NextResult ?? new PayResult { IsSucceed = false, code = ErrorCode.LAUNCH_WX_FAIL };
        NextResult = null;
        LastOrderId = Guid.NewGuid().ToString("N");
        callback(LastOrderId, result);
    }

    public static void SavePaymentInfo(string orderId, string itemId)
    {
        PlayerPrefs.SetString(OrdersKey, PlayerPrefs.GetString(OrdersKey, "") + orderId + "\t" + itemId + "\n");
        PlayerPrefs.Save();
    }

    public static void Confirm(string orderId)
    {
        confirmed.Add(orderId);
    }

    public static void CheckLastPayments(Action<string> onBought)
    {
        string kept = "";
        List<string> bought = new List<string>();
        foreach (string order in PlayerPrefs.GetString(OrdersKey, "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = order.Split('\t');
            if (confirmed.Remove(parts[0]))
            {
                bought.Add(parts[1]);
            }
            else
            {
                kept += order + "\n";
            }
        }
        PlayerPrefs.SetString(OrdersKey, kept);
        PlayerPrefs.Save();
        bought.ForEach(onBought);
    }
}
