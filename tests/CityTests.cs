/*
 * Exercises the endless city: nine pooled areas sit on a three-by-three grid around a centre that
 * follows the player car. Play starts the Game scene, sets the block size, counts OnGenerated
 * calls and runs one frame. It also fills the shared city and generated fields, so every test
 * calls it first. Parts and Areas find children by their name with "(Clone)" removed. AssertGrid
 * checks that the areas sit exactly on GetAreaCenter for indexes 0 to 8. In these tests the centre
 * moves in steps of twice BlockSize: 200 for the default, and 2000 for a block size of 1000.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CityTests
{
    static string[] Lands = { "", "Houses", "Park", "Blocks" };
    VirtualCity city;
    /// <summary>
    /// Counts OnGenerated calls: 1 after the start frame, 2 once a recentre has finished.
    /// </summary>
    int generated;

    GameObject Player => MainGame.Instance.Player;

    void Play(float blockSize = 100f)
    {
        World.Start("Game");
        city = World.Find<VirtualCity>();
        city.BlockSize = blockSize;
        // The listener is added before the first frame, so the initial build is counted; the start
        // test expects exactly 1.
        city.OnGenerated.AddListener(() => generated++);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Only direct children are examined. With no names every child is returned; otherwise names
    /// are matched after removing the "(Clone)" suffix that instantiation adds.
    /// </summary>
    static List<Transform> Parts(Transform parent, params string[] names)
    {
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => names.Length == 0 || names.Contains(t.name.Replace("(Clone)", ""))).ToList();
    }

    List<Transform> Areas()
    {
        return Parts(city.transform, "Area");
    }

    /// <summary>
    /// The offset is relative to the current centre, so repeated calls keep moving further out. The
    /// one-second run gives the recentre time to finish.
    /// </summary>
    void Drive(float x, float z)
    {
        Player.transform.position = city.Center + new Vector3(x, 1f, z);
        EngineLoop.Run(1f);
    }

    /// <summary>
    /// Both sides are sorted by their string form because the order of areas in the hierarchy isn't
    /// fixed. Positions are compared exactly.
    /// </summary>
    void AssertGrid()
    {
        var expected = Enumerable.Range(0, 9).Select(city.GetAreaCenter).OrderBy(v => v.ToString());
        Assert.Equal(expected, Areas().Select(a => a.localPosition).OrderBy(v => v.ToString()));
    }

    [Fact]
    public void GameSceneStartsWithThePlayerCarAndTheCity()
    {
        Play();
        Assert.Equal(GameData.Car, Player.name);
        Assert.True(Player.CompareTag("Player"));
        Assert.Equal(9, Areas().Count);
        Assert.Equal(1, generated);
    }

    [Fact]
    public void EachAreaHasItsIntersectionRoadsTrafficAndLands()
    {
        Play();
        AssertGrid();
        foreach (var area in Areas())
        {
            Assert.Single(Parts(area, "Intersection"));
            int roads = Parts(area, "Road").Count;
            Assert.Equal(roads, Parts(area, "Traffic car").Count);
            Assert.InRange(Parts(area, Lands).Count, 1, roads);
        }
    }

    [Fact]
    public void LeavingTheMiddleMovesTheCentreOneArea()
    {
        Play();
        var areas = Areas();
        // Collects the children of the back row, at local z -200, before the move, so the test can
        // check later that recycling their area left them alive.
        var far = areas.Where(a => a.localPosition.z < -100f).SelectMany(a => Parts(a)).ToList();
        // z 170 is past the middle area's half-width of 100, so the centre steps one area forward
        // to z 200. After 0.06 s the centre has moved but only one generation is counted; the
        // second is counted by 1.5 s.
        Player.transform.position = new Vector3(0f, 1f, 170f);
        EngineLoop.Run(0.06f);
        Assert.Equal(new Vector3(0f, 0f, 200f), city.Center);
        Assert.Equal(1, generated);
        EngineLoop.Run(1.5f);
        Assert.Equal(2, generated);
        Assert.All(areas, a => Assert.Equal(a.localPosition.z > -200f, (bool)a));
        Assert.All(far, p => Assert.True(p));
        AssertGrid();
    }

    [Fact]
    public void ClearCityReturnsEveryAreaAndItsObjectsToThePools()
    {
        Play();
        Player.transform.position = new Vector3(0f, 1f, 170f);
        EngineLoop.Run(0.3f);
        // Takes one prefab from each pool the areas draw on. Comparing the summed inactive counts
        // before and after ClearCity shows that every area child went back to a pool rather than
        // being destroyed.
        var prefabs = new[] { city.Roads[0], city.Lands1[0], city.Lands2[0], city.Lands3[0], city.CarModels[0], city.RoadIntersection, city.Money };
        var parts = Areas().SelectMany(a => Parts(a)).ToList();
        int inactive = prefabs.Sum(TrashMan.InactiveCount);
        city.ClearCity();
        EngineLoop.Frame();
        Assert.All(parts, p => Assert.True(p && !p.gameObject.activeSelf));
        Assert.Equal(inactive + parts.Count, prefabs.Sum(TrashMan.InactiveCount));
        city.InitializeCity();
        EngineLoop.Run(1f);
        AssertGrid();
    }

    /// <summary>
    /// Horizontal distance from the area centre, ignoring height.
    /// </summary>
    static float Flat(Vector3 p)
    {
        return new Vector2(p.x, p.z).magnitude;
    }

    [Fact]
    public void TrafficDrivesToTheAreaCentreAndStopsAtTheLight()
    {
        Play();
        var cars = Parts(Areas()[0], "Traffic car");
        var from = cars.Select(c => Flat(c.localPosition)).ToList();
        EngineLoop.Frame();
        // In one physics step each car closes in on the centre by CarSpeed times fixedDeltaTime,
        // checked to two decimals.
        Assert.All(cars.Select((c, i) => from[i] - Flat(c.localPosition)), d => Assert.Equal(city.CarSpeed * Time.fixedDeltaTime, d, 2));
        EngineLoop.Run(4f);
        // After 4 s every car is inside radius 9 with its ConstanceSpeed disabled. After a clear
        // and rebuild, some of these same pooled cars come back, and they must move again, by more
        // than 0.1 in one frame.
        Assert.All(cars, c => Assert.True(!c.GetComponent<ConstanceSpeed>().enabled && Flat(c.localPosition) < 9f));
        city.ClearCity();
        EngineLoop.Frame();
        city.InitializeCity();
        var again = Areas().SelectMany(a => Parts(a, "Traffic car")).ToList();
        Assert.Contains(again, cars.Contains);
        from = again.Select(c => Flat(c.localPosition)).ToList();
        EngineLoop.Frame();
        Assert.All(again.Select((c, i) => from[i] - Flat(c.localPosition)), d => Assert.True(d > 0.1f));
    }

    [Fact]
    public void NeighbouringAreasAgreeOnTheRoadBetweenThem()
    {
        Play();
        for (int round = 0; round < 10; round++)
        {
            // The middle area 4 always connects to areas 1 and 7. For each pair a and a+1, and a
            // and a+3, both sides must report the same road. This is checked over ten rebuilds.
            Assert.True(city.HasRoad(4, 1) && city.HasRoad(4, 7));
            for (int a = 0; a < 9; a++)
            {
                Assert.Equal(city.HasRoad(a, a + 1), city.HasRoad(a + 1, a));
                Assert.Equal(city.HasRoad(a, a + 3), city.HasRoad(a + 3, a));
            }
            city.ClearCity();
            city.InitializeCity();
        }
    }

    /// <summary>
    /// Maps k mod 4 to the centre of a quarter of a 200-wide area, clockwise from above: 0 →
    /// (-50,50), 1 → (50,50), 2 → (50,-50), 3 → (-50,-50).
    /// </summary>
    static Vector3 Quarter(int k)
    {
        return new Vector3(k % 4 == 0 || k % 4 == 3 ? -50f : 50f, 0f, k % 4 < 2 ? 50f : -50f);
    }

    [Fact]
    public void EachLandFillsTheQuartersUpToTheNextRoad()
    {
        Play();
        for (int round = 0; round < 5; round++)
        {
            foreach (var area in Areas())
            {
                // Each road gets a side index: 0 for west (x < 0), 1 for north, 2 for east, 3 for
                // south. So road k separates quarter k-1 from quarter k.
                var roads = Parts(area, "Road").Select(r => r.localPosition).Select(p => Mathf.Abs(p.x) > 1f ? (p.x < 0f ? 0 : 2) : (p.z > 0f ? 1 : 3)).OrderBy(i => i);
                var starts = new List<int>();
                foreach (var land in Parts(area, Lands))
                {
                    // The land's yaw gives its first quarter; for example, 270° gives 3.
                    int start = Mathf.RoundToInt(land.localEulerAngles.y / 90f) % 4;
                    int quarters = Enumerable.Range(1, 4).First(n => roads.Contains((start + n) % 4));
                    Assert.Equal(Lands[quarters] + "(Clone)", land.name);
                    Assert.Equal(quarters == 2 ? (Quarter(start) + Quarter(start + 1)) / 2f : Quarter(start + quarters / 2), land.localPosition);
                    starts.Add(start);
                }
                // Each land starts right after a road, so the sorted starts equal the sorted road
                // sides.
                Assert.Equal(roads, starts.OrderBy(i => i));
            }
            city.ClearCity();
            EngineLoop.Frame();
            city.InitializeCity();
        }
    }

    [Fact]
    public void TheCityMovesToTheAreaThePlayerIsIn()
    {
        Play();
        // (70,140) lies in the area centred at (0,200). Driving to (-160,-160) from there ends at
        // (-160,40), which lies in the area centred at (-200,0).
        Player.transform.position = new Vector3(70f, 1f, 140f);
        EngineLoop.Run(0.2f);
        Assert.Equal(new Vector3(0f, 0f, 200f), city.Center);
        Drive(-160f, -160f);
        Assert.Equal(new Vector3(-200f, 0f, 0f), city.Center);
        AssertGrid();
    }

    [Fact]
    public void PastFiveThousandEverythingButOriginShiftsBack()
    {
        // With block size 1000, each 1700 drive crosses into the next area, 2000 ahead, so three
        // drives reach 6000. On the fourth drive everything except the "Origin"-tagged object,
        // including live particles, shifts back by 8000: 6500 becomes -1500, and the centre
        // becomes zero.
        Play(1000f);
        for (int i = 0; i < 3; i++)
        {
            Drive(0f, 1700f);
        }
        Assert.Equal(new Vector3(0f, 0f, 6000f), city.Center);
        var marker = new GameObject("Marker").transform;
        var origin = new GameObject("Sun") { tag = "Origin" }.transform;
        origin.position = marker.position = new Vector3(3f, 0f, 6500f);
        var exhaust = Player.GetComponentInChildren<ParticleSystem>();
        exhaust.SetParticles(new[] { new ParticleSystem.Particle { position = marker.position } }, 1);
        Drive(0f, 1700f);
        Assert.Equal(Vector3.zero, city.Center);
        Assert.Equal(new Vector3(3f, 0f, 6500f), origin.position);
        Assert.Equal(new Vector3(3f, 0f, -1500f), marker.position);
        var particles = new ParticleSystem.Particle[1];
        Assert.Equal(1, exhaust.GetParticles(particles));
        Assert.Equal(marker.position, particles[0].position);
        AssertGrid();
    }
}
