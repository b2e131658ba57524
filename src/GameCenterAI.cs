using System;
using Scripts.Services;
using UnityEngine;

/// <summary>
/// Achievements and the stars leaderboard, through the game service (Social). An achievement is
/// reported once, when its value reaches the target; the flagKey pref remembers that it was.
/// </summary>
public static class GameCenterAI
{
    public static void CheckAchievement(string flagKey, string prefKey, int target, string id)
    {
        CheckAchievement(flagKey, PlayerPrefs.GetInt(prefKey), target, id);
    }

    public static void CheckAchievement(string flagKey, int value, int target, string id)
    {
        if (PlayerPrefs.HasKey(flagKey) || value < target)
        {
            return;
        }

        SignedIn(() => Social.ReportProgress(id, 100.0, done =>
        {
            if (done)
            {
                PlayerPrefs.SetInt(flagKey, 1);
            }
        }));
    }

    public static void onSubmitScore(int stars)
    {
        SignedIn(() => Social.ReportScore(stars, GPGSIds.leaderboard_stars, done => { }));
    }

    public static void onShowLeaderBoard()
    {
        SignedIn(Social.ShowLeaderboardUI);
    }

    public static void onShowAchivments()
    {
        SignedIn(Social.ShowAchievementsUI);
    }

    static void SignedIn(Action action)
    {
        if (Social.localUser.authenticated)
        {
            action();
        }
        else
        {
            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    action();
                }
            });
        }
    }
}
