// A small working replacement for Unity's Standard Assets CarController, written from the game's callers.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// Drives the car's Rigidbody from steering, throttle and brake inputs. Speeds are in km/h; only
    /// the horizontal velocity is driven and clamped, so gravity and jumps act as before.
    /// </summary>
    public class CarController : MonoBehaviour
    {
        public float m_Topspeed = 200f;                             // km/h
        [SerializeField] private float m_Acceleration = 8f;         // m/s² at full throttle (0 to 100 km/h in about 3.5 s)
        [SerializeField] private float m_BrakeDeceleration = 20f;   // m/s² at full brake while moving forward
        [SerializeField] private float m_ReverseAcceleration = 4f;  // m/s² when the brake is held at a stop
        [SerializeField] private float m_ReverseSpeed = 30f;        // km/h
        [SerializeField] private float m_CoastDeceleration = 0.5f;  // m/s² with neither throttle nor brake
        [SerializeField] private float m_MaxYawRate = 90f;          // degrees per second at full steering
        [SerializeField] private float m_FullSteerSpeed = 15f;      // m/s from which the full yaw rate applies
        [SerializeField] private float m_Grip = 5f;                 // share of sideways velocity removed per second
        [SerializeField] private float m_HandbrakeStop = 10f;       // share of horizontal velocity removed per second

        private Rigidbody m_Rigidbody;

        public float BrakeInput { get; private set; }
        public float CurrentSpeed => Body.velocity.magnitude * 3.6f;
        public float MaxSpeed => m_Topspeed;

        private Rigidbody Body => m_Rigidbody != null ? m_Rigidbody : (m_Rigidbody = GetComponent<Rigidbody>());

        /// <summary>
        /// Called every physics step. accel drives forward (0..1); a negative footbrake brakes and,
        /// once stopped, reverses; a positive handbrake stops the car.
        /// </summary>
        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            steering = Mathf.Clamp(steering, -1f, 1f);
            accel = Mathf.Clamp01(accel);
            BrakeInput = footbrake < 0f ? Mathf.Min(-footbrake, 1f) : 0f;
            handbrake = Mathf.Clamp01(handbrake);
            float dt = Time.deltaTime;
            // On its side or roof the wheels are off the ground: no drive or steering, and it scrapes to a stop.
            if (transform.up.y < 0.5f)
            {
                accel = steering = BrakeInput = 0f;
                handbrake = 1f;
            }

            Vector3 v = Body.velocity;
            Vector3 flat = new Vector3(v.x, 0f, v.z);
            Vector3 fwd = Flat(transform.forward);
            float speed = Vector3.Dot(flat, fwd);

            // Yaw rate grows with speed up to m_FullSteerSpeed and turns the other way in reverse.
            float yaw = steering * m_MaxYawRate * Mathf.Clamp01(Mathf.Abs(speed) / m_FullSteerSpeed) * Mathf.Sign(speed);
            transform.rotation = Quaternion.AngleAxis(yaw * dt, transform.up) * transform.rotation;

            // Grip: bleed off the sideways part of the velocity so it follows the car's facing.
            fwd = Flat(transform.forward);
            speed = Vector3.Dot(flat, fwd);
            flat -= (flat - fwd * speed) * Mathf.Clamp01(m_Grip * dt);

            if (accel > 0f)
                flat += fwd * (accel * m_Acceleration * dt);
            if (BrakeInput > 0f)
            {
                if (speed > 0.5f)
                    flat -= fwd * Mathf.Min(BrakeInput * m_BrakeDeceleration * dt, speed);
                else if (speed > -m_ReverseSpeed / 3.6f)
                    flat -= fwd * (BrakeInput * m_ReverseAcceleration * dt);
            }
            if (accel == 0f && BrakeInput == 0f)
                flat *= Mathf.Max(0f, 1f - m_CoastDeceleration * dt / Mathf.Max(flat.magnitude, 0.01f));
            flat *= Mathf.Clamp01(1f - handbrake * m_HandbrakeStop * dt);

            float max = m_Topspeed / 3.6f;
            if (flat.magnitude > max)
                flat = flat.normalized * max;
            Body.velocity = new Vector3(flat.x, v.y, flat.z);
        }

        private static Vector3 Flat(Vector3 d) => new Vector3(d.x, 0f, d.z).normalized;
    }
}
