/*
 * Drives the CarController from touch input. The car always throttles forward, and one finger
 * steers toward the touched half of the screen. It reverses for a second when stopped against a
 * frontal obstacle, and while two or more fingers touch. Collision callbacks keep the
 * blocking-object list that FixedUpdate reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    [RequireComponent(typeof(CarController))]
    public class CarUserControl : InputComponent
    {
        const float BackwardsDuration = 1.0f;
        CarController m_Car; // the car controller we want to use
        List<GameObject> StuckOnSomething = new List<GameObject>();
        /// <summary>
        /// Starting far in the past keeps the reverse window closed at launch.
        /// </summary>
        private float backwardsStartTime = -1000;
        public float SafeSpeed = 40;

        private void Awake()
        {
            // get the car controller
            m_Car = GetComponent<CarController>();
        }

        private void FixedUpdate()
        {
            // pass the input to the car!
            float v;

            if (Time.time - backwardsStartTime < BackwardsDuration)
            {
                v = -1;
            }
            else if (StuckOnSomething.Count > 0 && m_Car.CurrentSpeed <= 1)
            {
                backwardsStartTime = Time.time;
                v = -1;
            }
            else
            {
                v = 1;
            }

            float h;

            if (Input.touchCount == 0)
            {
                h = 0;
            }
            else if (Input.touchCount == 1)
            {
                h = (Input.touches[0].position.x < Screen.width / 2f) ? -1 : 1;
            }
            else
            {
                h = 0;
                v = -1;
            }

            // This is non-zero only while steering, rising from 0 at SafeSpeed to 1 at MaxSpeed.
            // For example, with a MaxSpeed of 80, a speed of 60 gives 0.5.
            var handbrake = Mathf.Abs(h) * Mathf.InverseLerp(SafeSpeed, m_Car.MaxSpeed, m_Car.CurrentSpeed);

            // The handbrake amount is subtracted from the throttle.
            m_Car.Move(h, v + handbrake * -1, v, handbrake);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Rigidbodies and ground are never counted as blockers.
            if (collision.rigidbody || collision.gameObject.CompareTag("Ground"))
                return;

            foreach (var contactPoint in collision.contacts)
            {
                // A contact whose normal is at least 60 degrees from forward adds the object once
                // for this collision.
                if (Vector3.Angle(transform.forward, contactPoint.normal) >= 60)
                {
                    StuckOnSomething.Add(collision.gameObject);
                    break;
                }
            }

        }

        private void OnCollisionExit(Collision collision)
        {
            if (collision.rigidbody || collision.gameObject.CompareTag("Ground"))
                return;

            StuckOnSomething.Remove(collision.gameObject);
        }
    }
}
