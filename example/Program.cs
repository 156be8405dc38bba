/*
 * The console host for the game scripts: Main registers BuildScene as build index 0, loads it,
 * then reads commands from standard input and drives the engine with them. A wait steps frames of
 * 1/60 s, click or key presses input, send calls a method by name and show prints an object's
 * state. The loop ends when input runs out or Application.quitting fires. BuildScene creates the
 * scene's objects and hands each script its references and numbers, using Make, Item and Window to
 * place objects, give them sprites or add window behaviours.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game's scene on the engine's stand-in, then reads the player's
/// commands and steps the frames.
/// </summary>
public static class Program
{
    const float Aspect = 16f / 9;
    /// <summary>
    /// Half the view's height in world units; with Aspect the view is 8 high and 8 × 16/9 ≈ 14.22
    /// wide, centred on the origin.
    /// </summary>
    const float OrthographicSize = 4;

    public static void Main()
    {
        var quit = false;
        // Set by Application.Quit, for instance through the title's QuitGame; the loop checks it
        // before reading each line and between the frames of a wait, so no frame is stepped after
        // quitting.
        Application.quitting += () => quit = true;
        // Must come before LoadScene, which calls the builder registered for the index.
        Engine.scenes[0] = BuildScene;
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);

        string line;
        // ReadLine gives null at the end of input, which ends the program as a quit does.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces give no empty words and a blank line gives none, so it is skipped; a
            // wait, send or show with the wrong number of words falls through to unknown command.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "wait" && words.Length == 2)
            {
                // Seconds become whole frames of 1/60 s, rounded: wait 1.5 steps 90 frames and
                // wait 0.001 steps none. The invariant culture reads a dot as the decimal point in
                // every locale; a word that is not a number throws out of Main.
                var frames = Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60);
                for (var i = 0; i < frames && !quit; i++) Engine.Step(1f / 60);
            }
            else if (words[0] == "click" || words[0] == "key")
            {
                // A click presses mouse button 0 and a key, key only a key; the scripts see it
                // during the next step, not now.
                Input.Press(words[0] == "click");
            }
            else if (words[0] == "send" && words.Length == 3)
            {
                // Find skips inactive objects, so a message to a hidden window is reported as
                // missing; show searches hidden objects too.
                var go = GameObject.Find(words[1]);
                if (go == null) Console.WriteLine("no active object " + words[1]);
                else go.SendMessage(words[2]);
            }
            else if (words[0] == "show" && words.Length == 2)
            {
                var go = Engine.objects.FirstOrDefault(o => o.name == words[1]);
                if (go == null) Console.WriteLine("no object " + words[1]);
                else Console.WriteLine($"{go.name} {(go.activeSelf ? "active" : "inactive")} at {go.transform.position}");
            }
            else
            {
                Console.WriteLine("unknown command: " + line);
            }
        }
    }

    /// <summary>
    /// The scene of build index 0, with the scripts wired to each other as the editor would.
    /// </summary>
    public static void BuildScene()
    {
        // The tag lets Camera.main find it.
        var camera = Make("Main Camera", null).AddComponent<Camera>();
        camera.gameObject.tag = "MainCamera";
        camera.orthographicSize = OrthographicSize;
        camera.aspect = Aspect;

        var sound = Make("SoundController", null).AddComponent<SoundController>();
        sound.audioDatas = new List<SoundController.AudioData>();
        // Each sound is an AudioSource on its own child of the controller, named as its entry.
        foreach (var name in new[] { "Bgm", "ClickDanmu", "LoginWind", "Shake1", "Shake2", "Drop" })
            sound.audioDatas.Add(new SoundController.AudioData { audioName = name, audioSrc = Make(name, sound.transform).AddComponent<AudioSource>() });

        var prefabs = Make("Prefabs", null);
        // Hidden so the templates under it stay out of the frame loop and of raycasts, which take
        // only objects active in the hierarchy; a copy keeps its own active flag, so an instance
        // placed under an active parent runs.
        prefabs.SetActive(false);
        var tileA = Item("Ground A", prefabs, 10, 2.5f);
        var tileB = Item("Ground B", prefabs, 10, 2.5f);
        // The collider matches the 10 by 2.5 sprite, so a downward raycast meets the tile's top
        // edge, 1.25 above its centre.
        tileA.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10, 2.5f);
        tileB.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10, 2.5f);
        var scenery = Item("Scenery", prefabs, 1, 1);
        var door = Item("Door", prefabs, 1.5f, 3);
        var reward = Item("Reward", prefabs, 1.5f, 1.5f);
        reward.gameObject.tag = "Baoshi";
        var bonus = reward.gameObject.AddComponent<BonusController>();
        bonus.animator = reward.gameObject.AddComponent<Animator>();

        // Starts a fifth of the view width from the left edge: 14.22 × (0.2 − 0.5) ≈ −4.27.
        var player = Make("Player", null, Aspect * OrthographicSize * 2 * (0.2f - 0.5f), 0).AddComponent<Player>();
        var playerController = player.gameObject.AddComponent<PlayerController>();
        var gameManager = Make("GameManager", null).AddComponent<GameManager>();

        var sceneMgr = Make("SceneManager", null).AddComponent<SceneManager>();
        sceneMgr.scrollSpeed = 3;
        sceneMgr.groundCon = Make("Ground", null).transform;
        sceneMgr.groundTilePrefabs = new List<ItemBase> { tileA, tileB };
        sceneMgr.distantTilePrefab = scenery;
        sceneMgr.doorPrefab = door;
        sceneMgr.rewardPrefab = reward;
        sceneMgr.m_DistantTileSpritesDefault.Add(new Sprite(2, 1));
        sceneMgr.m_DistantTileSpritesAlongGround.Add(new Sprite(2, 2));
        sceneMgr.m_ForegroundTileSpritesAlongGround.Add(new Sprite(1, 1.5f));
        // The same 15 and 35 seconds are given to the player below; the tests expect a door to
        // reach the player just as its form changes.
        sceneMgr.stateChangeTimes = new List<float> { 15, 35 };
        sceneMgr.rewardTime = 55;
        sceneMgr.player = playerController;

        player.m_PlayerAnimator = player.gameObject.AddComponent<Animator>();
        player.childObj = Make("Child", player.transform, 0, 0.5f);
        player.manObj = Make("Man", player.transform, 0, 0.9f);
        player.oldManObj = Make("OldMan", player.transform, 0, 0.8f);
        player.m_oldMan = player.oldManObj.AddComponent<Animator>();
        player.childObj.SetActive(false);
        player.manObj.SetActive(false);
        player.oldManObj.SetActive(false);
        // Markers at the heights of the three forms; the tests expect the attack point on the
        // marker of the form that is shown.
        player.m_childPos = Make("ChildPos", player.transform, 0, 0.5f);
        player.m_manPos = Make("ManPos", player.transform, 0, 0.9f);
        player.m_oldmanPos = Make("OldManPos", player.transform, 0, 0.8f);
        player.stateChangeTimes = new List<float> { 15, 35 };
        player.hpSlider = Make("HpSlider", null).AddComponent<Slider>();
        // Full health; the tests expect 0.1 after nine hits.
        player.hpSlider.value = 1;
        player.attackPoint = Make("AttackPoint", player.transform).AddComponent<AttackPoint>();
        player.playerController = playerController;
        player.gameManager = gameManager;

        gameManager.playerController = playerController;
        gameManager.sceneMgr = sceneMgr;
        gameManager.player = player;
        // Login and Name start shown, the other windows hidden; every window but Danmu gets an
        // Animator to take its triggers.
        var login = Window<LoginWindow>("Login", true);
        login.animator = login.gameObject.AddComponent<Animator>();
        gameManager.loginWindow = login;
        gameManager.cgWindow = Window<CGWindow>("CG", false);
        gameManager.cgWindow.animator = gameManager.cgWindow.gameObject.AddComponent<Animator>();
        gameManager.nameWindow = Window<NameWindow>("Name", true);
        gameManager.nameWindow.animator = gameManager.nameWindow.gameObject.AddComponent<Animator>();
        gameManager.bonusWindow = Window<BonusWindow>("Bonus", false);
        gameManager.bonusWindow.animator = gameManager.bonusWindow.gameObject.AddComponent<Animator>();
        gameManager.deadWindow = Window<DeadWindow>("Dead", false);
        gameManager.deadWindow.animator = gameManager.deadWindow.gameObject.AddComponent<Animator>();
        gameManager.danmu = Window<Danmu>("Danmu", false);

        // Moves TestObj from (−2, 2) to (4, 2) over time seconds; the tests expect (1, 2) after
        // one second.
        var moveTest = Make("MoveTest", null).AddComponent<MoveTest>();
        moveTest.pointStart = Make("PointStart", moveTest.transform, -2, 2).transform;
        moveTest.pointEnd = Make("PointEnd", moveTest.transform, 4, 2).transform;
        moveTest.m_testObj = Make("TestObj", moveTest.transform);
        moveTest.time = 2;
    }

    /// <summary>
    /// The position is set after the parent, so it is local to that parent, or the world position
    /// when there is none; the object is in the scene from its constructor on.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static ItemBase Item(string name, GameObject parent, float width, float height)
    {
        // The parent is a GameObject here, unlike in Make; the sprite's size is what the renderer
        // reports as its bounds.
        var item = Make(name, parent.transform).AddComponent<ItemBase>();
        item.sr = item.gameObject.AddComponent<SpriteRenderer>();
        item.sr.sprite = new Sprite(width, height);
        return item;
    }

    /// <summary>
    /// new() is needed because AddComponent creates the component itself.
    /// </summary>
    static T Window<T>(string name, bool active) where T : MonoBehaviour, new()
    {
        var window = Make(name, null).AddComponent<T>();
        window.gameObject.SetActive(active);
        return window;
    }
}
