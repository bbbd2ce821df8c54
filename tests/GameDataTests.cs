using System;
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
        GameData.AddCar("Red car");
        GameData.Car = "Red car";
        GameData.LastSeeVideo = watched;

        EngineLoop.Start();
        Assert.Equal(125, GameData.Money);
        Assert.Equal("Red car", GameData.Car);
        Assert.Equal(new[] { "Blue car", "Red car" }, GameData.OwnedCars);
        Assert.Equal(watched, GameData.LastSeeVideo);
    }
}
