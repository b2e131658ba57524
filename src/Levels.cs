/*
 * Builds the level-select screen for the difficulty held in the static Diff. Start fades MainPanel
 * in, creates one button per level resource it finds, positions the grid container, and fills the
 * star, hint, store and price labels. Progress comes from PlayerPrefs keys built from the
 * difficulty name: "<Diff>Done" holds the completed count and "<Diff>lvl<n>" holds each level's
 * stars. Leaving takes two steps: OnBack, or a level button's OnPlay, sets direction and plays the
 * fade in reverse, and OnAlphaFinished then loads the scene that direction picks.
 */
using UnityEngine;

public class Levels : MonoBehaviour {

    /// <summary>
    /// Set by the map screen before this scene loads. It picks both the resource folder and the
    /// PlayerPrefs keys read below.
    /// </summary>
    public static Difficulty Diff = Difficulty.Classic5;
    public GameObject LvlItemPrefab;
    public GameObject StorePanel;
    public GameObject FogPanel;
    public GameObject VideoReadySprite;
    public GameObject HintRewardedPanel;
    public GameObject NoAdsBtn;
    public GameObject MainPanel;
    public GameObject Grid1;
    public GameObject Grid2;
    public GameObject Grid3;
    public GameObject Grid4;

    public UILabel price1;
    public UILabel price2;
    public UILabel price3;
    public UILabel selectLbl;
    public UILabel store1;
    public UILabel store2;
    public UILabel store3;
    public UILabel store4;
    public UILabel starsLabel;
    public UILabel hintLabel;

