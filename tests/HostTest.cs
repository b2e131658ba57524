using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new world for each test (prefs in memory, the title loaded), with the statics the tests depend
/// on reset and the stand-ins' printed lines captured in Out.
/// </summary>
public abstract class HostTest : IDisposable
{
    /// <summary>The tutorial level's routes, each after the step that asks for it.</summary>
    protected static readonly string[] Tutorial =
    {
        "OnOkStep1", "path 0,1 0,2", "OnOkStep3", "path 2,1 2,2 2,3", "OnOkStep5", "OnOkStep6", "path 4,1 4,2 4,3 4,4"
    };
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Out = new StringWriter();

    protected HostTest()
    {
        Console.SetOut(Out);
        Social.achievements.Clear();
        Social.scores.Clear();
        UnityPurchasing.ApproveInTest(false);
        Menu.played = false;
        Game.lastAdTime = DateTime.Now;
        Game.adDone = 0;
        Program.Start(null);
        Run("OnOkDaily");
    }

    public void Dispose()
    {
        UnityPurchasing.ApproveInTest(false);
        Console.SetOut(console);
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Run(line);
        }
    }

    protected static T Screen<T>() => (T)(object)Scenes.Screen;

    protected static int Pref(string key) => PlayerPrefs.GetInt(key);

    protected static string Day(int offset) => DateTime.Now.AddDays(offset).ToShortDateString();

    /// <summary>The printed screen's line of open panels.</summary>
    protected static string Panels => Program.Print().Split('\n').First(l => l.StartsWith("panels:"));

    protected string Said => Out.ToString();

    protected int Count(string text) => Said.Split(text).Length - 1;

    protected static void Seed(params (string key, int value)[] prefs)
    {
        foreach (var (key, value) in prefs)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }

    protected static void Load(Difficulty diff, int level)
    {
        Game.Diff = diff;
        Game.Level = level;
        Run("LoadScene game");
    }

    /// <summary>Draws a route as the player does: press its start, drag through its cells, release.</summary>
    protected static void Draw(Path route)
    {
        Run("path " + string.Join(" ", Cells(route)));
    }

    protected static List<string> Cells(Path route) =>
        new[] { route.startPoint }.Concat(route.midPoints).Select(p => p.X + "," + p.Y).ToList();

    /// <summary>Draws the solver's routes not on the board (after any tutorial step), first adding extra moves.</summary>
    protected static void Solve(int extraMoves = 0)
    {
        for (var i = 0; i < extraMoves; i++)
        {
            Draw(Game.Solutions[0].Paths[0]);
            Run("path " + Cells(Game.Solutions[0].Paths[0])[0]);
        }
        foreach (var route in Game.Solutions[0].Paths.Where(p => !Game.Paths.Contains(p)).ToList())
        {
            foreach (var step in new[] { 1, 3, 5, 6 }.Where(n => Panels.Contains("Step" + n)))
            {
                Run("OnOkStep" + step);
            }
            Draw(route);
        }
    }

    protected static string TempPrefs() => System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".json");
}
