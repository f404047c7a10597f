/*
 * Drives the player's car: touch or tilt input in Update and FixedUpdate becomes steering and
 * throttle for CarController.Move, with extra Rigidbody forces added for drift, boost and ramp
 * jumps. Static flags (Forward, isBoost, isDrift, jump, isSky) pass state between input handling,
 * physics steps and collision callbacks, and Start resets them. Update also fills the boost meter
 * and the HUD children of "GameCanvas", and watches for wrong-way driving and stuck or fallen
 * cars. OnTriggerEnter counts laps and switches GameUi.Scr to the completion screen. On the
 * completion or game-over screen, FixedUpdate hands the car to AutoMove, which follows the
 * waypoint target.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.UI;

public class CarUserControl : MonoBehaviour
{
    /// <summary>
    /// Static, and Start sets it to 1; the race ends when currentLap reaches it.
    /// </summary>
    public static int mTotalLap = 0;
    private int currentLap;
    /// <summary>
    /// Set to 1 by WrongDir while the car faces away from its waypoint; lap triggers are ignored
    /// while it is 1.
    /// </summary>
    private int mWrongDirGo = 0;
    public int mSlowMotion;
    public int mPlrRank;
    /// <summary>
    /// Throttle sign set by Brake: 1 normally, -1 while the left touch zone is held.
    /// </summary>
    public static float Forward = 1f;
    public static float StartTime;
    public static bool isBoost = false;
    private bool isShadow = true;
    /// <summary>
    /// Boost meter, kept within 0..1 by Update and shown as a fill amount; ramps, drifting and the
    /// 30 second timer refill it.
    /// </summary>
    public float boostVal;
    /// <summary>
    /// Drain direction; at -1 the meter drops by 0.04 per second while boosting.
    /// </summary>
    private float boostInc;
    public float plrspd;
    public static bool isDrift = false;
    public static bool jump = false, isSky = false;
    public static float Power = 0;
    public float mPlayerTime;
    /// <summary>
    /// Only x is passed to Move; in tilt mode the whole accelerometer vector is copied in.
    /// </summary>
    public static Vector3 mSteer = Vector3.zero;
    /// <summary>
    /// Target that mSteer.x eases toward when GameShop.mControl is not 0.
    /// </summary>
    public static float tmpSteer = 0;
    private Touch touch;
    private GameObject BoostEffectObj;
    private GameObject mFireWork;
    private GameObject mCanvas;
    private Vector3 ForceVector = new Vector3(0, 0, 0);
    private CarController m_Car; // Car Controller
    private WaypointFollow mTracker;
    private Vector3 rot;
    private float mBoostSpd, mNormalSpd, mPerfectTime;
    /// <summary>
    /// Grows during the elimination spin; at 2.5 Update shows the game-over screen.
    /// </summary>
    private float FlipCnt = 0;
    private RaycastHit hit;
    /// <summary>
    /// When 1, ApplyCollisionForce launches the car and clears it after 0.2 seconds.
    /// </summary>
    private byte colval;
    private int counter, counter1;
    /// <summary>
    /// Timer that ResetCar fills before it respawns the car on its waypoint.
    /// </summary>
    private float mResetCnt = 0;
    private Vector3 velocity;
    private float dir;
    /// <summary>
    /// Time spent steering straight during a drift; at 2 the drift ends.
    /// </summary>
    private float mDriftTime;
    private int mDriftCnt;
    /// <summary>
    /// Ramp kind from OnCollisionEnter (0 Ramp, 1 SmallRamp, 2 TurnRampL, 3 TurnRampR); it picks
    /// the force profile in ApplyJumpForce.
    /// </summary>
    public int mActionType;
    void Awake()
    {
    }
    /// <summary>
    /// The static flags are reset here because static fields keep their values across instances and
    /// scene reloads.
    /// </summary>
    void Start()
    {
        AdManager.Instance.LoadInterstitial();
        m_Car = transform.GetComponent<CarController>();
        mTracker = GetComponent<WaypointFollow>();

        currentLap = 0;
        StartTime = Time.time;
        mPlrRank = 0;
        boostInc = -1;
        Forward = 1;
        boostVal = 0.2f;
        mSlowMotion = 0;
        mCanvas = GameObject.Find("GameCanvas");
        // Children are fetched by index, so reordering the car's hierarchy changes which objects
        // these fields point to.
        mFireWork = transform.GetChild(7).gameObject;
        mFireWork.SetActive(false);
        BoostEffectObj = transform.GetChild(5).gameObject;
        BoostEffect(false);
        mTotalLap = 1;
        FlipCnt = 0;
        // Both touch-marker images stay hidden until a press inside a touch zone.
        mCanvas.transform.GetChild(0).GetChild(1).GetComponent<Image>().enabled = false;
        mCanvas.transform.GetChild(0).GetChild(11).GetComponent<Image>().enabled = false;
        // Must follow the lookup of m_Car's object, since it reads CarController.m_Topspeed before
        // any boost changes it.
        SetProperty();
        isShadow = true;
        isDrift = false;
        isBoost = false;
        isSky = false;
        transform.GetChild(transform.childCount - 1).localPosition = new Vector3(0, 50, 0);
        mPerfectTime = 0;
        mCanvas.transform.GetChild(0).GetChild(12).gameObject.SetActive(false);
        mDriftCnt = 0;
    }
    void SetProperty()
    {
        // The boost target is 20 above the base top speed; Update eases m_Topspeed between the two
        // values.
        mBoostSpd = transform.GetComponent<CarController>().m_Topspeed + 20;
        mNormalSpd = transform.GetComponent<CarController>().m_Topspeed;
        Power = GameShop.ACC[GameShop.mCarSel];
    }
    /// <summary>
    /// Called with -1 on a left-zone press and 1 on release. Above speed 120, each press flips
    /// drift on or off, so the first fast press starts a drift and the next fast press ends it.
    /// Drifting cancels boost, and Forward takes val.
    /// </summary>
    public void Brake(int val)
    {
        if (transform.GetComponent<CarController>().CurrentSpeed > 120 && val == -1)
        {
            isDrift = !isDrift;
            if (isDrift)
            {
                transform.GetComponentInParent<GameController>().PlayClip("brake_big");
            }
        }
        else if (val == -1)
        {
            transform.GetComponentInParent<GameController>().PlayClip("brake_small");
        }
        if (isBoost && isDrift)
            isBoost = false;
        Forward = val;
    }
    /// <summary>
    /// Steering, throttle and extra forces live here so that they stay in step with the physics
    /// rate.
    /// </summary>
    private void FixedUpdate()
    {
        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            // Sensitivity grows with the car index: car 0 gives 1.145 and car 2 gives 1.235.
            float mRangeVal = 1.1f + (GameShop.mCarSel + 1) * 0.045f;
            if (GameShop.mControl == 0)
            {
                mSteer = Input.acceleration * mRangeVal;
            }
            else
            {
                // Smooths button steering toward tmpSteer by 20% of the gap each physics step
                // before scaling it.
                mSteer.x = Mathf.Lerp(mSteer.x, tmpSteer, 0.2f) * mRangeVal;
            }
            if (mSteer.x > 1)
            {
                // Scales the whole vector to length 1, so y and z shrink too.
                mSteer.Normalize();
            }
            float mRange = 0.7f;
            // Clamping to ±0.7 and then scaling by 0.7 gives a final range of ±0.49; an input of 1
            // becomes 0.7 and then 0.49.
            mSteer.x = Mathf.Clamp(mSteer.x, -mRange, mRange);
            mSteer.x = mSteer.x * mRange;

            if (isDrift)
            {
                // While drifting, the throttle is the absolute value of Forward and there is no
                // footbrake, so holding the brake zone still drives the car forward while DriftCar
                // adds the sideways forces.
                m_Car.Move(mSteer.x, Math.Abs(Forward), 0, 0);
                DriftCar(mSteer.x);
            }
            else
            {
                m_Car.Move(mSteer.x, Forward, Forward, 0);
                // isShadow also means grounded (see HideShadow), so the extra push only acts on
                // the road.
                if (isShadow)
                {
                    AddPower(Forward);
                }
                // These coroutines start on every physics step; each one checks its own flag and
                // does nothing when the flag is off.
                StartCoroutine(Boost());
                StartCoroutine(ApplyJumpForce());

                StartCoroutine(ApplyCollisionForce());
            }
        }
        if (GameUi.Scr == GameUi.GameScr.CompScr || GameUi.Scr == GameUi.GameScr.OverScr)
        {
            // After the race, a small forward push plus AutoMove keeps the car driving on its own.
            AddPower(0.1f);
            AutoMove();
        }
        if (GameUi.Scr == GameUi.GameScr.EliminationScr)
        {
            // Handbrake fully on while spin impulses are added; FixedUpdate's deltaTime is the
            // fixed step, so FlipCnt reaches 2.5 after 1.25 seconds.
            m_Car.Move(0, 0, 0, 1);
            if (FlipCnt < 2.5)
            {
                transform.GetComponent<Rigidbody>().AddTorque(transform.up * 50, ForceMode.Impulse);
                FlipCnt += Time.deltaTime * 2;
            }
        }
    }
    /// <summary>
    /// Handles touch input, boost metering, the HUD, the lap timer and the screen changes that
    /// follow the race.
    /// </summary>
    private void Update()
    {
        mCanvas.transform.GetChild(0).GetChild(13).gameObject.SetActive(GameShop.mControl == 1);
        mCanvas.transform.GetChild(0).GetChild(14).gameObject.SetActive(GameShop.mControl == 1);
        mCanvas.transform.GetChild(0).GetChild(3).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);
        mCanvas.transform.GetChild(0).GetChild(4).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);
        mCanvas.transform.GetChild(0).GetChild(5).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);
        mCanvas.transform.GetChild(0).GetChild(5).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);
        mCanvas.transform.GetChild(0).GetChild(6).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);
        // Child 8 is shown only while HideShadow finds the car upright over road or railing.
        HideShadow();
        transform.GetChild(8).gameObject.SetActive(isShadow);
        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            // Presses count only between 20% and 70% of the screen height; on a 1080-pixel-tall
            // screen that is y from 216 to 756. The left half brakes or drifts and the right half
            // toggles boost.
            if (Input.GetMouseButtonDown(0))
            {
                if (Input.mousePosition.x < Screen.width / 2)
                {
                    if (Input.mousePosition.y < Screen.height * 0.7f)
                    {
                        if (Input.mousePosition.y > Screen.height * 0.2f)
                        {
                            mCanvas.transform.GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;
                            mCanvas.transform.GetChild(0).GetChild(1).position = Input.mousePosition;
                            Brake(-1);
                        }
                    }
                }
                if (Input.mousePosition.x > Screen.width / 2)
                {
                    if (Input.mousePosition.y < Screen.height * 0.7f)
                    {
                        if (Input.mousePosition.y > Screen.height * 0.2f)
                        {
                            mCanvas.transform.GetChild(0).GetChild(11).GetComponent<Image>().enabled = true;
                            mCanvas.transform.GetChild(0).GetChild(11).position = Input.mousePosition;
                            // Boost can only be toggled while the meter has charge; turning it on
                            // cancels a drift.
                            if (boostVal > 0f)
                            {
                                isDrift = false;
                                isBoost = !isBoost;
                                boostInc = -1f;
                                BoostEffect(true);
                                if (isBoost)
                                {
                                    transform.parent.GetComponent<GameController>().PlayClip("boost");
                                }
                            }
                        }
                    }
                }
            }
            // One release handler serves both zones: it restores full throttle and hides both
            // markers.
            if (Input.GetMouseButtonUp(0))
            {
                Brake(1);
                mCanvas.transform.GetChild(0).GetChild(1).GetComponent<Image>().enabled = false;
                mCanvas.transform.GetChild(0).GetChild(11).GetComponent<Image>().enabled = false;
            }

            // Top speed eases toward the boost speed at rate 4 and back toward normal speed at
            // rate 2, so it changes smoothly instead of jumping.
            if (isBoost && boostVal > 0f)
                transform.GetComponent<CarController>().m_Topspeed = Mathf.Lerp(transform.GetComponent<CarController>().m_Topspeed, mBoostSpd, Time.deltaTime * 4);
            else
                transform.GetComponent<CarController>().m_Topspeed = Mathf.Lerp(transform.GetComponent<CarController>().m_Topspeed, mNormalSpd, Time.deltaTime * 2);

            // At 0.04 per second, a full meter lasts 25 seconds of boost.
            if (isBoost && boostVal > 0f)
                boostVal += boostInc * (0.04f * Time.deltaTime);
            // These clamps also cap the refills from ramps, drifting and the timer.
            if (boostVal > 1f)
                boostVal = 1f;
            if (boostVal < 0f)
                boostVal = 0f;
            mCanvas.transform.GetChild(0).GetChild(7).GetChild(0).GetComponent<Image>().fillAmount = boostVal;
            ResetCar();
            WrongDir();
            mPlayerTime = Time.time - StartTime;
            // Example: 75.5 seconds gives "1" and "15.50", shown as "1:15.50".
            string minutes = ((int)mPlayerTime / 60).ToString();
            string seconds = (mPlayerTime % 60).ToString("f2");
            plrspd = m_Car.CurrentSpeed;
            mCanvas.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = "Pos " + mPlrRank + "/" + transform.GetComponentInParent<GameController>().mTotalPlayer;
            mCanvas.transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = plrspd.ToString("f1") + " km";
            mCanvas.transform.GetChild(0).GetChild(5).gameObject.SetActive(!(GameShop.GameMode == GameShop.Elimination));
            // Shows currentLap + 1, capped at mTotalLap: with currentLap 0 and one lap this reads
            // "Lap:1/1".
            mCanvas.transform.GetChild(0).GetChild(5).GetChild(0).GetComponent<Text>().text = "Lap:" + (currentLap > mTotalLap ? mTotalLap : currentLap + 1) + "/" + mTotalLap;
            mCanvas.transform.GetChild(0).GetChild(6).gameObject.SetActive(!(GameShop.GameMode == GameShop.Elimination));
            mCanvas.transform.GetChild(0).GetChild(6).GetChild(0).GetComponent<Text>().text = minutes + ":" + seconds + "";

            // Starts a coroutine every frame; SlowEffect only acts while mSlowMotion is 1.
            StartCoroutine(SlowEffect());

            // After 28 seconds without being reset the indicator appears, and at 30 seconds it
            // grants 0.2 boost and restarts. Hitting an opponent resets this timer, and any
            // collision hides the indicator.
            mPerfectTime += Time.deltaTime;
            if (mPerfectTime > 28f)
            {
                mCanvas.transform.GetChild(0).GetChild(12).gameObject.SetActive(true);
                if (mPerfectTime > 30f)
                {
                    mCanvas.transform.GetChild(0).GetChild(12).gameObject.SetActive(false);
                    boostVal += 0.2f;
                    transform.parent.GetComponent<GameController>().PlayClip("boostcollect");
                    mPerfectTime = 0;
                }
            }
        }
        // The game-over screen appears only after the elimination spin in FixedUpdate has
        // finished.
        if (GameUi.Scr == GameUi.GameScr.EliminationScr && FlipCnt >= 2.5f)
        {
            mCanvas.transform.GetChild(2).GetComponent<GameOver>().Set();
            mCanvas.transform.GetChild(2).GetComponent<Animator>().SetInteger("Motion", 1);
            transform.GetComponentInParent<GameController>().BgStop();
            GameUi.Scr = GameUi.GameScr.OverScr;
            BoostEffect(false);
        }
        // These calls repeat on every frame while either end screen is up.
        if (GameUi.Scr == GameUi.GameScr.CompScr || GameUi.Scr == GameUi.GameScr.OverScr)
        {
            AdManager.Instance.ShowInterstitial();
            transform.GetComponentInParent<GameController>().PlayBgSound();
            ResetCar();
        }
    }
    /// <summary>
    /// During play, any hit ends a drift and hides the indicator; each tag then has its own
    /// response.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            isDrift = false;
            mCanvas.transform.GetChild(0).GetChild(12).gameObject.SetActive(false);
            if (col.gameObject.tag == "Opponent" && GameUi.Scr == GameUi.GameScr.GamePlayScr)
            {
                mPerfectTime = 0;
                // Only a hit above 85% of top speed knocks the opponent, pushing it up and
                // spinning it in proportion to plrspd, and starts slow motion.
                if (plrspd > GetComponent<CarController>().m_Topspeed * 0.85f)
                {
                    transform.GetComponentInParent<GameController>().PlayClip("SmallCrash");
                    // This is the world-space contact point normalized, not a direction relative
                    // to the car.
                    Vector3 direction = col.contacts[0].point.normalized;
                    col.gameObject.GetComponent<Rigidbody>().AddRelativeForce(Vector3.up * plrspd, ForceMode.Impulse);
                    col.gameObject.GetComponent<Rigidbody>().AddRelativeTorque(direction * plrspd * 8f, ForceMode.Impulse);
                    col.gameObject.GetComponent<Rigidbody>().angularDrag = 0.05f;
                    mSlowMotion = 1;
                }
            }
            if (col.gameObject.tag == "Ramp" || col.gameObject.tag == "SmallRamp" || col.gameObject.tag == "TurnRampL" || col.gameObject.tag == "TurnRampR")
            {
                mSlowMotion = 1;
                if (col.gameObject.tag == "Ramp")
                {
                    mActionType = 0;
                }
                if (col.gameObject.tag == "SmallRamp")
                {
                    mActionType = 1;
                }
                if (col.gameObject.tag == "TurnRampL")
                {
                    mActionType = 2;
                }
                if (col.gameObject.tag == "TurnRampR")
                {
                    mActionType = 3;
                }
                // The jump flag stops a second ramp contact from stacking boost or restarting the
                // jump while one is under way.
                if (!jump)
                {
                    print("innnnnnnnn jumppp Caruser");
                    boostVal += 0.2f;
                    jump = true;
                    isSky = true;
                    GetComponentInParent<GameController>().PlayClip("Jump");
                }
            }
            // Touching the road after being airborne ends the jump state and resets the ramp type.
            if (col.gameObject.tag == "Road" && isSky)
            {
                jump = false;
                isSky = false;
                isDrift = false;
                mActionType = 0;
            }

            // Applies only when this object's root is named "RivalCar"; the AI car that was hit is
            // told to avoid contact for one second.
            if (transform.root.name == "RivalCar" && col.rigidbody != null)
            {
                var opponent = col.rigidbody.GetComponent<CarAIControl>();
                if (opponent != null)
                {
                    // tell the other car which player was the "winner" of the collision
                    // so he can slow down
                    opponent.m_AvoidOtherCarTime = Time.time + 1; // avoid for 1 second

                    // compute if we hit the other car in the front or in the back
                    if (Vector3.Angle(transform.forward, opponent.transform.position - transform.position) < 90)
                    {
                        // we hit the back of the other car
                        // make the other car slow down because he have to follow us
                        opponent.m_AvoidOtherCarSlowdown = 0.5f;
                    } // else, the other car hit us in the back. don't slow down more.

                    // steer around the car we've hit
                    Vector3 otherCarLocalDelta = transform.InverseTransformPoint(opponent.transform.position);
                    // The angle is positive when the other car is to the right. Mathf.Sign returns
                    // 1 for 0 and above, so the offset is 5 for a car ahead or to the right and 7
                    // for one to the left.
                    float otherCarAngle = Mathf.Atan2(otherCarLocalDelta.x, otherCarLocalDelta.z);
                    opponent.m_AvoidPathOffset = 6 - Mathf.Sign(otherCarAngle);
                    opponent.mPerfectTime = 0;
                }
            }
        }

    }
    private void OnCollisionStay(Collision col)
    {

    }
    private void OnCollisionExit(Collision col)
    {
    }
    /// <summary>
    /// Counts a lap only during play outside elimination mode, when the car is not flagged
    /// wrong-way and its local forward velocity is positive. Passing the gate backwards does not
    /// count.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Lap" && GameUi.Scr == GameUi.GameScr.GamePlayScr && GameShop.GameMode != GameShop.Elimination)
        {
            if (mWrongDirGo == 0)
            {
                bool isMovingForward = (transform.InverseTransformDirection(transform.GetComponent<Rigidbody>().velocity)).z > 0;
                if (isMovingForward)
                {
                    currentLap++;
                    // Finishing takes the next shared rank from GameController.mFinalRank and
                    // stores rank and time in the GameOver arrays at slot mCnt.
                    if (currentLap >= mTotalLap)
                    {
                        AdManager.Instance.ShowInterstitial();
                        transform.parent.GetComponent<GameController>().StopCarSound();
                        transform.parent.GetComponent<GameController>().BgStop();
                        GameUi.Scr = GameUi.GameScr.CompScr;
                        mPlrRank = GameController.mFinalRank = GameController.mFinalRank + 1;
                        GameOver.mRankArray[GameOver.mCnt] = mPlrRank;
                        GameOver.mTimeArray[GameOver.mCnt] = mPlayerTime;
                        GameOver.mCnt++;
                        transform.GetComponentInParent<GameController>().PlayClip("finish");
                        isBoost = isDrift = false;
                        BoostEffect(false);
                    }
                }
            }

        }
    }
    /// <summary>
    /// Started every frame, so while mSlowMotion stays 1 the slowdowns stack: 1, 0.85, 0.7225,
    /// 0.614, 0.522, then 0.444, where the 0.5 check stops them. WaitForSeconds counts scaled time,
    /// so the restore to 1 comes after one slowed second.
    /// </summary>
    IEnumerator SlowEffect()
    {
        if (mSlowMotion == 1)
        {
            if (Time.timeScale >= 0.5f)
            {
                Time.timeScale *= 0.85f;
            }
            yield return new WaitForSeconds(1f);
            Time.timeScale = 1f;
            mSlowMotion = 0;
        }
    }
    /// <summary>
    /// The dot product is not normalized, so the car counts as wrong-way only when the waypoint is
    /// far behind it. A target 250 units straight behind gives -250, which passes the -200
    /// threshold; one 150 units behind does not.
    /// </summary>
    void WrongDir()
    {
        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            Vector3 wDir = mTracker.target.position - transform.position;
            float dotProduct = Vector3.Dot(wDir, transform.forward);
            if (dotProduct < -200)
            {
                mWrongDirGo = 1;
                mCanvas.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = "Wrong Direction";
                // counter rises every frame and counter1 every fifth frame, when the warning clip
                // plays. The text is visible while counter1 is a multiple of 5.
                mCanvas.transform.GetChild(0).GetChild(2).GetComponent<Text>().enabled = counter1 % 5 == 0;
                counter++;
                if (counter % 5 == 0)
                {
                    counter1++;
                    transform.GetComponentInParent<GameController>().PlayClip("WrongDir");
                }
            }
            else
            {
                mCanvas.transform.GetChild(0).GetChild(2).GetComponent<Text>().enabled = false;
                mWrongDirGo = 0;
            }
        }
    }

    /// <summary>
    /// Puts the car back on its current waypoint target, facing along the route. This happens after
    /// a fall or climb beyond ±50 (after 0.5 seconds), after being tipped over while nearly still
    /// (after 2 seconds), or at once beyond ±100.
    /// </summary>
    void ResetCar()
    {
        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            velocity = transform.InverseTransformDirection(transform.GetComponent<Rigidbody>().velocity);
            // Velocity is in local space, so "falling" means moving down relative to the car's own
            // up axis.
            if ((velocity.y < -1 && transform.position.y < -50) || (velocity.y > 1 && transform.position.y > 50))
            {
                mResetCnt += Time.deltaTime * 2;
                if (mResetCnt > 1)
                {
                    Vector3 newPos = mTracker.target.position;
                    newPos.y += 2;
                    transform.position = newPos;
                    // This checks the quaternion's z component, not an Euler angle. Zeroing x and
                    // z in the quaternion leaves only the yaw part of the route direction.
                    if (transform.rotation.z != 0)
                    {
                        Quaternion rot = Quaternion.LookRotation(mTracker.circuit.GetRoutePoint(mTracker.progressDistance).direction);
                        rot.x = 0;
                        rot.z = 0;
                        transform.rotation = rot;
                        transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        mResetCnt = 0;
                    }
                }
            }
            else if (velocity.magnitude < 2)
            {
                // Euler angles run from 0 to 360, so this is true when pitch or roll lies between
                // 30 and 330 degrees, which means tipped over more than 30 degrees either way.
                if (((360 - transform.rotation.eulerAngles.x) > 30 && (360 - transform.rotation.eulerAngles.x) < 330) || ((360 - transform.rotation.eulerAngles.z) > 30 && (360 - transform.rotation.eulerAngles.z) < 330))
                {
                    mResetCnt += Time.deltaTime;
                }
                if (mResetCnt > 2)
                {
                    Vector3 newPos = mTracker.target.position;
                    newPos.y += 1.5f;
                    transform.position = newPos;
                    transform.rotation = Quaternion.LookRotation(mTracker.circuit.GetRoutePoint(mTracker.progressDistance).direction);
                    transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    mResetCnt = 0;
                }
            }
            else if (transform.position.y < -100 || transform.position.y > 100)
            {
                Vector3 newPos = mTracker.target.position;
                newPos.y += 1.5f;
                transform.position = newPos;
                transform.rotation = Quaternion.LookRotation(mTracker.circuit.GetRoutePoint(mTracker.progressDistance).direction);
                mResetCnt = 0;
                transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// isShadow ends up true only when a 2-unit ray down hits Road or Railing and the car is nearly
    /// level. Pitch must be within 5 degrees below or 10 above 0, by the same 360-based test as in
    /// ResetCar, and roll within 30 degrees.
    /// </summary>
    void HideShadow()
    {
        isShadow = false;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 2))
        {
            if (hit.transform.tag == "Road" || hit.transform.tag == "Railing")
            {
                isShadow = true;
            }
        }

        if ((((360 - transform.rotation.eulerAngles.x) > 10) && (360 - transform.rotation.eulerAngles.x) < 355) || (((360 - transform.rotation.eulerAngles.z) > 30) && (360 - transform.rotation.eulerAngles.z) < 330))
        {
            isShadow = false;
        }
    }
    /// <summary>
    /// Autopilot used after the race. Top speed is pinned at 100 and the car steers toward the
    /// waypoint target, which Perlin noise shifts sideways by up to 2 units. Steering is the angle
    /// in degrees times 0.01, clamped, so a target 45 degrees to the right gives 0.45.
    /// </summary>
    void AutoMove()
    {
        float desiredSpeed = 100;
        m_Car.m_Topspeed = desiredSpeed;
        Vector3 tmp = mTracker.target.position;
        tmp += mTracker.target.right * (Mathf.PerlinNoise(Time.time * 0.1f, 1f) * 2f - 1f) * 2f;
        float acceleration = desiredSpeed >= m_Car.CurrentSpeed ? 1f : -1f;
        float accel = Mathf.Clamp(desiredSpeed * acceleration, -1f, 1f);
        accel *= 0.9f + Mathf.PerlinNoise(Time.time * 0.1f, 100f) * 0.1f;
        Vector3 localTarget = transform.InverseTransformPoint(tmp);
        float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
        float steer = Mathf.Clamp(targetAngle * 0.01f, -1f, 1f) * Mathf.Sign(desiredSpeed);
        m_Car.Move(steer, 0, 0, 0);
        plrspd = m_Car.CurrentSpeed;
        ResetCar();
    }
    /// <summary>
    /// Adds drift forces scaled by angular drag. Steering beyond ±0.05 sets dir to that side, and
    /// one second of straight steering ends the drift. With steer 0.3, dir is 1 and the sum is 1.3,
    /// giving yaw torque 0.325·sp, sideways force -1.56·sp and forward force 2.6·sp.
    /// </summary>
    void DriftCar(float steer)
    {
        if (isDrift)
        {
            isBoost = false;
            BoostEffect(false);
            float sp = transform.GetComponent<Rigidbody>().angularDrag * 200 * Time.deltaTime;
            if (steer < -0.05f)
            {
                dir = -1;
            }
            else if (steer > 0.05f)
            {
                dir = 1;
            }
            else
            {
                dir = 0;
                mDriftTime += Time.deltaTime * 2;
                if (mDriftTime > 2)
                {
                    isDrift = false;
                    mDriftTime = 0;
                }
            }
            Rigidbody myBody = transform.GetComponent<Rigidbody>();
            Vector3 dif = new Vector3(0, (dir + steer) * 0.25f, 0);
            myBody.AddRelativeTorque(dif * sp, ForceMode.Impulse);
            dif = new Vector3(-(dir + steer) * 1.2f, 0, Mathf.Abs(dir + steer) * 2);
            myBody.AddRelativeForce(dif * sp, ForceMode.Impulse);
            // Every fourth drift step adds 0.003 to the meter.
            if (mDriftCnt % 4 == 0)
            {
                boostVal += 0.003f;
            }
            mDriftCnt++;
        }
    }
    /// <summary>
    /// When colval is 1, pushes the car up and spins it by ForceVector, both scaled by its speed,
    /// and starts slow motion.
    /// </summary>
    IEnumerator ApplyCollisionForce()
    {
        if (colval == 1)
        {
            mSlowMotion = 1;
            transform.GetComponent<Rigidbody>().AddRelativeForce(Vector3.up * plrspd, ForceMode.Impulse);
            transform.GetComponent<Rigidbody>().AddRelativeTorque(ForceVector * plrspd * 5f, ForceMode.Impulse);
            yield return new WaitForSeconds(0.2f);
            colval = 0;
        }
    }
    /// <summary>
    /// Adds a forward impulse of Power each physics step unless jumping. Any positive val gives
    /// full Power, so 0.1 pushes as hard as 1, while -1 gives -Power and pushes backward.
    /// </summary>
    void AddPower(float val)
    {
        if (!jump)
        {
            transform.GetComponent<Rigidbody>().AddForce(transform.forward * (val < 0 ? Power * val : Power), ForceMode.Impulse);
        }
    }
    /// <summary>
    /// Runs again on every physics step while jump is set, so the ramp impulse repeats until the
    /// first copy finishes waiting and clears jump.
    /// </summary>
    IEnumerator ApplyJumpForce()
    {
        if (jump)
        {
            float power;
            // The push is inversely proportional to speed: at plrspd 90 with a 0.02 step,
            // 360/90·1600·0.02 = 128. At speed 0 the division gives infinity, which the check
            // below replaces with 0.
            power = 360 / plrspd * 1600 * Time.deltaTime;
            if (plrspd < 70)
            {
                power = 0;
            }
            switch (mActionType)
            {
                case 0:
                    transform.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * mSteer.x * 2, power * 0.7f, power * 0.9f), ForceMode.Impulse);
                    break;
                case 1:
                    transform.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * mSteer.x * 2, power * 0.3f, power * 0.5f), ForceMode.Impulse);
                    break;

                // The turn ramps add roll torque in opposite directions (positive z for left,
                // negative z for right).
                case 2:
                    transform.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * mSteer.x * 2, power * 2, power * 1.5f), ForceMode.Impulse);
                    transform.GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(0, 0, 500 * Time.deltaTime * 100), ForceMode.Impulse);
                    break;
                case 3:
                    transform.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(power * mSteer.x, power * 2, power * 1.5f), ForceMode.Impulse);
                    transform.GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(0, 0, -500 * Time.deltaTime * 100), ForceMode.Impulse);
                    break;
            }
            float time = 2;
            if (mActionType == 2 || mActionType == 3)
            {
                time = 1.2f;
            }
            yield return new WaitForSeconds(time);
            jump = false;
        }
    }
    /// <summary>
    /// Turns boost off once the meter is empty while draining, keeps the particles in step with
    /// isBoost, and pushes the car forward with a 20-unit impulse on each physics step while
    /// boosting.
    /// </summary>
    IEnumerator Boost()
    {
        if (boostVal <= 0f && boostInc < 0f)
            isBoost = false;
        BoostEffect(isBoost);
        if (isBoost && boostVal > 0f && GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            float power = 20f;
            transform.GetComponent<Rigidbody>().AddForce(transform.forward * power, ForceMode.Impulse);
            yield return null;
        }
    }

    /// <summary>
    /// Toggles emission on the ParticleSystem of every child of the boost-effect object, so each
    /// child must have one.
    /// </summary>
    void BoostEffect(bool isShow)
    {
        for (int i = 0; i < BoostEffectObj.transform.childCount; i++)
        {
            var em = BoostEffectObj.transform.GetChild(i).gameObject.GetComponent<ParticleSystem>().emission;
            em.enabled = isShow;
        }
    }
    /// <summary>
    /// Wraps an angle into (-180, 180] for non-negative input, for example 270 to -90. C# % keeps
    /// the sign, so -270 comes back unchanged.
    /// </summary>
    float GetAngle(float angle)
    {
        angle %= 360;
        if (angle > 180) return angle - 360;
        return angle;
    }
}
