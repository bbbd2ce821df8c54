/*
 * Covers the CarSelect carousel, buying cars, and the money shop with its store, the first payment
 * option, and rewarded video. Open clears Log, starts the scene, sets the current car and runs a
 * frame. Shop opens the purchase UI, and Buy presses an item and returns the payment-method list.
 * Outcomes are set ahead of each call through NextResult or NextBuyPaid, and the final log line is
 * checked through Log.
 */
using System;
using System.Linq;
using System.Reflection;
using MaterialUI;
using Reign;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Every log message is appended here; the handler is attached once, in the static constructor.
    /// </summary>
    static string Log;

    static ShopTests()
    {
        Application.logMessageReceived += (text, trace, type) => Log += text + "\n";
    }

    static CarSelector Open(string car = "Blue car")
    {
        Log = "";
        World.Start("CarSelect");
        GameData.Car = car;
        EngineLoop.Frame();
        return World.Find<CarSelector>();
    }

    static GamePurchasement Shop()
    {
        World.Find<CarSelector>().ShowInAppPurchase();
        EngineLoop.Frame();
        return World.Find<GamePurchasement>();
    }

    static DialogSimpleList Buy()
    {
        World.Find<PurchaseItemController>().Buy();
        return World.Find<DialogSimpleList>();
    }

    static void PayInWeChat(BmobPay.PayResult result)
    {
        BmobPay.NextResult = result;
        Buy().OnItemClick(0);
        MessageBoxManager.Answer(MessageBoxResult.OK);
    }

    [Fact]
    public void CarouselLinesUpTheCarsAndADragSelectsTheCarAtTheCentre()
    {
        var selector = Open("Red car");
        var cars = selector.GetComponentsInChildren<CarInfo>().Select(c => c.gameObject).ToArray();
        // The cars stand 10 apart in x from 0. All are kinematic, idle and turned for display. The
        // selected Red car is scaled 2, and the camera is at x 10.
        Assert.Equal(new[] { "Blue car0", "Red car10", "Tank20" }, cars.Select(c => c.name + c.transform.position.x));
        Assert.True(cars.All(car => car.GetComponent<Rigidbody>().isKinematic
            && !car.GetComponent<InputComponent>().enabled && !car.GetComponentInChildren<TrailRenderer>().enabled
            && !car.GetComponentInChildren<ParticleSystem>().isPlaying && car.transform.rotation != Quaternion.identity));
        var camera = Camera.main.transform;
        Assert.True(cars[1].transform.localScale == Vector3.one * 2 && camera.position == new Vector3(10, 30, 40));

        // A 100-pixel drag moves the camera from x 10 to x 20 and selects the Tank. A release with
        // -20 then glides back to the Blue car at x 0 within 6 s.
        var drag = new PointerEventData { delta = new Vector2(100, 5) };
        selector.OnInitializePotentialDrag(drag);
        selector.OnDrag(drag);
        Assert.True(camera.position == new Vector3(20, 30, 40));
        Assert.Same(cars[2], selector.Selection);

        selector.OnEndDrag(new PointerEventData { delta = new Vector2(-20, 0) });
        EngineLoop.Run(6);
        Assert.Same(cars[0], selector.Selection);
        Assert.True(camera.position == new Vector3(0, 30, 40));
    }

    [Fact]
    public void StrayClicksSelectNothingATouchStopsTheGlideAndTheSlotMachineOpens()
    {
        var selector = Open();
        // A click during a drag and a click on a layer-0 object both leave the selection
        // unchanged. A potential-drag event stops the glide started by the +30 release.
        var click = new PointerEventData { pointerEnter = selector.transform.GetChild(2).gameObject, dragging = true };
        selector.OnPointerClick(click);
        click.dragging = false;
        click.pointerEnter.layer = 0;
        selector.OnPointerClick(click);
        Assert.Equal("Blue car", selector.Selection.name);

        selector.OnEndDrag(new PointerEventData { delta = new Vector2(30, 0) });
        selector.OnInitializePotentialDrag(null);
        EngineLoop.Frame();
        Assert.True(Camera.main.transform.position == new Vector3(0, 30, 40));

        // Registers an empty scene so that loading "SlotMachine" succeeds.
        EngineLoop.RegisterScene("SlotMachine", () => { });
        selector.EnterCarSlotMachine();
        Assert.Equal("SlotMachine", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BuyingNeedsMoreMoneyThanThePriceAndConfirmSavesTheCar()
    {
        var selector = Open("Red car");
        // With 80 money, the Red car costs 50 and leaves 30. The reports are one new car and two
        // owned. With 500 money the Tank is still too expensive, so Buy changes nothing.
        GameAchievements.Init(new ScoreDesc { AchievementIDs = new string[0] });
        ScoreManager.Reports.Clear();
        Assert.False(selector.CanLotto);
        selector.Buy();
        Assert.True(selector.SelectionOwned);
        Assert.Equal(30, GameData.Money);
        Assert.Equal("Blue car,Red car", PlayerPrefs.GetString("OwnedCars"));
        Assert.Equal("[newcar, 1] [allcars, 2]", string.Join(" ", ScoreManager.Reports));

        GameData.Money = 500;
        selector.OnPointerClick(new PointerEventData { pointerEnter = selector.transform.GetChild(2).gameObject });
        Assert.False(selector.HaveEnoughMoney);
        selector.Buy();
        Assert.Equal(500, GameData.Money);
        Assert.True(selector.CanLotto);

        selector.Confirm();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal("Tank", PlayerPrefs.GetString("Car"));
    }

    [Fact]
    public void ShopShowsItemsMoneyAndPriceAlsoWhenTheStoreFails()
    {
        foreach (var available in new[] { true, false })
        {
            // Sets every private static field of GamePurchasement to null, so both passes start
            // from the same state.
            foreach (var field in typeof(GamePurchasement).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                field.SetValue(null, null);
            }
            InAppPurchaseManager.Available = available;
            Open();
            var items = Shop().ItemRoot.GetComponentsInChildren<PurchaseItemController>();
            // Restored right after the shop is built. Both passes show the same amounts and
            // prices, and only the failing store logs the error.
            InAppPurchaseManager.Available = true;
            Assert.Equal(available, !Log.Contains("Get Price Info Failed!"));
            Assert.Equal("500 $0.99,3000 $4.99,8000 $9.99", string.Join(",", items.Select(i => i.MoneyText.text + " " + i.PriceText.text)));
        }
    }

    [Fact]
    public void GooglePlayCreditsTheItemOnlyWhenTheStoreSaysPaid()
    {
        Open();
        Shop();
        var list = Buy();
        Assert.Equal(new[] { "WeChat", "Google Play" }, list.optionDataList.options.Select(o => o.text));
        // Option 1 credits nothing unless the store reports the purchase as paid, and then credits
        // 500: 80 becomes 580.
        list.OnItemClick(1);
        Assert.Equal(80, GameData.Money);
        InAppPurchaseManager.NextBuyPaid = true;
        Buy().OnItemClick(1);
        Assert.Equal(580, GameData.Money);
        Assert.EndsWith("Congratulations!: Your purchase was successful.\n", Log);
    }

    [Theory]
    [InlineData(0, "WeChat is not installed.", false)]
    [InlineData(-3, "try again.", false)]
    [InlineData(-1, "server.", true)]
    [InlineData(3, "not support payment.", false)]
    [InlineData(4, "Invalid Product", false)]
    [InlineData(9, "last payment", false)]
    [InlineData(10, "pay through WeChat. Continue?", true)]
    [InlineData(102, "check.", true)]
    public void WeChatShowsEachFailureAfterItsDeclarationAndKeepsSomeOrders(int code, string message, bool kept)
    {
        Open();
        Shop();
        // Code 0 stands for a missing result. Each case must end the log with its message; kept
        // says whether an order stays saved under "BmobPay.Orders".
        PayInWeChat(code == 0 ? null : new BmobPay.PayResult { code = (BmobPay.ErrorCode)code });
        Assert.EndsWith(message + "\n", Log);
        Assert.Equal(kept, PlayerPrefs.GetString("BmobPay.Orders") != "");
    }

    [Fact]
    public void WeChatPaymentsAreCreditedWhenPaidOrOnceConfirmedLater()
    {
        Open();
        Shop();
        PayInWeChat(new BmobPay.PayResult { IsSucceed = true });
        Assert.Equal(580, GameData.Money);
        // 580 comes from one paid order. The failed order is confirmed afterwards and credited
        // once, even over two shop openings, giving 1080. Order "x", saved as "unknown", adds
        // nothing.
        PayInWeChat(new BmobPay.PayResult { code = BmobPay.ErrorCode.PluginDisabled });
        BmobPay.Confirm(BmobPay.LastOrderId);
        BmobPay.SavePaymentInfo("x", "unknown");
        BmobPay.Confirm("x");
        Shop();
        Shop();
        Assert.Equal(1080, GameData.Money);
    }

    [Fact]
    public void AFinishedVideoPays20AndClosesAdsForThreeHours()
    {
        Open();
        var shop = Shop();
        foreach (var result in new[] { ShowResult.Skipped, ShowResult.Failed, ShowResult.Finished })
        {
            // Skipped and Failed rewards pay nothing and leave video enabled. Finished pays 20 (80
            // becomes 100) and disables video for three hours. Moving the last view to 3 h 1 s ago
            // enables it again.
            Assert.True(shop.VideoAdsEnable && GameData.Money == 80);
            Advertisement.NextResult = result;
            shop.ShowRewardedAd();
        }
        Advertisement.NextResult = ShowResult.Failed;
        Assert.Equal(100, GameData.Money);
        Assert.False(shop.VideoAdsEnable);
        Assert.StartsWith("02:59:5", shop.VideoOpenTimeRemains);
        GameData.LastSeeVideo = DateTime.Now.AddHours(-3).AddSeconds(-1);
        Assert.True(shop.VideoAdsEnable);
    }

    [Fact]
    public void AchievementsAreSentOnceSignedInAndIncrementsAddToLoadedProgress()
    {
        // Preloads progress of 3 and 100. Nothing from the signed-out pass is sent or counted:
        // once signed in, "t-steps" reports 3+2=5, then 7. "t-done", already at 100, isn't sent,
        // and "t-new" starts at 1.
        ScoreManager.ReportAchievement("t-steps", 3, null);
        ScoreManager.ReportAchievement("t-done", 100, null);
        ScoreManager.Reports.Clear();
        foreach (var available in new[] { false, true })
        {
            ScoreManager.SignInAvailable = available;
            GameAchievements.Init(new ScoreDesc { AchievementIDs = new[] { "t-steps", "t-done" } });
            GameAchievements.Unlock("newcar");
            GameAchievements.Report("allcars", 3);
            GameAchievements.Increment("t-steps", 2);
            GameAchievements.Increment("t-steps", 2);
            GameAchievements.Increment("t-done");
            GameAchievements.Increment("t-new");
        }
        Assert.Equal("[newcar, 1] [allcars, 3] [t-steps, 5] [t-steps, 7] [t-new, 1]", string.Join(" ", ScoreManager.Reports));
    }
}
