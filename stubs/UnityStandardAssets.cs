// Stand-in for Unity's Standard Assets used here: the car controller (drives its Rigidbody plainly),
// the TiltShift image effect (does nothing) and CFX2_AutoRotate (turns its object each frame).
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        public float MaximumSteerAngle = 25f;
        public float MaxSpeed = 100f;
        public float Acceleration = 20f;
        public float BrakeDeceleration = 40f;
        public float CoastDeceleration = 5f;
        public float ReverseSpeed = 10f;

        private float m_Steering;
        private float m_Accel;
        private float m_Footbrake;
        private float m_Handbrake;

        /// <summary>
        /// This gives plain metres per second, while the Standard Assets controller scales it to
        /// miles or kilometres per hour.
        /// </summary>
        public float CurrentSpeed
        {
            get { return GetComponent<Rigidbody>().velocity.magnitude; }
        }

        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            m_Steering = Mathf.Clamp(steering, -1f, 1f);
            m_Accel = Mathf.Clamp(accel, 0f, 1f);
            m_Footbrake = -Mathf.Clamp(footbrake, -1f, 0f);
            m_Handbrake = Mathf.Clamp(handbrake, 0f, 1f);
        }

        private void FixedUpdate()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body.isKinematic)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            Vector3 velocity = body.velocity;
            float speed = Vector3.Dot(velocity, transform.forward);

            if (m_Accel > 0f && speed < MaxSpeed)
            {
                speed = Mathf.Min(MaxSpeed, speed + m_Accel * Acceleration * dt);
            }
            if (m_Footbrake > 0f)
            {
                speed = speed > 0f
                    ? Mathf.Max(0f, speed - m_Footbrake * BrakeDeceleration * dt)
                    : Mathf.Max(-ReverseSpeed, speed - m_Footbrake * Acceleration * dt);
            }
            if (m_Handbrake > 0f)
            {
                speed = Mathf.MoveTowards(speed, 0f, m_Handbrake * BrakeDeceleration * dt);
            }
            if (m_Accel == 0f && m_Footbrake == 0f)
            {
                speed = Mathf.MoveTowards(speed, 0f, CoastDeceleration * dt);
            }

            // Full lock turns four times the steer angle a second once moving, none at standstill, the
            // other way when backing.
            float yaw = m_Steering * MaximumSteerAngle * 4f * Mathf.Clamp(speed / 10f, -1f, 1f) * dt;
            transform.rotation = Quaternion.Euler(0f, yaw, 0f) * transform.rotation;

            // Sideways velocity is dropped every step and only the vertical part is kept, so the
            // car never slides as it can on the Standard Assets wheel colliders.
            Vector3 newVelocity = transform.forward * speed;
            newVelocity.y = velocity.y;
            body.velocity = newVelocity;
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class TiltShift : MonoBehaviour
    {
    }
}

public class CFX2_AutoRotate : MonoBehaviour
{
    public Vector3 rotation = new Vector3(0f, 180f, 0f);

    private void Update()
    {
        transform.Rotate(rotation * Time.deltaTime);
    }
}
