/*
 * Runs the race scenes through GameRun and checks driving itself: car choice and field size, tilt
 * and touch steering, braking, drift and boost, HUD texts, the wrong-way warning, putting a lost
 * car back, ramps, AI laps, ranking, route switching, the camera and the hints. Rival(i) reads the
 * i-th child of RivalCar at each call. Turn measures a wrapped yaw change, and OffRoute measures
 * distance from a circle of Scenes.Radius centred on the origin.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static GameRun;

public class RaceTests
{
    static Transform Rival(int i) => Obj("RivalCar").transform.GetChild(i);
    static CarUserControl User => Player.GetComponent<CarUserControl>();

    [Fact]
    public void PlayRacesTheSelectedCarAgainstFourOpponents()
    {
        Boot();
        GameShop.mTotalCash = 10000;
        // Buys the second car in the shop with 10000 cash, so only that car's model child is
        // active once the race starts.
        Do("click Shop", "arrow 1", "click Buy", "click Back");
        Race(0);
        Assert.Equal("Track2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "M.Kooper" }, Obj("Player").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Equal(4, Obj("RivalCar").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.False(Obj("Intro/Go").activeSelf);
        Drive(5);
        Assert.Matches("^Pos [1-5]/5$", Text("GameCanvas/HUD/3/0"));
    }

    [Fact]
    public void VsIsOneOnOne()
    {
        Boot();
        GameShop.LevStar[0] = 5;
        GameShop.LevStar[1] = 2;
        Race(2);
        Assert.Equal(GameShop.VS, GameShop.GameMode);
        // In VS only the first rival stays active, so the position HUD counts out of 2.
        Assert.Equal(new[] { true, false, false, false }, Obj("RivalCar").transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        Drive(100);
        Assert.EndsWith("/2", Text("GameCanvas/HUD/3/0"));
    }

    static float Yaw => Player.eulerAngles.y;
    /// <summary>
    /// Wraps the yaw change into -180..180; from 350 to 10 gives (10 - 350 + 540) % 360 - 180 = 20.
    /// </summary>
    static float Turn(float from) => (Yaw - from + 540f) % 360f - 180f;

    [Fact]
    public void TiltSteersTapsBrakeDriftAndBoostAndTheHudFollows()
    {
        Boot();
        Race(0);
        Drive(50);
        float yaw = Yaw;
        Do("tilt 0.8", "frames 25");
        Assert.InRange(Turn(yaw), 5f, 90f);
        // A left-side tap below drift speed turns on the brake light mesh without drifting; after
        // 250 frames above 120 the same tap starts a drift that fills the meter.
        Do("tap 200 360");
        Assert.True(Player.GetChild(1).GetComponent<MeshRenderer>().enabled);
        Assert.False(CarUserControl.isDrift);
        Drive(250);
        Assert.True(Player.GetComponent<CarController>().CurrentSpeed > 120f);
        float meter = User.boostVal;
        Do("tap 200 360");
        Assert.True(CarUserControl.isDrift);
        Do("frames 20");
        Assert.True(User.boostVal > meter);
        // A right-side tap starts a boost, ends the drift, drains the meter and lifts top speed
        // more than 10 above TOPSPD[0].
        Do("tap 1000 360");
        Assert.True(CarUserControl.isBoost);
        Assert.False(CarUserControl.isDrift);
        meter = User.boostVal;
        Drive(50);
        Assert.True(User.boostVal < meter);
        Assert.True(Player.GetComponent<CarController>().m_Topspeed > GameShop.TOPSPD[0] + 10f);
        Assert.Matches("^Pos [1-5]/5$", Text("GameCanvas/HUD/3/0"));
        Assert.Matches("^[0-9]+\\.[0-9] km$", Text("GameCanvas/HUD/4/0"));
        Assert.Equal("Lap:1/1", Text("GameCanvas/HUD/5/0"));
        Assert.Matches("^0:[0-9]+\\.[0-9]{2}$", Text("GameCanvas/HUD/6/0"));
    }

    [Fact]
    public void TouchSteeringTurnsWithTheSteerButtons()
    {
        Boot();
        Do("click Setting", "click Touch", "click BackSetting");
        Race(0);
        // Choosing touch steering in settings shows the steer buttons under HUD/13.
        Assert.True(Obj("GameCanvas/HUD/13").activeSelf);
        Drive(50);
        float yaw = Yaw;
        Do("steer -1", "frames 25");
        Assert.InRange(Turn(yaw), -90f, -5f);
    }

    [Fact]
    public void FacingBackAlongTheRouteShowsWrongDirection()
    {
        Boot();
        Race(0);
        Drive(150);
        // Turns the car to face back along the route and stops it, with tilt zeroed so it stays
        // facing that way.
        Player.rotation = Quaternion.LookRotation(-Player.forward);
        Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Do("tilt 0");
        Until(() => Text("GameCanvas/HUD/2") == "Wrong Direction", 600);
        Assert.Equal("Wrong Direction", Text("GameCanvas/HUD/2"));
    }

    [Fact]
    public void ACarFallenOffOrFlownAwayIsPutBackOnTheRoute()
    {
        Boot();
        Race(0);
        Drive(100);
        // One drop far below the track and one throw far above; after 40 frames either way the car
        // must be within 25 m of its waypoint target.
        foreach (var (y, vy) in new[] { (-60f, -5f), (60f, 5f) })
        {
            Player.position = new Vector3(0f, y, 0f);
            Player.GetComponent<Rigidbody>().velocity = new Vector3(0f, vy, 0f);
            Runtime.Frames(40);
            var target = Player.GetComponent<WaypointFollow>().target.position;
            Assert.True(Vector3.Distance(Player.position, target) < 25f, "put back on the route");
        }
    }

    [Fact]
    public void ARampMakesTheCarJumpAndFillsTheMeter()
    {
        Boot();
        Race(0);
        Drive(20);
        // Places the car on the ramp section, aimed along the route at speed 30, so it leaves the
        // ground and gains 0.2 of meter.
        Player.position = Scenes.OnRoute(54f);
        Player.rotation = Quaternion.LookRotation(Scenes.OnRoute(55f) - Scenes.OnRoute(54f));
        Player.GetComponent<Rigidbody>().velocity = Player.forward * 30f;
        float meter = User.boostVal;
        Drive(20);
        Assert.True(CarUserControl.isSky);
        Assert.Equal(meter + 0.2f, User.boostVal, 2);
        Assert.Equal("Jump", Obj("Player").components.OfType<AudioSource>().First(a => a.lastOneShot?.name == "Jump").lastOneShot.name);
    }

    /// <summary>
    /// Absolute horizontal distance from the route circle; a car at (0, y, Radius + 5) gives 5.
    /// </summary>
    static float OffRoute(Transform car) => Mathf.Abs(new Vector3(car.position.x, 0f, car.position.z).magnitude - Scenes.Radius);

    [Fact]
    public void OpponentsDriveTheWholeLoopAlongTheRouteAndShowTheirRanks()
    {
        Boot();
        Race(0);
        Assert.Equal(1, Rival(0).GetComponent<CarAIControl>().mBoostVal);
        var start = Enumerable.Range(0, 4).Select(i => Rival(i).GetComponent<WaypointFollow>().mRankDistance).ToArray();
        int off = 0;
        for (int k = 0; k < 50; k++)
        {
            Drive(50);
            // 50 samples for each of 4 rivals give the 200 samples in the message below.
            for (int i = 0; i < 4; i++) off += OffRoute(Rival(i)) > 15f ? 1 : 0;
        }
        float loop = 2f * Mathf.PI * Scenes.Radius;
        for (int i = 0; i < 4; i++)
        {
            // Rank distance falls with progress, so a drop of more than one loop length (2πR)
            // proves a full lap.
            Assert.True(start[i] - Rival(i).GetComponent<WaypointFollow>().mRankDistance > loop, Rival(i).name + " drove a lap");
            // Each rival's overhead label shows its own mOppRank.
            Assert.Equal(Rival(i).GetComponent<CarAIControl>().mOppRank.ToString(), Text("RivalCar/" + Rival(i).name + "/9/0/0"));
        }
        Assert.True(off < 20, "kept to the route: " + off + " of 200 samples off it");
    }

    [Fact]
    public void CarsAreRankedByTheirProgressAndChangePathSwitchesRoutes()
    {
        Boot();
        Race(0);
        Drive(300);
        // Ascending rank distance puts the leader first, so index + 1 is each car's position.
        var order = Enumerable.Range(0, 4).Select(Rival).Append(Player)
            .OrderBy(c => c.GetComponent<WaypointFollow>().mRankDistance).ToList();
        Assert.Equal("Pos " + (order.IndexOf(Player) + 1) + "/5", Text("GameCanvas/HUD/3/0"));
        for (int i = 0; i < 4; i++)
            Assert.Equal(order.IndexOf(Rival(i)) + 1, Rival(i).GetComponent<CarAIControl>().mOppRank);

        var follow = Player.GetComponent<WaypointFollow>();
        // The player moves from Path onto Path2 and then back onto Path, ending within 12 m of the
        // circle.
        Until(() => follow.getCurrentPath().name != "Path", 1000, drive: true);
        Assert.Equal("Path2", follow.getCurrentPath().name);
        Until(() => follow.getCurrentPath().name != "Path2", 1000, drive: true);
        Assert.Equal("Path", follow.getCurrentPath().name);
        Assert.True(OffRoute(Player) < 12f);
    }

    [Fact]
    public void TheCameraFollowsTheCarAndTheExtrasFollowTheRace()
    {
        Boot();
        // Goes through the menus step by step so the GameStartScr intro can be seen before
        // gameplay begins.
        Do("click Next", "level 0", "click NextFromMode", "play");
        while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Track2") Runtime.Frame();
        Runtime.Frame();
        Assert.Equal(GameUi.GameScr.GameStartScr, GameUi.Scr);
        Assert.False(Obj("MiniCamera").activeSelf);
        while (GameUi.Scr != GameUi.GameScr.GamePlayScr) Runtime.Frame();
        Drive(100);
        Assert.True(Obj("MiniCamera").activeSelf);
        var cam = Camera.main.transform;
        Vector3 Behind() => Player.InverseTransformPoint(cam.position);
        // The default view sits 3.5 to 5.5 m behind the car, and "view" moves it back to 5.5 to
        // 7.5 m.
        Assert.InRange(Behind().z, -5.5f, -3.5f);
        Do("view");
        Drive(100);
        Assert.InRange(Behind().z, -7.5f, -5.5f);
        Assert.True(Obj("Hints/Hint0").GetComponent<MeshRenderer>().enabled);
        Assert.False(Obj("Hints/Hint1").GetComponent<MeshRenderer>().enabled);
        var engine = Obj("Player").components.OfType<AudioSource>().First();
        float pitch = engine.pitch;
        Drive(1400);
        Assert.True(engine.pitch > pitch && engine.isPlaying);
        Assert.False(Obj("Hints/Hint0").GetComponent<MeshRenderer>().enabled);
        Until(() => Obj("Hints/Hint1").GetComponent<MeshRenderer>().enabled, 1500, drive: true);
        // Hint1 appears at the same 50 s mark at which the Classic test sees FinishLine open.
        Assert.InRange(Time.timeSinceLevelLoad, 50f, 50.1f);
    }
}
