/*
 * Runs whole race scenes through the GameRun harness and checks race events: pickup collection and
 * respawn, the Classic finish line and its payout, pausing, and elimination rounds. Tests either
 * boot and go through the menus with Race(mode), or call Track to reset state and load a track
 * scene directly. The static helpers look up scene objects each time they are read, so they still
 * work after a restart or scene reload. Elimination tests end the countdown by writing a private
 * GameController field through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class RaceEventTests
{
    /// <summary>
    /// Prefix of the game-over screen paths used below: "0/0/0" is the rank text, "0/1" the star
    /// icons, "0/2/0" the cash, and under "2/" the results table columns 0 rank, 1 name and 3 time.
    /// </summary>
    const string Over = "GameCanvas/GameOver/";
    static CarUserControl User => Player.GetComponent<CarUserControl>();
    static GameController Controller => Obj("Player").GetComponent<GameController>();
    /// <summary>
    /// All children of RivalCar in sibling order, inactive ones included, so callers filter on
    /// activeSelf where knocked-out cars matter.
    /// </summary>
    static Transform[] Rivals => Obj("RivalCar").transform.Cast<Transform>().ToArray();
    static int Rank(Transform rival) => rival.GetComponent<CarAIControl>().mOppRank;
    static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    /// <summary>
    /// Both conditions must hold, because the banner can be hidden either by deactivating the
    /// object or by disabling only its Text.
    /// </summary>
    static bool Shown(string path) => Obj(path).activeInHierarchy && Obj(path).GetComponent<Text>().enabled;
    /// <summary>
    /// Counts the active star icons, so it equals the number of stars the screen awards.
    /// </summary>
    static int StarsShown => Obj(Over + "0/1").transform.Cast<Transform>().Count(s => s.gameObject.activeSelf);

    /// <summary>A fresh install's track for a mode, loaded straight and run into the race.</summary>
    static void Track(int mode)
    {
        // LevStar is cleared to a zeroed array sized from UnlockCondition's first dimension, so no
        // level starts with stars.
        Reset();
        GameShop.LevStar = new int[GameShop.UnlockCondition.GetLength(0)];
        GameShop.GameMode = mode;
        // Level index per mode is Classic 0, VS 2 and anything else 1, which is the LevStar slot
        // the star tests read back.
        GameShop.mLevNo = mode == GameShop.Classic ? 0 : mode == GameShop.VS ? 2 : 1;
        // Elimination races on Track0 and the other modes on Track2.
        Host.Start(mode == GameShop.Elimination ? "Track0" : "Track2");
        Until(() => GameUi.Scr == GameUi.GameScr.GamePlayScr, 400);
        Runtime.Frames(5);
    }

    /// <summary>No other car within 10 m: a pickup put just ahead is this car's.</summary>
    static bool Alone(Transform car) => Rivals.Append(Player).All(c => c == car || Vector3.Distance(c.position, car.position) > 10f);

    /// <summary>
    /// Steps one drive frame at a time until Time.time is at least `seconds` past `from`; for
    /// example DriveTo(1.9f, taken) stops on the first frame 1.9 s after pickup.
    /// </summary>
    static void DriveTo(float seconds, float from)
    {
        while (Time.time - from < seconds) Drive(1);
    }

    /// <summary>Ends the running elimination countdown, as if its 25 s were up.</summary>
    static void EndCountdown() => typeof(GameController).GetField("mEliminationTime", BindingFlags.Instance | BindingFlags.NonPublic)
        .SetValue(Controller, (int)Time.time);

    /// <summary>
    /// Boost1 must sit 2 m right of and 1 m above path node 15, and BoostLeft1 must be 10 m from
    /// it.
    /// </summary>
    [Fact]
    public void PickupsLieAlongThePathAndCarsDrivingThroughThemCollectThem()
    {
        Boot();
        Race(0);
        Assert.Equal(24, Obj("Boosts").transform.childCount);
        Vector3 node = Obj("Path").transform.GetChild(15).position, centre = Obj("Boosts/Boost1").transform.position;
        Assert.True(Vector3.Distance(node + new Vector3(2f, 1f, 0f), centre) < 0.01f);
        Assert.Equal(10f, Vector3.Distance(centre, Obj("Boosts/BoostLeft1").transform.position), 2);
        Drive(150);

        // Waits until no car is within 10 m of the player, so the pickup placed just ahead can
        // only be hit by the player.
        Until(() => Alone(Player), 1000, drive: true);
        var pickup = Obj("Boosts").transform.Cast<Transform>().First(p => p.gameObject.activeSelf);
        pickup.position = Player.position + Player.forward * 3f + Vector3.up;
        float meter = User.boostVal;
        // Snapshots the player's children so the collect effect can be found afterwards as the
        // single new child.
        var before = Player.Cast<Transform>().ToList();
        Until(() => !pickup.gameObject.activeSelf, 20, drive: true);
        // The meter rises by a fixed 0.2 plus the nitro value of upgrade slot 0.
        Assert.Equal(meter + 0.2f + GameShop.Nitro[0], User.boostVal, 4);
        Assert.Contains(Obj("Player").components.OfType<AudioSource>(), a => a.lastOneShot?.name == "BoostCollect");
        var particle = Player.Cast<Transform>().Except(before).Single();
        Assert.NotNull(particle.GetComponent<ParticleSystem>());
        // The pickup stays hidden until shortly before 2 s and is back by 2.1 s with isCollide
        // cleared, while the effect lasts until about 3 s.
        float taken = Time.time;
        DriveTo(1.9f, taken);
        Assert.False(pickup.gameObject.activeSelf);
        DriveTo(2.1f, taken);
        Assert.True(pickup.gameObject.activeSelf && !pickup.GetComponent<BoostCollision>().isCollide);
        DriveTo(2.9f, taken);
        Assert.True(particle.parent == Player);
        DriveTo(3.1f, taken);
        // Unity's overloaded == reports a destroyed object as null, so this proves the effect was
        // destroyed.
        Assert.True(particle == null);

        Transform rival = null;
        Until(() => (rival = Rivals.FirstOrDefault(Alone)) != null, 1000, drive: true);
        var ai = rival.GetComponent<CarAIControl>();
        // Picks a different active pickup, because the first one may still be respawning.
        pickup = Obj("Boosts").transform.Cast<Transform>().First(p => p.gameObject.activeSelf && p != pickup);
        pickup.position = rival.position + rival.forward * 3f + Vector3.up;
        Until(() => !pickup.gameObject.activeSelf, 20, drive: true);
        // A rival that collects a pickup gets boost value 1, power 20 and a timer of at least 12.
        Assert.Equal((1, 20f), (ai.mBoostVal, ai.mBoostPower));
        Assert.True(ai.mBoostTime >= 12f);
    }

    [Fact]
    public void ClassicFinishLineOpensAfter50sAndTheResultsPayAndSave()
    {
        Boot();
        Race(0);
        float start = Time.time;
        DriveTo(49.8f, start);
        // The finish line stays inactive until 50 s of game time have passed since the race
        // started.
        Assert.False(Obj("FinishLine").activeSelf);
        DriveTo(50.2f, start);
        Assert.True(Obj("FinishLine").activeSelf);
        Until(() => GameUi.Scr == GameUi.GameScr.CompScr, 2500, drive: true);
        Assert.True(Obj("GameCanvas/Complete").activeSelf);
        int rank = User.mPlrRank;
        // The results hold exactly `rank` entries, ranked 1..rank, with finish times in ascending
        // order.
        Assert.Equal(rank, GameOver.mCnt);
        Assert.Equal(Enumerable.Range(1, rank), GameOver.mRankArray.Take(rank));
        Assert.Equal(GameOver.mTimeArray.Take(rank).OrderBy(t => t), GameOver.mTimeArray.Take(rank));

        Do("click Comp Race", "frames 100");
        Assert.Equal(GameUi.GameScr.OverScr, GameUi.Scr);
        // Classic stars are 6 - rank, so rank 2 shows 4 stars.
        Assert.Equal((rank.ToString(), 6 - rank), (Text(Over + "0/0/0"), StarsShown));
        // Prize range is 8000 / rank (integer division) plus 2 to 1002, so rank 3 pays between
        // 2668 and 3668.
        Assert.InRange(GameShop.mTotalCash, 8000 / rank + 2, 8000 / rank + 1002);
        Assert.Equal(GameShop.mTotalCash.ToString(), Text(Over + "0/2/0"));
        Assert.Equal((GameShop.mTotalCash, 6 - rank), (PlayerPrefs.GetInt("Cash"), PlayerPrefs.GetInt("LevStar0")));
        Assert.Equal(("You", "P.207"), (Text(Over + $"2/1/{rank - 1}"), Text(Over + $"2/2/{rank - 1}")));
        Assert.Equal("1 2 3 4 5", string.Join(" ", Enumerable.Range(0, 5).Select(i => Text(Over + "2/0/" + i))));
        // Each time reads minutes:seconds.hundredths.
        Assert.All(Enumerable.Range(0, 5), i => Assert.Matches(@"^[0-9]+:[0-9]{1,2}\.[0-9]{2}$", Text(Over + "2/3/" + i)));

        Do("click NextFromOver");
        Until(() => Scene == "Ui", 1000);
        Runtime.Frame();
        Assert.Equal(GameUi.GameScr.MenuScr, GameUi.Scr);
        // The menu top bar shows the new cash and the star total out of 135.
        Assert.Equal((GameShop.mTotalCash.ToString(), (6 - rank) + "/135"), (Text("Canvas/TopBar/1/0"), Text("Canvas/TopBar/2/0")));
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartAndQuitLeaveIt()
    {
        Boot();
        Race(0);
        Drive(100);
        var engine = Obj("Player").components.OfType<AudioSource>().First();
        Do("key escape");
        // Pausing sets timeScale to 0, moves the pause animator to Motion 1 and stops the engine
        // audio.
        Assert.Equal((GameUi.GameScr.PauseScr, 0f, 1, false), (GameUi.Scr, Time.timeScale, Obj("GameCanvas/Pause").GetComponent<Animator>().GetInteger("Motion"), engine.isPlaying));
        (float time, Vector3 at) = (Time.time, Player.position);
        Do("frames 50");
        // With timeScale at 0, 50 frames leave both game time and the car's position unchanged.
        Assert.Equal((time, at), (Time.time, Player.position));
        Do("click Resume");
        Assert.Equal((GameUi.GameScr.GamePlayScr, 1f), (GameUi.Scr, Time.timeScale));
        Drive(10);
        Assert.True(Time.time > time && Vector3.Distance(at, Player.position) > 1f);

        Do("pause");
        Assert.Equal((GameUi.GameScr.PauseScr, 0f), (GameUi.Scr, Time.timeScale));
        var old = Obj("Player");
        Do("click Restart");
        Until(() => GameUi.Scr == GameUi.GameScr.GamePlayScr, 1500);
        Assert.Equal("Track2", Scene);
        // Restart reloads Track2 and builds a new Player object.
        Assert.NotSame(old, Obj("Player"));
        Drive(5);
        Assert.InRange(User.mPlayerTime, 4f, 5f);

        Do("key escape", "click Quit Race");
        Until(() => Scene == "Ui", 1000);
        Runtime.Frame();
        // Quitting from the pause screen restores timeScale to 1, so the menu does not stay
        // frozen.
        Assert.Equal((GameUi.GameScr.MenuScr, 1f), (GameUi.Scr, Time.timeScale));
    }

    [Fact]
    public void EliminationCountsDownFrom25AndKnocksOutTheLastCar()
    {
        Boot();
        GameShop.LevStar[0] = 3;
        Race(1);
        Assert.Equal(("Track0", GameShop.Elimination), (Scene, GameShop.GameMode));
        Do("tap 1000 360");
        Assert.Equal("25.0", Text("GameCanvas/HUD/8/0"));
        // Waits until a car is knocked out, which drops mTotalPlayer below 5.
        Until(() => Controller.mTotalPlayer < 5, 2500, drive: true);
        Assert.Equal(GameUi.GameScr.GamePlayScr, GameUi.Scr);
        var gone = Rivals.Single(r => !r.gameObject.activeSelf);
        // Rank distance falls as a car progresses, so the car removed is the one with the largest
        // distance, i.e. the one furthest behind.
        Assert.Equal(Rivals.Max(r => r.GetComponent<WaypointFollow>().mRankDistance), gone.GetComponent<WaypointFollow>().mRankDistance);
        Drive(1);
        // The countdown restarts from 25; "24.0" covers a second ticking within the driven frame.
        Assert.Contains(Text("GameCanvas/HUD/8/0"), new[] { "25.0", "24.0" });
        Assert.True(Shown("GameCanvas/HUD/9") && Text("GameCanvas/HUD/9") == "Player 5 Eliminited");
        // The knockout banner is still shown after 90 frames and is gone 20 frames later.
        Drive(90);
        Assert.True(Shown("GameCanvas/HUD/9"));
        Drive(20);
        Assert.False(Shown("GameCanvas/HUD/9"));
    }

    /// <summary>
    /// Rows are (mode, rank, stars shown, stars already held): Classic gives 6 - rank, Elimination
    /// rank 1 gives 5 and rank 2 gives 2, and VS rank 3 gives 3.
    /// </summary>
    [Theory]
    [InlineData(0, 2, 4, 0)]
    [InlineData(0, 4, 2, 3)]
    [InlineData(1, 1, 5, 0)]
    [InlineData(1, 2, 2, 0)]
    [InlineData(2, 3, 3, 0)]
    public void StarsAndPrizeFollowRankAndModeAndALevelKeepsItsBest(int mode, int rank, int stars, int best)
    {
        Track(mode);
        GameShop.LevStar[GameShop.mLevNo] = best;
        User.mPlrRank = rank;
        Do("click Comp Race");
        // The saved value is the higher of new and old stars, so row (0, 4, 2, 3) shows 2 stars
        // but keeps 3.
        Assert.Equal((stars, Math.Max(stars, best)), (StarsShown, GameShop.LevStar[GameShop.mLevNo]));
        Assert.InRange(GameShop.mTotalCash, 8000 / rank + 2, 8000 / rank + 1002);
        Assert.Equal((Math.Max(stars, best), GameShop.mTotalCash), (PlayerPrefs.GetInt("LevStar" + GameShop.mLevNo), PlayerPrefs.GetInt("Cash")));
        Assert.Equal("You", Text(Over + $"2/1/{rank - 1}"));
        // The third results row shows "-" in VS and "3" in the other modes.
        Assert.Equal(mode == GameShop.VS ? "-" : "3", Text(Over + "2/0/2"));
    }

    [Fact]
    public void ResultsAfterRetryHoldOnlyTheNewRace()
    {
        Track(GameShop.Classic);
        Do("click Comp Race");
        var first = GameOver.mTimeArray.ToArray();
        Do("click Retry");
        Until(() => GameUi.Scr == GameUi.GameScr.GamePlayScr, 1500);
        Runtime.Frames(5);
        // Retry clears the times column to "-" before the new race ends.
        Assert.Equal("-", Text(Over + "2/3/0"));
        Do("click Comp Race");
        for (int i = 0; i < 5; i++)
        {
            Assert.NotEqual(first[i], GameOver.mTimeArray[i]);
            // Each new result lies 2 to 10 s after the player's own time, so none is left over
            // from the first race.
            Assert.InRange(GameOver.mTimeArray[i], User.mPlayerTime + 2f, User.mPlayerTime + 10f);
        }
    }

    [Fact]
    public void EachCountdownTheLastCarGoesUntilThePlayerAloneWins()
    {
        Track(GameShop.Elimination);
        Drive(100);
        // With rival AI off and Hold zeroing their motion every frame, the player overtakes them
        // all within at most 1000 frames.
        foreach (var r in Rivals) r.GetComponent<CarAIControl>().enabled = false;
        void Hold() { foreach (var r in Rivals) r.GetComponent<Rigidbody>().velocity = r.GetComponent<Rigidbody>().angularVelocity = Vector3.zero; }
        for (int i = 0; i < 1000 && User.mPlrRank != 1; i++) { Hold(); Drive(1); }
        Assert.Equal(1, User.mPlrRank);
        for (int left = 4; left >= 1; left--)
        {
            // The last active rival in each round must hold rank left + 1; with 4 rivals left that
            // is rank 5.
            var last = Rivals.Where(r => r.gameObject.activeSelf).OrderBy(Rank).Last();
            Assert.Equal(left + 1, Rank(last));
            EndCountdown();
            Hold();
            Drive(1);
            Assert.False(last.gameObject.activeSelf);
            Assert.Equal(left, Controller.mTotalPlayer);
        }
        Drive(1);
        Assert.Equal(GameUi.GameScr.CompScr, GameUi.Scr);
        Do("click Comp Race");
        // The sole survivor earns 5 stars on level 1.
        Assert.Equal(5, GameShop.LevStar[1]);
    }

    [Fact]
    public void APlayerLastWhenTheCountdownEndsSpinsOutToTheResults()
    {
        Track(GameShop.Elimination);
        // Holding the player still for 150 frames leaves them last of 5.
        for (int i = 0; i < 150; i++) { Player.GetComponent<Rigidbody>().velocity = Vector3.zero; Runtime.Frame(); }
        Assert.Equal(5, User.mPlrRank);
        EndCountdown();
        Runtime.Frame();
        Assert.Equal(GameUi.GameScr.EliminationScr, GameUi.Scr);
        // The eliminate sound plays exactly once, and no rival is removed when the player is the
        // one knocked out.
        Assert.Equal(1, Obj("Player").components.OfType<AudioSource>().Single(a => a.lastOneShot?.name == "Eliminate").oneShots);
        Assert.All(Rivals, r => Assert.True(r.gameObject.activeSelf));
        float yaw = Player.eulerAngles.y;
        Runtime.Frames(20);
        // The knocked-out player spins about the vertical axis before the results appear.
        Assert.True(Player.GetComponent<Rigidbody>().angularVelocity.y > 1f && Player.eulerAngles.y != yaw);
        Until(() => GameUi.Scr == GameUi.GameScr.OverScr, 200);
        Runtime.Frame();
        Assert.Equal("5", Text(Over + "0/0/0"));
        // Rank 5 in Elimination is worth 1 star.
        Assert.Equal((1, 1), (GameShop.LevStar[1], StarsShown));
    }
}
