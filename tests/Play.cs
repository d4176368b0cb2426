// Test helpers. Each test runs in a fresh load context, with its own copies of the game, the
// stand-ins and their singletons, and with XDG_CONFIG_HOME pointed at a fresh folder; it starts the
// game from MainTest in the MainMenu scene, as the example does.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static bool inside;
    public static StringWriter log = new StringWriter();

    /// <summary>Outside a fresh context: runs the calling test again in one and returns true.
    /// Inside it: returns false, and the test goes on.</summary>
    public static bool Fresh(object test, [CallerMemberName] string method = null)
    {
        if (inside) return false;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Assembly tests = new Context().LoadFromAssemblyPath(typeof(Play).Assembly.Location);
        tests.GetType(nameof(Play)).GetField(nameof(inside), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Type type = tests.GetType(test.GetType().FullName);
        try { type.GetMethod(method).Invoke(Activator.CreateInstance(type), null); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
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
        Host.Run(0.2f);
    }

    /// <summary>Starts a new game and waits until the fade is over and time runs again.</summary>
    public static PlayerObject NewGame()
    {
        Start();
        Click("btnStart");
        Host.Run(3.5f);
        return PlayerObject.player;
    }

    public static void Click(string name)
    {
        Assert.True(Host.Click(name), "nothing named " + name + " on screen");
        Host.Run(0.1f);
    }

    public static void Press(KeyCode key, float then = 0.1f)
    {
        Host.Press(key);
        Host.Run(then);
    }

    public static void Walk(KeyCode key, float seconds)
    {
        Host.Hold(key);
        Host.Run(seconds);
        Host.Release(key);
        Host.Run(0.1f);
    }
}
