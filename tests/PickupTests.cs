/*
 * Checks pickups and spells on the player car. Game starts the Game scene and runs one frame, so
 * the player exists. Spawn<T> takes MainGame.Instance.Pickups[i] from the TrashMan pool at the
 * player's position. The types the tests request show index 0 money, 1 boost, 2 BigBan, 3 flying,
 * 4 changing car, 5 invincible and 6 wanted level. Car builds a bare box Rigidbody on the "Car"
 * layer with a CharacterStatus, as a plain target. Single asserts that exactly one GameObject has
 * the given name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

public class PickupTests
{
    static Transform Player()
    {
        return MainGame.Instance.Player.transform;
    }

    static Rigidbody Game()
    {
        World.Start("Game");
        EngineLoop.Frame();
        return Player().GetComponent<Rigidbody>();
    }

    static T Spawn<T>(int i)
    {
        return TrashMan.spawn(MainGame.Instance.Pickups[i], Player().position).GetComponent<T>();
    }

    static CharacterStatus Car(Vector3 at)
    {
        var car = Scenes.Box<Rigidbody>(new GameObject { layer = LayerMask.NameToLayer("Car") }, Vector3.one);
        car.transform.position = at;
        return car.gameObject.AddComponent<CharacterStatus>();
    }

    static Vector3 V(Component c)
    {
        return c.GetComponent<Rigidbody>().velocity;
    }

    static GameObject Single(string name)
    {
        return Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == name);
    }

    [Fact]
    public void OnlyThePlayerCollectsMoneyWithItsSoundAndItIsPooled()
    {
        Game();
        // Money moved onto the cop pays nothing. The one at the player plays its sound and returns
        // to the pool, since the next spawn hands back the same instance. After a restart the
        // saved money is 80 + 10 = 90.
        Spawn<Transform>(0).position = World.Find<PursuitAI>().transform.position;
        EngineLoop.Frame();
        var money = Spawn<MoneyPickup>(0);
        EngineLoop.Frame();
        var audio = World.Find<AudioSource>();
        Assert.True(audio.isPlaying && audio.clip == money.PickupAudio);
        Assert.Same(money, Spawn<MoneyPickup>(0));
        EngineLoop.Start();
        Assert.Equal(90, GameData.Money);
    }

    /// <summary>
    /// After 0.1 s exactly one smoke instance rides on the body. After 0.2 s more, the forward
    /// speed has risen and the smoke, whose duration is 0.2, is inactive.
    /// </summary>
    static void Push(Rigidbody body)
    {
        EngineLoop.Run(0.1f);
        var smoke = Single("Smoke(Clone)");
        float speed = body.velocity.z;
        Assert.Same(body.transform, smoke.transform.parent);
        EngineLoop.Run(0.2f);
        Assert.True(body.velocity.z > speed && !smoke.activeSelf);
    }

    [Fact]
    public void BoostAndSmokeSpellPushThePlayerWithSmokeForDuration()
    {
        var body = Game();
        // The controller is disabled so that only the effect changes the velocity.
        body.GetComponent<CarController>().enabled = false;
        var boost = Spawn<BoostPickup>(1);
        boost.Duration = 0.2f;
        Push(body);
        var spell = new GameObject().AddComponent<SmokeSpell>();
        spell.Smoke = boost.Smoke;
        spell.Duration = 0.2f;
        spell.Cooldown = 0.4f;
        spell.CooldownMask = spell.gameObject.AddComponent<Image>();
        spell.Launch();
        // The second Launch still leaves a single smoke (checked inside Push).
        spell.Launch();
        Push(body);
    }

    [Fact]
    public void BigBanAndFlyingHitWhatIsWithinTheirRadius()
    {
        Game();
        var cop = World.Find<PursuitAI>().GetComponent<CharacterStatus>();
        // The cop is 8 behind and the other car 14 behind. The blast disables only the cop, and
        // spares the player. The flying pickup throws both player and cop up and the cop backward,
        // and its explosion effect stays active for 4.9 s and is gone by 5.1 s.
        cop.transform.position = Vector3.back * 8f;
        var far = Car(Vector3.back * 14f);
        Spawn<BigBanPickup>(2);
        EngineLoop.Frame();
        Assert.True(!cop.Functional && far.Functional && Player().GetComponent<CharacterStatus>().Functional);
        Spawn<FlyingPickup>(3);
        EngineLoop.Frame();
        Assert.True(V(Player()).y > 0f && V(cop).y > 0f && V(cop).z < 0f);
        var effect = Single("Explosion(Clone)");
        EngineLoop.Run(4.9f);
        Assert.True(effect.activeSelf);
        EngineLoop.Run(0.2f);
        Assert.False(effect.activeSelf);
    }

    [Fact]
    public void ForceSpellThrowsNearCarsUpAndAwayOncePerCooldown()
    {
        var player = Game().transform;
        var near = Car(Vector3.right * 6f);
        var spell = new GameObject().AddComponent<ForceSpell>();
        // Reset gives the spell its defaults before the cooldown is set to 1. The car 6 units to
        // the right is thrown up and to +x.
        spell.Reset();
        spell.Cooldown = 1f;
        var mask = spell.CooldownMask = spell.gameObject.AddComponent<Image>();
        spell.Launch();
        float up = V(player).y;
        Assert.True(up > 0f && V(near).y > 0f && V(near).x > 0f && mask.fillAmount == 1f);
        EngineLoop.Run(0.5f);
        // Half the cooldown has passed, so the mask fill is about 0.5. A Launch now leaves the
        // player's upward speed unchanged, and by 1.1 s the fill is 0.
        Assert.InRange(mask.fillAmount, 0.45f, 0.55f);
        spell.Launch();
        Assert.Equal(up, V(player).y);
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, mask.fillAmount);
    }

    [Fact]
    public void ChangingCarAndInvincibleLastTheirDuration()
    {
        var old = Game();
        Spawn<ChangingCarPickup>(4).Duration = 0.5f;
        EngineLoop.Frame();
        var tank = Player();
        // The tank takes over the old car's position and velocity. The invincible effect adds the
        // component and a shield child for 0.3 s, so both are gone by 0.4 s, while the tank
        // remains the player until its 0.5 s runs out.
        Assert.True(tank.name == "Tank" && tank.position == old.position && V(tank) == old.velocity);
        Spawn<InvinciblePickup>(5).Duration = 0.3f;
        EngineLoop.Frame();
        var shield = tank.Find("Shield(Clone)").gameObject;
        Assert.True(tank.GetComponent<Invincible>() && shield.activeSelf);
        EngineLoop.Run(0.4f);
        Assert.False(tank.GetComponent<Invincible>() || shield.activeSelf);
        Assert.Same(tank, Player());
        EngineLoop.Run(0.3f);
        Assert.Equal(GameData.Car, Player().name);
    }

    [Fact]
    public void WantedLevelPickupStaysWithinTheLevels()
    {
        Game();
        var levels = "";
        foreach (int delta in new[] { -1, 2, 1 })
        {
            Spawn<ChangingWantedLevelPickup>(6).LevelDelta = delta;
            EngineLoop.Frame();
            levels += MainGame.Instance.PoliceOfficer.WantedLevel;
        }
        // The deltas -1, +2 and +1 give levels 1, 3 and 3, so the last step is held at 3.
        Assert.Equal("133", levels);
    }

    [Fact]
    public void PickupRandomizerSpawnsOneRandomPickupEachTimeItIsEnabled()
    {
        Game();
        var spot = new GameObject().AddComponent<PickupRandomizer>();
        spot.transform.position = Vector3.left * 20f;
        var kinds = "";
        PickupBase last = null;
        // Each re-enable with Possibility 1 adds exactly one pickup as a child at the spot's
        // position; with 0 it adds none. Six spawns must show more than two kinds.
        for (int i = 0; i < 7; i++)
        {
            spot.Possibility = i < 6 ? 1f : 0f;
            spot.gameObject.SetActive(false);
            spot.gameObject.SetActive(true);
            EngineLoop.Frame();
            var pickups = spot.GetComponentsInChildren<PickupBase>();
            Assert.Equal(i < 6 ? 1 : 0, pickups.Length);
            Assert.All(pickups, p => Assert.Equal(spot.transform.position, p.transform.position));
            kinds += string.Concat(pickups.Select(p => p.name + ","));
            last = pickups.FirstOrDefault() ?? last;
        }
        Assert.True(kinds.Split(',').Distinct().Count() > 2);
        // The final disable returned the last pickup to the pool, so spawning its prefab elsewhere
        // returns that same object. Toggling the spot again leaves it active there.
        var prefab = MainGame.Instance.Pickups.First(p => p.name + "(Clone)" == last.name);
        Assert.Same(last.gameObject, TrashMan.spawn(prefab, Vector3.right * 20f));
        spot.gameObject.SetActive(false);
        spot.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.True(last.gameObject.activeSelf);
    }

    [Fact]
    public void TimeSlowerScrapsUpToTwentyNearCarsOneByOneInSlowMotion()
    {
        Game();
        var spell = new GameObject().AddComponent<TimeSlower>();
        spell.Effect = EngineLoop.Prefab("Slow effect");
        spell.Duration = 0.4f;
        spell.CooldownMask = spell.gameObject.AddComponent<Image>();
        // 21 cars stand 2 apart in x, from 4 to 16, in rows at z -3, 0 and 3, and car 21 is moved
        // out to x 25. The double Launch halves timeScale. Part of the cars are scrapped by 2.16 s
        // and exactly 20 by 2.96 s, after which the far car is intact and timeScale is back to 1.
        var cars = Enumerable.Range(0, 22).Select(i => Car(new Vector3(4 + i % 7 * 2, 1f, i / 7 * 3 - 3))).ToList();
        cars[21].transform.position = Vector3.right * 25f;
        spell.Launch();
        spell.Launch();
        Assert.Equal(0.5f, Time.timeScale);
        EngineLoop.Run(2.16f);
        Assert.InRange(cars.Count(c => !c.Functional), 2, 19);
        EngineLoop.Run(0.8f);
        Assert.Equal(20, cars.Count(c => !c.Functional));
        Assert.True(cars[21].Functional && Time.timeScale == 1f);
    }

    [Fact]
    public void DestroyableBlowsUpPushesNearCarsAndIsRebornLater()
    {
        var at = Game().position + Vector3.right * 3f;
        var crate = new GameObject();
        crate.transform.position = at;
        var model = crate.AddComponent<Renderer>();
        var d = Scenes.Box<Destroyable>(crate, Vector3.one * 2f, true);
        d.DestroyEffect = EngineLoop.Prefab("Debris");
        d.DestroyAudio = crate.AddComponent<AudioSource>();
        d.ExplosionForce = d.ExplosionRadius = 10f;
        d.ExplosionDelay = 0.1f;
        d.Rebirth = true;
        d.RebirthTime = 0.3f;
        // A car overlapping the crate breaks it at once: debris, sound, hidden model, and no push
        // yet. After the 0.1 s delay the car is thrown up, after 0.3 s more the model returns, and
        // a new car breaks it again.
        var car = Car(at);
        EngineLoop.Frame();
        Assert.Equal(at, Single("Debris(Clone)").transform.position);
        Assert.True(d.DestroyAudio.isPlaying && !model.enabled && V(car) == Vector3.zero);
        EngineLoop.Run(0.12f);
        Assert.True(V(car).y > 0f);
        EngineLoop.Run(0.2f);
        Assert.True(model.enabled);
        Car(at);
        EngineLoop.Frame();
        Assert.False(model.enabled);
    }

    [Fact]
    public void WaterDrownsAndSplashesAfterburnerPushesAway()
    {
        Game();
        var burner = Scenes.Box<AfterburnerPhysicsForce>(new GameObject(), new Vector3(10f, 10f, 20f), true);
        burner.transform.position = Vector3.right * 50f;
        // The near car, 3 units forward, is pushed forward harder than the far car, 8 units back,
        // is pushed backward.
        var near = Car(burner.transform.position + Vector3.forward * 3f);
        var far = Car(burner.transform.position + Vector3.back * 8f);
        var water = new GameObject();
        water.transform.position = new Vector3(0f, 1f, -50f);
        // The water box spans z -60 to -40. The reversed cop and the car next to it are both
        // disabled on the first frame, and the splash appears at z -40.
        Scenes.Box<WaterKiller>(water, new Vector3(20f, 4f, 20f), true).DropEffect = EngineLoop.Prefab("Splash");
        var cop = World.Find<PursuitAI>();
        cop.transform.position = new Vector3(0f, 1f, -38.5f);
        cop.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        var away = Car(new Vector3(5f, 1f, -39.7f));
        EngineLoop.Frame();
        Assert.False(cop.GetComponent<CharacterStatus>().Functional || away.Functional);
        Assert.Equal(-40f, Single("Splash(Clone)").transform.position.z, 2);
        EngineLoop.Frame();
        Assert.True(V(near).z > -V(far).z && V(far).z < 0f);
    }
}
