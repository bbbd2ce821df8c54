/*
 * Checks how the player's and cops' CarController input responds to touches, obstacles, pursuit
 * and turrets. It reads the private fields m_Footbrake, m_Handbrake and m_Steering through
 * reflection to see what each controller was fed. Put moves a component and, by default, makes its
 * Rigidbody kinematic, so the car holds still unless hold is false. Wall builds a bare 4×4×1 box
 * collider. While steps frames until the footbrake state changes, so a test can time a reversal.
 * Every scene starts through World.Start("Game"), with the player taken from MainGame.Instance.
 */
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

public class DrivingTests
{
    /// <summary>
    /// The field must exist and hold a float. Otherwise GetField returns null, or the unboxing cast
    /// throws.
    /// </summary>
    static float In(Component car, string field)
    {
        return (float)typeof(CarController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(car.GetComponent<CarController>());
    }

    static float Speed(Component car)
    {
        return car.GetComponent<CarController>().CurrentSpeed;
    }

    static T Put<T>(T c, float x, float y, float z, bool hold = true) where T : Component
    {
        c.transform.position = new Vector3(x, y, z);
        c.GetComponent<Rigidbody>().isKinematic = hold;
        return c;
    }

    static CharacterStatus Cop(float x, float y, float z)
    {
        return Put(Object.Instantiate(Scenes.Cop()).transform, x, y, z).GetComponent<CharacterStatus>();
    }

    static GameObject Wall(float x, float y, float z, string tag = "Untagged")
    {
        var wall = new GameObject { tag = tag }.AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(x, y, z);
        wall.size = new Vector3(4, 4, 1);
        return wall.gameObject;
    }

    /// <summary>
    /// With reversing false, this waits until the footbrake becomes positive; with true, it waits
    /// until the footbrake drops back to zero. Time.time &lt; 6 bounds the wait.
    /// </summary>
    static void While(Component car, bool reversing)
    {
        while (In(car, "m_Footbrake") > 0 == reversing && Time.time < 6)
        {
            EngineLoop.Frame();
        }
    }

    static Transform Game()
    {
        World.Start("Game");
        return MainGame.Instance.Player.transform;
    }

    static TankTurret Tank()
    {
        Game();
        MainGame.Instance.SwitchCar("Tank");
        Put(MainGame.Instance.Player.transform, 0, 50, 0);
        return World.Find<TankTurret>();
    }

    [Fact]
    public void PlayerDrivesAheadSteersToTheTouchedSideAndBrakesWithTwoTouches()
    {
        var car = Game();
        EngineLoop.Run(0.3f);
        // After 0.3 s the car runs at 5.5 to 6.1. A touch at the left edge turns it left, one at
        // the right edge turns it right, and two touches cut the speed by more than 2 within 0.1
        // s.
        Assert.InRange(Speed(car), 5.5f, 6.1f);
        Input.SetTouches(Vector2.zero);
        EngineLoop.Run(0.2f);
        Assert.True(car.forward.x < 0);
        Input.SetTouches(new Vector2(Screen.width, 0));
        EngineLoop.Run(0.4f);
        Assert.True(car.forward.x > 0);
        float speed = Speed(car);
        Input.SetTouches(Vector2.zero, Vector2.zero);
        EngineLoop.Run(0.1f);
        Assert.True(Speed(car) < speed - 2);
    }

    [Fact]
    public void PlayerReversesForOneSecondOnlyWhenHeldByAStaticObstacle()
    {
        var car = Put(Game(), 0, 50, 0, false);
        // The Ground-tagged wall is the floor under the free car. The wall at z 3 has a kinematic
        // Rigidbody, and the wall at z 8 is static.
        Wall(0, 47.25f, 0, "Ground");
        var body = Wall(0, 50, 3);
        body.AddComponent<Rigidbody>().isKinematic = true;
        Wall(0, 50, 8);
        EngineLoop.Run(1);
        // The car has moved past z 0.4 while pressing on the body wall without backing off. Once
        // that wall is gone it reaches the static wall, and its reverse lasts 1 s ± 0.03.
        Assert.True(car.position.z > 0.4f);
        Object.Destroy(body);
        While(car, false);
        float start = Time.time;
        While(car, true);
        Assert.InRange(Time.time - start, 0.97f, 1.03f);
    }

    [Fact]
    public void HandbrakeRisesPastSafeSpeedOnlyWhileSteering()
    {
        var body = Put(Game(), 0, 50, 0).GetComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, 70);
        EngineLoop.Frame();
        // At 70 with no touch the handbrake is 0; a steering touch raises it to 0.5. At 30 it is 0
        // again.
        Assert.Equal(0, In(body, "m_Handbrake"));
        Input.SetTouches(Vector2.zero);
        EngineLoop.Frame();
        Assert.Equal(0.5f, In(body, "m_Handbrake"), 3);
        body.velocity = new Vector3(0, 0, 30);
        EngineLoop.Frame();
        Assert.Equal(0, In(body, "m_Handbrake"));
    }

