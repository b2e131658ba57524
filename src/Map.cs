/*
 * Drives the field-size screen: Start fades in, shows completed/total counts per difficulty, total
 * stars, hints, localized store text and prices, and may show an interstitial. Choosing a size
 * sets Levels.Diff, sets direction to 1 and fades out; OnBack sets direction to -1;
 * OnAlphaFinished then loads the levels or the menu scene. The static counts and GetStarsCount
 * also feed the star label on the levels screen.
 */
using UnityEngine;

public class Map : MonoBehaviour {

    public GameObject MainPanel;
    public GameObject StorePanel;
    public GameObject FogPanel;
    public GameObject VideoReadySprite;
    public GameObject HintRewardedPanel;
    public GameObject NoAdsBtn;
    public UILabel classic5Lbl;
    public UILabel classic6Lbl;
    public UILabel classic7Lbl;
    public UILabel starsLabel;
    public UILabel hintLabel;
    /// <summary>
    /// Levels per difficulty, used for totals and star maximums. Levels.LoadLevels counts resources
    /// on its own, so its button count need not match these.
    /// </summary>
    public static int Classic5Count = 25;
    public static int Classic6Count = 25;
    public static int Classic7Count = 25;
    public UILabel price1;
    public UILabel price2;
    public UILabel price3;
    public UILabel selectLbl;
    public UILabel store1;
    public UILabel store2;
    public UILabel store3;
    public UILabel store4;
    /// <summary>
    /// -1 means back to the menu and 1 means on to the levels scene; OnAlphaFinished reads it.
    /// </summary>
    int direction;

    public static Map instance;
	// Use this for initialization
	void Start () {

        instance = this;
        this.MainPanel.GetComponent<TweenAlpha>().PlayForward();
        // With 7 completed Classic5 levels this shows "7/25".
        classic5Lbl.text = PlayerPrefs.GetInt(Difficulty.Classic5 + "Done") + "/" + Map.Classic5Count;
        classic6Lbl.text = PlayerPrefs.GetInt(Difficulty.Classic6 + "Done") + "/" + Map.Classic6Count;
        classic7Lbl.text = PlayerPrefs.GetInt(Difficulty.Classic7 + "Done") + "/" + Map.Classic7Count;

        // The maximum is three stars per level across all three difficulties: (25+25+25)*3 = 225
        // with the current counts.
        starsLabel.text = GetStarsCount(Difficulty.Classic5) + GetStarsCount(Difficulty.Classic6) + GetStarsCount(Difficulty.Classic7)
            + "/" + ((Map.Classic5Count + Map.Classic6Count + Map.Classic7Count) * 3);

        UpdateHintsCount();

        Admob.UpdateVideoReadySprite();

        selectLbl.text = Localizations.Strings["selectFieldSize"];
        store1.text = Localizations.Strings["freeHint"];
        store2.text = Localizations.Strings["hints20"];
        store3.text = Localizations.Strings["hints50"];
        store4.text = Localizations.Strings["removeAds"];

        // Without the no-ads purchase, an interstitial shows only if more than three minutes have
        // passed since the last ad. With the purchase, the no-ads button is disabled instead.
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

        // Each price label reads as the localized price, a space, then the currency code.
        price1.text = InApp.m_StoreController.products.WithID(InApp.hints20).metadata.localizedPrice.ToString()
        + " " + InApp.m_StoreController.products.WithID(InApp.hints20).metadata.isoCurrencyCode;
        price2.text = InApp.m_StoreController.products.WithID(InApp.hints50).metadata.localizedPrice.ToString()
       + " " + InApp.m_StoreController.products.WithID(InApp.hints50).metadata.isoCurrencyCode;
        price3.text = InApp.m_StoreController.products.WithID(InApp.noads).metadata.localizedPrice.ToString()
       + " " + InApp.m_StoreController.products.WithID(InApp.noads).metadata.isoCurrencyCode;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnBack()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        direction = -1;
        this.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    /// <summary>
    /// Does nothing unless direction has been set to -1 or 1 first.
    /// </summary>
    public void OnAlphaFinished()
    {
        if(direction == -1)
        {
            Application.LoadLevel("menu");
        }
        else if(direction == 1)
        {
            Application.LoadLevel("levels");
        }
    }

    /// <summary>
    /// Each size button stores its difficulty in the static Levels.Diff, which the levels scene
    /// reads when it starts.
    /// </summary>
    public void OnClassic5()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Levels.Diff = Difficulty.Classic5;
        direction = 1;
        this.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    public void OnClassic6()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Levels.Diff = Difficulty.Classic6;
        direction = 1;
        this.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    public void OnClassic7()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Levels.Diff = Difficulty.Classic7;
        direction = 1;
        this.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    public void OnShowStore()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(true);
        StorePanel.GetComponent<TweenPosition>().PlayForward();
    }

