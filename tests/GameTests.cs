/*
 * Tests the game screen by loading a level, feeding the host commands and reading back what
 * changed. The commands include "path" followed by row,column cells, and button messages such as
 * OnHintMode, OnRestart and OnPlayAgain. The tests then check the screen labels, the drawn side
 * sprites of cells, the routes held in the static Game.Paths, PlayerPrefs values, and the printed
 * sound, store, ad and social lines. Each test reads its results back from static members of Game
 * and from the prefs. Order therefore matters within a test: the level is loaded before routes are
 * drawn, and store approval is set before the purchase it must complete.
 */
using System;
using System.IO;
using System.Linq;
using Scripts.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The game screen and the rules it rests on.</summary>
public class GameTests : HostTest
{
    static Game G => Screen<Game>();

    /// <summary>
    /// The path label followed by the move label, for example "1/3 1" once one of three pairs has a
    /// route after one move.
    /// </summary>
    static string Counters => G.pathCountLabel.text + " " + G.moveCountLabel.text;

    /// <summary>
    /// True when the chosen side sprite (down or right) of the cell at row, column is active, which
    /// the tests read as a segment drawn out of that cell.
    /// </summary>
    static bool Line(int row, int column, Func<Cell, UISprite> side) => side(Game.GameField[row, column].GetComponent<Cell>()).gameObject.activeSelf;

    [Fact]
    public void GameLoadsTheChosenLevelFileWithItsLabelsAndBoard()
    {
        Load(Difficulty.Classic6, 4);
        Assert.Equal("6x6 4 0/4 0", G.sizeLabel.text + " " + G.levelLabel.text + " " + Counters);
        Assert.Equal("0.99 USD", G.price1.text);
        var file = File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources/Levels/Classic6/2-4.txt"));
        var board = Program.Print();
        foreach (var row in file.Where(l => l.Trim() != ""))
        {
            // Each file row must appear in the board print: "0" becomes ".", a token ending in "+"
            // becomes "x", and each token is padded to 3 and followed by a space, so "1 0 2+" must
            // appear as "  1   .   x ".
            Assert.Contains(string.Concat(row.Trim().Split(' ').Select(t => (t == "0" ? "." : t.EndsWith("+") ? "x" : t).PadLeft(3) + " ")), board);
        }
    }

    [Fact]
    public void ARouteIsCountedAWrongOneClearedAndATapRemovesARoute()
    {
        Load(Difficulty.Classic5, 2);
        // A two-cell route is not counted; the three-cell route below counts and raises the move
        // count to 1; tapping cell 1,0 alone then removes that route but leaves the move count at
        // 1.
        Run("path 0,0 1,0");
        Assert.Equal("0/3 0", Counters);
        Assert.False(Line(0, 0, c => c.down));
        Run("path 0,0 1,0 1,1");
        Assert.Equal("1/3 1", Counters);
        Assert.True(Line(0, 0, c => c.down) && Line(1, 0, c => c.right));
        Run("path 1,0");
        Assert.Equal("0/3 1", Counters);
        Assert.False(Line(0, 0, c => c.down) || Line(1, 0, c => c.right));
        Assert.Contains("Sound: removePath", Said);
    }

    [Fact]
    public void ARouteNeedsItsExactLengthAnEndAsItsOnlyNumberedCellAndOrthogonalSteps()
    {
        Load(Difficulty.Classic5, 1);
        // Each of these four routes breaks one of the rules named in the test, so none of them is
        // kept.
        Run("OnOkStep1", "path 2,1 1,1 1,2 1,3 2,3", "path 2,1 1,1 1,2", "path 2,1 2,2 2,3 2,2", "path 2,1 1,2 2,3");
        Assert.Empty(Game.Paths);
        Load(Difficulty.Classic5, 2);
        Run("path 0,1 1,1 2,1 2,2 2,3 2,4 1,4 1,3");
        Assert.Empty(Game.Paths);
        Run("path 0,1 1,2 2,2 2,3 2,4 1,4 0,4 0,3");
        Assert.Empty(Game.Paths);
    }

    [Fact]
    public void DraggingBackUndoesAStepAndTheRouteDrawnOnIsTheSolutionsOwn()
    {
        Load(Difficulty.Classic5, 2);
        var route = Game.Solutions[0].Paths.First(p => p.midPoints.Count > 2);
        var cells = Cells(route);
        // For cells c0..c4 this sends c0 c1 c2 c1 c2 c3 c4: the step back from c2 to c1 undoes c2,
        // and the finished route must equal the solution's.
        Run("path " + string.Join(" ", cells.Take(3).Concat(cells.Skip(1))));
        Assert.Equal(route, Game.Paths.Single());
        // The hint adds one solution route and keeps the one already drawn, since that route is
        // the solution's own.
        Run("OnHintMode");
        Assert.Equal(2, Game.Paths.Count);
        Assert.Contains(route, Game.Paths);
    }

