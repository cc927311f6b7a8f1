/*
 * Global sound manager. It stores the music and effects on/off state in PlayerPrefs, shows that
 * state on two toggle buttons, and plays named clips on the effects source only while effects are
 * on. Other scripts reach it through Instance.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{

    public bool FX_ON = false;
    public bool MUSIC_ON = false;

    public GameObject MusicButton;
    public GameObject FXButton;

    public AudioSource MusicSource;
    public AudioSource FXSource;
    public int StartDelay;

    public static SoundController Instance;

    public AudioClip WelcomeTune;
    public AudioClip GameWin;
    public AudioClip GameLost;
    public AudioClip Movement;
    public AudioClip Upgrade;
    public AudioClip BattleLost;
    public AudioClip Click;
    public AudioClip[] BattleSounds = new AudioClip[3];
    // Singleton pattern

    void Awake()
    {
        // Set in Awake so that other components' Start methods can use it.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Each flag is loaded inverted, so a stored 1 gives false. The Toggle calls below flip it
        // back, and in the same step they update the button sprite and save the value.
        FX_ON = PlayerPrefs.GetInt("fx_on", 1) == 0;
        MUSIC_ON = PlayerPrefs.GetInt("music_on", 1) == 0;

        ToggleFX();
        ToggleMusic();

        if (WelcomeTune != null && FX_ON)
        {
            // PlayDelayed waits StartDelay seconds before playing.
            FXSource.PlayDelayed(StartDelay);
        }
        if (MUSIC_ON)
        {
            MusicSource.PlayDelayed(StartDelay);
        }
    }

    public void ToggleButtons()
    {
        MusicButton.SetActive(!MusicButton.activeSelf);
        FXButton.SetActive(!FXButton.activeSelf);
    }

    public void ToggleMusic()
    {
        MUSIC_ON = !MUSIC_ON;
        MusicButton.GetComponent<ButtonToggle>().Toggle(MUSIC_ON);

        if (MUSIC_ON)
        {
            MusicSource.Play();
        }
        else
        {
            MusicSource.Pause();
        }
        PlayerPrefs.SetInt("music_on", MUSIC_ON ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ToggleFX()
    {
        FX_ON = !FX_ON;
        FXButton.GetComponent<ButtonToggle>().Toggle(FX_ON);

        PlayerPrefs.SetInt("fx_on", FX_ON ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void PlayEndGame(bool win)
    {
        // The end clip plays on FXSource, so stopping the music does not cut it off.
        PlayOneShot(win ? GameWin : GameLost);
        MusicSource.Stop();
    }

    private void PlayOneShot(AudioClip audioClip)
    {
        PlayOneShot(audioClip, 1f);
    }

    private void PlayOneShot(AudioClip audioClip, float volume)
    {
        // With effects off, every Play method is silent.
        if (FX_ON)
        {
            FXSource.PlayOneShot(audioClip, volume);
        }
    }

    public void PlayBattleWin()
    {
        // Random.Range with ints excludes the upper bound, so it picks any one of the BattleSounds
        // entries.
        PlayOneShot(BattleSounds[Random.Range(0, BattleSounds.Length)], 0.6f);
    }

    public void PlayMovement()
    {
        PlayOneShot(Movement);
    }

    public void PlayUpgrade()
    {
        PlayOneShot(Upgrade, 0.5f);
    }

    public void PlayBattleLost()
    {
        PlayOneShot(BattleLost, 0.5f);
    }

    public void PlayClick()
    {
        PlayOneShot(Click, 0.5f);
    }
}
