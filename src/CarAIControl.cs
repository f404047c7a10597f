using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Random = UnityEngine.Random;

/// <summary>
/// Feeds steering and throttle to CarController along the waypoint route. It adds obstacle rays,
/// timed boosts, jumps, respawns when off track or stuck, and records rank and time at the finish.
/// </summary>
public class CarAIControl : MonoBehaviour
{
    public float mBoostTime;
    public float mCarPower;
    public enum BrakeCondition
    {
        NeverBrake,                 // the car simply accelerates at full throttle all the time.
        TargetDirectionDifference,  // the car will brake according to the upcoming change in direction of the target. Useful for route followers.
        TargetDistance,             // the car will brake as it approaches its target, regardless of the target's direction. Useful if you want the car to
                                    // head for a stationary target and come to rest when it arrives there.
    }

    // This script provides input to the car controller in the same way that the user control script does.
    // As such, it is really 'driving' the car, with no special physics or animation tricks to make the car behave properly.

    // "wander" is the random driving that the car does if it has no target.
    // Values for wander speed, distance and sensitivity allow you obtain different characters.

    [SerializeField] private bool m_Driving;                // whether the AI is currently actively driving or stopped.
    [Range(0, 1)] [SerializeField] private float m_CautiousSpeedFactor = 0.05f;                 // percentage of max speed to use when being maximally cautious
    [SerializeField] [Range(0, 180)] private float m_CautiousMaxAngle = 50f;                    // angle of approaching corner to treat as warranting maximum caution
    [SerializeField] private float m_CautiousMaxDistance = 100f;                                // distance at which distance-based cautiousness begins
    [SerializeField] private float m_CautiousAngularVelocityFactor = 30f;                       // how cautious the AI should be when considering its own current angular velocity (i.e. easing off acceleration if spinning!)
    [SerializeField] private float m_SteerSensitivity = 0.05f;                                  // how sensitively the AI uses steering input to turn to the desired direction
    [SerializeField] private float m_AccelSensitivity = 0.04f;                                  // How sensitively the AI uses the accelerator to reach the current desired speed
    [SerializeField] private float m_BrakeSensitivity = 1f;                                     // How sensitively the AI uses the brake to reach the current desired speed
    [SerializeField] private float m_LateralWanderDistance = 3f;                                // how far the car will wander laterally towards its target
    [SerializeField] private float m_LateralWanderSpeed = 0.1f;                                 // how fast the lateral wandering will fluctuate
    [SerializeField] [Range(0, 1)] private float m_AccelWanderAmount = 0.1f;                    // how much the cars acceleration will wander
    [SerializeField] private float m_AccelWanderSpeed = 0.1f;                                   // how fast the cars acceleration wandering will fluctuate
    [SerializeField] private BrakeCondition m_BrakeCondition = BrakeCondition.TargetDistance;   // what should the AI consider when accelerating/braking?
    [SerializeField] private Transform m_Target;                                                // 'target' the target object to aim for.
    [SerializeField] private float mSensorPoint;
    [SerializeField] private float mSensorSidePoint;
    [SerializeField] private float mSensorLen = 5;
    [SerializeField] private float mFsensorAng = 30;
    [SerializeField] private float oppSpeed;
    public float mPerfectTime;
    public float mOppTime;
    public int mOppRank;
    public int mBoostVal;
    public float mBoostPower = 10;
    public int mActionType;
    [SerializeField] private int Hit;
    [SerializeField] private int currentLap;
    private bool isShadow = true;

    private bool isCarContact;
    public bool isRaceComp;

    private CarController m_CarController; // Reference to actual car controller we are controlling
    private float m_RandomAcc;
    private float mBoostSpd, mNormalSpd;
    public float m_AvoidOtherCarTime; // time until which to avoid the car we recently collided with
    public float m_AvoidOtherCarSlowdown; // how much to slow down due to colliding with another car, whilst avoiding
    public float m_AvoidPathOffset;
    public string PlrName;
    GameObject BoostEffectObj;
    private Rigidbody m_Rigidbody;
    private WaypointFollow mTracker;
    private float mResetCnt;
    RaycastHit hit;
    float mBcnt;
    Vector3 jumpforce;
    float changeAng;
    public bool jump;
    bool isSky;
    int Cnt;

    private void Awake()
    {
    }