    [Fact]
    public void StarsFollowTheExtraMovesAndTheBestIsKept()
    {
        Load(Difficulty.Classic5, 2);
        Solve(2);
        // Solve's argument sets the stars: 2 gives Stars2, 3 gives Stars1 and 1 gives Stars3. The
        // saved value only rises, so it stays 2 after the one-star run. Substring(8) drops the
        // "panels: " prefix.
        Assert.Equal((2, "FogPanel, CompletePanel, Stars2"), (Pref("Classic5lvl2"), Panels.Substring(8)));
        Run("OnPlayAgain");
        Solve(3);
        Assert.Equal((2, "FogPanel, CompletePanel, Stars1"), (Pref("Classic5lvl2"), Panels.Substring(8)));
        Run("OnPlayAgain");
        Solve(1);
        Assert.Equal((3, "FogPanel, CompletePanel, Stars3"), (Pref("Classic5lvl2"), Panels.Substring(8)));
    }

    [Fact]
    public void CompletionMovesDoneOnlyForTheFirstLevelNotDoneAndOffersNextAndPlayAgain()
    {
        // Done is already past level 3, so solving level 3 leaves it at 5. Solving level 6, the
        // first level not done, raises it to 6.
        PlayerPrefs.SetInt("Classic5Done", 5);
        Load(Difficulty.Classic5, 3);
        Solve();
        Assert.Equal((5, 3), (Pref("Classic5Done"), Pref("Classic5lvl3")));
        Run("OnNext");
        Assert.Equal(("4", 0), (G.levelLabel.text, Game.Paths.Count));
        Load(Difficulty.Classic5, 6);
        Solve();
        Assert.Equal(6, Pref("Classic5Done"));
        Run("OnPlayAgain");
        Assert.Equal("6 0/3 0", G.levelLabel.text + " " + Counters);
    }

    [Fact]
    public void LastLevelLeadsToTheMapAfterReportingScoreAndAchievementsOnce()
    {
        for (var i = 1; i <= 25; i++)
        {
            PlayerPrefs.SetInt("Classic5lvl" + i, 3);
            PlayerPrefs.SetInt("Classic6lvl" + i, 3);
            PlayerPrefs.SetInt("Classic7lvl" + i, i < 17 ? 3 : 2);
        }
        PlayerPrefs.DeleteKey("Classic5lvl25");
        PlayerPrefs.DeleteKey("Classic7lvl18");
        PlayerPrefs.SetInt("Classic5Done", 24);
        Load(Difficulty.Classic5, 25);
        Solve();
        Assert.Equal(200, Social.scores[GPGSIds.leaderboard_stars]);
        var reported = new[] { GPGSIds.achievement_50_stars, GPGSIds.achievement_100_stars, GPGSIds.achievement_200_stars, GPGSIds.achievement_5x5_master };
        // The same list after the second solve shows that the score and the achievements are not
        // reported again.
        Assert.Equal(reported, Social.achievements);
        Run("OnNext");
        Assert.Equal(("map", "25/25"), (Application.loadedLevelName, Screen<Map>().classic5Lbl.text));
        Load(Difficulty.Classic5, 25);
        Solve();
        Assert.Equal(reported, Social.achievements);
    }

    [Fact]
    public void InterstitialFollowsEveryFourthCompletionOrThreeMinutesButNotOnceAdsAreRemoved()
    {
        Load(Difficulty.Classic5, 2);
        // The first three completions show no ad; the fourth does.
        for (var i = 0; i < 3; i++)
        {
            Solve();
            Run("OnPlayAgain");
        }
        Assert.Equal(0, Count("Ads: interstitial shown"));
        Solve();
        Assert.Equal(1, Count("Ads: interstitial shown"));
        // Moving the last ad time four minutes back makes the next completion show an ad even
        // though it is not a fourth one, and showing that ad sets the time to now again.
        Game.lastAdTime = DateTime.Now.AddMinutes(-4);
        Run("OnPlayAgain");
        Solve();
        Assert.Equal(2, Count("Ads: interstitial shown"));
        Assert.True(Game.lastAdTime > DateTime.Now.AddMinutes(-1));
        Game.lastAdTime = DateTime.Now.AddMinutes(-4);
        // Approval must be on before OnNoAds, or the store declines the purchase and ads would
        // still show.
        UnityPurchasing.ApproveInTest(true);
        Run("OnPlayAgain", "OnShowStore", "OnNoAds");
        Solve();
        Assert.Equal(2, Count("Ads: interstitial shown"));
    }

    [Fact]
    public void UnfinishedLevelIsRestoredOnReturnUntilItIsDone()
    {
        Seed(("Tutorialed", 1), ("Classic5Done", 1));
        Levels.Diff = Difficulty.Classic5;
        Run("LoadScene levels", "level 2", "path 0,0 1,0 1,1", "OnHintMode");
        var routes = Game.Paths.ToList();
        Run("OnBack", "level 2");
        Assert.Equal(routes, Game.Paths);
        Assert.Equal(new[] { "0,0", "1,0", "1,1" }, Cells(routes[0]));
        // Two routes but one move: the route added by the hint is not counted as a move.
        Assert.Equal("2/3 1", Counters);
        Assert.True(Line(0, 0, c => c.down) && Line(1, 0, c => c.right));
        Solve();
        Run("OnPlayAgain");
        // Once the level is done, playing it again starts from an empty board instead of the saved
        // routes.
        Assert.Empty(Game.Paths);
        Assert.Equal("0/3 0", Counters);
    }

