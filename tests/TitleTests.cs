/*
 * Drives the title, daily reward, rate prompt, settings, map, level grid and store screens by
 * feeding text commands through Program.Run. It then reads back the printed panels line, player
 * prefs, the Social lists and the captured console output. Each test starts from HostTest's fresh
 * world, where the daily panel has already been dismissed, seeds prefs or statics, reloads a scene
 * and asserts. The Visit, Daily and RatePrompt helpers set up one pref state and reload the menu,
 * leaving most checks to the caller. The tests share statics, so the assembly runs them one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using Scripts.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The title, map, level grid and store screens, and what works everywhere.</summary>
public class TitleTests : HostTest
{
    /// <summary>
    /// Casts the current screen, so it is only usable while the menu scene is loaded; on any other
    /// screen the cast throws.
    /// </summary>
    static Menu Title => Screen<Menu>();

    /// <summary>
    /// Finds the object by name and reads its UISprite's sprite name, which is how the toggle
    /// buttons show their state.
    /// </summary>
    static string Sprite(string name) => GameObject.Find(name).GetComponent<UISprite>().spriteName;

    /// <summary>
    /// One sprite name per daily-streak lamp, joined by spaces; a first day reads "lamp lamp_off
    /// lamp_off".
    /// </summary>
    static string Lamps => string.Join(" ", Title.days.Select(d => d.GetComponent<UISprite>().spriteName));

    [Fact]
    public void FirstStartSeedsPrefsAndOpensTheDailyPanelWithOneLamp()
    {
        // A second start with in-memory prefs gives the fresh-install state again, so the daily
        // panel the constructor dismissed shows once more.
        Program.Start(null);
        // Keys are read in this order, so "2 0 0 0 0" means two starting hints and zero for every
        // other counter.
        Assert.Equal("2 0 0 0 0", string.Join(" ", new[] { "Hints", "Classic5Done", "Classic6Done", "Classic7Done", "HintsUsed" }.Select(Pref)));
        Assert.Equal("panels: FogPanel, DailyPanel", Panels);
        Assert.Equal("lamp lamp_off lamp_off", Lamps);
        // Once dismissed, reloading the menu on the same day must not reopen the daily panel.
        Run("OnOkDaily");
        Assert.Equal("panels: ", Panels);
        Run("LoadScene menu");
        Assert.Equal("panels: ", Panels);
    }

    [Fact]
    public void VisitStreakCountsDaysInARowReportsFanOnceAndRestartsAfterAGap()
    {
        // Yesterday with a count of 3 becomes 4 with no achievement; the next day in a row reaches
        // 5 and reports the fan achievement; 6 does not report it again; a two-day gap resets the
        // count to 1.
        Visit(-1, 3);
        Assert.Equal(4, Pref("LastVisitCount"));
        Assert.Empty(Social.achievements);
        Visit(-1, 4);
        Assert.Equal(new[] { GPGSIds.achievement_fan }, Social.achievements);
        Visit(-1, 5);
        Assert.Equal(6, Pref("LastVisitCount"));
        Assert.Single(Social.achievements);
        Visit(-2, 6);
        Assert.Equal(1, Pref("LastVisitCount"));
    }

    /// <summary>
    /// Pretends the last visit was day days ago with the given count, then reloads the menu so the
    /// streak is recomputed.
    /// </summary>
    static void Visit(int day, int count)
    {
        PlayerPrefs.SetString("LastVisit", Day(day));
        PlayerPrefs.SetInt("LastVisitCount", count);
        Run("LoadScene menu");
    }

    [Fact]
    public void DailyRewardGivesThreeHintsOnTheThirdDayInARowAndAGapRestartsTheStreak()
    {
        // Yesterday with a count of 2 makes today the third day: hints go from 2 to 5, all three
        // lamps light, and the stored count wraps to 0.
        Daily(-1, 2);
        Assert.Equal(5, Pref("Hints"));
        Assert.Equal(Localizations.Strings["DailyRewarded"], Title.dailyLbl.text);
        Assert.Equal("lamp lamp lamp", Lamps);
        Assert.Equal(0, Pref("LastVisitDailyCount"));
        // A two-day gap gives no hints, so the total stays 5; one lamp lights and the count
        // restarts at 1.
        Daily(-2, 2);
        Assert.Equal(5, Pref("Hints"));
        Assert.Equal(Localizations.Strings["Daily"], Title.dailyLbl.text);
        Assert.Equal("lamp lamp_off lamp_off", Lamps);
        Assert.Equal(1, Pref("LastVisitDailyCount"));
    }

    /// <summary>
    /// Also checks that the daily panel opens whenever the last daily visit was an earlier day.
    /// </summary>
    static void Daily(int day, int count)
    {
        PlayerPrefs.SetString("LastVisitDaily", Day(day));
        PlayerPrefs.SetInt("LastVisitDailyCount", count);
        Run("LoadScene menu");
        Assert.Equal("panels: FogPanel, DailyPanel", Panels);
    }

    [Fact]
    public void RatePromptNeedsAPlayedSessionOver20LevelsNoAnswerAndTwoDaysSinceTheLastOne()
    {
        // Each call covers one condition: no played session, then 20 levels (more than 20 are
        // needed), then a suggestion only one day old. The fourth call has all three conditions
        // met.
        Assert.False(RatePrompt(false, 21, null));
        Assert.False(RatePrompt(true, 20, null));
        Assert.False(RatePrompt(true, 21, DateTime.Now.AddDays(-1)));
        Assert.True(RatePrompt(true, 21, DateTime.Now.AddDays(-3)));
        // Showing the prompt stamps RateSug with the current time.
        Assert.True(Convert.ToDateTime(PlayerPrefs.GetString("RateSug")) > DateTime.Now.AddMinutes(-1));
        PlayerPrefs.SetInt("Rated", 1);
        Assert.False(RatePrompt(true, 21, null));
    }

    [Fact]
    public void RateAnswersLaterAsksAgainWhileNeverAndRateStopAskingAndRateOpensTheStorePage()
    {
        // Later closes the panel, and the prompt returns once the stamp is three days old.
        Assert.True(RatePrompt(true, 21, null));
        Run("OnRateLater");
        Assert.Equal("panels: ", Panels);
        Assert.True(RatePrompt(true, 21, DateTime.Now.AddDays(-3)));
        Run("OnRateNever");
        Assert.Equal("panels: ", Panels);
        // RatePrompt clears RateSug each call, so this refusal comes from Never setting Rated;
        // deleting Rated brings the prompt back.
        Assert.False(RatePrompt(true, 21, null));
        PlayerPrefs.DeleteKey("Rated");
        Assert.True(RatePrompt(true, 21, null));
        Run("OnRateOk");
        Assert.Equal("panels: ", Panels);
        Assert.Contains("Application: open https://play.google.com/store/apps/details", Said);
        Assert.False(RatePrompt(true, 21, null));
    }

    /// <summary>
    /// Deletes RateSug unless a suggestion time is given, reloads the menu and reports whether the
    /// rate panel opened.
    /// </summary>
    static bool RatePrompt(bool played, int done, DateTime? suggested)
    {
        Menu.played = played;
        PlayerPrefs.SetInt("Classic5Done", done);
        PlayerPrefs.DeleteKey("RateSug");
        if (suggested != null)
        {
            PlayerPrefs.SetString("RateSug", suggested.Value.ToString());
        }
        Run("LoadScene menu");
        return Panels.Contains("RatePanel");
    }

    [Fact]
    public void SoundAndMusicTogglesMuteThemAndPersistAcrossARestart()
    {
        // A temp file lets prefs persist across the restart; the finally block deletes it.
        var file = TempPrefs();
        try
        {
            Program.Start(file);
            Run("OnOkDaily", "OnSettings");
            Assert.Contains("StgPanel", Panels);
            Run("OnSound", "OnMusic", "OnSettingsClose");
            // Resets the static flags, so after the restart the muted state can only come from the
            // saved prefs.
            Sound.SoundEnabled = Music.SoundEnabled = true;
            Program.Start(file);
            Assert.Equal("nosound nosound", Sprite("SoundBtn") + " " + Sprite("MusicBtn"));
            Assert.True(Music.Source.mute);
            // Clears the captured output so only what follows is checked.
            Out.GetStringBuilder().Clear();
            // While sound is muted these clicks make no sound; once it is re-enabled, the close
            // click plays the button sound.
            Run("OnSettings", "OnSound");
            Assert.DoesNotContain("Sound: button", Said);
            Run("OnSettingsClose");
            Assert.Contains("Sound: button", Said);
            Assert.Equal("btn_sound", Sprite("SoundBtn"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void CreditsOpenAndReportTheirAchievementOnce()
    {
        // Opening the credits twice reports their achievement only once.
        Run("OnCredits", "OnCloseCredits", "OnCredits");
        Assert.Contains("CreditsPanel", Panels);
        Assert.Equal(new[] { GPGSIds.achievement_who_made_this }, Social.achievements);
    }

    [Fact]
    public void ShareSendsTheIntentAndReportsItsAchievementOnceOnResume()
    {
        Run("OnShare");
        Assert.Contains("startActivity android.content.Intent", Said);
        Assert.Empty(Social.achievements);
        // The achievement arrives on the first resume after sharing and is not repeated.
        Run("pause", "resume", "pause", "resume");
        Assert.Equal(new[] { GPGSIds.achievement_social }, Social.achievements);
    }

    [Fact]
    public void PlayOpensTheTutorialLevelUntilItIsDoneThenTheMapWhereScoresAndAchievementsShow()
    {
        Run("OnPlay");
        Assert.Equal(("game", Difficulty.Classic5, 1), (Application.loadedLevelName, Game.Diff, Game.Level));
        // Until the tutorial is finished, Play keeps opening the game scene.
        Run("escape", "OnPlay");
        Assert.Equal("game", Application.loadedLevelName);
        Run(Tutorial);
        // After the tutorial, Play opens the map, and the leaderboard reports the 3 stars earned.
        Run("escape", "OnLb", "OnAch", "OnPlay");
        Assert.Equal("map", Application.loadedLevelName);
        Assert.Contains("Social: leaderboard: " + GPGSIds.leaderboard_stars + " 3", Said);
        Assert.Contains("Social: achievements: " + GPGSIds.achievement_basics, Said);
    }

    [Fact]
    public void TutorialButtonOpensLevelOneAndLeadsThroughItsSteps()
    {
        // Even with Tutorialed set and a different size chosen, the button forces level 1 of
        // Classic5 with the hint button hidden.
        PlayerPrefs.SetInt("Tutorialed", 1);
        Game.Diff = Difficulty.Classic7;
        Run("OnTutorial");
        Assert.Equal(("game", Difficulty.Classic5, 1), (Application.loadedLevelName, Game.Diff, Game.Level));
        Assert.False(Screen<Game>().hintBtn.activeSelf);
        // Entry i is the panels line expected before Tutorial[i]; the empty entry means no panel
        // before the last route, and the final entry is checked after every command has run.
        var steps = new[] { "FogPanel, Step1", "Step2", "FogPanel, Step3", "Step4", "FogPanel, Step5", "FogPanel, Step6", "", "FogPanel, CompletePanel, Stars3" };
        for (var i = 0; i < Tutorial.Length; i++)
        {
            Assert.Equal("panels: " + steps[i], Panels);
            Run(Tutorial[i]);
        }
        Assert.Equal("panels: " + steps[^1], Panels);
    }

    [Fact]
    public void TitleShowsAnInterstitialAfterThreeMinutesBeforeAnyGame()
    {
        // Four minutes since the last ad exceeds the three-minute gap, so exactly one interstitial
        // shows.
        Game.lastAdTime = DateTime.Now.AddMinutes(-4);
        Run("LoadScene menu");
        Assert.Equal(1, Count("Ads: interstitial shown"));
    }

    [Fact]
    public void EscapeLeadsToTheTitleAndQuitsFromItLoadSceneAndAboutPageWork()
    {
        // Escape from the level grid returns to the menu without quitting; escape on the menu
        // requests a quit.
        Run("LoadScene levels", "escape");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.False(Player.quitRequested);
        Run("OpenMyAboutPage", "escape");
        Assert.Contains("Application: open http://www.author.example/p/about-me.html", Said);
        Assert.True(Player.quitRequested);
    }

    [Fact]
    public void ViewportCameraFollowsItsTwoCorners()
    {
        // The corners differ by 200 on each axis and the rect starts at the smaller x and y,
        // giving 0.10 and 0.30 with both sizes 0.20.
        Run("viewport 100 500 300 300");
        Assert.Contains("viewport: rect (x:0.10, y:0.30, width:0.20, height:0.20), size 0.20", Said);
    }

    [Fact]
    public void MapShowsProgressAndStarsOpensTheChosenSizeAndTheStoreAndGoesBack()
    {
        // Stars total 3+2+1+2 = 8 out of 225 (three sizes of 25 levels at three stars each); the
        // hint label shows the 2 starting hints.
        Seed(("Classic5Done", 2), ("Classic5lvl1", 3), ("Classic5lvl2", 2), ("Classic6Done", 1), ("Classic6lvl1", 1), ("Classic7Done", 1), ("Classic7lvl1", 2));
        Run("LoadScene map");
        var map = Screen<Map>();
        Assert.Equal("2/25 1/25 1/25 8/225 2", string.Join(" ", new[] { map.classic5Lbl, map.classic6Lbl, map.classic7Lbl, map.starsLabel, map.hintLabel }.Select(l => l.text)));
        Run("OnShowStore");
        Assert.Equal("panels: FogPanel, StorePanel", Panels);
        Assert.Equal("0.99 USD", map.price3.text);
        Run("OnCloseStore", "OnClassic6");
        Assert.Equal(("levels", Difficulty.Classic6), (Application.loadedLevelName, Levels.Diff));
        // The first Back goes from the level grid to the map, the second to the menu.
        Run("OnBack", "OnBack");
        Assert.Equal("menu", Application.loadedLevelName);
    }

    [Fact]
    public void LevelGridShowsDoneNextAndLockedLevelsPlaysOneAndGoesBack()
    {
        // Stars are 3+1 = 4 of 75; with two levels done, level 3 is next and levels 4 to 25 are
        // locked.
        Seed(("Tutorialed", 1), ("Classic5Done", 2), ("Classic5lvl1", 3), ("Classic5lvl2", 1));
        Levels.Diff = Difficulty.Classic5;
        Run("LoadScene levels");
        Assert.Equal("4/75", Screen<Levels>().starsLabel.text);
        Assert.All(new[] { "1 level_comp*** ", "2 level_comp* ", "3 next_level ", "4 lock_level_empty ", "25 lock_level_empty" }, i => Assert.Contains(i, Program.Print()));
        // Choosing a locked level throws instead of loading it.
        Assert.Throws<InvalidOperationException>(() => Run("level 4"));
        Run("level 3");
        Assert.Equal(("game", "3"), (Application.loadedLevelName, Screen<Game>().levelLabel.text));
        Run("OnBack", "OnBack");
        Assert.Equal("map", Application.loadedLevelName);
    }

    [Fact]
    public void FreeHintComesFromARewardedVideoWhichReloads()
    {
        Load(Difficulty.Classic5, 2);
        Run("OnShowStore", "OnGetFreeHint");
        Assert.Contains("Ads: rewarded video shown", Said);
        Assert.Equal("panels: FogPanel, HintRewardedPanel", Panels);
        // The first video raises hints from 2 to 3, and another video is already loaded.
        Assert.Equal("3", Screen<Game>().hintCountLbl.text);
        Assert.True(Screen<Game>().VideoReadySprite.activeSelf);
        Run("OnCloseRewarded", "OnShowStore", "OnGetFreeHint");
        // The second video gives 4 hints, yet the achievement is reported only once.
        Assert.Equal(4, Pref("Hints"));
        Assert.Equal(new[] { GPGSIds.achievement_free_hint }, Social.achievements);
    }

    [Fact]
    public void PurchasesAreDeclinedUntilTheStoreApprovesThenAddHintsAndRemoveAds()
    {
        // While the store declines, all three purchases fail and leave hints and ads unchanged.
        Run("LoadScene levels", "OnShowStore", "OnGet10Hints", "OnGet25Hints", "OnNoAds");
        Assert.Equal(3, Count(" declined"));
        Assert.Equal(2, Pref("Hints"));
        Assert.False(Admob.NoAd);
        UnityPurchasing.ApproveInTest(true);
        Run("OnShowStore", "OnGet10Hints", "OnGet25Hints");
        Assert.Equal("72", Screen<Levels>().hintLabel.text);
        // Removing ads disables the button's collider on both the menu and the map.
        Run("LoadScene menu", "OnNoAds");
        Assert.True(Admob.NoAd);
        Assert.False(Title.NoAdsBtn.GetComponent<BoxCollider>().enabled);
        Run("LoadScene map");
        Assert.False(Screen<Map>().NoAdsBtn.GetComponent<BoxCollider>().enabled);
    }
}