    [Fact]
    public void CopSteersTowardThePlayerAtFullThrottleAndStopsWhenDisabled()
    {
        var player = Put(Game(), -20, 1, -20);
        var cop = World.Find<PursuitAI>();
        EngineLoop.Run(0.5f);
        Assert.True(cop.transform.forward.x < 0);
        // Full throttle for 0.5 s gives a speed of 9.5 to 10.1. Moving the player from x -20 to x
        // 20 turns the cop's heading from -x to +x, and disabling PursuitAI makes it lose more
        // than 2 of speed.
        Assert.InRange(Speed(cop), 9.5f, 10.1f);
        Put(player, 20, 1, -20);
        EngineLoop.Run(0.5f);
        Assert.True(cop.transform.forward.x > 0);
        float speed = Speed(cop);
        cop.enabled = false;
        EngineLoop.Run(0.5f);
        Assert.True(Speed(cop) < speed - 2);
    }

    [Fact]
    public void CopReversesWithSteeringTurnedRoundForASecondAfterAHeadOnHit()
    {
        Game();
        // The cop is free and 4 units short of the wall. While waits for the hit to start its
        // reverse, when steering is positive; the footbrake stays at 1 through 0.9 s, is back to 0
        // by 1.1 s, and steering is then negative.
        var cop = Put(World.Find<PursuitAI>(), 4, 50, -10, false);
        Wall(4, 50, -6);
        While(cop, false);
        Assert.True(In(cop, "m_Steering") > 0);
        EngineLoop.Run(0.9f);
        Assert.Equal(1, In(cop, "m_Footbrake"));
        EngineLoop.Run(0.2f);
        Assert.Equal(0, In(cop, "m_Footbrake"));
        Assert.True(In(cop, "m_Steering") < 0);
    }

    [Fact]
    public void CopPushingThePlayerAndAWallBustsItAsTheBarFollows()
    {
        Put(Game(), -0.5f, 1, 0);
        Put(World.Find<PursuitAI>(), 0, 1, -6, false);
        // The wall sits beside the player, so the oncoming cop pins the player against it. After 1
        // s the bar is shown and follows BustedProgress to within 0.01. By 4 s OnBusted has fired
        // exactly once and the bar is hidden.
        Wall(2, 1, -1.5f);
        var police = MainGame.Instance.PoliceOfficer;
        var bar = World.Find<WantedIndicator>().Indicator;
        int busted = 0;
        police.OnBusted.AddListener(() => busted++);
        EngineLoop.Run(1);
        Assert.True(bar.gameObject.activeSelf);
        Assert.InRange(police.BustedProgress - bar.currentProgress, 0, 0.01f);
        EngineLoop.Run(3);
        Assert.Equal(1, busted);
        Assert.False(bar.gameObject.activeSelf);
    }

