/*
 * Turns a turret toward a target at a limited rate and fires pooled bullets when the target is
 * near enough and the interval has passed. Start decides from the layer whether this turret
 * belongs to the player; FindTarget then picks the nearest working cop for the player, or the
 * player for anyone else. FixedUpdate rotates and calls Shoot, which spawns the bullet, keeps it
 * from hitting its own car and launches it.
 */
using UnityEngine;

public class TankTurret : InputComponent
{
    public float shootForce = 5000;
    public float factorForward = 1;
    public float ShootInterval = 2f;
    public float AngularSpeed = 50;

    public Rigidbody carRigidbody;
    public GameObject bullet;
    public Transform shootPos;
    public ParticleSystem shootEffect;
    public AudioSource shootAudio;

    /// <summary>
    /// Negative infinity lets the first shot fire as soon as a target is in range.
    /// </summary>
    private float lastShootTime = float.NegativeInfinity;
    private Quaternion rotationsOffset;
    private bool isPlayer;

    private void Start()
    {
        isPlayer = gameObject.layer == LayerMask.NameToLayer("Player");
        rotationsOffset = transform.parent.localRotation;
    }

    private void Reset()
    {
        carRigidbody = transform.GetComponentInParent<Rigidbody>();
        shootPos = transform.Find("Shoot Pos");
        shootEffect = GetComponentInChildren<ParticleSystem>();
        shootAudio = GetComponentInChildren<AudioSource>();
    }

    private void FixedUpdate()
    {
        var nearestTarget = FindTarget();
        if (nearestTarget == null)
            return;

        // rotate the turret to look at the target horizontally
        var direction = new Vector3(nearestTarget.position.x, transform.position.y, nearestTarget.position.z) - transform.position;
        // The look rotation is moved into the car root's local space so it can be applied as a
        // local rotation.
        var wantedRotation = Quaternion.Inverse(transform.root.rotation) * Quaternion.LookRotation(direction);
        // AngularSpeed is degrees per second; at a 0.02 second physics step, 50 gives 1 degree per
        // step.
        var steering = Quaternion.RotateTowards(transform.localRotation, wantedRotation, Time.fixedDeltaTime * AngularSpeed);
        // Only yaw is kept, so the turret never tilts.
        transform.localEulerAngles = new Vector3(0, steering.eulerAngles.y, 0);

        // shot the target if its distance is appropriate
        if (Vector3.Distance(nearestTarget.position, transform.position) < 30
            && Time.time - lastShootTime >= ShootInterval)
        {
            Shoot();
            lastShootTime = Time.time;
        }
    }

    private Transform FindTarget()
    {
        if (isPlayer)
        {
            var cops = MainGame.Instance.PoliceOfficer.AllCops;
            if (cops.Count <= 0)
                return null;
            var minDist = float.PositiveInfinity;
            Transform minDistCop = null;
            for (int i = 0; i < cops.Count; i++)
            {
                if (!cops[i].GetComponent<CharacterStatus>().Functional)
                    continue;
                var dist = Vector3.Distance(cops[i].position, transform.position);
                // Using >= means a later cop at the same distance wins; if no cop is Functional
                // this returns null and nothing fires.
                if (minDist >= dist)
                {
                    minDist = dist;
                    minDistCop = cops[i];
                }
            }
            return minDistCop;
        }
        return MainGame.Instance.Player.transform;
    }

    private void Shoot()
    {
        shootEffect.Play();
        if (shootAudio)
            shootAudio.Play();
        var _bullet = TrashMan.spawn(bullet, shootPos.position, Quaternion.identity, null);
        var hitExplosion = _bullet.GetComponent<HitExplosion>();
        if (hitExplosion)
        {
            // The firing car is added to the bullet's HitExplosion ExceptionalObjects list.
            hitExplosion.ExceptionalObjects.Add(carRigidbody.gameObject);
        }
        // Without this the bullet would collide with its own car as soon as it spawns.
        Physics.IgnoreCollision(carRigidbody.GetComponent<Collider>(), _bullet.GetComponent<Collider>());
        var body = _bullet.GetComponent<Rigidbody>();
        // Starting from the car's velocity keeps shots on aim while the car is moving.
        body.velocity = carRigidbody.velocity;
        body.AddForce(shootPos.transform.forward * shootForce);
        // A small push along the shoot point's down direction drops the bullet's path.
        body.AddForce(shootPos.transform.up * -100f);
    }
}