    [Fact]
    public void UnfinishedLevelIsRestoredAcrossARestart()
    {
        var file = TempPrefs();
        try
        {
            // Starting the program twice with the same prefs file stands for a restart; the routes
            // must come back from that file alone.
            Program.Start(file);
            Load(Difficulty.Classic6, 1);
            var route = Game.Solutions[0].Paths[2];
            Draw(route);
            Program.Start(file);
            Load(Difficulty.Classic6, 1);
            Assert.Equal(route, Game.Paths.Single());
            Assert.Equal("1/4 1", Counters);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void HintsDrawTheSolutionRouteByRouteReportTheirAchievementAndOpenTheStoreWhenNoneAreLeft()
    {
        // With 8 hints already used, the first hint sets the label to "1" and the second to "+".
        // The second also reports the 10-hint achievement. The third opens the store instead of
        // drawing, and reports nothing more.
        PlayerPrefs.SetInt("HintsUsed", 8);
        Load(Difficulty.Classic5, 2);
        var solution = Game.Solutions[0].Paths.ToList();
        Run("OnHintMode");
        Assert.Equal(new[] { solution[0] }, Game.Paths);
        Assert.Equal("1", G.hintCountLbl.text);
        Run("OnHintMode");
        Assert.Equal(solution.Take(2), Game.Paths);
        Assert.Equal("+", G.hintCountLbl.text);
        Assert.Equal(new[] { GPGSIds.achievement_10_hint }, Social.achievements);
        Run("OnHintMode");
        Assert.Equal("panels: FogPanel, StorePanel", Panels);
        Assert.Equal(2, Game.Paths.Count);
        Assert.Single(Social.achievements);
    }

    [Fact]
    public void HintKeepsTheRoutesDrawnRightAndRemovesTheWrongOnes()
    {
        Load(Difficulty.Classic5, 5);
        var solution = Game.Solutions[0].Paths.ToList();
        Draw(solution[2]);
        Run("OnHintMode");
        // The right route drawn by hand stays first, and the hint adds solution[0] after it.
        Assert.Equal(new[] { solution[2], solution[0] }, Game.Paths);
        Run("OnRestart");
        var wrong = Game.PathOptions.SelectMany(o => o.Paths).Where(p => !solution.Contains(p)).ToList();
        // Picks two wrong routes from different pairs that do not cross each other, where b also
        // does not cross the right route for a's pair. Both can stand together on the board, and
        // after the hint only one solution route may remain.
        var pair = wrong.SelectMany(a => wrong.Select(b => (a, b, right: solution.First(s => s.startPoint.Equals(a.startPoint)))))
            .First(t => !t.a.startPoint.Equals(t.b.startPoint) && !Path.IsCrossed(t.a, t.b) && !Path.IsCrossed(t.right, t.b));
        Draw(pair.a);
        Draw(pair.b);
        Run("OnHintMode");
        Assert.Contains(Game.Paths.Single(), solution);
    }

    [Fact]
    public void RestartClearsTheBoardAndBackLeadsToTheTitleBeforeTheTutorialAndToTheGridAfter()
    {
        Load(Difficulty.Classic5, 2);
        Draw(Game.Solutions[0].Paths[0]);
        Run("OnRestart");
        Assert.Equal("0/3 0", Counters);
        // Restart also deletes the level's saved routes from the prefs.
        Assert.False(PlayerPrefs.HasKey("Classic5Save"));
        // Without Tutorialed, Back goes to the menu. Once it is set, Back goes to the level grid
        // and keeps the chosen difficulty.
        Run("OnBack");
        Assert.Equal("menu", Application.loadedLevelName);
        PlayerPrefs.SetInt("Tutorialed", 1);
        Load(Difficulty.Classic6, 1);
        Run("OnBack");
        Assert.Equal(("levels", Difficulty.Classic6), (Application.loadedLevelName, Levels.Diff));
    }

    [Fact]
    public void SolverSolvesEveryShippedLevelWithOneRoutePerPairThatCompletesIt()
    {
        foreach (var diff in new[] { Difficulty.Classic5, Difficulty.Classic6, Difficulty.Classic7 })
        {
            for (var level = 1; level <= 25; level++)
            {
                Load(diff, level);
                Assert.True(Game.Solutions.Count > 0, diff + " " + level);
                // The first solution has one route per pair: its count of distinct start points
                // equals PairCount.
                Assert.Equal(Game.PairCount, Game.Solutions[0].Paths.Select(p => p.startPoint).Distinct().Count());
                Solve();
                Assert.Equal(level + 1, Game.Level);
            }
        }
    }
}
