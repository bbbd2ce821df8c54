/*
 * Checks that GameData values survive a restart through EngineLoop.Start, and that the
 * collected-all flag counts distinct owned cars. A fresh start has 80 money and only "Blue car".
 * The date is written under one culture and read back under another, so its stored form must not
 * depend on CultureInfo.CurrentCulture. The test restores the original culture at the end.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class GameDataTests
{
    [Fact]
    public void SavedDataIsReadBackWhenTheGameStartsAgain()
    {
        World.Start();
        Assert.Equal(80, GameData.Money);
        Assert.Equal("Blue car", GameData.Car);
        Assert.Equal(new[] { "Blue car" }, GameData.OwnedCars);

        var watched = new DateTime(2026, 12, 1, 10, 0, 0);
        GameData.Money = 125;
        GameData.AddCar("Red car");
        // Adding the same car twice keeps a single entry.
        GameData.AddCar("Red car");
        GameData.Car = "Red car";
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        GameData.LastSeeVideo = watched;

        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        EngineLoop.Start();
        Assert.Equal(125, GameData.Money);
        Assert.Equal("Red car", GameData.Car);
        Assert.Equal(new[] { "Blue car", "Red car" }, GameData.OwnedCars);
        Assert.Equal(watched, GameData.LastSeeVideo);
        CultureInfo.CurrentCulture = culture;
    }

    [Fact]
    public void AllCarsAreCollectedFromSixtyThreeOwned()
    {
        World.Start();
        // Together with the starting car, "Car 2" through "Car 62" make 62 distinct cars. A
        // duplicate doesn't count, and "Car 63" makes 63, which sets the flag.
        for (int i = 2; i < 63; i++)
        {
            GameData.AddCar("Car " + i);
        }
        Assert.False(GameData.CollectedAllCars);
        GameData.AddCar("Car 2");
        Assert.False(GameData.CollectedAllCars);
        GameData.AddCar("Car 63");
        Assert.True(GameData.CollectedAllCars);
    }
}