    private void Start()
    {
        mTracker = GetComponent<WaypointFollow>();
        // This script depends on the child order of the car: 8 is the target, 5 the boost effect,
        // 7 the shadow, 9 the rank label and the last child is lifted 50 units.
        m_Target = transform.GetChild(8);
        // get the car controller reference
        m_CarController = GetComponent<CarController>();

        // give the random perlin a random value
        m_RandomAcc = UnityEngine.Random.value * 100;
        m_Rigidbody = GetComponent<Rigidbody>();
        currentLap = 0;
        BoostEffectObj = transform.GetChild(5).gameObject;
        BoostEffect(false);
        SetTarget(m_Target);
        isRaceComp = false;
        // Spreads cars across the road by sibling index: 0 gives -6, 1 gives -1, 2 gives 4, 3
        // gives 9.
        m_LateralWanderDistance = -6 + (transform.GetSiblingIndex() * 5);
        m_LateralWanderSpeed = 0.02f;
        // Boosted top speed is always 20 above the normal top speed read here.
        mBoostSpd = transform.GetComponent<CarController>().m_Topspeed + 20;
        mNormalSpd = transform.GetComponent<CarController>().m_Topspeed;
        mBoostVal = 1;
        mBoostPower = 15.0f;
        mBoostTime = 8f;
        m_Target = transform.GetChild(8);
        transform.GetChild(transform.childCount - 1).localPosition = new Vector3(0, 50, 0);
        mPerfectTime = 0f;
        isShadow = true;
        // Name needs an entry for every sibling index used by opponents.
        PlrName = GetComponentInParent<SetOpp>().Name[transform.GetSiblingIndex()];
    }

    private void Update()
    {
        if (transform.GetChild(9).GetChild(0).gameObject != null)
            transform.GetChild(9).GetChild(0).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);

        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            oppSpeed = m_CarController.CurrentSpeed;


            transform.GetChild(9).GetChild(0).GetChild(0).GetComponent<Text>().text = mOppRank + string.Empty;

            // Rises toward boost speed four times faster than it falls back to normal speed.
            if (mBoostVal > 0)
                transform.GetComponent<CarController>().m_Topspeed = Mathf.Lerp(transform.GetComponent<CarController>().m_Topspeed, mBoostSpd, Time.deltaTime * 4);
            else
                transform.GetComponent<CarController>().m_Topspeed = Mathf.Lerp(transform.GetComponent<CarController>().m_Topspeed, mNormalSpd, Time.deltaTime);

            mPerfectTime += Time.deltaTime;
            // mPerfectTime counts seconds without railing or car contact. After 35 seconds it
            // grants a boost and restarts at -2 or -3, because the integer Random.Range excludes
            // its maximum. The next bonus then comes 37 to 38 seconds later.
            if(mPerfectTime > 35)
            {
                mBoostVal = 1;
                mBoostPower = 20;
                mBoostTime += 10;
                mPerfectTime = -UnityEngine.Random.Range(2,4);
            }
           
