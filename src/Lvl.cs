/*
 * A single level button: it keeps its level number plus the lock, star and label children that
 * Levels.LoadLevels switches on, and OnPlay stores the level in Game and starts the screen's
 * fade-out.
 */
using UnityEngine;

public class Lvl : MonoBehaviour {

    public GameObject lockGo;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public UILabel lbl;
    public int value;

	// Use this for initialization
	void Start () {
        lbl.text = value.ToString();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnPlay()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Game.Diff = Levels.Diff;
        Game.Level = value;
        Levels.instance.direction = 1;
        Levels.instance.MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }
}
