/*
 * xUnit tests drive game and UI components through a simulated engine loop: each test starts the
 * world, builds objects, advances time with Frame or Run, and then asserts positions, angles,
 * visible state or the events recorded in log. Player and Tps prepare a kinematic player and a
 * follow camera whose damping fields are set by reflection. On wires a UnityEvent that appends a
 * letter to log, so the order of the letters is the order in which the events fired. xUnit makes a
 * new instance for each test, so log starts empty every time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static UnityEngine.EngineLoop;

public class WidgetTests
{
    string log = "";

    static Transform Player()
    {
        World.Start();
        // MainGame is disabled as soon as it is added, so its own Update never runs during the
        // test.
        new GameObject().AddComponent<MainGame>().enabled = false;
        // A kinematic rigidbody stops physics from moving the player, so only the test changes its
        // position and rotation.
        MainGame.Instance.Player.GetComponent<Rigidbody>().isKinematic = true;
        return MainGame.Instance.Player.transform;
    }

    static Transform Tps(out Transform p)
    {
        p = Player();
        var cam = new GameObject().AddComponent<TPSFollow>();
        foreach (var f in new[] { "rotationDamping", "heightDamping" })
        {
            // Both damping fields are private, so they are set by reflection to 2 before the first
            // Frame gives the camera its starting pose.
            cam.GetType().GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cam, 2f);
        }
        Frame();
        return cam.transform;
    }

    /// <summary>
    /// Returns the absolute shortest yaw difference in degrees: yaws of 350 and 10 give DeltaAngle
    /// 20.
    /// </summary>
    static float Gap(Transform cam, Transform p) => Mathf.Abs(Mathf.DeltaAngle(cam.eulerAngles.y, p.eulerAngles.y));

    /// <summary>
    /// The new() constraint lets one helper build any UnityEvent subclass whose listener appends
    /// text to log.
    /// </summary>
    T On<T>(string text) where T : UnityEvent, new()
    {
        var e = new T();
        e.AddListener(() => log += text);
        return e;
    }

    [Fact]
    public void TpsCameraFollowsWideTurnAtOnce()
    {
        var cam = Tps(out var p);
        p.rotation = Quaternion.Euler(0f, 90f, 0f);
        Frame();
        Assert.Equal(3.6f, cam.eulerAngles.y, 2);
        // The expected position sits 10 units behind the player along the camera's own yaw, at a
        // fixed height, and Unity's Vector3 == compares with a small tolerance.
        var back = p.position - Quaternion.Euler(0f, cam.eulerAngles.y, 0f) * Vector3.forward * 10f;
        back.y = 0.392f;
        Assert.True(cam.position == back);
        Assert.True(cam.forward == -cam.position.normalized);
        Run(5f);
        Assert.True(Gap(cam, p) < 0.1f);
        // After the car switch, the camera must follow the new player object to z 50 within 0.04
        // seconds.
        MainGame.Instance.SwitchCar("Red car");
        MainGame.Instance.Player.transform.position = Vector3.forward * 50f;
        Run(0.04f);
        Assert.Equal(50f, cam.position.z, 1);
    }

    [Fact]
    public void TpsCameraHoldsSmallTurnThenCatchesUp()
    {
        var cam = Tps(out var p);
        p.rotation = Quaternion.Euler(0f, 20f, 0f);
        // After 1.9 seconds the 20-degree turn has not moved the camera at all, but 5 more seconds
        // close the gap.
        Run(1.9f);
        Assert.Equal(20f, Gap(cam, p), 3);
        Run(5f);
        Assert.True(Gap(cam, p) < 0.1f);
        p.rotation = Quaternion.Euler(0f, 30f, 0f);
        Frame();
        // One frame after a further 10-degree turn, the gap is still about 10.
        Assert.Equal(10f, Gap(cam, p), 1);
    }

    [Fact]
    public void KineticCameraEasesToSpeedDistance()
    {
        var p = Player();
        var cam = new GameObject().AddComponent<KineticFollowTarget>().transform;
        var dir = new Vector3(50f, 60f, -36f).normalized;
        Frame();
        // The start offset is 40 units along a fixed direction, with the camera looking back at
        // the player.
        Assert.True(cam.position == p.position + dir * 40f);
        Assert.True(cam.forward == -dir);
        p.GetComponent<Rigidbody>().velocity = Vector3.forward * 15f;
        Frame();
        // A speed of 15 stretches the distance from 40 to 40.4 after one frame.
        Assert.True(cam.position == p.position + dir * 40.4f);
    }

    [Fact]
    public void IconsShowClampedValue()
    {
        World.Start();
        var icons = new GameObject().AddComponent<IconProgressIndicator>();
        icons.Template = Prefab("Icon");
        icons.MaxValue = 4;
        icons.Value = 2;
        Frame();
        // The string has one character for the root and one for each child, inactive ones
        // included, so 4 icons give five characters and Value 2 gives 11100.
        string Shown() => string.Concat(icons.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject.activeSelf ? 1 : 0));
        Assert.Equal("11100", Shown());
        icons.Value = 9;
        Assert.Equal("11111", Shown());
        // Value 9 clamps to all four icons and -3 clamps to none.
        icons.Value = -3;
        Assert.Equal("10000", Shown());
    }

    [Fact]
    public void KeyBindingRaisesDownPressedUp()
    {
        World.Start();
        var key = new GameObject().AddComponent<HardwareKeyBinding>();
        key.Key = KeyCode.Space;
        key.KeyDown = On<HardwareKeyBinding.KeyEvent>("D");
        key.KeyPressed = On<HardwareKeyBinding.KeyEvent>("P");
        key.KeyUp = On<HardwareKeyBinding.KeyEvent>("U");
        Input.SetKey(KeyCode.Space, true);
        Run(0.06f);
        Input.SetKey(KeyCode.Space, false);
        Run(0.04f);
        // Holding the key for 0.06 seconds gives one D and two P, and releasing it gives U.
        Assert.Equal("DPPU", log);
    }

    [Fact]
    public void CountDownTimesOutUnlessHidden()
    {
        World.Start();
        var d = DialogManager.CreateCustomDialog<CountDownDialog>(CountDownDialog.PrefabPath);
        d.TimeOut = On<CountDownDialog.DialogEvent>("T");
        d.ButtonClick = On<CountDownDialog.DialogEvent>("C");
        d.Initialize(null, null, null, 1f, true, () => log += "A");
        d.Show();
        d.Button.onClick.Invoke();
        Run(0.5f);
        Assert.Equal(0.5f, d.progressIndicator.currentProgress, 2);
        Run(0.6f);
        Assert.False(d.isShown);
        d.Show();
        Run(0.5f);
        d.Hide();
        Run(1f);
        // C is the click and A is the callback, which comes before the first timeout's T; hiding
        // the second showing before its second passes adds no letter.
        Assert.Equal("CAT", log);
    }

    [Fact]
    public void ShareHidesElementsForShot()
    {
        World.Start();
        var hud = new GameObject();
        var share = new GameObject().AddComponent<ShareGame>();
        share.DisableElements = new[] { hud };
        var file = Path.Combine(Application.persistentDataPath, Application.productName + "_shareimage");
        share.Share();
        // Share hides the elements at once, and the file is not yet written.
        Assert.False(hud.activeSelf || File.Exists(file));
        Frame();
        Assert.True(hud.activeSelf);
        Assert.True(File.Exists(file));
        Quit();
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void QualityAdjusterDisablesTiltShift()
    {
        World.Start();
        // Log messages are captured so the test can check that the adjuster printed the processor
        // count.
        Application.LogCallback record = (text, _, _) => log += text;
        Application.logMessageReceived += record;
        QualitySettings.SetQualityLevel(2);
        var tilt = new GameObject().AddComponent<TiltShift>();
        tilt.gameObject.AddComponent<ImageEffectQualityAdjuster>();
        Frame();
        Application.logMessageReceived -= record;
        Assert.Contains("Processor Count: " + SystemInfo.processorCount, log);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.False(tilt.enabled);
    }

    [Fact]
    public void PoolsReuseReleasedItemsCleared()
    {
        var a = new[] { 1, 2 };
        ArrayPool<int>.Release(a);
        // Release zeroes the array, and Get(1) returns that same length-2 array because it is
        // large enough.
        Assert.Same(a, ArrayPool<int>.Get(1));
        Assert.Equal(new int[2], a);
        ArrayPool<int>.Release(new int[2]);
        // A length-2 array cannot serve Get(5), so a length-5 array comes back.
        Assert.Equal(5, ArrayPool<int>.Get(5).Length);
        var l = new List<int> { 1 };
        ListPool<int>.Release(l);
        Assert.Same(l, ListPool<int>.Get(4));
        Assert.Empty(l);
        // With Finalizer set to Clear, the released list comes back empty.
        ObjectPool<List<int>>.Finalizer = x => x.Clear();
        l.Add(1);
        ObjectPool<List<int>>.Release(l);
        Assert.Same(l, ObjectPool<List<int>>.Get());
        Assert.Empty(l);
    }
}
