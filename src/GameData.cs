/*
 * Keeps the player's car, high score, money, owned cars and last video time in static fields
 * backed by PlayerPrefs. InitValue loads them once automatically at startup. Each setter and
 * AddCar writes through to PlayerPrefs immediately. Owned cars are stored as one comma-joined
 * string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using UnityEngine;

public class GameData
{
    public const float CooldownHours = 3;

    static string car;
    static int highScore;
    static int money;
    static List<string> ownedCars;
    static DateTime lastSeeVideo;

    [RuntimeInitializeOnLoadMethod]
    static void InitValue()
    {
        // On a first run the defaults are the car "Blue car", 0 high score, 80 money, and an owned
        // list holding only that car.
        car = PlayerPrefs.GetString("Car", "Blue car");
        highScore = PlayerPrefs.GetInt("HighScore", 0);
        money = PlayerPrefs.GetInt("Money", 80);
        // The list is split on commas, so a car name containing a comma would load as two entries.
        ownedCars = new List<string>(
                    PlayerPrefs.GetString("OwnedCars", "Blue car")
                    .Split(','));
        lastSeeVideo = PlayerPrefs.HasKey("LastSeeVideo")
                    ? DateTime.Parse(PlayerPrefs.GetString("LastSeeVideo"), CultureInfo.InvariantCulture)
                    : DateTime.MinValue;
    }

    /// <summary>
    /// 当前使用的车的名称
    /// </summary>
    public static string Car
    {
        get { return car; }
        set
        {
            car = value;
            PlayerPrefs.SetString("Car", value);
        }
    }

    /// <summary>
    /// 历史最高分
    /// </summary>
    public static int HighScore
    {
        get { return highScore; }
        set
        {
            highScore = value;
            PlayerPrefs.SetInt("HighScore", value);
        }
    }

    /// <summary>
    /// 游戏中的金钱
    /// </summary>
    public static int Money
    {
        get { return money; }
        set
        {
            money = value;
            PlayerPrefs.SetInt("Money", value);
        }
    }

    /// <summary>
    /// 添加可用的车
    /// </summary>
    public static void AddCar(string name)
    {
        // Names already owned are ignored, so each name appears at most once.
        if (Own(name)) return;// 不会发生的逻辑错误

        ownedCars.Add(name);
        // The whole list is rewritten on every add: ["Blue car", "Red car"] is stored as "Blue
        // car,Red car".
        PlayerPrefs.SetString("OwnedCars", string.Join(",", ownedCars.ToArray()));
    }
    /// <summary>
    /// 是否已用有此车
    /// </summary>
    public static bool Own(string car)
    {
        return ownedCars.Contains(car);
    }

    /// <summary>
    /// 已拥有的所有车
    /// </summary>
    public static ReadOnlyCollection<string> OwnedCars
    {
        // Returns a read-only view of the live list, so later additions show through it.
        get { return ownedCars.AsReadOnly(); }
    }
    public static int OwnedCarsCount { get { return ownedCars.Count; } }

    public static bool CollectedAllCars
    {
        get
        {
            return ownedCars.Count >= 63;
        }
    }

    /// <summary>
    /// 是否可以观看广告（防止SDK问题，手动限制3小时一次）
    /// </summary>
    public static bool VideoAdsEnable
    {
        get
        {
            // True once more than 3 hours have passed since the last video. With no saved time,
            // lastSeeVideo is MinValue, so ads are available.
            return DateTime.Now - lastSeeVideo.AddHours(CooldownHours) > TimeSpan.Zero;
        }
    }

    public static string VideoOpenTimeRemains
    {
        get
        {
            // Formats the time left as hh:mm:ss: 1 h 5 min 9 s left gives "01:05:09".
            var remains = lastSeeVideo.AddHours(CooldownHours) - DateTime.Now;
            return string.Format("{0:00}:{1:00}:{2:00}"
                , remains.Hours, remains.Minutes, remains.Seconds);
        }
    }

    public static DateTime LastSeeVideo
    {
        get { return lastSeeVideo; }
        set
        {
            lastSeeVideo = value;
            // Stored and read back in the invariant culture, so a change of device language keeps it.
            PlayerPrefs.SetString("LastSeeVideo", value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
