using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovementEffects;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one shared world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job. Each starts the program as the host does (its scene registration, seed and Bootstrap), then
/// runs frames, holds keys and clicks, and reads the results from the game's own objects, the kept analytics
/// events and the printed log.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the game prints; tests search it for lines such as "Sound: Intro" or
    /// "Exception".
    /// </summary>
    readonly StringWriter _log = new StringWriter();
    /// <summary>
    /// Kept so Dispose can restore the real console after the test.
    /// </summary>
    readonly TextWriter _console = Console.Out;

    public GameTests()
    {
        // The reset must come first, before output is captured and the program starts, so objects
        // and events from an earlier test are gone.
        Engine.Reset();
        // Redirected before Program.Start so that output printed during startup, such as the intro
        // sound line, lands in this test's log.
        Console.SetOut(_log);
        Program.Start();
    }

    public void Dispose()
    {
        Console.SetOut(_console);
    }

    string Log { get { return _log.ToString(); } }
    static GridManager Grid { get { return GridManager.Instance; } }
    static PlayerObject Player { get { return GridManager.Instance.PlayerInstance; } }
    static UIManager UI { get { return UIManager.Instance; } }

    static IDictionary<string, object> LastEvent(string name)
    {
        // Takes the latest event with that name, so a repeated event such as GameOver reports its
        // most recent values; Last throws if none was kept.
        return Analytics.Events.Last(e => e.Key == name).Value;
    }

    static void Press(KeyCode key)
    {
        // The key stays held through the whole second of frames; one second is long enough for a
        // single step, so each Press counts as one move in the tests below.
        Input.Hold(key);
        Program.Run(1f);
    }

    static EnemyObject Titan(int size)
    {
        // Titans are told apart by size, so this relies on each size appearing once among the
        // enemies.
        return Grid.Enemies.First(e => e.Size == size);
    }

    static T Food<T>(StaticObject.ObjectType type) where T : StaticObject
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(f => f.Type == type);
    }

    static void OpenGame()
    {
        // Play is only clicked after two seconds of frames; Click returns false when the button
        // cannot be clicked yet.
        Program.Run(2f);
        Assert.True(Program.Click("Play"));
    }

    /// <summary>Opens the game and starts play; the titans take their first step, then wait, as if asleep.</summary>
    static void StartGame(bool titansAwake = false)
    {
        OpenGame();
        Program.Run(2f);
        Assert.True(Program.Click("HowToPlayButton"));
        Program.Run(1f);
        // A wait of 1000 seconds between actions keeps the titans from moving again during a test,
        // so hand-placed positions stay put.
        if (!titansAwake)
            foreach (var titan in Grid.Enemies)
                titan.WAIT_BETWEEN_ACTIONS = 1000f;
    }

    /// <summary>Puts the titan on that cell once it is standing still.</summary>
    static void Place(EnemyObject titan, int x, int y)
    {
        // Moving a titan in the middle of a step could leave the step's end to overwrite the new
        // cell, so frames run until it is idle.
        while (titan.RequestingMove || titan.IsMoving)
            Engine.Step();
        titan.SetPosition(x, y, false);
    }

    /// <summary>Runs frames until the titan has picked its next step and finished it.</summary>
    static void UntilActed(EnemyObject titan)
    {
        // Gives up after 1200 frames; the Assert after the loop then fails instead of the test
        // hanging.
        for (int frame = 0; frame < 1200 && !titan.RequestingMove; frame++)
            Engine.Step();
        Assert.True(titan.RequestingMove);
        // One more second lets the chosen step play out before the caller checks the position.
        Program.Run(1f);
    }

    [Fact]
    public void StartLoadsTheMenuKeepsTheServicesAndPlaysTheIntroThenTheLoop()
    {
        Assert.Equal("Menu", SceneManager.ActiveScene);
        Assert.True(LastEvent("BootstrapStartup").ContainsKey("CurrentLanguage"));
        Assert.True(AnalyticsManager.Instance != null && AudioManager.Instance != null);
        Assert.Contains("Sound: Intro", Log);

        // Stops 0.2 seconds short of the intro's length so the loop cannot have started yet, then
        // 0.3 more seconds crosses the end of the intro.
        Program.Run(AudioManager.Instance.Intro.length - 0.2f);
        Assert.DoesNotContain("Sound: Loop", Log);
        Program.Run(0.3f);
        Assert.Contains("Sound: Loop", Log);
    }

    [Fact]
    public void MenuPlayLoadsTheGame()
    {
        OpenGame();

        Assert.Equal("Game", SceneManager.ActiveScene);
        Assert.True(Player != null);
        Assert.Equal("Game", LastEvent("SceneTransitionTo")["Scene"]);
        Assert.Contains("Sound: ButtonPress", Log);
    }

    [Fact]
    public void MenuWebsiteOpensTheEscapedUrl()
    {
        var url = "https://example.org/a\"b\\c";
        Program.Run(2f);
        // Setting the link on the single opener before the click tests escaping with a string that
        // holds both a quote and a backslash.
        UnityEngine.Object.FindObjectsOfType<OnClickOpenURL>().Single().URLToGoTo = url;

        Assert.True(Program.Click("Website"));

        // Each quote and backslash in the link gets a backslash in front inside the script string,
        // and the event keeps the unescaped link.
        Assert.Contains("ExternalEval: window.open(\"https://example.org/a\\\"b\\\\c\",\"_blank\")", Log);
        Assert.Equal(url, LastEvent("URLOpened")["Url"]);
    }

    [Fact]
    public void HowToPlayButtonShowsAfterItsDelayAndStartsTheGame()
    {
        OpenGame();
        // Keys held while the panel is still up still move the player, as the PosY check shows,
        // but the button cannot be clicked until its delay has passed.
        Input.Hold(KeyCode.W);
        Program.Run(1f);

        Assert.False(Program.Click("HowToPlayButton"));
        Assert.Equal(13, Player.PosY);

        Program.Run(1f);
        Assert.True(Program.Click("HowToPlayButton"));
        Assert.False(UI.HowToPlay.activeSelf || UI.Blocker.activeSelf);
        Assert.True(Grid.IsGameRunning);
    }

    [Fact]
    public void WalkingMovesOneCellDropsStepsOffTheBoardAndCostsEnergyEveryFourthMove()
    {
        StartGame();
        Press(KeyCode.D);
        Assert.Equal(new[] { 14, 13 }, new[] { Player.PosX, Player.PosY });
        Assert.Same(Player, Grid.Grid[14, 13]);
        Assert.Equal(14f, Camera.main.transform.position.x);

        // Cell 25 is taken as the right edge: pressing right there leaves PosX at 25 and throws
        // nothing, and no energy is lost for that press.
        Player.SetPosition(25, 13, false);
        Press(KeyCode.RightArrow);
        Assert.Equal(25, Player.PosX);
        Assert.DoesNotContain("Exception", Log);
        Press(KeyCode.A);
        Assert.Equal(20, Player.EnergyLevel);
        Press(KeyCode.LeftArrow);

        Assert.Equal(23, Player.PosX);
        Assert.Equal(19, Player.EnergyLevel);
        // The bar fills in proportion to energy, here 19 of 20, giving 0.95.
        Assert.Equal(0.95f, UnityEngine.Object.FindObjectsOfType<EnergyLevelUI>().Single().GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void EatingFoodScoresGrowsHidesItAndItComesBackAfterTenMoves()
    {
        StartGame();
        var villager = Food<StaticObject>(StaticObject.ObjectType.Villagers);
        // Putting the food in the player's path means the next step eats it.
        villager.SetPosition(14, 13);
        Food<StaticObject>(StaticObject.ObjectType.Horses).SetPosition(16, 13);

        Press(KeyCode.D);
        Assert.Equal(10, Player.Points);
        // The assert expects each digit of the points followed by a space, so 10 shows as "1 0 ".
        Assert.Equal("1 0 ", UnityEngine.Object.FindObjectsOfType<PointLevelUI>().Single().GetComponent<Text>().text);
        Assert.Equal(1, Player.GrowthLevel);
        Assert.Equal(19, Player.EnergyLevel);
        Assert.False(villager.Visuals.activeSelf);

        Press(KeyCode.D);
        Press(KeyCode.D);
        // The horse at 16 adds 20 points and 5 growth on top of the villager's 10 and 1, giving 30
        // and 6.
        Assert.Equal(30, Player.Points);
        Assert.Equal(6, Player.GrowthLevel);
        Assert.Equal(17, Player.EnergyLevel);

        // Moves 4 to 9 leave the villager hidden; the tenth move since eating it brings it back on
        // its old cell.
        for (int move = 4; move <= 9; move++)
            Press(KeyCode.S);
        Assert.False(villager.Visuals.activeSelf);
        Press(KeyCode.S);
        Assert.True(villager.Visuals.activeSelf);
        Assert.Same(villager, Grid.Grid[14, 13]);
    }

    [Fact]
    public void GrowingChangesSizeAtThirtyAndFifty()
    {
        StartGame();
        Food<StaticObject>(StaticObject.ObjectType.Villagers).SetPosition(14, 13);
        // One villager brings growth from 30 to 31, crossing the first threshold to size 2 with a
        // maximum energy of 30; at 50, the next step reaches size 3 with 40.
        Player.GrowthLevel = 30;

        Press(KeyCode.D);
        Assert.Equal(2, Player.Size);
        Assert.Equal(30, Player.MaxEnergy);
        Assert.Equal(26, Player.EnergyLevel);
        Assert.Equal(110, Player.Points);
        // Size 2 takes the second entry of SizeAOC, so the list is indexed by size minus one.
        Assert.Same(Player.SizeAOC[1], Player.Animator.runtimeAnimatorController);

        Player.GrowthLevel = 50;
        Press(KeyCode.D);
        Assert.Equal(3, Player.Size);
        Assert.Equal(40, Player.MaxEnergy);
    }

    [Fact]
    public void EatingASmallerTitanGrowsAndKeepsThePlayersCell()
    {
        StartGame();
        var titan = Titan(1);
        titan.SetPosition(14, 13, false);
        // Player size 2 against titan size 1 makes the titan the smaller one, so it is eaten.
        Player.Size = 2;

        Press(KeyCode.D);

        Assert.DoesNotContain(titan, Grid.Enemies);
        // Unity's overloaded == treats a destroyed object as null, so this checks that the titan
        // was destroyed.
        Assert.True(titan == null);
        Assert.Equal(4, Player.GrowthLevel);
        Assert.Equal(200, Player.Points);
        Assert.Same(Player, Grid.Grid[14, 13]);
    }

    [Fact]
    public void EqualSizesPushThePlayerBack()
    {
        StartGame();
        var titan = Titan(1);
        titan.SetPosition(14, 13, false);

        Press(KeyCode.D);

        Assert.Equal(13, Player.PosX);
        Assert.Same(Player, Grid.Grid[13, 13]);
        Assert.Same(titan, Grid.Grid[14, 13]);
    }

    [Fact]
    public void WalkingIntoABiggerTitanEndsTheGameAndRetryStartsANewOne()
    {
        StartGame();
        // The villager makes the first step a normal move to 14; the held D then walks into the
        // size 2 titan at 15.
        Food<StaticObject>(StaticObject.ObjectType.Villagers).SetPosition(14, 13);
        Titan(2).SetPosition(15, 13, false);
        Press(KeyCode.D);

        Input.Hold(KeyCode.D);
        // Two single frames are enough for the collision to end the game, as the asserts show.
        Engine.Step();
        Engine.Step();

        Assert.True(UI.GameOverEaten.activeSelf && UI.Blocker.activeSelf);
        Assert.All(UI.PointsText, t => Assert.Equal("1 0 ", t.text));
        Assert.Equal(true, LastEvent("GameOver")["Eaten"]);
        Assert.Contains("Sound: DeathEaten", Log);
        // Retry refuses clicks right after game over and works after 1.5 more seconds; a new game
        // then starts with zero points and the how-to-play panel shown.
        Assert.False(Program.Click("Retry"));

        Program.Run(1.5f);
        Assert.True(Program.Click("Retry"));
        Assert.Equal(0, Player.Points);
        Assert.True(UI.HowToPlay.activeSelf && !UI.GameOverEaten.activeSelf);
    }

    [Fact]
    public void RunningOutOfEnergyEndsTheGame()
    {
        StartGame();
        // With energy 1, the drop that comes with the fourth move reaches zero and ends the game
        // with Eaten false.
        Player.EnergyLevel = 1;

        for (int move = 0; move < 4; move++)
            Press(KeyCode.A);

        Assert.True(UI.GameOverEnergy.activeSelf && UI.Blocker.activeSelf);
        Assert.False(Grid.IsGameRunning);
        Assert.Equal(false, LastEvent("GameOver")["Eaten"]);
        Assert.Contains("Sound: DeathFaith", Log);
    }

    [Fact]
    public void PrayingAtARodGivesEnergyAndBreaksIt()
    {
        StartGame();
        var rods = UnityEngine.Object.FindObjectsOfType<RodObject>();
        rods[0].SetPosition(14, 13);
        Press(KeyCode.D);
        Assert.False(UI.PrayQTE.activeSelf);
        // Stepping onto a rod with full energy neither opens the prayer prompt nor starts handling
        // the rod.
        Assert.False(rods[0].IsHandling);

        rods[1].SetPosition(15, 13);
        Player.EnergyLevel = 18;
        Press(KeyCode.D);
        Assert.True(UI.PrayQTE.activeSelf);
        Assert.True(Player.Animator.GetBool("Sit"));

        Input.Hold(KeyCode.F);
        // Each F press counts over two frames: energy goes from 18 to 19 and 5 points are added.
        Engine.Step();
        Engine.Step();
        Assert.Equal(19, Player.EnergyLevel);
        Assert.Equal(5, Player.Points);
        var bolt = UnityEngine.Object.FindObjectsOfType<Image>().Single(i => i.name == "Bolt(Clone)");
        Program.Run(1f);
        // After a second the bolt has reached the lightning target and been destroyed.
        Assert.Equal(UI.LightningDestination.position.x, bolt.transform.position.x);
        Assert.True(bolt == null);

        // Space ends the prayer, destroys the rod, leaves remains behind and stands the player up.
        Press(KeyCode.Space);
        Assert.True(rods[1] == null);
        Assert.False(UI.PrayQTE.activeSelf || Player.Animator.GetBool("Sit"));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "RodRemains(Clone)");

        rods[2].SetPosition(16, 13);
        Player.EnergyLevel = 10;
        Press(KeyCode.D);
        // Walking away mid-prayer still destroys the rod, closes the prompt and clears the rod
        // coroutine, and the step north is taken.
        Press(KeyCode.W);
        Assert.True(rods[2] == null);
        Assert.False(UI.PrayQTE.activeSelf);
        Assert.Null(Player.RodCoroutine);
        Assert.Equal(14, Player.PosY);
    }

    [Fact]
    public void TitansHuntStayApartBounceOffRodsAndEat()
    {
        // On a board of 25, as the GridManager reads MapDimension when it wakes.
        SceneManager.Register("Game", () => { Scenes.Game(); UnityEngine.Object.FindObjectsOfType<GridManager>().Single().MapDimension = 25; });
        StartGame(titansAwake: true);
        Player.SetPosition(13, 13, false);
        var small = Titan(1);
        for (int act = 0; act < 6; act++)
        {
            // Six turns from the far corner make the titan choose steps at the board's edge; the
            // Log check afterwards shows no exception was thrown.
            Place(small, 24, 24);
            UntilActed(small);
        }
        Assert.DoesNotContain("Exception", Log);
        Place(Titan(2), 1, 0);
        Place(Titan(3), 0, 1);
        // Boxed in at the corner by the bigger titans of size 2 and 3, the small titan picks
        // direction None and stays at 0,0.
        Place(small, 0, 0);
        small.WAIT_BETWEEN_ACTIONS = 1000f;
        UntilActed(small);
        Assert.Equal(MovableObject.MoveDirection.None, small.Direction);
        Assert.Equal(new[] { 0, 0 }, new[] { small.PosX, small.PosY });

        var rod = UnityEngine.Object.FindObjectsOfType<RodObject>().First();
        rod.SetPosition(14, 13);
        Place(Titan(2), 15, 13);
        UntilActed(Titan(2));
        // The titan neither enters the rod's cell nor ends off its own one, and the rod is not set
        // to handling.
        Assert.Equal(15, Titan(2).PosX);
        Assert.Equal(15f, Titan(2).transform.position.x);
        Assert.False(rod.IsHandling);
        Place(Titan(2), 24, 24);

        var villager = Food<StaticObject>(StaticObject.ObjectType.Villagers);
        villager.SetPosition(13, 14);
        Place(Titan(3), 13, 15);
        UntilActed(Titan(3));
        // The size 3 titan steps onto the villager at 13,14 and hides it, as the player does when
        // eating.
        Assert.Equal(14, Titan(3).PosY);
        Assert.False(villager.Visuals.activeSelf);
        Place(Titan(3), 24, 0);

        small.SetPosition(12, 13, false);
        // Next to the size 4 titan, the size 1 titan is eaten: destroyed and removed from the
        // enemy list.
        Place(Titan(4), 11, 13);
        UntilActed(Titan(4));
        Assert.True(small == null);
        Assert.DoesNotContain(small, Grid.Enemies);
    }

    [Fact]
    public void MuteSilencesTheSoundsAndSwapsItsSprite()
    {
        var audio = AudioManager.Instance;
        Program.Run(2f);

        Assert.True(Program.Click("Mute"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(audio.SoundOff, audio.MuteButtonImage.sprite);
        // The click result is ignored; the point is that a muted button press prints no sound
        // line.
        Program.Click("Play");
        Assert.DoesNotContain("Sound: ButtonPress", Log);

        Assert.True(Program.Click("Mute"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Same(audio.SoundOn, audio.MuteButtonImage.sprite);
    }

    [Fact]
    public void AnEventTheServiceRefusesIsLoggedAsAWarningAndNotKept()
    {
        int kept = Analytics.Events.Count;

        AnalyticsManager.Instance.SendCustomEvent("", new Dictionary<string, object>());

        Assert.Contains("Warning: AnalyticsManager.SendCustomEvent() - Failed sending event", Log);
        Assert.Equal(kept, Analytics.Events.Count);
    }
}
