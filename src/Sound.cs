using UnityEngine;

/// <summary>
/// Sound effects player, one clip for each Play method. Its mute state is stored in the "Sound"
/// player pref as 1 or 0.
/// </summary>
public class Sound : MonoBehaviour {

    public AudioClip button;
    public AudioClip start;
    public AudioClip hint;
    public AudioClip win;
    public AudioClip removePath;
    public AudioClip startPath;
    public AudioClip endPath;

    public static AudioSource Source;
    public static bool SoundEnabled = true;

	void Start () {

        Source = GetComponent<AudioSource>();
        if (!PlayerPrefs.HasKey("Sound"))
        {
            PlayerPrefs.SetInt("Sound", 1);
        }

        SoundEnabled = PlayerPrefs.GetInt("Sound") == 1;
        Source.mute = !SoundEnabled;
        UpdateSoundSprite();
        Menu.soundGO = this.gameObject;
	}

    public void OnToggleSound()
    {
        PlayerPrefs.SetInt("Sound", SoundEnabled ? 0 : 1);
        SoundEnabled = !SoundEnabled;
        Source.mute = !SoundEnabled;
        UpdateSoundSprite();
    }

    public void UpdateSoundSprite()
    {
        // This needs an object named "SoundBtn" in the current scene.
        GameObject.Find("SoundBtn").GetComponent<UISprite>().spriteName = SoundEnabled ? "btn_sound" : "nosound";
    }

    public void PlayButton()
    {
        Source.PlayOneShot(button);
    }

    public void PlayStart()
    {
        Source.PlayOneShot(start);
    }

    public void PlayHint()
    {
        Source.PlayOneShot(hint);
    }

    public void PlayWin()
    {
        Source.PlayOneShot(win);
    }

    public void PlayRemovePath()
    {
        Source.PlayOneShot(removePath);
    }

    public void PlayStartPath()
    {
        Source.PlayOneShot(startPath);
    }

    public void PlayEndPath()
    {
        Source.PlayOneShot(endPath);
    }
}
