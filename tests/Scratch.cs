using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
    readonly ITestOutputHelper o;
    public Scratch(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Scan()
    {
        var sw = new StringWriter();
        var old = Console.Out;
        Console.SetOut(sw);
        Program.Start(null);
        foreach (var d in new[] { Difficulty.Classic5, Difficulty.Classic6, Difficulty.Classic7 })
            for (var l = 1; l <= 25; l++)
            {
                Game.Diff = d; Game.Level = l;
                Program.Run("LoadScene game");
                var all = Game.PathOptions.SelectMany(x => x.Paths).ToList();
                var wrong = all.Where(p => !Game.Solutions.Any(s => s.Paths.Contains(p))).ToList();
                o.WriteLine($"{d} {l}: pairs {Game.PairCount} sols {Game.Solutions.Count} routes {all.Count} wrong {wrong.Count} multi {Game.Solutions.Count > 1}");
            }
        Console.SetOut(old);
    }
}
