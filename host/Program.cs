/*
 * Drives the game from a text console in place of the Unity player. Start registers the scene
 * builders, seeds Random and runs two frames. Main then reads one command per line until input
 * ends or "quit" is typed. Command turns each line into a held key plus a second of frames, a
 * button click plus one frame, or a number of frames, all through Engine.Step. After every line,
 * even an unknown one, Screen redraws the state from the components active at that moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The console host: it plays the Unity player's part. It builds the scenes, runs the frames, takes typed keys
/// and clicks, and prints the screen as text. Every result comes from the game's own scripts.
/// </summary>
public static class Program
{
    /// <summary>
    /// Only these exact lowercase words count as key commands; "W" or "enter" fall through to the
    /// unknown-command message.
    /// </summary>
    static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
    {
        { "w", KeyCode.W }, { "a", KeyCode.A }, { "s", KeyCode.S }, { "d", KeyCode.D },
        { "up", KeyCode.UpArrow }, { "left", KeyCode.LeftArrow }, { "down", KeyCode.DownArrow }, { "right", KeyCode.RightArrow },
        { "f", KeyCode.F }, { "space", KeyCode.Space },
    };

    public static void Main()
    {
        Start();
        Console.WriteLine("Commands: w a s d, up left down right, f, space, click NAME, wait SECONDS, quit");
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Command(line.Trim());
            Console.Write(Screen());
        }
    }

    /// <summary>Registers the scenes, seeds Random and loads Bootstrap, which goes on to the menu by itself.</summary>
    public static void Start()
    {
        Scenes.Register();
        UnityEngine.Random.InitState(Scenes.Seed);
        SceneManager.LoadScene("Bootstrap");
        // Engine.Step applies a pending scene load only at the end of a frame, so these frames let
        // the loads and the new scene's Start calls run before the first screen is printed.
        Engine.Step();
        Engine.Step();
    }

    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsed with the invariant culture, so "wait 0.5" works on any machine and "wait 0,5" is
        // reported as unknown.
        float seconds;
        if (words.Length == 1 && Keys.ContainsKey(words[0]))
        {
            // The key is held only in the first of the 60 frames that Run(1f) steps, because
            // Input.EndFrame empties the held set each frame; GetKeyDown is therefore true once
            // per command.
            Input.Hold(Keys[words[0]]);
            Run(1f);
        }
        else if (words.Length == 2 && words[0] == "click")
            Click(words[1]);
        else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            Run(seconds);
        else if (words.Length > 0)
            Console.WriteLine("Unknown command: " + line);
    }

    /// <summary>Runs that much game time, a frame being 1/60 s.</summary>
    public static void Run(float seconds)
    {
        // At least one frame always runs: "wait 0" and negative waits step once, and "wait 0.5"
        // steps 0.5 × 60 = 30 frames.
        for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds / Time.deltaTime)); frame++)
            Engine.Step();
    }

    /// <summary>Clicks the active button whose GameObject has that name, then runs one frame.</summary>
    public static bool Click(string name)
    {
        // Only buttons on objects active in the hierarchy are found, so a hidden panel's buttons
        // cannot be clicked; where several share a name, such as the two Retry buttons, the first
        // one found wins.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null)
        {
            Console.WriteLine("No button named " + name + " is shown.");
            return false;
        }
        button.onClick.Invoke();
        Engine.Step();
        return true;
    }

    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine("== " + SceneManager.ActiveScene + " ==");
        if (GridManager.Instance != null)
        {
            // Cells run from -1 to MapDimension so the border tiles fit, and each position is
            // shifted by one into the array; a MapDimension of 26 gives a 28 by 28 board.
            int size = GridManager.Instance.MapDimension + 2;
            var board = new char[size, size];
            var order = new int[size, size];
            foreach (var renderer in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
            {
                int x = (int)Math.Round(renderer.transform.position.x) + 1, y = (int)Math.Round(renderer.transform.position.y) + 1;
                // Renderers without a sprite and those off the board are skipped. In a shared cell
                // the highest sortingOrder wins and a tie keeps the renderer found first, so
                // villagers at 300 cover a tile at 0.
                if (renderer.sprite == null || x < 0 || y < 0 || x >= size || y >= size || (board[x, y] != 0 && order[x, y] >= renderer.sortingOrder))
                    continue;
                board[x, y] = renderer.sprite.name[0];
                order[x, y] = renderer.sortingOrder;
            }
            // Rows print from the highest y down, so up on the screen is up in the world.
            for (int y = size - 1; y >= 0; y--)
            {
                for (int x = 0; x < size; x++)
                    screen.Append(board[x, y] == 0 ? ' ' : board[x, y]);
                screen.AppendLine();
            }
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            screen.AppendLine(text.name + ": " + text.text);
        foreach (var energy in UnityEngine.Object.FindObjectsOfType<EnergyLevelUI>())
            screen.AppendLine("Energy: " + energy.GetComponent<Image>().fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        screen.AppendLine("Buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)));
        if (UIManager.Instance != null)
        {
            var ui = UIManager.Instance;
            var panels = new[] { ui.HowToPlay, ui.PrayQTE, ui.GameOverEaten, ui.GameOverEnergy, ui.Blocker };
            screen.AppendLine("Panels: " + string.Join(", ", panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
        }
        return screen.ToString();
    }
}
