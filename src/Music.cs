/*
 * Keeps background music muted or unmuted from the "Music" PlayerPrefs key (default 1, meaning on)
 * and flips it with OnToggleSound. It shows the state on the MusicBtn sprite and registers itself
 * as Menu.musicGO in Start.
 */
using UnityEngine;

public class Music : MonoBehaviour {

    public AudioClip music;

    public static AudioSource Source;
    public static bool SoundEnabled = true;

    static bool created = false;
	// Use this for initialization
	void Start () {

        Source = GetComponent<AudioSource>();
        if (!PlayerPrefs.HasKey("Music"))
        {
            PlayerPrefs.SetInt("Music", 1);
        }

        SoundEnabled = PlayerPrefs.GetInt("Music") == 1;
        Source.mute = !SoundEnabled;
        UpdateSoundSprite();
        Menu.musicGO = this.gameObject;
	}

    public void OnToggleSound()
    {
        // Writes the new value before flipping: when music is on (1), 0 is stored.
        PlayerPrefs.SetInt("Music", SoundEnabled ? 0 : 1);
        SoundEnabled = !SoundEnabled;
        Source.mute = !SoundEnabled;
        UpdateSoundSprite();
    }

    public void UpdateSoundSprite()
    {
        GameObject.Find("MusicBtn").GetComponent<UISprite>().spriteName = SoundEnabled ? "btn_sound" : "nosound";
    }

    /// <summary>
    /// Stops any current playback before starting the clip again.
    /// </summary>
    public void PlayMusic()
    {
        Source.Stop();
        Source.PlayOneShot(music);
    }
}