    public void OnCloseStore()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        StorePanel.GetComponent<TweenPosition>().PlayReverse();
    }

    /// <summary>
    /// Skipped entirely, click sound included, when no rewarded video is loaded.
    /// </summary>
    public void OnGetFreeHint()
    {
        if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded())
        {
            Menu.soundGO.GetComponent<Sound>().PlayButton();
            Admob.instance.ShowRewardedVideo();
            OnCloseStore();
        }
    }

    /// <summary>
    /// Starts a purchase of the InApp.hints20 product.
    /// </summary>
    public void OnGet10Hints()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        InApp.instance.BuyConsumable(InApp.hints20);
    }

    /// <summary>
    /// Starts a purchase of the InApp.hints50 product.
    /// </summary>
    public void OnGet25Hints()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        InApp.instance.BuyConsumable(InApp.hints50);
    }

    /// <summary>
    /// The store closes right after the request, not after the purchase completes.
    /// </summary>
    public void OnNoAds()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        InApp.instance.BuyNonConsumable();
        OnCloseStore();
    }

    public void OnCloseRewarded()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        // Snaps the reward panel back to its start without animating.
        HintRewardedPanel.GetComponent<TweenPosition>().ResetToBeginning();
    }

    public void UpdateHintsCount()
    {
        // Shows "+" in place of the count when no hints remain.
        hintLabel.text = PlayerPrefs.GetInt("Hints") > 0 ? PlayerPrefs.GetInt("Hints").ToString() : "+";
    }

    /// <summary>
    /// Adds up the "&lt;diff&gt;lvl&lt;n&gt;" values from level 1 upward and stops at the first
    /// level with no stored key, so stars after a gap are not counted. For example, keys for levels
    /// 1 and 2 holding 3 and 2, and none for level 3, give 5. Any difficulty other than Classic5 or
    /// Classic6 uses Classic7Count as the bound.
    /// </summary>
    public static int GetStarsCount(Difficulty diff)
    {
        int count = 0;
        for (int i = 0; i < (diff == Difficulty.Classic5 ? Map.Classic5Count : diff == Difficulty.Classic6 ? Map.Classic6Count : Map.Classic7Count); i++)
        {
            if(PlayerPrefs.HasKey(diff + "lvl" + (i+1)))
            {
                count += PlayerPrefs.GetInt(diff + "lvl" + (i+1));
            }
            else
            {
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// Uses the same mapping as the loop bound in GetStarsCount.
    /// </summary>
    public static int GetLevelCount(Difficulty diff)
    {
        return diff == Difficulty.Classic5 ? Map.Classic5Count : diff == Difficulty.Classic6 ? Map.Classic6Count : Map.Classic7Count;
    }

    /// <summary>
    /// Greys the no-ads button and disables its collider so it stops taking clicks.
    /// </summary>
    public void DisableNoAdsBtn()
    {
        NoAdsBtn.GetComponent<UISprite>().color = Color.gray;
        NoAdsBtn.GetComponent<BoxCollider>().enabled = false;
    }
}
