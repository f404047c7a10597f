/*
 * Drives the menu through host commands and checks what the player sees and what is saved: the
 * loading bar and ads at boot, the exit prompt, the car shop with buying and reward videos, the
 * camera preview, the level and mode screens, settings, and a second run from saved data. Each
 * test begins with Boot or Reset, which restore the static game state and clear saved data, and
 * the tests run one at a time because they share that static state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class MenuTests
{
    [Fact]
    public void BootLoadsAdsThenTheMenuAfterTheBar()
    {
        Reset();
        Host.Start();
        Runtime.Frame();
        // After the first frame the bar sits at 0.07 and stays there for the next 45 frames before
        // it starts to move.
        Assert.Equal(0.07f, Obj("LoadScreen/2").GetComponent<Image>().fillAmount, 3);
        Runtime.Frames(45);
        Assert.Equal(0.07f, Obj("LoadScreen/2").GetComponent<Image>().fillAmount, 3);
        Runtime.Frames(50);
        float bar = Obj("LoadScreen/2").GetComponent<Image>().fillAmount;
        Runtime.Frames(50);
        // Fifty frames are one second at 0.02 s a frame, so once the bar moves it fills by 0.1 a
        // second.
        Assert.Equal(bar + 0.1f, Obj("LoadScreen/2").GetComponent<Image>().fillAmount, 3);
        Runtime.Frames(450);
        Assert.Equal("Ui", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(GameUi.GameScr.MenuScr, GameUi.Scr);
        Assert.True(AdManager.Instance.isLoadReward());
        // The last ad line logged must be the banner being hidden, so the menu starts without a
        // banner even though a reward video is loaded.
        Assert.EndsWith("[ad] banner hidden", Log.ToString().Trim().Split('\n').Last(l => l.StartsWith("[ad]")).Trim());
        Assert.Contains("Canvas/TopBar/1/0: 0", Host.Show());
    }

    [Fact]
    public void BackAndEscapeOpenTheExitPromptAndRateOpensTheStore()
    {
        Boot();
        Do("click Back");
        Assert.Equal(GameUi.GameScr.ExitScr, GameUi.Scr);
        // ExitNo closes the prompt and Escape opens it again, so the screen ends up back on the
        // exit prompt.
        Do("click ExitNo", "key escape");
        Assert.Equal(GameUi.GameScr.ExitScr, GameUi.Scr);
        Do("click Rate");
        Assert.Equal("market://details?id=" + Application.identifier, Application.OpenedUrls.Last());
        Do("click ExitYes");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void ShopArrowsWrapAndShowTheCar()
    {
        Boot();
        // From car 0 the left arrow wraps to car 14, the last of 15 cars, and only that car's
        // model is left active in ShopCars.
        Do("click Shop", "arrow -1");
        Assert.Equal(14, GameShop.mCurCarSel);
        Assert.Equal(new[] { "M_MP3_12C" }, Obj("ShopCars").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.True(Obj("ShadowCars/M_MP3_12C").activeSelf);
        Assert.Equal("M_MP3_12C", Text("Canvas/Shop/5"));
        Assert.Equal("175000", Text("Canvas/Shop/6/0"));
        Assert.Equal(13f / 25f, Obj("Canvas/Shop/4/0/0").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(0.1f / 0.18f, Obj("Canvas/Shop/4/3/0").GetComponent<Image>().fillAmount, 3);
        Do("arrow 1");
        // The right arrow from car 14 wraps back to car 0.
        Assert.Equal(0, GameShop.mCurCarSel);
        Assert.False(Obj("Canvas/Shop/6").activeSelf);
        Do("arrow 1", "click Back");
        Assert.Equal(GameUi.GameScr.MenuScr, GameUi.Scr);
        // After browsing to car 1 and backing out, the shop shows P.207 again, not the car last
        // looked at.
        Assert.True(Obj("ShopCars/P.207").activeSelf);
        Assert.False(Obj("ShopCars/M.Kooper").activeSelf);
        Do("click Shop", "click NextFromShop");
        Assert.Equal(GameUi.GameScr.LevlScr, GameUi.Scr);
    }

    [Fact]
    public void BuyTakesThePriceAndSaves()
    {
        Boot();
        GameShop.mTotalCash = 10000;
        Do("click Shop", "arrow 1", "click Buy");
        // Car 1 costs 9500 here: 10000 less its price leaves 500, its price drops to 0 and it
        // becomes the car in use, saved under Cash and shown in the top bar.
        Assert.Equal(500, GameShop.mTotalCash);
        Assert.Equal(0, GameShop.mCarPrize[1]);
        Assert.Equal(1, GameShop.mCarSel);
        Assert.Equal(500, PlayerPrefs.GetInt("Cash"));
        Assert.Equal("500", Text("Canvas/TopBar/1/0"));
    }

    [Fact]
    public void TooLittleCashOffersTheRewardVideoOnlyWhenOneIsLoaded()
    {
        Boot();
        Do("click Shop", "arrow 1", "click Buy");
        // A fresh install has 0 cash, so the purchase fails and the prompt opens with Motion 1;
        // while a reward video is loaded it offers Watch and labels the other button No.
        Assert.Equal(1, Obj("Canvas/NotEnough").GetComponent<Animator>().GetInteger("Motion"));
        Assert.Equal("No", Text("Canvas/NotEnough/0/2/0"));
        Assert.True(Obj("Canvas/NotEnough/0/1").activeSelf);
        Do("click No");
        // No closes the prompt by setting Motion to 2.
        Assert.Equal(2, Obj("Canvas/NotEnough").GetComponent<Animator>().GetInteger("Motion"));

        // Without the boot nothing has loaded an ad.
        Reset();
        Host.Start("Ui");
        Runtime.Frame();
        Do("click Shop", "arrow 1", "click Buy");
        // With no video loaded the prompt offers only Ok, and the failed purchase leaves cash at
        // 0.
        Assert.Equal("Ok", Text("Canvas/NotEnough/0/2/0"));
        Assert.False(Obj("Canvas/NotEnough/0/1").activeSelf);
        Assert.Equal(0, GameShop.mTotalCash);
    }

    [Fact]
    public void WatchingTheRewardVideoPaysAndLoadsTheNext()
    {
        Boot();
        Do("click Shop", "arrow 1", "click Buy", "click Watch");
        // Watching pays 5000 on top of the 0 a fresh install starts with, saves it at once, and
        // loads the next video straight away.
        Assert.Equal(5000, GameShop.mTotalCash);
        Assert.Equal(5000, PlayerPrefs.GetInt("Cash"));
        Assert.Contains("[ad] reward video shown", Log.ToString());
        Assert.True(AdManager.Instance.isLoadReward());
    }

    [Fact]
    public void PreviewDragOrbitsTheCameraAndBackPutsItBack()
    {
        Boot();
        var cam = Camera.main.transform;
        Vector3 start = cam.position;
        Do("click Shop", "click Camera");
        Assert.Equal(GameUi.GameScr.PreviewScr, GameUi.Scr);
        // In preview the top bar loses its background and its first child shows while its second
        // is hidden.
        Assert.False(Obj("Canvas/TopBar").GetComponent<Image>().enabled);
        Assert.True(Obj("Canvas/TopBar/0").activeSelf);
        Assert.False(Obj("Canvas/TopBar/1").activeSelf);
        Do("drag 300 0");
        Vector3 car = Obj("ShopCars/P.207").transform.position;
        Assert.True((cam.position - start).magnitude > 1f);
        // A 300 pixel drag moves the camera more than a metre, yet its distance to the car stays
        // the same to one decimal place and it still faces the car within a degree, so the drag
        // orbits the car.
        Assert.Equal((start - car).magnitude, (cam.position - car).magnitude, 1);
        Assert.True(Vector3.Angle(cam.forward, car - cam.position) < 1f);
        Do("click Back");
        Assert.Equal(GameUi.GameScr.ShopScr, GameUi.Scr);
        // Back returns the camera to within a centimetre of where it started.
        Assert.True((cam.position - start).magnitude < 0.01f);
    }

    [Fact]
    public void LevelsShowStarsAndLocksAndOpenTheModeScreen()
    {
        Boot();
        GameShop.LevStar[0] = 2;
        Do("click Next");
        Assert.Equal(GameUi.GameScr.LevlScr, GameUi.Scr);
        // With 2 stars on level 0, level 1 stays locked behind 3 stars and level 8 behind owning
        // F_Fiesta.
        Assert.Equal("3 needed to unlock.", Text("Canvas/Levels/1/0/1/1/1/0"));
        Assert.True(Obj("Canvas/Levels/1/0/1/1").activeSelf);
        Assert.Equal("F_Fiesta to unlock.", Text("Canvas/Levels/1/0/8/1/1/0"));
        Assert.False(Obj("Canvas/Levels/1/0/0/1").activeSelf);
        Assert.Equal("star0", Obj("Canvas/Levels/1/0/0/0/1").GetComponent<Image>().sprite.name);
        Assert.Null(Obj("Canvas/Levels/1/0/0/0/2").GetComponent<Image>().sprite);
        // A locked level's button does nothing, so the screen stays on the level list.
        Do("level 1");
        Assert.Equal(GameUi.GameScr.LevlScr, GameUi.Scr);
        Do("level 0");
        Assert.Equal(GameUi.GameScr.GameModeScr, GameUi.Scr);
        Assert.Equal("Classic", Text("Canvas/Mode/1/0"));
        Assert.Equal("Level1", Obj("Canvas/Mode/6").GetComponent<Image>().sprite.name);
        Do("click Back");
        Assert.Equal(GameUi.GameScr.LevlScr, GameUi.Scr);
    }

    [Fact]
    public void LevelsUnlockByStarsOrByOwningTheCar()
    {
        Boot();
        GameShop.LevStar[0] = 3;
        // A price of 0 marks car 4 as owned, which unlocks level 8; 3 stars on level 0 unlock
        // level 1 but not level 2.
        GameShop.mCarPrize[4] = 0;
        Do("click Next");
        Assert.False(Obj("Canvas/Levels/1/0/1/1").activeSelf);
        Assert.False(Obj("Canvas/Levels/1/0/8/1").activeSelf);
        Assert.True(Obj("Canvas/Levels/1/0/2/1").activeSelf);
        Do("level 8");
        Assert.Equal(GameUi.GameScr.GameModeScr, GameUi.Scr);
        // Choosing level 8 sets mTrackName to 7.
        Assert.Equal(7, GameShop.mTrackName);
    }

    [Fact]
    public void SettingsSetVolumesAndSteeringAndGoBackWhereTheyCameFrom()
    {
        Boot();
        // Sound sets GameUi.mSndVal, music sets the volume of Canvas's first AudioSource, and
        // Touch sets mControl to 1.
        Do("click Setting", "sound 0.3", "music 0.4", "click Touch");
        Assert.Equal(GameUi.GameScr.SettingScr, GameUi.Scr);
        Assert.Equal(0.3f, GameUi.mSndVal);
        Assert.Equal(0.4f, Obj("Canvas").components.OfType<AudioSource>().First().volume);
        Assert.Equal(1, GameShop.mControl);
        // The chosen steering button is drawn at full alpha and the other one at half.
        Assert.Equal(1f, Obj("Canvas/Settings/1/7").GetComponent<Image>().color.a);
        Assert.Equal(0.5f, Obj("Canvas/Settings/1/6").GetComponent<Image>().color.a);
        Do("click BackSetting");
        Assert.Equal(GameUi.GameScr.MenuScr, GameUi.Scr);
        // BackSetting returns to whichever screen opened the settings, here the shop and the level
        // list.
        foreach (var (open, screen) in new[] { ("Shop", GameUi.GameScr.ShopScr), ("Next", GameUi.GameScr.LevlScr) })
        {
            Do("click " + open, "click Setting", "click BackSetting");
            Assert.Equal(screen, GameUi.Scr);
            Do("click Back");
        }
        // Opened from the mode screen, the settings return there, and Sensor sets mControl back to
        // 0.
        Do("click Next", "level 0", "click Setting", "click Sensor", "click BackSetting");
        Assert.Equal(GameUi.GameScr.GameModeScr, GameUi.Scr);
        Assert.Equal(0, GameShop.mControl);
    }

    [Fact]
    public void ASecondRunStartsFromTheSavedGame()
    {
        Boot();
        GameShop.mTotalCash = 10000;
        GameShop.LevStar[0] = 4;
        Do("click Shop", "arrow 1", "click Buy");
        string file = Path.GetTempFileName();
        // The saved data is written to a temporary file so that Reset can wipe it and the second
        // run can read it back.
        PlayerPrefs.WriteFile(file);

        Reset();
        PlayerPrefs.ReadFile(file);
        File.Delete(file);
        // Booting without a fresh reset keeps the data just read back, so the purchase and the 4
        // stars set on level 0 show up again.
        Boot(fresh: false);
        Assert.Equal(500, GameShop.mTotalCash);
        Assert.Equal(0, GameShop.mCarPrize[1]);
        Assert.Equal(4, GameShop.LevStar[0]);
        // The star count read back appears in the top bar as 4 of 135.
        Assert.Equal("4/135", Text("Canvas/TopBar/2/0"));
    }
}
