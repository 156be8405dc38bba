/*
 * xUnit tests of the scripts through the example's scene: before each test the constructor
 * registers Program.BuildScene and loads it. Each test steps frames of 1/60 s with Wait, presses
 * input or calls script methods by name with SendMessage. It then checks which objects are shown,
 * which sounds play, which animator triggers were set and where objects stand. The engine's state
 * is static and shared by every test, so parallel running is turned off. The helpers look objects
 * up by name among all objects, shown or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene and steps its frames, as the program does.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        Engine.scenes[0] = Program.BuildScene;
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    static void Wait(float seconds)
    {
        // Rounds to whole frames: 0.1 s is 6 frames and 14.9 s is 894.
        for (var i = 0; i < Math.Round(seconds * 60); i++) Engine.Step(1f / 60);
    }

    /// <summary>
    /// First throws when no object has the name; hidden objects are found too, and Active reads the
    /// object's own flag, not its parents'.
    /// </summary>
    static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
    static bool Active(string name) => Find(name).activeSelf;
    static bool Playing(string name) => Find(name).GetComponent<AudioSource>().isPlaying;
    /// <summary>
    /// True once the trigger or bool has ever been set, since the stub never clears them.
    /// </summary>
    static bool Set(string name, string parameter) => Find(name).GetComponent<Animator>().GetBool(parameter);
    static SceneManager Scene => Find("SceneManager").GetComponent<SceneManager>();
    static Camera View => Find("Main Camera").GetComponent<Camera>();
    static float ViewWidth => View.orthographicSize * 2 * View.aspect;
    /// <summary>
    /// Tile copies are named after the Ground A and Ground B templates; the space keeps out the
    /// Ground container, and the active check keeps out the templates under the hidden Prefabs.
    /// </summary>
    static List<Transform> Tiles() => Engine.objects.Where(o => o.name.StartsWith("Ground ") && o.activeInHierarchy).Select(o => o.transform).ToList();

    /// <summary>
    /// Leaves the title and clicks through the intro: the run's clock starts at the click.
    /// </summary>
    static void StartRun()
    {
        // The first wait lets Awake and Start run; 1.1 s after StartGame the title has hidden and
        // the intro shows, and the click is read on the following frame.
        Wait(0.1f);
        Find("Login").SendMessage("StartGame");
        Wait(1.1f);
        Input.Press(true);
        Wait(1f / 60);
    }

    /// <summary>
    /// Puts the ground container at the view's bottom-left corner before the first frame, where
    /// the scene manager puts it too.
    /// </summary>
    static void PutGroundAtCorner(bool atCorner)
    {
        // With the 14.22 by 8 view centred on the origin, the corner is about (−7.11, −4).
        if (atCorner) Find("Ground").transform.position = new Vector3(-ViewWidth / 2, -View.orthographicSize, 0);
    }

    static void AssertForm(string form)
    {
        // Exactly one form is shown, and the attack point sits on its marker.
        Assert.Equal(new[] { form }, new[] { "Child", "Man", "OldMan" }.Where(Active));
        Assert.True(Vector3.Distance(Find(form + "Pos").transform.position, Find("AttackPoint").transform.position) < 0.001f);
    }

    [Fact]
    public void StartGameLeavesTheTitleForTheIntro()
    {
        Wait(0.1f);
        // A click on the title before StartGame; the intro still stays hidden below.
        Input.Press(true);
        Wait(0.1f);
        Find("Login").SendMessage("StartGame");
        Wait(0.9f);
        // At 0.9 s the start trigger is set but the title still shows; by 1.1 s it has hidden, its
        // two sounds play and the intro shows.
        Assert.True(Set("Login", "start"));
        Assert.True(Active("Login"));
        Assert.False(Active("CG"));
        Wait(0.2f);
        Assert.False(Active("Login"));
        Assert.True(Playing("ClickDanmu") && Playing("LoginWind"));
        Assert.True(Active("CG"));
    }

    [Fact]
    public void QuitGameQuitsTheApplication()
    {
        var quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Find("Login").SendMessage("QuitGame");
        // Removed again so this local handler stays off the shared event in later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void AClickClosesTheIntroAndStartsPlay()
    {
        StartRun();
        var tile = Tiles()[0];
        var x = tile.position.x;
        Assert.True(Set("CG", "Close"));
        // The intro stays up for one second after its Close trigger, and the tile does not move
        // until it hides.
        Wait(0.9f);
        Assert.True(Active("CG"));
        Assert.Equal(x, tile.position.x);
        Wait(0.2f);
        Assert.False(Active("CG"));
        Assert.True(Active("Danmu"));
        Assert.True(Playing("Bgm") && !Playing("LoginWind"));
        Assert.True(tile.position.x < x);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DoorsAgeTheCharacter(bool groundAtCorner)
    {
        // Run with the ground container both at the origin and at the corner, so the timing does
        // not hang on where it starts.
        PutGroundAtCorner(groundAtCorner);
        StartRun();
        while (!Scene.isPlaying) Wait(1f / 60);
        // Counted from the start of play: just before 15 s the player is still a child with the
        // door at most half a unit ahead, just after it is a man, and after 35 s an old man; a
        // change past the last form keeps the old man.
        Wait(14.9f);
        AssertForm("Child");
        Assert.InRange(Find("Door(Clone)").transform.position.x - Find("Player").transform.position.x, 0f, 0.5f);
        Wait(0.2f);
        AssertForm("Man");
        Wait(20f);
        AssertForm("OldMan");
        Find("Player").GetComponent<Player>().SetNextState();
        AssertForm("OldMan");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheRunEndsWithTheRewardAndTheBonusWindow(bool groundAtCorner)
    {
        PutGroundAtCorner(groundAtCorner);
        StartRun();
        // Just before the 55 s reward time forceStop is already set while Danmu still shows; 0.2 s
        // later Danmu hides.
        Wait(54.9f);
        Assert.True(Scene.forceStop);
        Assert.True(Active("Danmu"));
        Wait(0.2f);
        Assert.False(Active("Danmu"));
        // The scenery shown now, to check at the end that none was added after the stop.
        var scenery = Engine.objects.Where(o => o.name == "Scenery(Clone)" && o.activeSelf).ToList();
        Wait(4.6f);
        // By now the reward has reached x = 0, within one decimal, where the player stands as an
        // old man with Stand set; its cutscene starts 0.4 s later.
        var reward = Find("Reward(Clone)").transform.position;
        Assert.Equal(0f, reward.x, 1);
        Assert.True(Vector3.Distance(reward, Find("Player").transform.position) < 0.01f);
        Assert.True(Set("OldMan", "Stand"));
        Assert.False(Set("Reward(Clone)", "PlayCG"));
        Wait(0.4f);
        Assert.True(Set("Reward(Clone)", "PlayCG"));
        // The Name window's animation starts 15 s into the cutscene, and the bonus window shows at
        // 20 s, the cutscene's length.
        Wait(14.8f);
        Assert.False(Set("Name", "PlayAni"));
        Wait(0.2f);
        Assert.True(Set("Name", "PlayAni"));
        Wait(4.8f);
        Assert.False(Active("Bonus"));
        Wait(0.2f);
        Assert.True(Active("Bonus"));
        Assert.Empty(Engine.objects.Where(o => o.name == "Scenery(Clone)" && o.activeSelf).Except(scenery));
    }

    [Fact]
    public void TheTenthHitKillsThePlayerOnce()
    {
        StartRun();
        Wait(1.1f);
        var player = Find("Player");
        // Nine hits leave 0.1 on the slider, a tenth each, without death; the tenth shows the Dead
        // window, stops the music, hides Danmu and stops the scene, and a later hit leaves
        // restarted music playing.
        for (var i = 1; i < 10; i++) player.SendMessage("Hurt");
        Assert.True(Set("Player", "hurt"));
        Assert.Equal(0.1f, Find("HpSlider").GetComponent<Slider>().value, 4);
        Assert.False(Active("Dead"));
        player.SendMessage("Hurt");
        Assert.True(Active("Dead") && Set("Dead", "PlayAni"));
        Assert.False(Playing("Bgm"));
        Assert.False(Active("Danmu"));
        Assert.False(Scene.isPlaying);
        SoundController.PlaySound("Bgm");
        player.SendMessage("Hurt");
        Assert.True(Playing("Bgm"));
    }

    [Fact]
    public void TheBonusWindowPlaysItsSoundsAndRestarts()
    {
        Wait(0.1f);
        var bonus = Find("Bonus");
        foreach (var sound in new[] { "Shake1", "Shake2", "Drop" })
        {
            // SendMessage reaches the hidden Bonus window's methods, since the stub does not check
            // whether the object is active.
            bonus.SendMessage(sound);
            Assert.True(Playing(sound));
        }
        Find("Login").SendMessage("StartGame");
        Wait(1.1f);
        Assert.False(Active("Login"));
        // ResetScene brings back the title with the intro hidden.
        bonus.SendMessage("ResetScene");
        Wait(0.1f);
        Assert.True(Active("Login"));
        Assert.False(Active("CG"));
    }

    [Fact]
    public void TheGroundScrollsWithoutGaps()
    {
        // One tile prefab, so that the recycled tile is the one taken again.
        Scene.groundTilePrefabs.RemoveAt(1);
        StartRun();
        var width = ViewWidth;
        // Scenery along the ground is that whose sprite is not a default distant sprite; the
        // leftmost must lie within the first eighth of the view from its left edge.
        var alongGround = Engine.objects.Where(o => o.name == "Scenery(Clone)" && !Scene.m_DistantTileSpritesDefault.Contains(o.GetComponent<SpriteRenderer>().sprite));
        Assert.InRange(alongGround.Min(o => o.transform.position.x), -width / 2, -width / 2 + width / 8);
        var first = Tiles().OrderBy(t => t.position.x).First();
        Wait(5f);
        var strip = Tiles().OrderBy(t => t.position.x).ToList();
        // After five seconds four tiles 10 wide stand edge to edge, and the leftmost at the start
        // has been moved to the right end.
        Assert.Equal(4, strip.Count);
        for (var i = 1; i < strip.Count; i++)
            Assert.Equal(10f, strip[i].position.x - strip[i - 1].position.x, 3);
        Assert.Same(first, strip.Last());
    }

    [Fact]
    public void ThePlayerStandsOnTheGroundAFifthOfTheViewFromTheLeft()
    {
        var player = Find("Player").transform;
        // Dropped from above, the player lands on the tile's top, 1.25 over its centre, at x ≈
        // −4.27.
        player.position = new Vector3(0, 3, 0);
        Wait(0.1f);
        var width = ViewWidth;
        Assert.Equal(width * 0.2f - width * 0.5f, player.position.x, 3);
        Assert.Equal(Tiles()[0].position.y + 1.25f, player.position.y, 3);
    }

    [Fact]
    public void MoveTestTakesTheObjectToTheEndInTime()
    {
        Wait(0.1f);
        var obj = Find("TestObj").transform;
        Assert.Equal(Find("PointStart").transform.position, obj.position);
        Find("MoveTest").SendMessage("Action");
        Wait(1f);
        // Halfway in time is halfway in place: one of two seconds brings it to (1, 2).
        Assert.True(Vector3.Distance(new Vector3(1, 2, 0), obj.position) < 0.01f);
        Wait(1.5f);
        Assert.Equal(Find("PointEnd").transform.position, obj.position);
    }

    [Fact]
    public void SoundsPlayAndStopByName()
    {
        Wait(0.1f);
        // Unknown names are ignored, and stopping one sound leaves the others playing.
        SoundController.PlaySound("Nothing");
        SoundController.StopSound("Nothing");
        SoundController.PlaySound("Bgm");
        SoundController.PlaySound("Drop");
        SoundController.StopSound("Bgm");
        Assert.True(!Playing("Bgm") && Playing("Drop"));
        SoundController.StopAllSound();
        Assert.False(Playing("Drop"));
    }

    [Fact]
    public void StopAniHidesTheNameWindow()
    {
        // The window hides at once, with no frame stepped.
        Find("Name").SendMessage("StopAni");
        Assert.False(Active("Name"));
    }
}
