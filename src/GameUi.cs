/*
 * Drives the game's menu screens and in-race buttons through one shared screen state, GameUi.Scr.
 * In the "Ui" scene, Start finds each panel by its child index, and Update redraws the panel that
 * matches Scr every frame from GameShop's static data: cash, stars, car stats and unlock rules. In
 * other scenes Start only sets Scr to GameStartScr, and Update does nothing. The button handlers
 * change Scr, drive each panel's Animator through its "Motion" integer, write GameShop's static
 * fields and pass scene loads to GameLoading components. Scr and the two volume values are static,
 * so they keep their values across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUi : MonoBehaviour
{
    /// <summary>
    /// The current screen, switched on by Update and set by the handlers. Because it is static it
    /// survives scene loads; Start overwrites it only outside the "Ui" scene.
    /// </summary>
    public static GameUi.GameScr Scr;
    /// <summary>
    /// The panel fields from here to mGameExit are assigned only in the "Ui" scene, so any code
    /// that uses them must run in that scene.
    /// </summary>
    private GameObject mMainMenu;
    private GameObject mGameShop;
    private GameObject mGameLev;
    private GameObject mNotEnough;
    private GameObject mGameMode;
    private GameObject mGameSetting;
    private GameObject mGameExit;
    [SerializeField]
    private GameObject ShopCars;
    /// <summary>
    /// Scr stored as an int when settings open, so BackSetting can animate the right panel back in
    /// and restore Scr.
    /// </summary>
    private int mPrevScr;
    /// <summary>
    /// Preview image number, 0 to 4, set by OnClickLev and turned into the sprite path "ui/Level"
    /// plus the number on the mode screen.
    /// </summary>
    private int mTrackNo;
    /// <summary>
    /// Indexed directly by GameShop.GameMode, so every value that field can hold needs an entry
    /// here.
    /// </summary>
    private string[] ModeName = new string[] { "Classic", "V/S", "Elimination" };
    /// <summary>
    /// 0 while browsing the shop from the main menu, 1 once the level, mode and shop sequence has
    /// begun; it decides whether shop child 8 or child 9 appears for an owned car.
    /// </summary>
    private int mStartPlay;
    /// <summary>
    /// When true, LoadGamePlay returns before starting a track load. Start clears it each time the
    /// "Ui" scene opens.
    /// </summary>
    public static bool isLevLoad;
    /// <summary>
    /// Static volume levels that carry across scenes. Start copies them into the settings sliders,
    /// SettingScr reads the sliders back each frame, and PlayClip and PlayBg apply them.
    /// </summary>
    public static float mSndVal = 1f;
    public static float mMusicVal = 1f;
    /// <summary>
    /// Prefix that the "Rate" handler joins with Application.identifier before passing the result
    /// to Application.OpenURL.
    /// </summary>
    private static string Rate = "market://details?id=";
    private AudioSource mSrc_Clip;
    /// <summary>
    /// Music source, created only in the "Ui" scene; PlayBg and StopBg check it for null because of
    /// this.
    /// </summary>
    private AudioSource mSrc_Bg;
    [SerializeField]
    private AudioClip mClip_Buy;
    [SerializeField]
    private AudioClip mClip_Click;
    [SerializeField]
    private AudioClip mClip_Bg;
    [SerializeField]
    private AudioClip mClip_Play;

    private void Start()
    {
      AdManager.Instance.LoadInterstitial();
      AdManager.Instance.LoadRewardVideo();
      // Outside the menu scene the UI starts in the pre-race state, and Update returns early
      // there, so the null panel fields are never used.
      if (SceneManager.GetActiveScene().name != "Ui")
        GameUi.Scr = GameUi.GameScr.GameStartScr;
      if (SceneManager.GetActiveScene().name == "Ui")
      {
        this.mStartPlay = 0;
        AdManager.Instance.HideBanner();
        // Child order is fixed: 0 main menu, 1 shop, 2 levels, 3 top bar, 4 not-enough-cash popup,
        // 5 loader, 6 mode, 7 settings, 8 exit. Reordering the hierarchy breaks every GetChild
        // call in this class.
        this.mMainMenu = this.transform.GetChild(0).gameObject;
        this.mGameShop = this.transform.GetChild(1).gameObject;
        this.mGameLev = this.transform.GetChild(2).gameObject;
        this.mNotEnough = this.transform.GetChild(4).gameObject;
        this.mGameMode = this.transform.GetChild(6).gameObject;
        this.mGameSetting = this.transform.GetChild(7).gameObject;
        this.mGameExit = this.transform.GetChild(8).gameObject;
        for (int index = 0; index < this.mGameLev.transform.GetChild(1).GetChild(0).childCount; ++index)
        {
          // The lambda captures a copy of the index. Captured directly, the for-loop variable is
          // shared by all iterations, so every button would pass the final count.
          int id = index;
          this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index).GetComponent<Button>().onClick.AddListener(() => this.OnClickLev(id));
        }
        // Sets the sliders from the saved statics before the first frame, because SettingScr
        // copies slider values back into the statics each frame.
        this.mGameSetting.transform.GetChild(1).GetChild(1).GetComponent<Slider>().value = GameUi.mSndVal;
        this.mGameSetting.transform.GetChild(1).GetChild(3).GetComponent<Slider>().value = GameUi.mMusicVal;
        // The music source is created here, before PlayBg, because PlayBg returns without doing
        // anything while the source is null.
        this.mSrc_Bg = this.gameObject.AddComponent<AudioSource>();
        this.PlayBg();
        this.ShopCars.transform.GetComponent<GameShop>().GetData();
        GameUi.isLevLoad = false;
      }
      // The effects source is added in every scene, so PlayClip works both in menus and in races.
      this.mSrc_Clip = this.gameObject.AddComponent<AudioSource>();
    }

    private void Update()
    {
      // Every panel field is null outside the menu scene, so the rest of Update must not run
      // there.
      if (SceneManager.GetActiveScene().name != "Ui")
        return;
      // The music volume follows mMusicVal every frame, so moving the settings slider is heard at
      // once.
      if (this.mSrc_Bg != null)
        this.mSrc_Bg.volume = GameUi.mMusicVal;
      // Shop child 7 is shown in every screen while the selected car still has a nonzero price; a
      // price of 0 marks a car as owned.
      this.mGameShop.transform.GetChild(7).gameObject.SetActive(GameShop.mCarPrize[GameShop.mCurCarSel] > 0);
      switch (GameUi.Scr)
      {
        case GameUi.GameScr.MenuScr:
          // Escape on the main menu has the same effect as the Back button's MenuScr branch: it
          // opens the exit panel.
          if (!Input.GetKeyDown(KeyCode.Escape))
            break;
          GameUi.Scr = GameUi.GameScr.ExitScr;
          this.mGameExit.transform.GetComponent<Animator>().SetInteger("Motion", 1);
          this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameUi.GameScr.LevlScr:
          // Each level button has child 0 for stars, child 1 for a lock overlay holding a text,
          // and child 2. UnlockCondition column 0 is the star total required and column 1 is a car
          // index.
          for (int index1 = 0; index1 < this.mGameLev.transform.GetChild(1).GetChild(0).childCount; ++index1)
          {
            int unlockCondition = GameShop.UnlockCondition[index1, 1];
            string str = string.Empty;
            // When column 1 is below 1 the lock text names the star count, so a row of (10, 0)
            // reads "10 needed to unlock."; a row of (0, 3) reads the name of car 3 followed by "
            // to unlock.".
            if (unlockCondition < 1)
              str = GameShop.UnlockCondition[index1, 0] + " needed to unlock.";
            else
              str = GameShop.CarName[GameShop.UnlockCondition[index1, 1]] + " to unlock.";
            this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = str;
            // A level stays locked while the star total is below its requirement or the car in
            // column 1 still has a price. OnClickLev applies the same test before starting a
            // level.
            this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(1).gameObject.SetActive(GameShop.GetTotalStar() < GameShop.UnlockCondition[index1, 0] || GameShop.mCarPrize[unlockCondition] > 0);
            // The lock's active state is read back, so the stars and child 2 are always the
            // opposite of the lock.
            bool activeSelf = this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(1).gameObject.activeSelf;
            this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(0).gameObject.SetActive(!activeSelf);
            this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(2).gameObject.SetActive(!activeSelf);
            for (int index2 = 0; index2 < this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(0).childCount; ++index2)
            {
              // Only the first LevStar[i] star images get the "ui/star0" sprite. For example, 3
              // earned stars with 5 images sets images 0 to 2 and leaves images 3 and 4 as they
              // are.
              if (index2 < GameShop.LevStar[index1])
                this.mGameLev.transform.GetChild(1).GetChild(0).GetChild(index1).GetChild(0).GetChild(index2).GetComponent<Image>().sprite = Resources.Load<Sprite>("ui/star0");
            }
          }
          break;
        case GameUi.GameScr.ShopScr:
          // The shop panel shows the name, price and stats of the car being browsed (mCurCarSel),
          // which may differ from the car in use (mCarSel).
          this.mGameShop.transform.GetChild(5).GetComponent<Text>().text = GameShop.CarName[GameShop.mCurCarSel];
          this.mGameShop.transform.GetChild(6).gameObject.SetActive(GameShop.mCarPrize[GameShop.mCurCarSel] > 0);
          this.mGameShop.transform.GetChild(6).GetChild(0).GetComponent<Text>().text = GameShop.mCarPrize[GameShop.mCurCarSel] + string.Empty;
          this.mGameShop.transform.GetChild(7).gameObject.SetActive(GameShop.mCarPrize[GameShop.mCurCarSel] > 0);
          // For an owned car, child 8 appears when the shop was opened from the menu and child 9
          // when it was reached during the play sequence.
          this.mGameShop.transform.GetChild(8).gameObject.SetActive(GameShop.mCarPrize[GameShop.mCurCarSel] == 0 && this.mStartPlay == 0);
          // Each stat bar divides by a fixed maximum: an ACC of 20 fills 20/25 = 0.8, and a TOPSPD
          // of 300 fills 300/400 = 0.75. Handling uses 1.5 as its maximum and nitro uses 0.18.
          this.mGameShop.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = GameShop.ACC[GameShop.mCurCarSel] / 25f;
          this.mGameShop.transform.GetChild(4).GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = GameShop.TOPSPD[GameShop.mCurCarSel] / 400f;
          this.mGameShop.transform.GetChild(4).GetChild(2).GetChild(0).GetComponent<Image>().fillAmount = GameShop.Hand[GameShop.mCurCarSel] / 1.5f;
          this.mGameShop.transform.GetChild(4).GetChild(3).GetChild(0).GetComponent<Image>().fillAmount = GameShop.Nitro[GameShop.mCurCarSel] / 0.18f;
          this.mGameShop.transform.GetChild(9).gameObject.SetActive(GameShop.mCarPrize[GameShop.mCurCarSel] == 0 && this.mStartPlay == 1);
          break;
        case GameUi.GameScr.PreviewScr:
          // Inside this case the comparison is always false, so the top bar's image and every
          // child except child 0 are hidden during the car preview.
          this.transform.GetChild(3).GetComponent<Image>().enabled = GameUi.Scr != GameUi.GameScr.PreviewScr;
          for (int index = 0; index < this.transform.GetChild(3).childCount; ++index)
          {
            if (index != 0)
              this.transform.GetChild(3).GetChild(index).gameObject.SetActive(GameUi.Scr != GameUi.GameScr.PreviewScr);
          }
          break;
        case GameUi.GameScr.GameModeScr:
          // The Image only gets a new sprite when the track number changes, so Resources.Load is
          // not called every frame.
          this.mGameMode.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = this.ModeName[GameShop.GameMode];
          if (this.mGameMode.transform.GetChild(6).GetComponent<Image>().sprite.name != "Level" + this.mTrackNo)
            this.mGameMode.transform.GetChild(6).GetComponent<Image>().sprite = Resources.Load<Sprite>("ui/Level" + this.mTrackNo);
          break;
        case GameUi.GameScr.SettingScr:
          // The sliders are the source of the volume values while settings are open.
          GameUi.mSndVal = this.mGameSetting.transform.GetChild(1).GetChild(1).GetComponent<Slider>().value;
          GameUi.mMusicVal = this.mGameSetting.transform.GetChild(1).GetChild(3).GetComponent<Slider>().value;
          Color color1 = this.mGameSetting.transform.GetChild(1).GetChild(6).gameObject.GetComponent<Image>().color;
          // The chosen control scheme is drawn at full alpha and the other at half: mControl 0
          // brightens child 6, and mControl 1 brightens child 7.
          color1.a = GameShop.mControl == 0 ? 1f : 0.5f;
          this.mGameSetting.transform.GetChild(1).GetChild(6).gameObject.GetComponent<Image>().color = color1;
          Color color2 = this.mGameSetting.transform.GetChild(1).GetChild(7).gameObject.GetComponent<Image>().color;
          color2.a = GameShop.mControl == 1 ? 1f : 0.5f;
          this.mGameSetting.transform.GetChild(1).GetChild(7).gameObject.GetComponent<Image>().color = color2;
          break;
      }
      // The top bar is hidden only on the settings screen.
      this.transform.GetChild(3).gameObject.SetActive(GameUi.Scr != GameUi.GameScr.SettingScr);
      this.transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text = GameShop.mTotalCash + string.Empty;
      // Star progress is the earned total over 5 stars per level. For example, a LevStar array of
      // 27 entries shows "x/135".
      this.transform.GetChild(3).GetChild(2).GetChild(0).GetComponent<Text>().text = GameShop.GetTotalStar() + "/" + (GameShop.LevStar.Length * 5);
    }

    /// <summary>
    /// Routes every menu and race button by its string. The checks are separate ifs, not else-ifs,
    /// so each string must match only one branch.
    /// </summary>
    public void OnClick(string str)
    {
      // "Buy" skips the click sound because a successful purchase plays the buy clip.
      if (str != "Buy")
        this.PlayClip(this.mClip_Click);
      if (str == "Shop")
      {
        AdManager.Instance.ShowInterstitial();
        this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Back_Btn");
        this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 1);
        this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", 1);
        GameUi.Scr = GameUi.GameScr.ShopScr;
      }
      // This starts the play sequence: level choice, then mode, then shop, with mStartPlay set to
      // 1.
      if (str == "Next")
      {
        AdManager.Instance.ShowInterstitial();
        this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Back_Btn");
        this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 1);
        this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", 1);
        GameUi.Scr = GameUi.GameScr.LevlScr;
        this.mStartPlay = 1;
      }
      if (str == "NextFromShop")
      {
        this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Back_Btn");
        this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", -1);
        this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", 1);
        GameUi.Scr = GameUi.GameScr.LevlScr;
        // Entering level choice from the shop commits the car being browsed as the selected car.
        GameShop.mCarSel = GameShop.mCurCarSel;
        this.mStartPlay = 1;
      }
      // Only these four screens are animated out. Any other Scr is still saved and restored by
      // BackSetting.
      if (str == "Setting")
      {
        switch (GameUi.Scr)
        {
          case GameUi.GameScr.MenuScr:
            this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 1);
            break;
          case GameUi.GameScr.ShopScr:
            this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", -1);
            break;
          case GameUi.GameScr.LevlScr:
            this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", -1);
            break;
          case GameUi.GameScr.GameModeScr:
            this.mGameMode.transform.GetComponent<Animator>().SetInteger("Motion", -1);
            break;
        }
        // Scr must be saved before it is overwritten with SettingScr, or BackSetting could not
        // return to the previous screen.
        this.mPrevScr = (int) GameUi.Scr;
        GameUi.Scr = GameUi.GameScr.SettingScr;
        this.mGameSetting.transform.GetComponent<Animator>().SetInteger("Motion", 1);
      }
      if (str == "BackSetting")
      {
        switch (this.mPrevScr)
        {
          // These are the only screens that the Setting branch animates away.
          case (int) GameUi.GameScr.MenuScr:
            this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 2);
            break;
          case (int) GameUi.GameScr.ShopScr:
            this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", -2);
            break;
          case (int) GameUi.GameScr.LevlScr:
            this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", -2);
            break;
          case (int) GameUi.GameScr.GameModeScr:
            this.mGameMode.transform.GetComponent<Animator>().SetInteger("Motion", -2);
            break;
        }
        // The saved int is cast back into the enum, so the enum's numbers must stay stable.
        GameUi.Scr = (GameUi.GameScr) this.mPrevScr;
        this.mGameSetting.transform.GetComponent<Animator>().SetInteger("Motion", 2);
      }
      // Back depends on the current screen: shop and level go to the menu, preview goes to the
      // shop, mode goes to the levels, and the menu opens the exit panel.
      if (str == "Back")
      {
        switch (GameUi.Scr)
        {
          case GameUi.GameScr.ShopScr:
            this.mStartPlay = 0;
            this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 2);
            this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", 2);
            GameUi.Scr = GameUi.GameScr.MenuScr;
            this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Exit_Btn");
            // Leaving the shop lets GameShop reset its display to the selected car, since browsing
            // may have moved to another car.
            this.ShopCars.GetComponent<GameShop>().SetCorrectCar();
            break;
          case GameUi.GameScr.LevlScr:
            this.mStartPlay = 0;
            GameUi.Scr = GameUi.GameScr.MenuScr;
            this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", 2);
            this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 2);
            this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Exit_Btn");
            break;
          case GameUi.GameScr.PreviewScr:
            this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", 1);
            // The orbit camera is reset on the main camera, which must carry a TouchOrbit
            // component.
            Camera.main.GetComponent<TouchOrbit>().SetCamera();
            GameUi.Scr = GameUi.GameScr.ShopScr;
            this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Back_Btn");
            // Scr has just become ShopScr, so these lines show the top bar image and its children
            // again, undoing the hiding done in PreviewScr.
            this.transform.GetChild(3).GetComponent<Image>().enabled = GameUi.Scr != GameUi.GameScr.PreviewScr;
            for (int index = 0; index < this.transform.GetChild(3).childCount; ++index)
            {
              if (index != 0)
                this.transform.GetChild(3).GetChild(index).gameObject.SetActive(GameUi.Scr != GameUi.GameScr.PreviewScr);
            }
            break;
          case GameUi.GameScr.MenuScr:
            GameUi.Scr = GameUi.GameScr.ExitScr;
            this.mGameExit.transform.GetComponent<Animator>().SetInteger("Motion", 1);
            this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 1);
            break;
          case GameUi.GameScr.GameModeScr:
            this.mStartPlay = 0;
            this.mGameMode.transform.GetComponent<Animator>().SetInteger("Motion", 2);
            this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", -2);
            GameUi.Scr = GameUi.GameScr.LevlScr;
            break;
        }
      }
      // The preview hides the shop panel and passes control to TouchOrbit. The Back branch for
      // PreviewScr reverses these steps.
      if (str == "Camera")
      {
        this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", 2);
        this.transform.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Back_Btn");
        GameUi.Scr = GameUi.GameScr.PreviewScr;
        Camera.main.GetComponent<TouchOrbit>().OnTouchCamera();
      }
      if (str == "Restart")
      {
        AdManager.Instance.LoadInterstitial();
        AdManager.Instance.ShowBanner();
        this.transform.GetChild(1).GetComponent<Animator>().SetInteger("Motion", 2);
        // In race scenes child 4 holds the GameLoading loader, unlike the menu scene where child 4
        // is the not-enough popup. The current scene is reloaded with the start state.
        this.transform.GetChild(4).GetComponent<GameLoading>().LoadLevel(SceneManager.GetActiveScene().name, (int) GameUi.GameScr.GameStartScr);
        this.transform.GetChild(4).GetComponent<Animator>().SetInteger("Motion", 1);
        // Time.timeScale is reset to 1 on every exit from the race, so the next scene does not
        // start with a changed time scale.
        Time.timeScale = 1f;
      }
      if (str == "Resume")
      {
        AdManager.Instance.LoadInterstitial();
        this.transform.GetChild(1).GetComponent<Animator>().SetInteger("Motion", 2);
        // Resuming only closes panel 1 and restores the time scale; the race scene stays loaded.
        GameUi.Scr = GameUi.GameScr.GamePlayScr;
        Time.timeScale = 1f;
      }
      if (str == "Quit Race")
      {
        AdManager.Instance.LoadInterstitial();
        AdManager.Instance.ShowBanner();
        // Quitting the race loads the menu scene and passes the menu state to the loader.
        this.transform.GetChild(4).GetComponent<GameLoading>().LoadLevel("Ui", (int) GameUi.GameScr.MenuScr);
        this.transform.GetChild(4).GetComponent<Animator>().SetInteger("Motion", 1);
        Time.timeScale = 1f;
      }
      if (str == "Comp Race")
      {
        AdManager.Instance.ShowInterstitial();
        this.transform.GetChild(2).GetComponent<Animator>().SetInteger("Motion", 1);
        // The GameOver component on child 2 fills in its results before Scr changes to OverScr.
        this.transform.GetChild(2).GetComponent<GameOver>().Set();
        GameUi.Scr = GameUi.GameScr.OverScr;
      }
      if (str == "Retry")
      {
        this.transform.GetChild(4).GetComponent<GameLoading>().LoadLevel(SceneManager.GetActiveScene().name, (int) GameUi.GameScr.GameStartScr);
        this.transform.GetChild(4).GetComponent<Animator>().SetInteger("Motion", 1);
      }
      if (str == "NextFromOver")
      {
        this.transform.GetChild(2).GetComponent<Animator>().SetInteger("Motion", 2);
        this.transform.GetChild(4).GetComponent<GameLoading>().LoadLevel("Ui", (int) GameUi.GameScr.MenuScr);
        this.transform.GetChild(4).GetComponent<Animator>().SetInteger("Motion", 1);
      }
      // A price of 0 means the car is owned, so pressing Buy on an owned car does nothing.
      if (str == "Buy" && GameShop.mCarPrize[GameShop.mCurCarSel] != 0)
      {
        // A purchase needs the cash to cover the price. With a price of 5000 and cash of 7000,
        // cash drops to 2000, the price becomes 0, the car is selected and the data is saved.
        if (GameShop.mCarPrize[GameShop.mCurCarSel] <= GameShop.mTotalCash)
        {
          this.PlayClip(this.mClip_Buy);
          GameShop.mTotalCash -= GameShop.mCarPrize[GameShop.mCurCarSel];
          GameShop.mCarPrize[GameShop.mCurCarSel] = 0;
          GameShop.mCarSel = GameShop.mCurCarSel;
          GameShop.SaveData();
        }
        else
        {
          this.mNotEnough.transform.GetComponent<Animator>().SetInteger("Motion", 1);
          // When a reward ad is loaded, the watch option is shown and the dismiss text reads "No";
          // otherwise only an "Ok" dismiss shows.
          if (AdManager.Instance.isLoadReward())
            this.mNotEnough.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "No";
          else
            this.mNotEnough.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "Ok";
          this.mNotEnough.transform.GetChild(0).GetChild(1).gameObject.SetActive(AdManager.Instance.isLoadReward());
        }
      }
      if (str == "No")
        this.mNotEnough.transform.GetComponent<Animator>().SetInteger("Motion", 2);
      if (str == "Watch")
      {
        this.mNotEnough.transform.GetComponent<Animator>().SetInteger("Motion", 2);
        // The popup is closed before the reward video is shown.
        AdManager.Instance.ShowRewardVideo();
      }
      if (str == "Rate")
        Application.OpenURL(GameUi.Rate + Application.identifier);
      // Confirms the exit panel opened by Back or Escape on the menu; "ExitNo" returns to the
      // menu.
      if (str == "ExitYes")
        Application.Quit();
      if (str == "ExitNo")
      {
        GameUi.Scr = GameUi.GameScr.MenuScr;
        this.mGameExit.transform.GetComponent<Animator>().SetInteger("Motion", 2);
        this.mMainMenu.transform.GetComponent<Animator>().SetInteger("Motion", 2);
      }
      // The mode screen leads into the shop with mStartPlay at 1, so an owned car shows shop child
      // 9 rather than child 8.
      if (str == "NextFromMode")
      {
        this.mGameMode.transform.GetComponent<Animator>().SetInteger("Motion", -1);
        this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", 1);
        this.mStartPlay = 1;
        GameUi.Scr = GameUi.GameScr.ShopScr;
      }
      // The control scheme is 1 for touch and 0 for sensor; SettingScr highlights the current one.
      if (str == "Touch")
        GameShop.mControl = 1;
      if (!(str == "Sensor"))
        return;
      GameShop.mControl = 0;
    }

    /// <summary>
    /// Passes a steering value from a UI control into CarUserControl's static field.
    /// </summary>
    public void Steer(float val) => CarUserControl.tmpSteer = val;

    /// <summary>
    /// Called by each level button with its own index. It records the level, stops if the level is
    /// locked, and otherwise picks the track and mode and opens the mode screen.
    /// </summary>
    public void OnClickLev(int no)
    {
      this.PlayClip(this.mClip_Click);
      // mLevNo is stored before the lock test, so it changes even when the level turns out to be
      // locked.
      GameShop.mLevNo = no;
      int unlockCondition = GameShop.UnlockCondition[GameShop.mLevNo, 1];
      // This is the same lock rule the level screen shows in Update; a locked level leaves Scr and
      // the panels unchanged.
      if (GameShop.GetTotalStar() < GameShop.UnlockCondition[GameShop.mLevNo, 0] || GameShop.mCarPrize[unlockCondition] != 0)
        return;
      // Fixed table of level to track and mode for levels 0 to 26. Any other index keeps the
      // previous track and mode.
      switch (GameShop.mLevNo)
      {
        case 0:
          GameShop.mTrackName = GameShop.IceLand;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 1:
          GameShop.mTrackName = GameShop.Desert;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 2:
          GameShop.mTrackName = GameShop.IceLand;
          GameShop.GameMode = GameShop.VS;
          break;
        case 3:
          GameShop.mTrackName = GameShop.DesertRev;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 4:
          GameShop.mTrackName = GameShop.HighWay;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 5:
          GameShop.mTrackName = GameShop.HighWayRev;
          GameShop.GameMode = GameShop.VS;
          break;
        case 6:
          GameShop.mTrackName = GameShop.Desert;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 7:
          GameShop.mTrackName = GameShop.IceLandRev;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 8:
          GameShop.mTrackName = GameShop.ExpressHighWayRev;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 9:
          GameShop.mTrackName = GameShop.Desert;
          GameShop.GameMode = GameShop.VS;
          break;
        case 10:
          GameShop.mTrackName = GameShop.DreamCity;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 11:
          GameShop.mTrackName = GameShop.ExpressHighWay;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 12:
          GameShop.mTrackName = GameShop.HighWay;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 13:
          GameShop.mTrackName = GameShop.IceLandRev;
          GameShop.GameMode = GameShop.VS;
          break;
        case 14:
          GameShop.mTrackName = GameShop.HighWayRev;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 15:
          GameShop.mTrackName = GameShop.ExpressHighWay;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 16:
          GameShop.mTrackName = GameShop.DesertRev;
          GameShop.GameMode = GameShop.VS;
          break;
        case 17:
          GameShop.mTrackName = GameShop.IceLandRev;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 18:
          GameShop.mTrackName = GameShop.ExpressHighWayRev;
          GameShop.GameMode = GameShop.VS;
          break;
        case 19:
          GameShop.mTrackName = GameShop.DesertRev;
          GameShop.GameMode = GameShop.Classic;
          break;
        case 20:
          GameShop.mTrackName = GameShop.HighWay;
          GameShop.GameMode = GameShop.VS;
          break;
        case 21:
          GameShop.mTrackName = GameShop.IceLand;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 22:
          GameShop.mTrackName = GameShop.ExpressHighWay;
          GameShop.GameMode = GameShop.VS;
          break;
        case 23:
          GameShop.mTrackName = GameShop.HighWayRev;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 24:
          GameShop.mTrackName = GameShop.DreamCity;
          GameShop.GameMode = GameShop.VS;
          break;
        case 25:
          GameShop.mTrackName = GameShop.ExpressHighWayRev;
          GameShop.GameMode = GameShop.Elimination;
          break;
        case 26:
          GameShop.mTrackName = GameShop.DreamCity;
          GameShop.GameMode = GameShop.Classic;
          break;
      }
      // A track and its reverse share one preview image. For example, HighWay and HighWayRev
      // both use "ui/Level2", and DreamCity alone uses "ui/Level4".
      switch (GameShop.mTrackName)
      {
        case GameShop.Desert:
        case GameShop.DesertRev:
          this.mTrackNo = 0;
          break;
        case GameShop.IceLand:
        case GameShop.IceLandRev:
          this.mTrackNo = 1;
          break;
        case GameShop.HighWay:
        case GameShop.HighWayRev:
          this.mTrackNo = 2;
          break;
        case GameShop.ExpressHighWay:
        case GameShop.ExpressHighWayRev:
          this.mTrackNo = 3;
          break;
        case GameShop.DreamCity:
          this.mTrackNo = 4;
          break;
      }
      // The level panel moves out with -1 so that Back from the mode screen can bring it back with
      // -2.
      GameUi.Scr = GameUi.GameScr.GameModeScr;
      this.mGameMode.transform.GetComponent<Animator>().SetInteger("Motion", 1);
      this.mGameLev.transform.GetComponent<Animator>().SetInteger("Motion", -1);
    }

    /// <summary>
    /// Plays the click sound, then passes the arrow direction to the shop to change the browsed
    /// car.
    /// </summary>
    public void OnclickLeftRight(int sel)
    {
      this.PlayClip(this.mClip_Click);
      this.ShopCars.GetComponent<GameShop>().OnClickArrow(sel);
    }

    /// <summary>
    /// Starts the race chosen through the level, mode and shop screens, using the loader on child
    /// 5.
    /// </summary>
    public void LoadGamePlay()
    {
      // The menu music stops before the play clip, which then sounds over silence.
      this.StopBg();
      this.PlayClip(this.mClip_Play);
      AdManager.Instance.ShowBanner();
      this.mGameShop.transform.GetComponent<Animator>().SetInteger("Motion", -1);
      // The sound, banner and shop animation above still run when this returns early; only the
      // scene load is skipped.
      if (GameUi.isLevLoad)
        return;
      // Each track value maps to a scene from "Track0" to "Track8"; a track value not listed
      // starts no load.
      switch (GameShop.mTrackName)
      {
        case GameShop.Desert:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track0", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.DesertRev:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track1", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.IceLand:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track2", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.IceLandRev:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track3", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.HighWay:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track4", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.HighWayRev:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track5", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.ExpressHighWay:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track6", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.ExpressHighWayRev:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track7", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
        case GameShop.DreamCity:
          this.transform.GetChild(5).GetComponent<GameLoading>().LoadLevel("Track8", (int) GameUi.GameScr.GameStartScr);
          this.transform.GetChild(5).GetComponent<Animator>().SetInteger("Motion", 1);
          break;
      }
    }

    /// <summary>
    /// One-shot effects follow the sound volume as it is when each clip starts.
    /// </summary>
    private void PlayClip(AudioClip mclip)
    {
      this.mSrc_Clip.volume = GameUi.mSndVal;
      this.mSrc_Clip.PlayOneShot(mclip);
    }

    /// <summary>
    /// Safe to call again, for example on every focus gain: it only calls Play when the music is
    /// not already playing.
    /// </summary>
    private void PlayBg()
    {
      if (this.mSrc_Bg == null)
        return;
      this.mSrc_Bg.volume = GameUi.mMusicVal;
      this.mSrc_Bg.clip = this.mClip_Bg;
      if (this.mSrc_Bg.isPlaying)
        return;
      this.mSrc_Bg.Play();
      // Looping is set after Play; it is in place before the clip ends, so the music keeps
      // repeating.
      this.mSrc_Bg.loop = true;
    }

    /// <summary>
    /// Stops the music and turns looping off. It runs at race start and when the app pauses in the
    /// menu scene.
    /// </summary>
    private void StopBg()
    {
      if (this.mSrc_Bg == null)
        return;
      this.mSrc_Bg.Stop();
      this.mSrc_Bg.loop = false;
    }

    /// <summary>
    /// Music is paused only in the menu scene, because that is the only scene with a music source.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
      if (!pauseStatus || !(SceneManager.GetActiveScene().name == "Ui"))
        return;
      this.StopBg();
    }

    /// <summary>
    /// Regaining focus in the menu scene restarts the music through PlayBg.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
      if (!hasFocus || !(SceneManager.GetActiveScene().name == "Ui"))
        return;
      this.PlayBg();
    }

    /// <summary>
    /// The numbers are stored as ints in mPrevScr and passed to GameLoading.LoadLevel, so they must
    /// not be renumbered.
    /// </summary>
    public enum GameScr
    {
      MenuScr = 0,
      ShopScr = 1,
      LevlScr = 2,
      PreviewScr = 3,
      GameStartScr = 4,
      GamePlayScr = 5,
      OverScr = 6,
      PauseScr = 7,
      CompScr = 8,
      EliminationScr = 9,
      NotEnoughScr = 10,
      GameModeScr = 11,
      SettingScr = 12,
      ExitScr = 13,
    }
  }
