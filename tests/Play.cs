// Test helper: starts the game in this process as host/ does, on a profile of its own, with
// the stand-ins' settings a test gives; and runs the host program itself where a job ends the process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A test of the game: it fails too when a script threw, which the engine only logs.</summary>
public abstract class GameTest : IDisposable
{
    public void Dispose() => Assert.Empty(Engine.Exceptions);
}

static class Play
{
    static string profile;
    static List<(FieldInfo field, object value)> launch;

    /// <summary>A fresh start of the app: every static of the game and the stand-ins is as at launch.</summary>
    public static void Start(bool keepProfile = false, params string[] settings)
    {
        if (launch == null)
        {
            launch = new List<(FieldInfo, object)>();
            foreach (Assembly asm in new[] { typeof(Common).Assembly, typeof(Engine).Assembly, typeof(Game).Assembly })
                foreach (Type type in asm.GetTypes())
                {
                    Remember(type);
                    for (Type b = type.BaseType; b != null; b = b.BaseType)
                        if (b.IsGenericType && !b.ContainsGenericParameters) Remember(b);
                }
        }
        foreach ((FieldInfo field, object value) in launch) field.SetValue(null, Copy(value));
        StubSettings.Overrides.Clear();
        if (!keepProfile || profile == null) profile = Path.Combine(Path.GetTempPath(), "freekick-test-" + Guid.NewGuid().ToString("N"));
        StubSettings.Overrides["STUB_DATA_DIR"] = profile;
        StubSettings.Overrides["STUB_NETWORK_COUNTRY"] = "us";
        foreach (string s in settings)
        {
            int eq = s.IndexOf('=');
            StubSettings.Overrides[s.Substring(0, eq)] = s.Substring(eq + 1);
        }
        UnityEngine.Random.InitState(7);
        LocalWebServer.Start();
        Game.Start();
        Game.Wait(2f);
    }

    /// <summary>Keeps the launch values of a type's statics; the engine resets its own (Engine.Reset).</summary>
    static void Remember(Type type)
    {
        if (type.IsGenericTypeDefinition || type.Namespace == "UnityEngine") return;
        FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        if (fields.Any(f => f.IsInitOnly && !f.FieldType.IsValueType && f.FieldType != typeof(string))) return;
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        foreach (FieldInfo f in fields)
            if (!f.IsLiteral && !f.IsInitOnly) launch.Add((f, Copy(f.GetValue(null))));
    }

    static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if (value is System.Collections.ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
        return value;
    }

    /// <summary>Changes the saved player, then starts the app again on that profile.</summary>
    public static void Profile(Action<UserInfo> change, params string[] settings)
    {
        change(Common.mainUserInfo);
        Common.mainUserInfo.SaveData();
        Start(true, settings);
    }

    /// <summary>From the lobby: the stage list, the stage's button, Play, and the tutorial skipped.</summary>
    public static void PlayStage(int index)
    {
        Click("STAGE");
        UnityEngine.Object.FindObjectsOfType<StageButtonController>().Reverse().ElementAt(index).GetComponent<UIButton>().OnClick();
        Game.Wait(0.2f);
        Click("Play");
        Game.Wait(1f);
        if (Game.Click("SkipTutorial")) Game.Wait(0.5f);
    }

    /// <summary>A swipe up from the ball, one point a frame (by default an unhurried, lofted kick), that lets go on the point, then the ball's flight until the next ball is ready.</summary>
    public static void KickAt(Vector3 world, float bend = 0f, int frames = 10)
    {
        Vector3 s = InGameManager.Instance.mainCamera.WorldToScreenPoint(world);
        Game.Swipe(Enumerable.Range(0, frames + 1).Select(i => new Vector2(540 + (s.x - 540) * i / frames + (i * 2 == frames ? bend : 0), 300 + (s.y - 300) * i / frames)).ToList());
        Game.Wait(3.5f);
    }

    public static Vector3 Target(int i) => StageController._instance.targetObjects[i].GetComponent<TargetController>().targetCenter.position;

    public static string Screen => Game.Screen();

    /// <summary>What the stand-ins print to standard output while the action runs.</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    /// <summary>Whether a panel of that name is open on the screen.</summary>
    public static bool Opened(string panel) => Screen.Split('\n').First(l => l.StartsWith("open:")).Substring(5).Split(',').Any(p => p.Trim() == panel);

    public static void Click(string name) => Assert.True(Game.Click(name), "no button " + name + " on\n" + Game.Screen());

    /// <summary>The host program, fed the commands; its whole output once it ends.</summary>
    public static (string output, int exitCode) RunHost(string commands, params string[] settings)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["STUB_DATA_DIR"] = Path.Combine(Path.GetTempPath(), "freekick-test-" + Guid.NewGuid().ToString("N"));
        start.Environment["STUB_WEB_SERVER_RUN"] = "off";
        foreach (string s in settings) start.Environment[s.Substring(0, s.IndexOf('='))] = s.Substring(s.IndexOf('=') + 1);
        using (Process p = Process.Start(start))
        {
            p.StandardInput.Write(commands);
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit(60000);
            return (output, p.ExitCode);
        }
    }
}
