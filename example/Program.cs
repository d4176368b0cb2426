// The start: does the host's part that Unity does for the game. It builds the MainMenu scene (one
// GameObject with MainTest) at start and each time MainMenu loads, runs frames through the
// stand-in's host side and reads typed commands, one a line, from standard input.
using System;
using System.Globalization;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Scene names other than MainMenu build nothing, so loading any other scene leaves only
        // what survives the load.
        Host.SceneBuilder = scene =>
        {
            if (scene == "MainMenu") new GameObject("MainTest").AddComponent<MainTest>();
        };
        Host.LoadScene("MainMenu");
        // The game runs for 0.1 seconds before the first command is read.
        Host.Run(0.1f);
        string line;
        // The quit flag is checked before each read, so a line typed after Application.Quit is
        // never executed.
        while (!Host.QuitCalled && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries drops repeated spaces, so "press   space" still gives two words.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped and not echoed.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            string arg = words.Length > 1 ? words[1] : "";
            // Only click, toggle and slide can clear this flag; every other command leaves it
            // true.
            bool found = true;
            switch (words[0])
            {
                case "wait": Host.Run(Number(arg)); break;
                case "press": Host.Press(Key(arg)); break;
                case "hold": Host.Hold(Key(arg)); break;
                case "release": Host.Release(Key(arg)); break;
                case "click": found = Host.Click(arg); break;
                // Only a third word of exactly "true" turns the toggle on, so "toggle Mute True"
                // or a missing value turns it off.
                case "toggle": found = Host.SetToggle(arg, words.Length > 2 && words[2] == "true"); break;
                // With no third word the slider is set to 0.
                case "slide": found = Host.SetSlider(arg, words.Length > 2 ? Number(words[2]) : 0); break;
                case "look": Look(); break;
                default: Console.WriteLine("commands: wait SECONDS, press KEY, hold KEY, release KEY, click NAME, toggle NAME true|false, slide NAME VALUE, look"); break;
            }
            if (!found) Console.WriteLine("nothing named " + arg + " on screen");
            // The three UI commands are each followed by one frame of 1/60 second; other commands
            // add no frame here.
            if (words[0] == "click" || words[0] == "toggle" || words[0] == "slide") Host.Run(1f / 60);
        }
        if (Host.QuitCalled) Console.WriteLine("Application.Quit called: the game has ended.");
    }

    /// <summary>
    /// The invariant culture makes "0.5" mean one half whatever the system locale is.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Only the first character is checked for a digit, so "3" gives Alpha0 + 3 = Alpha3 and "12"
    /// gives Alpha1; other words are matched to KeyCode names without regard to case, so "space"
    /// gives Space.
    /// </summary>
    static KeyCode Key(string s) => char.IsDigit(s[0]) ? KeyCode.Alpha0 + (s[0] - '0') : Enum.Parse<KeyCode>(s, true);

    /// <summary>Prints what the screen would show.</summary>
    static void Look()
    {
        foreach (GameObject go in Host.Objects())
        {
            // Each panel line lists the names of every Button beneath that panel.
            if (go.GetComponent<BasePanel>() != null) Console.WriteLine("[" + go.GetComponent<BasePanel>().GetType().Name + "] buttons: "
                + string.Join(" ", go.GetComponentsInChildren<Button>().Select(b => b.name)));
            // Newlines in a text are printed as " / " so that each object stays on one line.
            if (go.GetComponent<Text>() is Text t && t.text != "") Console.WriteLine("  " + go.name + ": " + t.text.Replace("\n", " / "));
            // An Image is reported only when its fill is below 1, so full bars print nothing.
            if (go.GetComponent<Image>() is Image i && i.fillAmount < 1) Console.WriteLine("  " + go.name + " fill " + i.fillAmount.ToString("0.00"));
            if (go.GetComponent<Toggle>() is Toggle tog) Console.WriteLine("  " + go.name + " " + tog.isOn);
            if (go.GetComponent<Slider>() is Slider s) Console.WriteLine("  " + go.name + " " + s.value.ToString("0.00"));
        }
        PlayerObject p = PlayerObject.player;
        if (p != null)
        {
            PlayerProperty pp = (PlayerProperty)p.property;
            // When no map is current, the map name prints as empty.
            Console.WriteLine($"player at {p.transform.position} on {MapManager.Instance.currentMap?.name}: HP {pp.nowHP}/{pp.maxHP} MP {pp.nowMana}/{pp.maxMana} SP {pp.nowSP}/{pp.maxSP} keys {p.keyNum}/3 climbing {p.CanOnWall}");
        }
        // Dead enemies are still listed, marked "dead".
        foreach (EnemyObject e in Host.Objects().Select(g => g.GetComponent<EnemyObject>()).Where(e => e != null))
            Console.WriteLine($"enemy {e.id} at {e.transform.position}: HP {e.property.nowHP}/{e.property.maxHP}{(e.isDead ? " dead" : "")}");
        // The music source is found by the object name BGMusic.
        AudioSource music = Host.Objects().FirstOrDefault(g => g.name == "BGMusic")?.GetComponent<AudioSource>();
        if (music != null) Console.WriteLine($"music {music.clip?.name}{(music.mute ? " (muted)" : "")} volume {music.volume:0.00}");
        CinemachineVirtualCamera cam = Host.Objects().Select(g => g.GetComponent<CinemachineVirtualCamera>()).FirstOrDefault(c => c != null);
        if (cam != null) Console.WriteLine("camera " + cam.name);
        Console.WriteLine($"time scale {Time.timeScale:0.00}");
    }
}