    [Fact]
    public void GettingAwayBrokenCopsAndInvincibilityStopTheBust()
    {
        var player = Put(Game(), 0, 1, 0);
        var bar = World.Find<WantedIndicator>().Indicator.gameObject;
        var cop = Put(World.Find<PursuitAI>(), 3, 1, 0).GetComponent<CharacterStatus>();
        // A working cop 3 units away shows the bar. It is hidden when that cop is 20 units away,
        // when it isn't Functional, or when the player carries Invincible.
        EngineLoop.Frame();
        Assert.True(bar.activeSelf);
        Put(cop, 20, 1, 0);
        EngineLoop.Frame();
        Assert.False(bar.activeSelf);
        Put(cop, 3, 1, 0).Functional = false;
        EngineLoop.Frame();
        Assert.False(bar.activeSelf);
        cop.Functional = true;
        player.gameObject.AddComponent<Invincible>();
        EngineLoop.Frame();
        Assert.False(bar.activeSelf);
    }

    [Fact]
    public void TankShootsACopAheadWhichBreaksDownAndStops()
    {
        var turret = Tank();
        var cop = Put(World.Find<PursuitAI>(), 0, 50, 25, false);
        EngineLoop.Run(0.5f);
        // A cop 25 ahead is shot within 0.5 s, with effect and sound, and stops fully by 1.2 s.
        Assert.True(turret.shootEffect.isPlaying && turret.shootAudio.isPlaying);
        Assert.False(cop.GetComponent<CharacterStatus>().Functional);
        EngineLoop.Run(0.7f);
        Assert.Equal(0, Speed(cop));
    }

    [Fact]
    public void TurretsTargetTheNearestFunctionalCopOrThePlayerAndFireWithin30()
    {
        var turret = Tank();
        // A second tank stands at (30,50,-30). While the only cop is broken, the player's turret
        // stays at yaw 0. A working cop at x 40 is aimed at but not fired on, because it is beyond
        // 30.
        var other = Put(Object.Instantiate(Resources.Load<GameObject>("Cars/Tank")).transform, 30, 50, -30);
        var fx = turret.shootEffect;
        var cop = Put(World.Find<PursuitAI>(), 10, 60, 0).GetComponent<CharacterStatus>();
        cop.Functional = false;
        EngineLoop.Run(0.5f);
        Assert.Equal(0, turret.transform.localEulerAngles.y);
        cop.Functional = true;
        Put(cop, 40, 60, 0);
        EngineLoop.Run(0.5f);
        Assert.True(turret.transform.localEulerAngles.y > 20 && !fx.isPlaying);
        Put(cop, 10, 60, 0);
        Cop(-5, 60, 0).Functional = false;
        Cop(0, 60, -20);
        int shots = 0;
        // Stopping the effect every frame makes each isPlaying count a fresh shot: 3 over 210
        // frames. At the end the player's turret faces +x, toward the cop at x 10, and the other
        // tank's turret faces (-1,0,1), the flat direction from it to the player.
        for (int i = 0; i < 210; i++)
        {
            EngineLoop.Frame();
            shots += fx.isPlaying ? 1 : 0;
            fx.Stop();
        }
        Assert.Equal(3, shots);
        Assert.True(Vector3.Angle(turret.transform.forward, Vector3.right) < 1);
        Assert.True(Vector3.Angle(other.Find("Turret").forward, new Vector3(-1, 0, 1)) < 1);
    }

    [Fact]
    public void BulletPassesItsCarAndExplodesOnceOnItsFirstHit()
    {
        var turret = Tank();
        // The bullet starts at the tank's own origin with a blast radius of 10. Two cops side by
        // side 9.5 ahead are both disabled by one hit, the bullet is inactive after 0.14 s, and
        // the shooting tank stays Functional.
        turret.shootPos.localPosition = Vector3.zero;
        turret.bullet.GetComponent<HitExplosion>().Radius = 10;
        var a = Cop(-0.9f, 50, 9.5f);
        var b = Cop(0.9f, 50, 9.5f);
        EngineLoop.Run(0.04f);
        var bullet = World.Find<HitExplosion>().gameObject;
        EngineLoop.Run(0.1f);
        Assert.False(bullet.activeSelf);
        Assert.False(a.Functional || b.Functional);
        Assert.True(turret.carRigidbody.GetComponent<CharacterStatus>().Functional);
    }
}