    /// <summary>
    /// PosGrids maps pages 1 to 4 to x offsets of 0, -500, -1000 and -1500 on the Grids object.
    /// </summary>
    int page = 1;
    /// <summary>
    /// -1 means back to the map and 1 means on to the game scene; OnAlphaFinished reads it.
    /// Lvl.OnPlay sets it to 1 through instance.
    /// </summary>
    public int direction;
    /// <summary>
    /// Assigned in Start so that level buttons can reach this screen.
    /// </summary>
    public static Levels instance;
    // Use this for initialization
    void Start () {

        instance = this;

        MainPanel.GetComponent<TweenAlpha>().PlayForward();
		LoadLevels ();
        PosGrids();
        // The maximum is the difficulty's level count times three stars, so 25 levels give "x/75".
        // Any difficulty other than Classic5 or Classic6 uses Classic7Count.
        starsLabel.text = Map.GetStarsCount(Levels.Diff) + "/" + ((Levels.Diff == Difficulty.Classic5 ? Map.Classic5Count :
            Levels.Diff == Difficulty.Classic6 ? Map.Classic6Count : Map.Classic7Count) * 3);

        UpdateHintsCount();

        Admob.UpdateVideoReadySprite();

        selectLbl.text = Localizations.Strings["selectLevel"];
        store1.text = Localizations.Strings["freeHint"];
        store2.text = Localizations.Strings["hints20"];
        store3.text = Localizations.Strings["hints50"];
        store4.text = Localizations.Strings["removeAds"];

        // Without the no-ads purchase, an interstitial shows only if more than three minutes have
        // passed since Game.lastAdTime. With the purchase, the no-ads button is greyed out and
        // disabled instead.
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

        // Each price label reads as the product's localized price, a space, then its currency
        // code.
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

	/// <summary>
	/// Loads levels 1 to 100 in order and stops at the first number with no text resource, so
	/// Game.LevelCount ends as the number of buttons made. With "&lt;Diff&gt;Done" = d, buttons
	/// below index d show as completed with stars, index d is the next playable level, and later
	/// buttons are locked, unlabelled and unclickable. For example, d = 3 gives complete levels
	/// 1-3, next level 4, and locked levels 5 onward.
	/// </summary>
	public void LoadLevels()
	{
        Game.LevelCount = 0;
        for (int i = 0; i < 100; i++)
		{
			// The resource path is Levels/<name>/<number>-<level>. For example, level 3 of
			// Classic5, whose enum value is 1, is "Levels/Classic5/1-3".
			TextAsset data = Resources.Load("Levels/" + Diff.ToString() + "/" + ((int)Diff) + "-" + (i+1)) as TextAsset;
            if(data == null)
            {
                break;
            }

			GameObject obj = GameObject.Instantiate(LvlItemPrefab);
            // The first 25 levels go into Grid1 and the next 25 into Grid2.
            if (i < 25)
            {
                obj.transform.parent = this.Grid1.transform;
            }
            else if(i >= 25 && i < 50)
            {
                obj.transform.parent = this.Grid2.transform;
            }
            // Five columns 75 apart from x = -150, and five rows 85 apart going down; i % 25
            // restarts the rows in each grid. For example, i = 27 gives column 2 (x = 0) and row 0
            // (y = 0) inside Grid2.
            obj.transform.localPosition = new Vector3(-150 + (i % 5) * 75, ((i % 25) / 5) * -85);
			// Setting the parent keeps world scale, so the prefab's local scale is copied back.
			obj.transform.localScale = LvlItemPrefab.transform.localScale;
			obj.GetComponentInChildren<UILabel>().text = (i+1).ToString();
			obj.GetComponent<Lvl>().value = i + 1;
            obj.GetComponent<UISprite>().spriteName = i < PlayerPrefs.GetInt(Levels.Diff.ToString() + "Done") ?
            "level_comp" : i == PlayerPrefs.GetInt(Levels.Diff.ToString() + "Done") ? "next_level" : "lock_level_empty";
            obj.GetComponent<Lvl>().lockGo.SetActive(i > PlayerPrefs.GetInt(Levels.Diff.ToString() + "Done"));
            obj.GetComponent<Lvl>().lbl.gameObject.SetActive(i <= PlayerPrefs.GetInt(Levels.Diff.ToString() + "Done"));
            if (i < PlayerPrefs.GetInt(Levels.Diff.ToString() + "Done"))
            {
                int stars = PlayerPrefs.GetInt(Levels.Diff + "lvl" + (i + 1));
                // A stored value of 0 or 1, or a missing key, shows one star; 3 or more shows
                // three.
                if (stars <= 1)
                {
                    obj.GetComponent<Lvl>().star1.SetActive(true);
                }
                else if(stars == 2)
                {
                    obj.GetComponent<Lvl>().star2.SetActive(true);
                }
                else
                {
                    obj.GetComponent<Lvl>().star3.SetActive(true);
                }
            }

            // Only completed levels and the next one accept clicks.
            obj.GetComponent<BoxCollider>().enabled = i <= PlayerPrefs.GetInt(Levels.Diff.ToString() + "Done");

            Game.LevelCount = i+1;
		}
	}
    
    /// <summary>
    /// Shifts the Grids object 500 units per page so that page's grid is in view. Pages 2-4 also
    /// move the TweenPosition start to that spot; page 1 leaves the tween start as it is. The scene
    /// needs an object named "Grids".
    /// </summary>
    public void PosGrids()
    {
        if(page == 4)
        {
            GameObject.Find("Grids").transform.localPosition = new Vector3(-1500, 175);
            GameObject.Find("Grids").GetComponent<TweenPosition>().from = new Vector3(-1500, 175);
        }
        else if(page == 3)
        {
            GameObject.Find("Grids").transform.localPosition = new Vector3(-1000, 175);
            GameObject.Find("Grids").GetComponent<TweenPosition>().from = new Vector3(-1000, 175);
        }
        else if(page == 1)
        {
            GameObject.Find("Grids").transform.localPosition = new Vector3(0, 175);
        }
        else if(page == 2)
        {
            GameObject.Find("Grids").transform.localPosition = new Vector3(-500, 175);
            GameObject.Find("Grids").GetComponent<TweenPosition>().from = new Vector3(-500, 175);
        }
    }

    /// <summary>
    /// Direction is set before the fade-out so that OnAlphaFinished loads the map scene.
    /// </summary>
    public void OnBack()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        direction = -1;
        this.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    /// <summary>
    /// Any other direction value, such as the default 0, loads nothing.
    /// </summary>
    public void OnAlphaFinished()
    {
        if(direction == -1)
        {
            Application.LoadLevel("map");
        }
        else if(direction == 1)
        {
            Application.LoadLevel("game");
        }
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
    /// Does nothing, not even the click sound, while no rewarded video is loaded. Otherwise it
    /// shows the video and closes the store.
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
    /// The store panel closes right after the purchase request, without waiting for its result.
    /// </summary>
    public void OnNoAds()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        InApp.instance.BuyNonConsumable();
        OnCloseStore();
    }

    /// <summary>
    /// Shows the stored hint count, or "+" when that count is zero or less.
    /// </summary>
    public void UpdateHintsCount()
    {
        hintLabel.text = PlayerPrefs.GetInt("Hints") > 0 ? PlayerPrefs.GetInt("Hints").ToString() : "+";
    }

    /// <summary>
    /// ResetToBeginning snaps the reward panel back without playing the reverse tween.
    /// </summary>
    public void OnCloseRewarded()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        HintRewardedPanel.GetComponent<TweenPosition>().ResetToBeginning();
    }

    /// <summary>
    /// Disabling the collider stops clicks; the grey colour only shows that state.
    /// </summary>
    public void DisableNoAdsBtn()
    {
        NoAdsBtn.GetComponent<UISprite>().color = Color.gray;
        NoAdsBtn.GetComponent<BoxCollider>().enabled = false;
    }
}
