/*
 * Drives a car straight at the player by feeding CarController.Move each physics step, reversing
 * for a moment when it runs into an obstacle. FixedUpdate reads the player's position through
 * NextPositionOnPath, and the collision callbacks keep hitPlayer, StuckOnSomething and
 * lastHitSomething, which decide whether it reverses or drives forward.
 */
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine;

[RequireComponent(typeof(CarController))]
public class PursuitAI : InputComponent
{
    private const float BackwardsDuration = 1f;

    private CarController m_Controller;
    private Transform player;

    public Vector3 NextPositionOnPath
    {
        get
        {
            // The player transform is looked up on first use and cached.
            if (player == null)
                player = MainGame.Instance.Player.transform;
            return player.position;
        }
    }

    private bool hitPlayer;
    private List<GameObject> StuckOnSomething = new List<GameObject>();
    private float lastHitSomething = -100f;

    public float SafeSpeed = 80f;

    public void Awake()
    {
        m_Controller = GetComponent<CarController>();
    }

    public void FixedUpdate()
    {
        // which direction to go in?
        var nextPosition = NextPositionOnPath - transform.position;
        nextPosition.y = 0;
        var forward = transform.forward;
        forward.y = 0;
        // Cross product y gives the sign, so targets to the right are positive and to the left
        // negative.
        var angle = Vector3.Angle(forward, nextPosition)
            * Mathf.Sign(Vector3.Cross(forward, nextPosition).y);
        // With a 50 degree angle and a 25 degree maximum steer angle, steer is 1.
        var steer = angle / 2 / m_Controller.MaximumSteerAngle;
        // Touching the player always overrides reversing, so the car keeps pushing into it.
        if (!hitPlayer && (StuckOnSomething.Count > 0 || Time.time - lastHitSomething <= BackwardsDuration))
        {
            // Steering is negated because a reversing car turns the opposite way.
            m_Controller.Move(-steer, -1f, -1f, 0);
        }
        else
        {
            // Steering hard while fast cuts throttle: steer 0.5, SafeSpeed 80, MaxSpeed 120 and
            // speed 100 give 0.5 × 0.5 = 0.25, so throttle is 0.75.
            var speedRate = Mathf.Abs(steer) * Mathf.InverseLerp(SafeSpeed, m_Controller.MaxSpeed, m_Controller.CurrentSpeed);
            m_Controller.Move(steer, 1 - speedRate, 0f, 0f);
        }
    }

    public void OnDisable()
    {
        // stop the car
        m_Controller.Move(0f, 0f, 0f, 0f);
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            hitPlayer = true;
        }
        else
        {
            if (collision.gameObject.CompareTag("Ground"))
                return;

            foreach (var contact in collision.contacts)
            {
                // A contact whose normal is at least 60 degrees from the car's forward counts as
                // blocking; one such contact is enough.
                if (Vector3.Angle(transform.forward, contact.normal) >= 60)
                {
                    // Each blocking entry adds the object again and each exit removes one copy, so
                    // repeated hits on the same object pair up.
                    StuckOnSomething.Add(collision.gameObject);
                    lastHitSomething = Time.time;
                    break;
                }
            }
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            hitPlayer = false;
        }
        else
        {
            if (collision.gameObject.CompareTag("Ground"))
                return;
            StuckOnSomething.Remove(collision.gameObject);
        }
    }
}
