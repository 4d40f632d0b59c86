/*
 * Builds the game's three scenes in code and registers each builder under its scene name.
 * Bootstrap makes the analytics and audio objects, Menu makes the Play and Website buttons, and
 * Game lays out the camera, an inactive holder of prefabs, the player, the grid with its titans,
 * the food and the canvas UI. All builders share Make and Renderer. Every object made by them sits
 * at its parent's origin, and every sprite gets a name whose first character is how the console
 * board draws it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's three scenes, built in code where Unity would load them from scene files. Art and sound are blank
/// placeholders with names; on the board each sprite shows as the first letter of its name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Program.Start passes this to Random.InitState, so each run sees the same random sequence.
    /// </summary>
    public const int Seed = 7;
    public const string WebsiteUrl = "https://example.org/grid-game";

    public static void Register()
    {
        SceneManager.Register("Bootstrap", Bootstrap);
        SceneManager.Register("Menu", Menu);
        SceneManager.Register("Game", Game);
    }

    static void Bootstrap()
    {
        new GameObject("Bootstrap").AddComponent<LoadSceneImmediatly>();

        var analytics = new GameObject("Analytics");
        analytics.AddComponent<AnalyticsManager>();
        analytics.AddComponent<DontDestroyOnLoad>();

        var audio = new GameObject("Audio");
        var manager = audio.AddComponent<AudioManager>();
        manager.Source = audio.AddComponent<AudioSource>();
        audio.AddComponent<DontDestroyOnLoad>();
        manager.Intro = Clip("Intro", 4f);
        manager.Loop = Clip("Loop", 30f);
        manager.ButtonPress = Clip("ButtonPress", 0.2f);
        manager.Move = new[] { Clip("Move1", 0.2f), Clip("Move2", 0.4f), Clip("Move3", 0.6f) };
        manager.Eat = new[] { Clip("Eat1", 0.5f), Clip("Eat2", 0.5f), Clip("Eat3", 0.5f) };
        manager.Church = new[] { Clip("Church1", 1f), Clip("Church2", 1f) };
        manager.DeathEaten = Clip("DeathEaten", 2f);
        manager.DeathFaith = Clip("DeathFaith", 2f);
        manager.SoundOn = new Sprite { name = "SoundOn" };
        manager.SoundOff = new Sprite { name = "SoundOff" };

        var mute = Make("Mute", audio);
        manager.MuteButton = mute.AddComponent<Button>();
        manager.MuteButtonImage = mute.AddComponent<Image>();
        manager.MuteButtonImage.sprite = manager.SoundOn;
    }

    static void Menu()
    {
        var play = new GameObject("Play");
        play.AddComponent<Button>();
        play.AddComponent<OnClickLoadScene>().SceneToGoTo = "Game";

        var website = new GameObject("Website");
        website.AddComponent<Button>();
        website.AddComponent<OnClickOpenURL>().URLToGoTo = WebsiteUrl;
    }

    public static void Game()
    {
        new GameObject("Main Camera").AddComponent<Camera>();

        // Prefabs sit under one inactive object, so they never wake or update; their clones are active.
        var prefabs = new GameObject("Prefabs");
        // Besides never waking, the prefab renderers are left out of FindObjectsOfType, so they
        // never appear on the console board; only their clones do.
        prefabs.SetActive(false);

        var blood = Make("BloodVFX", prefabs);
        var particles = blood.AddComponent<ParticleController>();
        // Both particle sprites start with '*'. Their sortingOrder of 2 draws them over tiles at 0
        // and fluff at 1, but under food, titans and the player.
        particles.Sprites = new[] { Renderer("Blood", "*blood", 2, prefabs), Renderer("Blood", "*splash", 2, prefabs) };
        particles.CountToSpawn = 3;
        // This engine draws straight lines between the keys, so the curve rises fast: at t = 0.15
        // it gives 0.4, and at 0.65 it gives 0.8 + 0.2 × 0.5 = 0.9.
        particles.AnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 0.8f), new Keyframe(1f, 1f));

        var playerPrefab = Make("Player", prefabs);
        var player = playerPrefab.AddComponent<PlayerObject>();
        playerPrefab.AddComponent<Animator>();
        // The player's order of 600 is the highest in the scene, so its "P" covers any titan (400)
        // or food (300) in the same cell.
        Renderer("Visuals", "Player", 600, playerPrefab);
        player.Size = 1;
        player.SizeOffsetForVisuals = new[] { new Vector3(0f, 0.1f), new Vector3(0f, 0.2f), new Vector3(0f, 0.3f) };
        player.SizeAOC = new[] { Controller("Size1"), Controller("Size2"), Controller("Size3") };
        player.SizeMovementPerEnergy = new[] { 1, 2, 3 };
        player.BloodVFX = blood;

        var grid = new GameObject("GridManager").AddComponent<GridManager>();
        // With 26 the console board is 28 cells wide; every titan and food cell below lies between
        // 3 and 22, inside the map.
        grid.MapDimension = 26;
        grid.RedObject = Renderer("RedTile", ",red", 0, prefabs).gameObject;
        grid.WhiteObject = Renderer("WhiteTile", ".white", 0, prefabs).gameObject;
        // Fluff shows as '~' and '`', the floor tiles as ',' and '.', and every border and corner
        // tile as '#'.
        grid.FluffTiles = new[] { Renderer("Grass", "~grass", 1, prefabs), Renderer("Stones", "`stones", 1, prefabs) };
        grid.BottomTile = Renderer("BottomTile", "#bottom", 0, prefabs);
        grid.SideTile = Renderer("SideTile", "#side", 0, prefabs);
        grid.BottomRightCornerTile = Renderer("BottomRight", "#corner", 0, prefabs);
        grid.BottomLeftCornerTile = Renderer("BottomLeft", "#corner", 0, prefabs);
        grid.TopRightCornerTile = Renderer("TopRight", "#corner", 0, prefabs);
        grid.TopLeftCornerTile = Renderer("TopLeft", "#corner", 0, prefabs);
        grid.PlayerObject = player;
        // Each titan's sprite is named after its size, so the board shows the first digit of that
        // number.
        grid.Enemies = new List<EnemyObject> { Titan(1, 8, 17), Titan(2, 19, 7), Titan(3, 21, 21), Titan(TitanObject.TITAN_GOD_LEVEL, 3, 3) };

        // All three Rod objects share one remains prefab, and they are built with the Hut type.
        var remains = Renderer("RodRemains", "remains", 3, prefabs).gameObject;
        foreach (var cell in new[] { new Vector2(13, 16), new Vector2(9, 9), new Vector2(18, 12) })
            Food<RodObject>("Rod", "Rod", StaticObject.ObjectType.Hut, cell).RemainsPrefab = remains;
        foreach (var cell in new[] { new Vector2(13, 11), new Vector2(11, 14), new Vector2(16, 15), new Vector2(6, 20) })
            Food<StaticObject>("Villagers", "villagers", StaticObject.ObjectType.Villagers, cell);
        foreach (var cell in new[] { new Vector2(15, 13), new Vector2(10, 12), new Vector2(20, 4) })
            Food<StaticObject>("Cows", "cows", StaticObject.ObjectType.Cows, cell);
        foreach (var cell in new[] { new Vector2(12, 15), new Vector2(17, 18), new Vector2(5, 8) })
            Food<StaticObject>("Horses", "horses", StaticObject.ObjectType.Horses, cell);
        foreach (var cell in new[] { new Vector2(14, 9), new Vector2(22, 14) })
            Food<StaticObject>("Hut", "Hut", StaticObject.ObjectType.Hut, cell);

        var canvas = new GameObject("Canvas");
        var energyBar = Make("EnergyBar", canvas);
        energyBar.AddComponent<Image>();
        energyBar.AddComponent<EnergyLevelUI>();
        var points = Make("Points", canvas);
        points.AddComponent<Text>().text = "0 ";
        points.AddComponent<PointLevelUI>();
        // The panels come before the UIManager, so their Retry buttons wake before it hides the panels.
        var gameOverEaten = GameOverPanel("GameOverEaten", canvas);
        var gameOverEnergy = GameOverPanel("GameOverEnergy", canvas);
        var howToPlay = Make("HowToPlay", canvas);
        var howToPlayButton = Make("HowToPlayButton", howToPlay);
        howToPlayButton.AddComponent<DelayedAnimation>();
        // AddComponent<RectTransform> replaces the plain Transform the object was made with.
        // Because position is set after SetParent, the point stays at (1200, 680) in world terms.
        var destination = new GameObject("LightningDestination").AddComponent<RectTransform>();
        destination.SetParent(canvas.transform);
        destination.position = new Vector3(1200f, 680f);

        var ui = Make("UIManager", canvas).AddComponent<UIManager>();
        ui.FillBarAnimator = energyBar.AddComponent<Animator>();
        ui.PrayQTE = Make("PrayQTE", canvas);
        ui.HowToPlay = howToPlay;
        ui.HowToPlayButton = howToPlayButton.AddComponent<Button>();
        ui.BoltParent = Make("BoltParent", canvas);
        ui.LightningDestination = destination;
        // The bolt template sits under the inactive Prefabs holder, like the other prefabs.
        ui.LightningSprites = new[] { Make("Bolt", prefabs).AddComponent<Image>() };
        ui.LightningCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        ui.Blocker = Make("Blocker", canvas);
        ui.GameOverEaten = gameOverEaten;
        ui.GameOverEnergy = gameOverEnergy;
        // Neither a panel nor its Retry child has a Text, so each lookup finds the panel's own
        // Points text; the order is eaten, then energy.
        ui.PointsText = new[] { gameOverEaten.GetComponentInChildren<Text>(), gameOverEnergy.GetComponentInChildren<Text>() };
    }

    /// <summary>
    /// The titan's root stands at its cell and its Visuals child at the root's origin, so the board
    /// draws it in that cell. PosX and PosY carry the same cell as the transform and must agree
    /// with it.
    /// </summary>
    static EnemyObject Titan(int size, int x, int y)
    {
        var titan = new GameObject("Titan" + size);
        titan.transform.position = new Vector3(x, y);
        var enemy = titan.AddComponent<EnemyObject>();
        titan.AddComponent<Animator>();
        Renderer("Visuals", size.ToString(), 400, titan);
        enemy.Size = size;
        enemy.PosX = x;
        enemy.PosY = y;
        return enemy;
    }

    /// <summary>
    /// Generic so that Rod objects come back as RodObject and can take a RemainsPrefab. The Vector2
    /// cell is truncated to ints for PosX and PosY, and the Visuals object is both drawn and handed
    /// to the script.
    /// </summary>
    static T Food<T>(string name, string sprite, StaticObject.ObjectType type, Vector2 cell) where T : StaticObject
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(cell.x, cell.y);
        var food = go.AddComponent<T>();
        food.Type = type;
        food.PosX = (int)cell.x;
        food.PosY = (int)cell.y;
        food.Visuals = Renderer("Visuals", sprite, 300, go).gameObject;
        return food;
    }

    /// <summary>
    /// Each game-over panel gets a "&lt;name&gt;Points" text and a Retry button that loads Game
    /// afresh.
    /// </summary>
    static GameObject GameOverPanel(string name, GameObject canvas)
    {
        var panel = Make(name, canvas);
        Make(name + "Points", panel).AddComponent<Text>();
        var retry = Make("Retry", panel);
        retry.AddComponent<Button>();
        retry.AddComponent<OnClickLoadScene>().SceneToGoTo = "Game";
        return panel;
    }

    /// <summary>
    /// SetParent keeps the world position, so a new object at the origin would end up at minus the
    /// parent's position. Zeroing localPosition afterwards puts it on the parent: a child of a
    /// titan at (8, 17) lands at (8, 17).
    /// </summary>
    static GameObject Make(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>
    /// The sprite is a blank with only a name; the console board shows the name's first character.
    /// </summary>
    static SpriteRenderer Renderer(string name, string sprite, int sortingOrder, GameObject parent)
    {
        var renderer = Make(name, parent).AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite { name = sprite };
        renderer.sortingOrder = sortingOrder;
        return renderer;
    }

    static AudioClip Clip(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }

    static AnimatorOverrideController Controller(string name)
    {
        return new AnimatorOverrideController { name = name };
    }
}