            HideShadow();
            transform.GetChild(7).gameObject.SetActive(isShadow);
        }

        // When the game-over screen appears, an opponent that has not finished is treated as
        // finished and its lap count is set to the total.
        if (GameUi.Scr == GameUi.GameScr.OverScr && !isRaceComp)
        {
            isRaceComp = true;
            m_Driving = false;
            currentLap = CarUserControl.mTotalLap;
        }
    }

    private void FixedUpdate()
    {
        if (m_Target == null)
        {
            return;
        }
        // After finishing, the car keeps rolling under AutoMove and ApplyPower instead of
        // stopping.
        if (!m_Driving && isRaceComp)
        {
            AutoMove();
            ResetCar();
            ApplyPower(mCarPower);
        }
        else
        {
            // Nothing moves on the start screen.
            if (GameUi.Scr != GameUi.GameScr.GameStartScr)
            {
                if (m_Rigidbody.IsSleeping())
                {
                    m_Rigidbody.WakeUp();
                }

                Vector3 fwd = transform.forward;
                // Below 10% of max speed the velocity direction is unreliable, so the car's facing
                // is used instead.
                if (m_Rigidbody.velocity.magnitude > m_CarController.MaxSpeed * 0.1f)
                {
                    fwd = m_Rigidbody.velocity;
                }

                float desiredSpeed = m_CarController.MaxSpeed;

                // now it's time to decide if we should be slowing down...
                switch (m_BrakeCondition)
                {
                    case BrakeCondition.TargetDirectionDifference:
                        {
                            // the car will brake according to the upcoming change in direction of the target. Useful for route - based AI, slowing for corners.

                            // check out the angle of our target compared to the current direction of the car
                            float approachingCornerAngle = Vector3.Angle(m_Target.forward, fwd);

                            // also consider the current amount we're turning, multiplied up and then compared in the same way as an upcoming corner angle
                            float spinningAngle = m_Rigidbody.angularVelocity.magnitude * m_CautiousAngularVelocityFactor;

                            // if it's different to our current angle, we need to be cautious (i.e. slow down) a certain amount
                            float cautiousnessRequired = Mathf.InverseLerp(0, m_CautiousMaxAngle, Mathf.Max(spinningAngle, approachingCornerAngle));
                            // Example: max speed 100, cautious factor 0.05, corner angle 25
                            // against a max angle of 50 gives cautiousness 0.5 and a desired speed
                            // of 52.5.
                            desiredSpeed = Mathf.Lerp(m_CarController.MaxSpeed, m_CarController.MaxSpeed * m_CautiousSpeedFactor, cautiousnessRequired);
                            break;
                        }

                    case BrakeCondition.TargetDistance:
                        {
                            // the car will brake as it approaches its target, regardless of the target's direction. Useful if you want the car to:
                            // head for a stationary target and come to rest when it arrives there.
                            // check out the distance to target
                            Vector3 delta = m_Target.position - transform.position;
                            // Example: caution is 0 at 100 units away, 0.5 at 50 and 1 at the
                            // target.
                            float distanceCautiousFactor = Mathf.InverseLerp(m_CautiousMaxDistance, 0, delta.magnitude);

                            // also consider the current amount we're turning, multiplied up and then compared in the same way as an upcoming corner angle
                            float spinningAngle = m_Rigidbody.angularVelocity.magnitude * m_CautiousAngularVelocityFactor;

                            // if it's different to our current angle, we need to be cautious (i.e. slow down) a certain amount
                            float cautiousnessRequired = Mathf.Max(
                                Mathf.InverseLerp(0, m_CautiousMaxAngle, spinningAngle), distanceCautiousFactor);
                            desiredSpeed = Mathf.Lerp(m_CarController.MaxSpeed, m_CarController.MaxSpeed * m_CautiousSpeedFactor, cautiousnessRequired);
                            break;
                        }

                    case BrakeCondition.NeverBrake:
                        break;
                }

                // Evasive action due to collision with other cars:

                // our target position starts off as the 'real' target position
                Vector3 offsetTargetPos = m_Target.position;
                // if are we currently taking evasive action to prevent being stuck against another car:
                if (Time.time < m_AvoidOtherCarTime)
                {
                    // slow down if necessary (if we were behind the other car when collision occured)
                    if (isCarContact)
                    {
                        // isCarContact is true only during contact with another AI car. The slowdown
                        // is 0.5 when that car is ahead and 1 when it is behind.
                        desiredSpeed *= m_AvoidOtherCarSlowdown;
                    }
                    else if (Hit > 0)
                    {

                        // Sensor offsets grow with speed: changeAng 35 at speed 60 gives 21 units
                        // sideways.
                        m_AvoidPathOffset = changeAng * oppSpeed * 0.01f;
                        // and veer towards the side of our path-to-target that is away from the other car
                        offsetTargetPos += m_Target.right * m_AvoidPathOffset;
                    }
                }
                else
                {
                    // no need for evasive action, we can just wander across the path-to-target in a random way,
                    // which can help prevent AI from seeming too uniform and robotic in their driving
                    offsetTargetPos += m_Target.right * (Mathf.Sin(m_LateralWanderSpeed) * m_LateralWanderDistance);
                    // m_LateralWanderSpeed acts as the sine phase. It advances 0.1 radians per
                    // second, so one full sway takes about 63 seconds.
                    m_LateralWanderSpeed += Time.deltaTime * 0.1f;
                }

                // use different sensitivity depending on whether accelerating or braking:
                float accelBrakeSensitivity = (desiredSpeed < m_CarController.CurrentSpeed)
                                                ? m_BrakeSensitivity
                                                : m_AccelSensitivity;

                // decide the actual amount of accel/brake input to achieve desired speed.
                float accelBrakeInput = Mathf.Clamp((desiredSpeed - m_CarController.CurrentSpeed) * accelBrakeSensitivity, -1, 1);

                // add the output from the perlin wander to the accel/brake input, to give a
                // more human-like 'noise' in the driving.
                accelBrakeInput *= (1 - m_AccelWanderAmount) +
                                   (Mathf.PerlinNoise(Time.time * m_AccelWanderSpeed, m_RandomAcc) * m_AccelWanderAmount);

                // calculate the local-relative position of the AI's target, to determine
                // which way to turn in order to head towards it.
                var localTarget = transform.InverseTransformPoint(offsetTargetPos);

                // work out the local angle towards the target
                float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
                // get the amount of steer needed to aim the car towards the target
                float steer = Mathf.Clamp(targetAngle * m_SteerSensitivity, -1, 1) * Mathf.Sign(m_CarController.CurrentSpeed);


                // Sensor2 runs after the steer above was computed, so its result steers the next
                // physics step.
                if (m_Driving)
                {
                        Sensor2();
                    m_CarController.Move(steer, accelBrakeInput, accelBrakeInput, 0f);
                    ApplyPower(mCarPower);
                    mOppTime = (Time.time - CarUserControl.StartTime);
                        // Both coroutines start every physics step. A jump adds its force on its
                        // first step only, and clears jump and the boost 2 seconds later.
                        StartCoroutine(Boost(mBoostPower));
                        StartCoroutine(ApplyJumpForce(steer));
                }

                // Runs even when not driving, so a stopped car can still respawn.
                ResetCar();
            }

        }
    }

    private void ResetCar()
    {
        Vector3 localVelocity = transform.InverseTransformDirection(m_Rigidbody.velocity);
        // Local vertical speed above 1 while beyond ±25 height fills the counter at 2 per second,
        // so the respawn comes after about 0.5 seconds. The counter is not cleared when a
        // condition ends, so short episodes add up.
        if ((localVelocity.y < -1.0f && transform.position.y < -25) || (localVelocity.y > 1f && transform.position.y > 25))
        {
            mResetCnt += Time.deltaTime * 2;
            if (mResetCnt > 1)
            {
                // Respawns 2 units above the tracker target, facing along the route at the current
                // progress, with velocity cleared.
                Vector3 position = mTracker.target.position;
                position.y = position.y + 2;
                transform.position = position;


                Quaternion rot = Quaternion.LookRotation(GetComponent<WaypointFollow>().circuit.GetRoutePoint(GetComponent<WaypointFollow>().progressDistance).direction);
                rot.x = 0;
                rot.z = 0;
                transform.rotation = rot;
                mResetCnt = 0;
                GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
        }
        else if (localVelocity.magnitude < 2 && mOppTime > 20)
        {
            mResetCnt += Time.deltaTime * 2;
            if (mResetCnt > 1)
            {
                Vector3 position = mTracker.target.position;
                position.y = position.y + 2;
                transform.position = position;
                transform.rotation = Quaternion.LookRotation(GetComponent<WaypointFollow>().circuit.GetRoutePoint(GetComponent<WaypointFollow>().progressDistance).direction);
                GetComponent<Rigidbody>().velocity = Vector3.zero;

                mResetCnt = 0;
            }
        }
        else if (transform.position.y < -100 || transform.position.y > 100)
        {
            Vector3 position = mTracker.target.position;
            position.y = position.y + 1.5f;
            transform.position = position;


            transform.rotation = Quaternion.LookRotation(GetComponent<WaypointFollow>().circuit.GetRoutePoint(GetComponent<WaypointFollow>().progressDistance).direction);
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            mResetCnt = 0;
        }
    }

    /// <summary>
    /// Pushes the car with an impulse on every call while mBoostVal is 1. mBcnt grows at 2 per
    /// second, so an mBoostTime of 8 lasts about 4 seconds before the boost is switched off.
    /// </summary>
    public IEnumerator Boost(float Power)
    {
        if (mBoostVal == 1)
        {
            transform.GetComponent<Rigidbody>().AddForce(transform.forward * Power, ForceMode.Impulse);
            if (mBcnt < mBoostTime)
            {
                mBcnt += Time.deltaTime * 2;
            }
            else
            {
                mBoostTime = 0;
                mBoostVal = 0;
                Power = 0;
                mBcnt = 0;
            }
        }
        BoostEffect(mBoostVal == 1);
        yield return null;

    }
    /// <summary>
    /// Every child of the boost effect object needs a ParticleSystem. Only emission is toggled, so
    /// live particles fade out on their own.
    /// </summary>
    private void BoostEffect(bool isShow)
    {
        for (int i = 0; i < BoostEffectObj.transform.childCount; i++)
        {
            var particle = BoostEffectObj.transform.GetChild(i).gameObject.GetComponent<ParticleSystem>().emission;
            particle.enabled = isShow;
        }
    }

    /// <summary>
    /// Post-race driving passes steering only to Move, with no throttle or brake. The forward push
    /// comes from ApplyPower.
    /// </summary>
    private void AutoMove()
    {

        float desiredSpeed = 100f;
        m_CarController.m_Topspeed = desiredSpeed;

        Vector3 offsetTargetPos = m_Target.position;

        // Because the phase restarts at 0.1 on each call, the sideways offset stays near sin(0.1)
        // times the wander distance. For example, a distance of 4 gives about 0.4 units.
        m_LateralWanderSpeed = 0.1f;
        // if are we currently taking evasive action to prevent being stuck against another car:
        if (Time.time < m_AvoidOtherCarTime)
        {

            if (Hit > 0)
            {
                // Here the offset is changeAng itself, ±35, not scaled by speed.
                m_AvoidPathOffset = changeAng;
                // and veer towards the side of our path-to-target that is away from the other car
                offsetTargetPos += m_Target.right * m_AvoidPathOffset;

            }

        }
        else
        {
            // no need for evasive action, we can just wander across the path-to-target in a random way,
            // which can help prevent AI from seeming too uniform and robotic in their driving
            offsetTargetPos += m_Target.right * (Mathf.Sin(m_LateralWanderSpeed) * m_LateralWanderDistance);


        }
        m_LateralWanderSpeed += Time.deltaTime * 0.1f;

        // use different sensitivity depending on whether accelerating or braking:
        float accelBrakeSensitivity = (desiredSpeed < m_CarController.CurrentSpeed)
                                        ? m_BrakeSensitivity
                                        : m_AccelSensitivity;

        // decide the actual amount of accel/brake input to achieve desired speed.
        float accelBrakeInput = Mathf.Clamp((desiredSpeed - m_CarController.CurrentSpeed) * accelBrakeSensitivity, -1, 1);

        // add the output from the perlin wander to the accel/brake input, to give a
        // more human-like 'noise' in the driving.
        accelBrakeInput *= (1 - m_AccelWanderAmount) +
                           (Mathf.PerlinNoise(Time.time * m_AccelWanderSpeed, m_RandomAcc) * m_AccelWanderAmount);

        // calculate the local-relative position of the AI's target, to determine
        // which way to turn in order to head towards it.
        var localTarget = transform.InverseTransformPoint(offsetTargetPos);


        // work out the local angle towards the target
        float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
        // get the amount of steer needed to aim the car towards the target
        float steer = Mathf.Clamp(targetAngle * m_SteerSensitivity, -1, 1) * Mathf.Sign(m_CarController.CurrentSpeed);
        // feed input to the car controller.
        m_CarController.Move(steer, 0, 0, 0f);
    }

    private void OnCollisionEnter(Collision col)
    {
        // Hitting a railing restarts the wait for the timed bonus boost.
        if (col.gameObject.tag == "Railing" && GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            mPerfectTime = 0;
        }
    }

    /// <summary>
    /// Runs on every physics step of contact, so avoidance keeps extending one second beyond the
    /// last touching step.
    /// </summary>
    private void OnCollisionStay(Collision col)
    {
        // detect collision against other cars, so that we can take evasive action
        if (col.rigidbody != null)
        {
            var otherAI = col.rigidbody.GetComponent<CarAIControl>();
            if (otherAI != null)
            {
                isCarContact = true;
                // we'll take evasive action for 1 second
                m_AvoidOtherCarTime = Time.time + 1;

                // but who's in front?...
                if (Vector3.Angle(transform.forward, otherAI.transform.position - transform.position) < 90)
                {
                    // the other ai is in front, so it is only good manners that we ought to brake...
                    m_AvoidOtherCarSlowdown = 0.5f;
                }
                else
                {
                    mPerfectTime = 0;
                    // we're in front! ain't nobody got time fot that! IDSTWIAF ;-)
                    m_AvoidOtherCarSlowdown = 1;
                }

                // both cars should take evasive action by driving along an offset from the path centre
                var otherCarLocalDelta = transform.InverseTransformPoint(otherAI.transform.position);
                float otherCarAngle = Mathf.Atan2(otherCarLocalDelta.x, otherCarLocalDelta.z);
                m_AvoidPathOffset = m_LateralWanderDistance - Mathf.Sign(otherCarAngle);
                mPerfectTime = 0;
            }
            // Player contact needs the Collider tag and a root named Player, and CarUserControl
            // must be on the colliding rigidbody. This branch does not set isCarContact.
            if (col.gameObject.tag == "Collider")
            {
                if (col.gameObject.transform.root.name == "Player")
                {
                    CarUserControl otherPlayer = col.rigidbody.GetComponent<CarUserControl>();

                    // we'll take evasive action for 1 second
                    m_AvoidOtherCarTime = Time.time + 1;

                    // but who's in front?...
                    if (Vector3.Angle(transform.forward, otherPlayer.transform.position - transform.position) < 90)
                    {
                        // the other car is in front, so it is only good manners that we ought to brake...
                        m_AvoidOtherCarSlowdown = 0.5f;
                    }
                    else
                    {

                        // we're in front! ain't nobody got time fot that! IDSTWIAF ;-)
                        m_AvoidOtherCarSlowdown = 1;
                    }

                    // both cars should take evasive action by driving along an offset from the path centre
                    var otherCarLocalDelta = transform.InverseTransformPoint(otherPlayer.transform.position);
                    float otherCarAngle = Mathf.Atan2(otherCarLocalDelta.x, otherCarLocalDelta.z);
                    m_AvoidPathOffset = m_LateralWanderDistance - Mathf.Sign(otherCarAngle);
                    mPerfectTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Ending any contact clears isCarContact, even while another car is still touching.
    /// </summary>
    private void OnCollisionExit(Collision col)
    {
        isCarContact = false;
    }

    /// <summary>
    /// Setting a target also turns driving on.
    /// </summary>
    public void SetTarget(Transform target)
    {
        m_Target = target;
        m_Driving = true;
    }

    void OnTriggerEnter(Collider col)
    {
        // Laps count only before finishing and never in Elimination mode.
        if (col.tag == "Lap")
        {
            if (!isRaceComp)
            {
                if (GameShop.GameMode != GameShop.Elimination)
                {

                    currentLap++;

                    if (currentLap >= CarUserControl.mTotalLap)
                    {
                        m_Driving = false;
                        changeAng = 0;
                        Hit = 0;
                        isRaceComp = true;
                        mOppTime = (Time.time - CarUserControl.StartTime);
                        // Rank comes from the shared counter, so cars are ranked in the order
                        // their finishing trigger fires. The GameOver arrays must hold an entry
                        // for every finisher.
                        mOppRank = GameController.mFinalRank = (GameController.mFinalRank + 1);
                        GameOver.mRankArray[GameOver.mCnt] = mOppRank;
                        GameOver.mTimeArray[GameOver.mCnt] = mOppTime;
                        GameOver.mCnt++;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Casts rays from a right-offset, a left-offset and a centre point. Only objects named
    /// Collider count, and the first hit wins because each cast checks Hit. A right-side hit steers
    /// -35, a left-side hit steers +35.
    /// </summary>
    private void Sensor2(){

        float changeAngle = 35;
        Hit = 0;
        Vector3 f1;
        RaycastHit f1Hit;
        Vector3 rightf = Quaternion.AngleAxis(mFsensorAng, transform.up) * transform.forward;
        Vector3 leftf = Quaternion.AngleAxis(-mFsensorAng, transform.up) * transform.forward;
        
        f1 = transform.position;
        f1 += transform.forward * mSensorPoint;
        f1 += transform.right * mSensorSidePoint;
        // If the forward ray hits anything, the diagonal ray on that side is skipped, even when
        // the hit object is not named Collider.
        if(Hit == 0 &&Physics.Raycast(f1, transform.forward, out f1Hit, mSensorLen))
        {
            if (f1Hit.transform.name == "Collider" ){
                Hit = 1;
                changeAng = -changeAngle;
                Debug.DrawLine(f1, f1Hit.point, Color.yellow);
            }
        }
        else if (Hit == 0&& Physics.Raycast(f1, rightf, out f1Hit, mSensorLen / 2))
        {
            if (f1Hit.transform.name == "Collider")
            {
                Hit = 1;
                changeAng = -changeAngle; 
                Debug.DrawLine(f1, f1Hit.point, Color.yellow);
            }
        }

        f1 = transform.position;
        f1 += transform.forward * mSensorPoint;
        f1 -= transform.right * mSensorSidePoint;
        if (Hit == 0 &&Physics.Raycast(f1, transform.forward, out f1Hit, mSensorLen))
        {
            if (f1Hit.transform.name == "Collider"){
                Hit = 1;
                changeAng = changeAngle;
                Debug.DrawLine(f1, f1Hit.point, Color.yellow);
            }
        }
        else if (Hit == 0&& Physics.Raycast(f1, leftf, out f1Hit, mSensorLen / 2))
        {
            if (f1Hit.transform.name == "Collider")
            {
                Hit = 1;
                changeAng = changeAngle;
                Debug.DrawLine(f1, f1Hit.point, Color.yellow);
            }
        }

        f1 = transform.position;
        f1 += transform.forward * mSensorPoint;

        if (Hit == 0 && Physics.Raycast(f1, transform.forward, out f1Hit, mSensorLen))
        {
            if (f1Hit.transform.name == "Collider")
            {
                Hit = 1;
                // For a centre hit, the side is chosen from the world-space x of the hit surface
                // normal.
                if (f1Hit.normal.x < 0)
                {
                    changeAng = changeAngle;
                }
                else
                {
                    changeAng = -changeAngle;
                }
            }
            Debug.DrawLine(f1, f1Hit.point, Color.yellow);
        }
        if (Hit > 0){
            print("       innnnnnnnnn ");
            // A hit starts one second of evasive steering.
            m_AvoidOtherCarTime = Time.time + 1;

        }

    }
    
    /// <summary>
    /// Jump force scales inversely with speed. Example: speed 90 at a 0.02 step gives 360/90 × 1600
    /// × 0.02 = 128. Speeds below 70, including zero, give no force. Action types outside 0 to 3
    /// apply nothing but still clear jump and the boost.
    /// </summary>
    IEnumerator ApplyJumpForce(float steer)
    {
        if (jump && !isSky)
        {
            isSky = true;
            float power = (360 / oppSpeed) * 1600 * Time.deltaTime;
            if (oppSpeed < 70)
            {
                power = 0;
            }
            switch (mActionType)
            {
                case 0:
                    GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * steer * 2, power * 0.7f, power * 0.9f), ForceMode.VelocityChange);
                    break;
                case 1:
                    GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * steer * 2, power * 0.3f, power * 0.5f), ForceMode.VelocityChange);
                    break;
                case 2:
                    GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * steer * 2, power * 2.0f, power * 1.5f), ForceMode.VelocityChange);
                 GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(0, 0, 500 * Time.deltaTime * 100), ForceMode.VelocityChange);
                    break;
                case 3:
                    GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * steer, power * 2.0f, power * 1.5f), ForceMode.VelocityChange);
                    GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(0, 0, -500 * Time.deltaTime * 100), ForceMode.VelocityChange);
                    break;
            }

            // Two seconds after the jump, jump is cleared and the boost is cancelled.
            yield return new WaitForSeconds(2.0f);
            jump = false;
            isSky = false;
            if(!jump){
                mBoostVal = 0;
                mBoostPower = 0;
                mBoostTime = 0;
            }
        }
    }

    /// <summary>
    /// VelocityChange ignores mass, so power is added straight to speed each step. No push is
    /// applied while jumping.
    /// </summary>
    private void ApplyPower(float power)
    {
        if (!jump)
            GetComponent<Rigidbody>().AddForce(transform.forward * power, ForceMode.VelocityChange);

        Cnt++;
    }

    /// <summary>
    /// The shadow shows only with Road or Railing within 2 units below and the car close to level.
    /// </summary>
    private void HideShadow(){
        isShadow = false;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 2f))
        {
            if (hit.transform.tag == "Road" || hit.transform.tag == "Railing")
            {
                isShadow = true;
            }
        }
        // The shadow hides when pitch x lies between 5 and 350 degrees or roll z lies between 30
        // and 330 degrees.
        if ((360 - transform.rotation.eulerAngles.x > 10 && 360 - transform.rotation.eulerAngles.x < 355) || (360 - transform.rotation.eulerAngles.z > 30 && 360 - transform.rotation.eulerAngles.z < 330))
        {
            isShadow = false;
        }

    }

}
