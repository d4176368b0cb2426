// Test helpers. Each test runs in a fresh load context, with its own copies of the game, the
// stand-ins and their singletons, and with XDG_CONFIG_HOME pointed at a fresh folder; it starts the
// game from MainTest in the MainMenu scene, as the example does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Cinemachine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static bool inside = false;
    public static StringWriter log = new StringWriter();
    /// <summary>Clip names that a sound source (not the music) played while Play.Run ran.</summary>
    public static HashSet<string> heard = new HashSet<string>();

    /// <summary>Outside a fresh context: runs the calling test again in one (with arg, if given) and
    /// returns true. Inside it: returns false, and the test goes on.</summary>
    public static bool Fresh(object test, object arg = null, [CallerMemberName] string method = null)
    {
        if (inside) return false;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        RunInContext(test, method, arg == null ? null : new[] { arg });
        return true;
    }

    /// <summary>The next start of the game: runs another method of the test in a new context with
    /// the same XDG_CONFIG_HOME, so it sees the files this one wrote.</summary>
    public static void Restart(object test, string method) => RunInContext(test, method, null);

    static void RunInContext(object test, string method, object[] args)
    {
        Assembly tests = new Context().LoadFromAssemblyPath(typeof(Play).Assembly.Location);
        tests.GetType(nameof(Play)).GetField(nameof(inside), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Type type = tests.GetType(test.GetType().FullName);
        try { type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Activator.CreateInstance(type), args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    class Context : AssemblyLoadContext
    {
        public Context() : base(true) { }
        protected override Assembly Load(AssemblyName name)
            => name.Name is "Game" or "UnityEngine" or "Cinemachine" or "LitJson" or "tests"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }

    /// <summary>Starts the game at the main menu.</summary>
    public static void Start()
    {
        Host.Output = log;
        Host.SceneBuilder = scene => { if (scene == "MainMenu") new GameObject("MainTest").AddComponent<MainTest>(); };
        Host.LoadScene("MainMenu");
        Run(0.2f);
    }

    /// <summary>Starts a new game and waits until the fade is over and time runs again.</summary>
    public static PlayerObject NewGame()
    {
        Start();
        Click("btnStart");
        Run(3.5f);
        return PlayerObject.player;
    }

    /// <summary>Runs frames for the given real time, noting the sounds that play.</summary>
    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60) && !Host.QuitCalled; i++)
        {
            Host.Run(1f / 60);
            foreach (AudioSource s in Host.Objects().Where(g => g.name == "Sound/soundObj").Select(g => g.GetComponent<AudioSource>()))
                if (s.isPlaying) heard.Add(s.clip.name);
        }
    }

    /// <summary>Runs frames until the condition holds (at most the given seconds); returns it.</summary>
    public static bool Until(Func<bool> condition, float seconds = 5)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Run(1f / 60);
        return condition();
    }

    public static void Click(string name)
    {
        Assert.True(Host.Click(name), "nothing named " + name + " on screen");
        Run(0.1f);
    }

    public static void Press(KeyCode key, float then = 0.1f)
    {
        Host.Press(key);
        Run(then);
    }

    public static void Walk(KeyCode key, float seconds)
    {
        Host.Hold(key);
        Run(seconds);
        Host.Release(key);
        Run(0.1f);
    }

    /// <summary>Puts the player at (x, y) and lets a few frames run.</summary>
    public static void Place(float x, float y = 0)
    {
        PlayerObject.player.transform.position = new Vector2(x, y);
        Run(0.1f);
    }

    /// <summary>Puts the player 1.2 to the right of the enemy, facing it.</summary>
    public static EnemyObject Face(int id)
    {
        EnemyObject enemy = Enemy(id);
        Place(enemy.transform.position.x + 1.2f);
        Press(KeyCode.A, 0.02f);
        return enemy;
    }

    public static void NoErrors() => Assert.True(Host.errors.Count == 0, string.Join("\n", Host.errors));

    public static T Panel<T>() where T : BasePanel => UIManager.Instance.GetPanel<T>();
    public static PlayerProperty Stats => (PlayerProperty)PlayerObject.player.property;
    public static AudioSource Music => Host.Objects().First(g => g.name == "BGMusic").GetComponent<AudioSource>();
    /// <summary>The live virtual camera (null when none is on).</summary>
    public static CinemachineVirtualCamera Camera => All<CinemachineVirtualCamera>().SingleOrDefault();
    public static EnemyObject Enemy(int id) => All<EnemyObject>().FirstOrDefault(e => e.id == id);
    public static string Text(string name) => Host.Find<UnityEngine.UI.Text>(name)?.text;
    public static IEnumerable<T> All<T>() where T : Component => Host.Objects().Select(g => g.GetComponent<T>()).Where(c => c != null);
    public static bool Shown(string name) => Host.Objects().Any(g => g.name == name);
    public static string Logged => log.ToString();
}
