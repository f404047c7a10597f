/*
 * Runs a race scene. It enables the player's chosen car among its children and ranks every car
 * each frame by waypoint distance. It also runs the Elimination countdown, pausing and the finish
 * line, and owns the in-race sound through five AudioSources added in Start. Update does its work
 * only while GameUi.Scr is GamePlayScr. UpdateRank writes ranks into CarAIControl and
 * CarUserControl, and the elimination and win checks read them back. Awake must run before
 * anything uses mTotalPlayer or Dist. PlayClip, PlayBgSound, StopCarSound and BgStop are public
 * for other scripts; GameOver calls BgStop.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives the scene; Awake zeroes it at each race start.
    /// </summary>
    public static int mFinalRank = 0;

    [SerializeField] private GameObject Opponent;
    [SerializeField] private GameObject mFinalLine;
    private GameObject mPlayer;
    
    /// <summary>
    /// Seconds left in the current elimination round, always a whole number. It starts at 1 so the
    /// elimination checks, which need mTime &lt; 1, cannot fire before the timer is first set.
    /// </summary>
    private float mTime = 1F;
    /// <summary>
    /// 0 means no elimination banner. An elimination sets it to 1, and Update then advances it at
    /// twice real time until it passes 5.
    /// </summary>
    private float showtime = 0;

    /// <summary>
    /// A gameplay-only clock running at double speed; it gates the finish line in VS and Classic.
    /// </summary>
    private float mCounter = 0F;

    /// <summary>
    /// One slot per racer, re-sorted each frame: opponents fill the first slots and the player the
    /// last.
    /// </summary>
    private float[] Dist;

    /// <summary>
    /// Racers still in. In Elimination it drops by one per eliminated opponent, so it is also the
    /// rank that goes out next.
    /// </summary>
    public int mTotalPlayer;
    private GameObject mCanvas;

    /// <summary>
    /// The Time.time, in whole seconds, at which the current round ends.
    /// </summary>
    private int mEliminationTime;
    private bool isOnce;

    private AudioSource mSrc_Car;
    private AudioSource mSrc_Bg;
    private AudioSource mSrc_Clip;
    private AudioSource mSrc_Clip2;
    private AudioSource mSrc_Clip3;
    [SerializeField] private AudioClip[] mClip_Car;
    [SerializeField] private AudioClip[] mClip_CarBoost;

    [SerializeField] private AudioClip mClip_BoostCollect;
    [SerializeField] private AudioClip mClip_Boost;
    [SerializeField] private AudioClip mClip_Brake1;
    [SerializeField] private AudioClip mClip_Brake2;
    [SerializeField] private AudioClip mClip_Start;
    [SerializeField] private AudioClip mClip_LevComp;
    [SerializeField] private AudioClip mClip_Eliminate;
    [SerializeField] private AudioClip mClip_EliminateBeep;
    [SerializeField] private AudioClip mClip_Finish;
    [SerializeField] private AudioClip mClip_Bg;
    [SerializeField] private AudioClip mClip_CrashSmall;
    [SerializeField] private AudioClip mClip_CrashBig;
    [SerializeField] private AudioClip mClip_WrongDir;
    [SerializeField] private AudioClip mClip_Jump;
    /// <summary>
    /// Set once the player is eliminated. It blocks a second player elimination and picks the
    /// banner wording.
    /// </summary>
    private bool yougone;
    /// <summary>
    /// Smoothed engine pitch, carried between frames by ChangePitch.
    /// </summary>
    private float pitch;
    void Awake()
    {
        AdManager.Instance.HideBanner();
        AdManager.Instance.LoadInterstitial();

        // Every car is switched off and only the selected one switched on. GameShop.mCarSel is
        // both the child index here and the index into the engine clip arrays.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        mPlayer = transform.GetChild(GameShop.mCarSel).gameObject;
        mPlayer.SetActive(true);

        // VS is the player against one opponent; every other mode races five cars.
        if (GameShop.GameMode != GameShop.VS)
            mTotalPlayer = 5;
        else
            mTotalPlayer = 2;

        Dist = new float[mTotalPlayer];
        mFinalRank = 0;
        mCounter = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
        showtime = 0F;
        mCanvas = GameObject.Find("GameCanvas");
        isOnce = false;
        // A placeholder only; the first gameplay frame in Elimination sets the real end time.
        mEliminationTime = (int)Time.time;

        mSrc_Car = gameObject.AddComponent<AudioSource>();
        // The three clip sources let brake and elimination sounds play alongside the main effects
        // without cutting them off.
        mSrc_Clip = gameObject.AddComponent<AudioSource>();
        mSrc_Clip2 = gameObject.AddComponent<AudioSource>();
        mSrc_Clip3 = gameObject.AddComponent<AudioSource>();
        mSrc_Bg = gameObject.AddComponent<AudioSource>();
        
        PlayBgSound();
        PlayClip("start");

        GameUi.isLevLoad = true;

        mFinalLine.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
        // Canvas child 0 is the gameplay HUD and child 3 the completion panel. HUD children 8 and
        // 9 are the elimination timer and the banner.
        mCanvas.transform.GetChild(0).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.GamePlayScr);
        mCanvas.transform.GetChild(3).gameObject.SetActive(GameUi.Scr == GameUi.GameScr.CompScr);
        mCanvas.transform.GetChild(0).GetChild(8).gameObject.SetActive(GameShop.GameMode == GameShop.Elimination);
        mCanvas.transform.GetChild(0).GetChild(9).gameObject.SetActive(GameShop.GameMode == GameShop.Elimination);

        // Music stops while the loading bar on canvas child 4 is filling on the way back to the
        // menu.
        if (mCanvas.transform.GetChild(4).GetChild(2).GetComponent<Image>().fillAmount > 0 && GameUi.Scr == GameUi.GameScr.MenuScr)
        {
            BgStop();
        }

        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {

            PlayCarSound();
            PlayBgSound();
            ChangePitch();

            // Escape pauses the race. Setting timeScale to 0 also freezes every counter in this
            // class that advances with Time.deltaTime.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                AdManager.Instance.ShowInterstitial();
                mCanvas.transform.GetChild(1).GetComponent<Animator>().SetInteger("Motion", 1);
                GameUi.Scr = GameUi.GameScr.PauseScr;
                Time.timeScale = 0;
                StopCarSound();
                BgStop();
            }

            if (GameShop.GameMode == GameShop.Elimination)
            {
                // isOnce makes the first 25-second round start on the first gameplay frame rather
                // than at scene load.
                if (!isOnce)
                {
                    mEliminationTime = 25 + (int)Time.time;
                    isOnce = true;
                }
                // mTime is always whole, so "f1" shows, for example, 14 seconds as "14.0".
                mTime = Mathf.Abs(mEliminationTime - (int)Time.time);
                mCanvas.transform.GetChild(0).GetChild(8).GetChild(0).GetComponent<Text>().text = (mTime % 60).ToString("f1");

                if (mTime < 12)
                {
                    // Under 12 seconds this is requested every frame. PlayClip only starts the
                    // beep when its source is idle, so it repeats instead of restarting.
                    PlayClip("eliminatebeep");
                }

                // The player wins Elimination by being rank 1 with one racer left. BgStop comes
                // before PlayBgSound so the idle source restarts with the level-complete music.
                if (transform.GetChild(GameShop.mCarSel).GetComponent<CarUserControl>().mPlrRank == 1 && mTotalPlayer == 1 && GameUi.Scr != GameUi.GameScr.CompScr)
                {
                    AdManager.Instance.ShowInterstitial();
                    BgStop();
                    StopCarSound();
                    PlayClip("finish");
                    GameUi.Scr = GameUi.GameScr.CompScr;
                    PlayBgSound();
                    CarUserControl.isBoost = CarUserControl.isDrift = false;
                }
                // After a decrement, mTotalPlayer + 1 is the rank just removed. For example, with
                // 5 racers rank 5 goes out, the count falls to 4, and the text reads "Player 5".
                mCanvas.transform.GetChild(0).GetChild(9).GetComponent<Text>().text = (yougone ? "You Eliminited" : "Player " + (mTotalPlayer + 1) + " Eliminited");

                // The banner shows while showtime is from 1 up to 5, about two seconds at its
                // double rate. When the banner hides, its alpha is faded back to 1.
                mCanvas.transform.GetChild(0).GetChild(9).GetComponent<Text>().enabled = (showtime >= 1 && showtime < 5);
                if (mCanvas.transform.GetChild(0).GetChild(9).GetComponent<Text>().enabled)
                {
                    mCanvas.transform.GetChild(0).GetChild(9).GetComponent<Text>().CrossFadeAlpha(.01f, 1, false);
                }
                if (showtime > 0)
                {
                    showtime += Time.deltaTime * 2;
                    if (showtime > 5)
                    {
                        showtime = 0F;
                        mCanvas.transform.GetChild(0).GetChild(9).GetComponent<Text>().CrossFadeAlpha(1, 1, false);
                    }
                }
            }

            UpdateRank();
            if (GameShop.GameMode == GameShop.VS || GameShop.GameMode == GameShop.Classic)
            {
                // mCounter grows by 2 per second, so the finish line appears after roughly 50
                // seconds of gameplay.
                mFinalLine.SetActive(mCounter > 100);
                mCounter += Time.deltaTime * 2;
            }
        }
    }

    private void UpdateRank()
    {
        if (GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            // Opponent children 0 to Length-2 fill the first slots, and the player's distance goes
            // last.
            for (int i = 0; i < Dist.Length; i++)
            {
                if (i < Dist.Length - 1)
                {
                    Dist[i] = Opponent.transform.GetChild(i).GetComponent<WaypointFollow>().mRankDistance;
                }
                else
                {
                    Dist[i] = mPlayer.transform.GetComponent<WaypointFollow>().mRankDistance;
                }
            }

            // An ascending sort, so a lower mRankDistance ranks higher. For example, distances 30,
            // 10, 20 become 10, 20, 30, and the car at 10 gets rank 1.
            for (int i = 0; i < Dist.Length; i++)
            {
                for (int j = i + 1; j < Dist.Length; j++)
                {
                    if (Dist[i] > Dist[j])
                    {
                        float tmp = Dist[i];
                        Dist[i] = Dist[j];
                        Dist[j] = tmp;
                    }
                }
            }

            // Ranks are given by matching sorted values back to cars, so two cars with equal
            // distances get the same rank. j is wrapped by the opponent count so it never indexes
            // past the last opponent.
            for (int i = 0; i < Dist.Length; i++)
            {
                for (int j = 0; j < Dist.Length; j++)
                {
                    if (Dist[i] == Opponent.transform.GetChild(j % Opponent.transform.childCount).GetComponent<WaypointFollow>().mRankDistance)
                    {
                        Opponent.transform.GetChild(j % Opponent.transform.childCount).GetComponent<CarAIControl>().mOppRank = i + 1;

                        // When the round's time is under 1 second, the opponent in last place
                        // (rank equal to mTotalPlayer) is hidden. The count then drops and a fresh
                        // 25-second round begins.
                        if (GameShop.GameMode == GameShop.Elimination && mTime < 1 && Opponent.transform.GetChild(j % Opponent.transform.childCount).GetComponent<CarAIControl>().mOppRank == mTotalPlayer)
                        {
                            Opponent.transform.GetChild(j % Opponent.transform.childCount).gameObject.SetActive(false);
                            if (mTotalPlayer > 0)
                            {
                                mTotalPlayer--;
                                showtime = 1;
                                yougone = false;
                                mEliminationTime = 25 + (int)Time.time;
                                PlayClip("eliminate");
                            }
                        }
                    }

                    if (Dist[i] == mPlayer.transform.GetComponent<WaypointFollow>().mRankDistance)
                    {
                        transform.GetChild(GameShop.mCarSel).GetComponent<CarUserControl>().mPlrRank = i + 1;

                        // Ranking last when the round ends eliminates the player. The switch to
                        // EliminationScr stops the gameplay branch of Update from running.
                        if (GameShop.GameMode == GameShop.Elimination && mTime < 1 && !yougone && transform.GetChild(GameShop.mCarSel).GetComponent<CarUserControl>().mPlrRank == mTotalPlayer)
                        {
                            AdManager.Instance.ShowInterstitial();
                            PlayClip("eliminate");
                            GameUi.Scr = GameUi.GameScr.EliminationScr;
                            CarUserControl.isBoost = CarUserControl.isDrift = false;
                            yougone = true;
                            showtime = 1;
                            StopCarSound();
                        }
                    }
                }
            }
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // When focus returns while paused, the sounds are silenced again and an interstitial is
        // shown.
        if (hasFocus && GameUi.Scr == GameUi.GameScr.PauseScr)
        {
            StopCarSound();
            BgStop();

            AdManager.Instance.ShowInterstitial();
        }
        else
        {
            
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Only a pause during gameplay is turned into the in-game pause screen.
        if (pauseStatus && GameUi.Scr == GameUi.GameScr.GamePlayScr)
        {
            PauseGame();
        }
    }

    private void PauseGame()
    {
        // This only loads an interstitial; it does not show it.
        AdManager.Instance.LoadInterstitial();
        StopCarSound();
        BgStop();
        GameUi.Scr = GameUi.GameScr.PauseScr;
        Time.timeScale = 0;
        mCanvas.transform.GetChild(1).GetComponent<Animator>().SetInteger("Motion", 1);
    }

    public void PlayClip(string str)
    {
        // Volume is refreshed from GameUi.mSndVal on each call. Names are matched exactly, and any
        // unknown name plays nothing.
        mSrc_Clip.volume = GameUi.mSndVal;
        mSrc_Clip2.volume = GameUi.mSndVal;
        mSrc_Clip3.volume = GameUi.mSndVal;
        switch (str)
        {
            case "boostcollect":
                mSrc_Clip.PlayOneShot(mClip_BoostCollect);
                break;
            case "boost":
                mSrc_Clip.PlayOneShot(mClip_Boost);
                break;
            case "brake_small":
                mSrc_Clip2.PlayOneShot(mClip_Brake1);
                break;
            case "brake_big":
                // brake_big and eliminatebeep start only on an idle source, so calling them every
                // frame does not restart the sound.
                if (!mSrc_Clip2.isPlaying)
                {
                    mSrc_Clip2.clip = mClip_Brake2;
                    mSrc_Clip2.Play();
                }
                break;
            case "start":
                mSrc_Clip.clip = mClip_Start;
                // The start clip is held back 4 seconds.
                mSrc_Clip.PlayDelayed(4);
                break;
            case "eliminate":
                mSrc_Clip3.PlayOneShot(mClip_Eliminate);
                break;
            case "eliminatebeep":
                if (!mSrc_Clip3.isPlaying)
                {
                    mSrc_Clip3.clip = mClip_EliminateBeep;
                    mSrc_Clip3.PlayDelayed(1);
                }
                break;
            case "finish":
                mSrc_Clip.PlayOneShot(mClip_Finish);
                break;
            case "SmallCrash":
                mSrc_Clip.PlayOneShot(mClip_CrashSmall);
                break;
            case "BigCrash":
                mSrc_Clip.PlayOneShot(mClip_CrashBig);
                break;
            case "WrongDir":
                // The wrong-direction warning waits until the main clip source is idle, so it
                // cannot stack on itself.
                if (!mSrc_Clip.isPlaying)
                {
                    mSrc_Clip.PlayOneShot(mClip_WrongDir);
                }
                break;
            case "Jump":
                mSrc_Clip.PlayOneShot(mClip_Jump);
                break;
        }
    }

    private void PlayCarSound()
    {

        if (mSrc_Car != null)
        {
            // The clip follows the boost flag and uses the selected car's index into both clip
            // arrays.
            mSrc_Car.clip = (CarUserControl.isBoost) ? mClip_CarBoost[GameShop.mCarSel] : mClip_Car[GameShop.mCarSel];
        }

        if (!mSrc_Car.isPlaying)
        {
            // Loop and volume are set only when playback starts. That is what restores the volume
            // StopCarSound set to zero.
            mSrc_Car.Play();
            mSrc_Car.loop = true;
            mSrc_Car.volume = GameUi.mSndVal;
        }
    }

    private void ChangePitch()
    {
        if (mSrc_Car != null)
        {
            // The target pitch is the speed fraction plus 0.2, so half top speed aims at 0.7 and a
            // standstill at 0.2. Each frame moves the pitch a deltaTime share of the gap toward
            // the target.
            float tmpPitch = transform.GetChild(GameShop.mCarSel).GetComponent<CarController>().CurrentSpeed / transform.GetChild(GameShop.mCarSel).GetComponent<CarController>().m_Topspeed;
            pitch = Mathf.Lerp(pitch, tmpPitch + 0.2F, Time.deltaTime);
            mSrc_Car.pitch = pitch;
        }
    }

    public void StopCarSound()
    {
        if (mSrc_Car != null)
        {
            // Pause, rather than Stop, so the next Play resumes from the same spot.
            mSrc_Car.Pause();
            mSrc_Car.loop = false;
            mSrc_Car.volume = 0F;
        }
    }

    public void PlayBgSound()
    {
        // The level-complete music is chosen on the completion and game-over screens; gameplay
        // uses the normal track. A new clip only sounds once the source is idle.
        mSrc_Bg.clip = (GameUi.Scr == GameUi.GameScr.CompScr || GameUi.Scr == GameUi.GameScr.OverScr) ? mClip_LevComp : mClip_Bg;

        if (!mSrc_Bg.isPlaying)
        {
            if (GameUi.Scr == GameUi.GameScr.CompScr)
                mSrc_Bg.PlayDelayed(1);
            else
                mSrc_Bg.Play();
            mSrc_Bg.loop = true;
            mSrc_Bg.volume = GameUi.mMusicVal;
        }
    }

    public void BgStop()
    {
        if (mSrc_Bg != null)
        {
            // Zeroing the volume and loop is undone by PlayBgSound when it next starts the source.
            mSrc_Bg.Stop();
            mSrc_Bg.loop = false;
            mSrc_Bg.volume = 0F;
        }
    }
}
