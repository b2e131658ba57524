/*
 * Runs the main menu: Start fades in, seeds missing PlayerPrefs defaults, fills localized labels,
 * updates two day-streak counters, and may open the daily reward, rate and ad prompts. It then
 * binds the Sound and Music objects to the static soundGO and musicGO that the other screens use
 * for clicks. LastVisitCount feeds an achievement check, while LastVisitDailyCount lights lamps
 * and grants three hints when it reaches three. Play fades the panel out, and OnAlphaFinished
 * sends players without a "Tutorialed" key to Classic5 level 1; everyone else goes to the map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Scripts.Services;

public class Menu : MonoBehaviour {

    public GameObject StgPanel;
    public GameObject MainPanel;
    public GameObject FogPanel;
    public GameObject DailyPanel;
    public GameObject RatePanel;
    public GameObject CreditsPanel;
    public GameObject NoAdsBtn;
    public List<GameObject> days;
    /// <summary>
    /// Set when the share intent is sent, so the next resume can check the share achievement.
    /// </summary>
    bool shared;
    /// <summary>
    /// The rate prompt can show only when this is true, more than 20 Classic5 levels are done, and
    /// no "Rated" key exists.
    /// </summary>
    public static bool played = false;
    /// <summary>
    /// Reset to 0 each time this menu starts.
    /// </summary>
    public static int exitCounter = 0;

    public static Menu instance;
    public UILabel dailyLbl;
    public UILabel rateText;
    public UILabel never;
    public UILabel later;
    public UILabel rate;
    public UILabel programming;
    public UILabel graphics;
    public UILabel sound;
    public UILabel levelDesign;
    public UILabel version;

    /// <summary>
    /// Used by every screen's button handlers. It is assigned near the end of Start, so those
    /// handlers depend on a Start in this scene, or Music.Start, having run.
    /// </summary>
    public static GameObject soundGO;
    public static GameObject musicGO;

	// Use this for initialization
	void Start () {
        MainPanel.GetComponent<TweenAlpha>().PlayForward();

        instance = this;
	    // Seeds progress keys with 0 so that later reads find values; a first run also starts with
	    // 2 hints.
	    if(!PlayerPrefs.HasKey(Difficulty.Classic5 + "Done"))
        {
            PlayerPrefs.SetInt(Difficulty.Classic5 + "Done", 0);
        }

        if(!PlayerPrefs.HasKey(Difficulty.Classic6 + "Done"))
        {
            PlayerPrefs.SetInt(Difficulty.Classic6 + "Done", 0);
        }

        if (!PlayerPrefs.HasKey(Difficulty.Classic7 + "Done"))
        {
            PlayerPrefs.SetInt(Difficulty.Classic7 + "Done", 0);
        }

        if (!PlayerPrefs.HasKey("Hints"))
        {
            PlayerPrefs.SetInt("Hints", 2);
        }

        if (!PlayerPrefs.HasKey("HintsUsed"))
        {
            PlayerPrefs.SetInt("HintsUsed", 0);
        }

        if (!PlayerPrefs.HasKey("LastVisit"))
        {
            // Stored with ToShortDateString and parsed back with Convert.ToDateTime below.
            PlayerPrefs.SetString("LastVisit", System.DateTime.Now.ToShortDateString());
        }

        if (!PlayerPrefs.HasKey("LastVisitCount"))
        {
            PlayerPrefs.SetInt("LastVisitCount", 1);
        }

        if (!PlayerPrefs.HasKey("LastVisitDaily"))
        {
            // Seeded as yesterday so the daily panel opens on first launch. Yesterday 00:00 plus
            // one day is not earlier than today 00:00, so the count rises from 0 to 1.
            PlayerPrefs.SetString("LastVisitDaily", System.DateTime.Now.AddDays(-1).ToShortDateString());
        }

        if (!PlayerPrefs.HasKey("LastVisitDailyCount"))
        {
            PlayerPrefs.SetInt("LastVisitDailyCount", 0);
        }

        dailyLbl.text = Localizations.Strings["Daily"];
        rateText.text = Localizations.Strings["rateText"];
        never.text = Localizations.Strings["never"];
        later.text = Localizations.Strings["notNow"];
        rate.text = Localizations.Strings["rate"];
        programming.text = Localizations.Strings["programming"];
        graphics.text = Localizations.Strings["graphics"];
        sound.text = Localizations.Strings["sound"];
        levelDesign.text = Localizations.Strings["leveldesign"];
        version.text = Localizations.Strings["name"] + " " + Localizations.version;

        Menu.exitCounter = 0;

        // Runs once per calendar day. A gap of more than one day restarts the streak at 1. A visit
        // on the next day adds one and checks the fan achievement against a target of 5.
        if (Convert.ToDateTime(PlayerPrefs.GetString("LastVisit")).ToShortDateString() != System.DateTime.Now.ToShortDateString())
        {
            if (Convert.ToDateTime(PlayerPrefs.GetString("LastVisit")).AddDays(1) < Convert.ToDateTime(System.DateTime.Now.ToShortDateString()))
            {
                PlayerPrefs.SetInt("LastVisitCount", 1);
            }
            else
            {
                PlayerPrefs.SetInt("LastVisitCount", PlayerPrefs.GetInt("LastVisitCount")+1);

                GameCenterAI.CheckAchievement("FanAch", "LastVisitCount", 5, GPGSIds.achievement_fan);
            }

            PlayerPrefs.SetString("LastVisit", System.DateTime.Now.ToShortDateString());
        }

        // Uses the same streak rule for the daily reward: a missed day restarts at one lamp and
        // each consecutive day adds one. On the third day the label changes, 3 hints are added and
        // the count returns to 0, so the next day starts a new cycle. In every case the date is
        // saved and the panel opens over the fog.
        if(Convert.ToDateTime(PlayerPrefs.GetString("LastVisitDaily")).ToShortDateString() != System.DateTime.Now.ToShortDateString())
        {
            if (Convert.ToDateTime(PlayerPrefs.GetString("LastVisitDaily")).AddDays(1)
                < Convert.ToDateTime(System.DateTime.Now.ToShortDateString()))
            {
                PlayerPrefs.SetInt("LastVisitDailyCount", 1);
                ShowDays(PlayerPrefs.GetInt("LastVisitDailyCount"));
            }
            else
            {
                PlayerPrefs.SetInt("LastVisitDailyCount", PlayerPrefs.GetInt("LastVisitDailyCount") + 1);
                ShowDays(PlayerPrefs.GetInt("LastVisitDailyCount"));
                if(PlayerPrefs.GetInt("LastVisitDailyCount") >= 3)
                {
                    dailyLbl.text = Localizations.Strings["DailyRewarded"];
                    PlayerPrefs.SetInt("Hints", PlayerPrefs.GetInt("Hints")+3);
                    PlayerPrefs.SetInt("LastVisitDailyCount", 0);
                }
            }

            PlayerPrefs.SetString("LastVisitDaily", System.DateTime.Now.ToShortDateString());
            this.DailyPanel.GetComponent<TweenPosition>().PlayForward();
            FogPanel.SetActive(true);
        }

        // Besides the conditions above, the prompt waits at least two days after the last
        // suggestion, stored in "RateSug" with full date and time.
        if (!PlayerPrefs.HasKey("Rated") && played && PlayerPrefs.GetInt(Difficulty.Classic5 + "Done") > 20)
        {
            if (!PlayerPrefs.HasKey("RateSug") || Convert.ToDateTime(PlayerPrefs.GetString("RateSug")).AddDays(2) < DateTime.Now)
            {
                FogPanel.SetActive(true);
                RatePanel.GetComponent<TweenPosition>().PlayForward();
                PlayerPrefs.SetString("RateSug", DateTime.Now.ToString());
            }
        }

        // The interstitial obeys the same three-minute gap as the other screens.
        if (!Admob.NoAd)
        {
            if (Game.lastAdTime.AddMinutes(3) < System.DateTime.Now) 
            {
                Admob.instance.ShowInterstitial();
                Game.adDone = 0;
            }
        }
        else
        {
            DisableNoAdsBtn();
        }

        // Looks up objects named "Sound" and "Music"; their AudioSources become the static sources
        // that the other scripts play through.
        Menu.soundGO = GameObject.Find("Sound");

        Sound.Source = Menu.soundGO.GetComponent<AudioSource>();
        Menu.soundGO.GetComponent<Sound>().UpdateSoundSprite();

        Menu.musicGO = GameObject.Find("Music");
        Music.Source = Menu.musicGO.GetComponent<AudioSource>();
        Menu.musicGO.GetComponent<Music>().UpdateSoundSprite();
	}

    /// <summary>
    /// Switches the first p entries of days to the lit lamp sprite; p must not exceed the number of
    /// entries.
    /// </summary>
    public void ShowDays(int p)
    {
        for (int i = 0; i < p; i++)
        {
            days[i].GetComponent<UISprite>().spriteName = "lamp";
        }
    }

    public void OnSound()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Menu.soundGO.GetComponent<Sound>().OnToggleSound();
    }

    public void OnMusic()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Menu.musicGO.GetComponent<Music>().OnToggleSound();
    }

    /// <summary>
    /// Storing "Rated" stops the prompt from coming back; OnRate then plays the click and opens the
    /// store page.
    /// </summary>
    public void OnRateOk()
    {
        RatePanel.GetComponent<TweenPosition>().PlayReverse();
        FogPanel.SetActive(false);
        PlayerPrefs.SetInt("Rated", 1);
        OnRate();
    }

    public void OnRateLater()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        RatePanel.GetComponent<TweenPosition>().PlayReverse();
        FogPanel.SetActive(false);
    }

    /// <summary>
    /// Also stores "Rated", which blocks the prompt just as rating does.
    /// </summary>
    public void OnRateNever()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        RatePanel.GetComponent<TweenPosition>().PlayReverse();
        FogPanel.SetActive(false);
        PlayerPrefs.SetInt("Rated", 1);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Clearing back lets OnAlphaFinished act. While back stays true, OnAlphaFinished returns at
    /// once.
    /// </summary>
    public void OnPlay()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        back = false;
        this.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    bool back = true;

    public void OnAlphaFinished()
    {
        if(back)
        {
            return;
        }

        // The first play without a "Tutorialed" key goes straight to Classic5 level 1, the same
        // target as OnTutorial.
        if(!PlayerPrefs.HasKey("Tutorialed"))
        {
            Game.Level = 1;
            Game.Diff = Difficulty.Classic5;
            Application.LoadLevel("game");
        }
        else
        {
            Application.LoadLevel("map");
        }
    }

    public void OnSettings()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(true);
        StgPanel.GetComponent<TweenPosition>().PlayForward();
    }

    public void OnSettingsClose()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        StgPanel.GetComponent<TweenPosition>().PlayReverse();
    }

    public void OnLb()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        GameCenterAI.onShowLeaderBoard();
    }

    public void OnAch()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        GameCenterAI.onShowAchivments();
    }

    /// <summary>
    /// The first open records "CreditsSeen" and checks the credits achievement with a target of 1;
    /// later opens only show the panel.
    /// </summary>
    public void OnCredits()
    {
        if(!PlayerPrefs.HasKey("CreditsSeen"))
        {
            PlayerPrefs.SetInt("CreditsSeen", 1);
            GameCenterAI.CheckAchievement("CreditsAch", "CreditsSeen", 1, GPGSIds.achievement_who_made_this);
        }

        CreditsPanel.SetActive(true);
    }

    public void OnCloseCredits()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        CreditsPanel.SetActive(false);
    }

    public void OnNoAds()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        InApp.instance.BuyNonConsumable();
    }

    public void OnOkDaily()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        this.DailyPanel.GetComponent<TweenPosition>().PlayReverse();
        FogPanel.SetActive(false);
    }

    /// <summary>
    /// Shared lets OnApplicationPause award the share achievement when the app resumes after the
    /// share sheet.
    /// </summary>
    public void OnShare()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        ShareScreenShot();
        shared = true;
        if (!PlayerPrefs.HasKey("Shared"))
        {
            PlayerPrefs.SetInt("Shared", 1);
        }
    }

    /// <summary>
    /// Only a resume after a share runs the check. Shared is cleared first, so the check runs once
    /// per share.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
           
        }
        else if (shared)
        {
            shared = false;
            GameCenterAI.CheckAchievement("SharedAch", "Shared", 1, GPGSIds.achievement_social);
        }
    }

    /// <summary>
    /// Builds an Android ACTION_SEND intent carrying a plain-text subject, title and body, then
    /// starts it from the current Unity activity.
    /// </summary>
    public void ShareScreenShot()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Number link");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), "Number link");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Love playing puzzle 'Number link'. You should try it too! #NumberLink#Android#Puzzlehttp://play.google.com/store/apps/details?id=com.norrelin.connectnumbers");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
    }

    public void OnRate()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.norrelin.connectnumbers");
    }

    /// <summary>
    /// Starts the game at Classic5 level 1 directly, with no fade-out.
    /// </summary>
    public void OnTutorial()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Game.Level = 1;
        Game.Diff = Difficulty.Classic5;
        Application.LoadLevel("game");
    }

    public void DisableNoAdsBtn()
    {
        NoAdsBtn.GetComponent<UISprite>().color = Color.gray;
        NoAdsBtn.GetComponent<BoxCollider>().enabled = false;
    }
}
