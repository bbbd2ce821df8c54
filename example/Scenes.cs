// The host's part, which Unity's scene and asset files hold in the real game: the prefabs and the
// objects of the "Game" and "CarSelect" scenes, with blank placeholders for art and the values an
// inspector would set. Game logic stays in src/.
using MaterialUI;
using Reign;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Builds everything the two scenes need: the car, shop and count-down resources, and the builder
/// methods that run when "Game" or "CarSelect" is loaded by name.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Each resource path is "Cars/" plus the car name, and the number is its CarInfo.Price: 0,
        // 50 and 500. Only Tank gets a turret.
        EngineLoop.AddResource("Cars/Blue car", Car("Blue car", 0, false));
        EngineLoop.AddResource("Cars/Red car", Car("Red car", 50, false));
        EngineLoop.AddResource("Cars/Tank", Car("Tank", 500, true));
        EngineLoop.AddResource(GamePurchasement.PrefabPath, ShopDialog());
        EngineLoop.AddResource(CountDownDialog.PrefabPath, CountDown());
        EngineLoop.RegisterScene("Game", BuildGame);
        EngineLoop.RegisterScene("CarSelect", BuildCarSelect);
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the child's local position at zero, so it sits
    /// on the parent's origin until it is moved.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// The collider is added before T, so T can find it from its first callback. Trigger defaults
    /// to false, which gives a solid body that collides.
    /// </summary>
    public static T Box<T>(GameObject go, Vector3 size, bool trigger = false) where T : Component
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go.AddComponent<T>();
    }

    static GameObject Car(string name, int price, bool turret)
    {
        // Player cars get the same body as cops and traffic: layer Car, a 1000 kg Rigidbody and a
        // 2 by 1.5 by 4 box. CarUserControl is the component that goes on that box.
        var car = EngineLoop.Prefab(name);
        car.layer = LayerMask.NameToLayer("Car");
        Child(car, "Trail").AddComponent<TrailRenderer>();
        Child(car, "Exhaust").AddComponent<ParticleSystem>();
        car.AddComponent<Rigidbody>().mass = 1000f;
        Box<CarUserControl>(car, new Vector3(2f, 1.5f, 4f));
        car.AddComponent<CharacterStatus>();
        car.AddComponent<CarInfo>().Price = price;
        if (turret)
        {
            var turretObject = Child(car, "Turret");
            var shootPos = Child(turretObject, "Shoot Pos");
            // Shots start 1 unit up and 3 units forward of the turret, in the turret's local
            // space.
            shootPos.transform.localPosition = new Vector3(0f, 1f, 3f);
            // Each turret car gets its own Bullet prefab: a Rigidbody and a 0.3 box that is not a
            // trigger, so HitExplosion's OnCollisionEnter can fire.
            var bullet = EngineLoop.Prefab("Bullet");
            bullet.AddComponent<Rigidbody>();
            Box<HitExplosion>(bullet, Vector3.one * 0.3f);
            var tankTurret = turretObject.AddComponent<TankTurret>();
            tankTurret.carRigidbody = car.GetComponent<Rigidbody>();
            tankTurret.bullet = bullet;
            tankTurret.shootPos = shootPos.transform;
            tankTurret.shootEffect = Child(turretObject, "Flash").AddComponent<ParticleSystem>();
            // Switched off so the muzzle particles do not start by themselves when the car is
            // created.
            tankTurret.shootEffect.playOnAwake = false;
            tankTurret.shootAudio = turretObject.AddComponent<AudioSource>();
        }
        return car;
    }

    /// <summary>
    /// Built like a player car, but with PursuitAI in place of CarUserControl and without CarInfo,
    /// trail or exhaust.
    /// </summary>
    public static GameObject Cop()
    {
        var cop = EngineLoop.Prefab("Police car");
        cop.layer = LayerMask.NameToLayer("Car");
        cop.AddComponent<Rigidbody>().mass = 1000f;
        Box<PursuitAI>(cop, new Vector3(2f, 1.5f, 4f));
        cop.AddComponent<CharacterStatus>();
        return cop;
    }

    static GameObject Placeholder(string name)
    {
        return EngineLoop.Prefab(name);
    }

    static T Pickup<T>(string name) where T : PickupBase
    {
        var pickup = EngineLoop.Prefab(name);
        // A 2 by 2 by 2 trigger: cars pass through it, and it gets trigger events instead of
        // collisions.
        var component = Box<T>(pickup, Vector3.one * 2f, true);
        component.PickupAudio = new AudioClip { name = name + " sound" };
        return component;
    }

    /// <summary>
    /// Order matters here. BuildGame takes element 0 as the city's Money pickup, so the money
    /// pickup must stay first.
    /// </summary>
    public static GameObject[] Pickups()
    {
        var money = Pickup<MoneyPickup>("Money");
        money.Amount = 10;
        var boost = Pickup<BoostPickup>("Boost");
        boost.Smoke = Placeholder("Smoke");
        var bigBan = Pickup<BigBanPickup>("BigBan");
        bigBan.Effect = Placeholder("Explosion");
        bigBan.EffectedObjects = LayerMask.GetMask("Car");
        var flying = Pickup<FlyingPickup>("Flying");
        flying.EffectObjects = LayerMask.GetMask("Player", "Car");
        var changingCar = Pickup<ChangingCarPickup>("ChangingCar");
        // ChangingCar can switch only to the Tank resource, with a Duration of 5.
        changingCar.ChangeableCars = new[] { "Tank" };
        changingCar.Duration = 5f;
        var invincible = Pickup<InvinciblePickup>("Invincible");
        invincible.Effect = Placeholder("Shield");
        var wanted = Pickup<ChangingWantedLevelPickup>("WantedUp");
        return new[] { money.gameObject, boost.gameObject, bigBan.gameObject, flying.gameObject,
            changingCar.gameObject, invincible.gameObject, wanted.gameObject };
    }

    static void BuildGame()
    {
        var police = new GameObject("Police").AddComponent<PoliceManager>();
        police.LevelUpScore = new[] { 100, 300, 600 };

        var city = new GameObject("City") { tag = "Origin" }.AddComponent<VirtualCity>();
        var pickups = Pickups();
        city.Money = pickups[0];
        // Traffic cars get the same box and mass as player cars but no driving component, and they
        // are tagged Car.
        var traffic = EngineLoop.Prefab("Traffic car");
        traffic.tag = "Car";
        traffic.layer = LayerMask.NameToLayer("Car");
        traffic.AddComponent<Rigidbody>().mass = 1000f;
        traffic.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
        city.CarModels.Add(traffic);
        city.Lands1.Add(Placeholder("Houses"));
        city.Lands2.Add(Placeholder("Park"));
        city.Lands3.Add(Placeholder("Blocks"));
        var road = Placeholder("Road");
        Child(road, "Pickup spot").AddComponent<PickupRandomizer>().Possibility = 0.5f;
        city.Roads.Add(road);
        city.RoadIntersection = Placeholder("Intersection");
        // A 12 by 4 by 12 trigger box on a child of the intersection piece.
        Box<TrafficLight>(Child(city.RoadIntersection, "Traffic light"), new Vector3(12f, 4f, 12f), true);

        var main = new GameObject("MainGame").AddComponent<MainGame>();
        main.transform.position = Vector3.up;
        main.City = city;
        main.PoliceOfficer = police;
        main.Pickups = pickups;
        main.AchievementsDesc = new ScoreDesc { AchievementIDs = new[] { "newcar", "allcars" } };

        // The cop is placed 30 units behind the origin along z and 1 up. MaxSpeed 130 is set on
        // this copy only. The name is reset because Instantiate in Unity adds a "(Clone)" suffix.
        var cop = Object.Instantiate(Cop(), new Vector3(0f, 1f, -30f), Quaternion.identity);
        cop.GetComponent<CarController>().MaxSpeed = 130f;
        cop.name = "Police car";

        // The MainCamera tag is what Camera.main looks for.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<KineticFollowTarget>();

        var hud = new GameObject("HUD");
        var indicator = Child(hud, "Busted progress");
        // The indicator is wired to the WantedIndicator and then deactivated, so the scene starts
        // with it hidden.
        hud.AddComponent<WantedIndicator>().Indicator = indicator.AddComponent<ProgressIndicator>();
        indicator.SetActive(false);
    }

    static void BuildCarSelect()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var selector = new GameObject("Car selector").AddComponent<CarSelector>();
        selector.CarLayerMask = LayerMask.GetMask("Car");
        // Only the rotation is set. The camera faces along the negative of the selector's default
        // CameraOffset; for example, an offset of (0, 2, -5) gives a view direction of (0, -2, 5).
        camera.transform.rotation = Quaternion.LookRotation(-selector.CameraOffset);
    }

    static GameObject ShopDialog()
    {
        var dialog = EngineLoop.Prefab("InAppPurchase");
        var shop = dialog.AddComponent<GamePurchasement>();
        // Each item maps a store ID and a price to the in-game money it grants; for example,
        // money_small costs 0.99 and grants 500.
        shop.Items = new[]
        {
            Item("money_small", 0.99m, 500),
            Item("money_medium", 4.99m, 3000),
            Item("money_large", 9.99m, 8000)
        };
        shop.ItemRoot = Child(dialog, "Items").transform;
        var template = Child(dialog, "Item template");
        shop.ItemTemplate = template.AddComponent<PurchaseItemController>();
        shop.ItemTemplate.PriceText = Child(template, "Price").AddComponent<Text>();
        shop.ItemTemplate.MoneyText = Child(template, "Money").AddComponent<Text>();
        // Deactivated so the template object itself stays hidden and inactive.
        template.SetActive(false);
        return dialog;
    }

    static PurchaseItemModel Item(string id, decimal price, int money)
    {
        // ItemID repeats the store ID, and the currency symbol is always "$".
        return new PurchaseItemModel { PurchaseID = new InAppPurchaseID(id, price, "$"), ItemID = id, Money = money };
    }

    static GameObject CountDown()
    {
        var dialog = EngineLoop.Prefab("CountDown");
        var countDown = dialog.AddComponent<CountDownDialog>();
        countDown.progressIndicator = Child(dialog, "Progress").AddComponent<ProgressIndicator>();
        countDown.Button = Child(dialog, "Button").AddComponent<Button>();
        return dialog;
    }
}
