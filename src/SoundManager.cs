/*
 * Plays sound effects on dedicated AudioSources and drives background music from game state
 * changes, according to a music mode saved in PlayerPrefs. In Sound mode the manager listens to
 * GameStateChanged. Entering Playing resumes music after a pause or starts it otherwise, Paused
 * pauses it, and any other state stops it. ToggleMusicMode flips the mode, saves it and raises
 * MusicModeChanged, which Start also raises once with the loaded mode.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource SfxSource, SfxSourceLaser, SfxSourceCoin, SfxSourceBalloonInflate, SfxSourceBalloonDeflate, SfxSourceSplitter, SfxSourceBonus, SfxSourceBonusOpen, SfxSourceHighscore;
    public AudioSource MusicSource;

    public float LowPitchRange = .95f;
    public float HighPitchRange = 1.05f;

    public static SoundManager Instance { get; private set; }

    public MusicMode Mode { get; private set; }

    public bool IsPlaying { get; private set; }
    public bool IsPaused { get; private set; }

    void Awake()
    {
        Instance = this;
        // A missing key reads as 0, and that value is cast to MusicMode.
        Mode = (MusicMode)PlayerPrefs.GetInt(Constants.PlayerPrefMusic);
        if (Mode == MusicMode.Sound)
        {
            EventManager.GameStateChanged.AttachHandler(GameStateChanged_Event);
        }
    }

    private void DetachFromEvents()
    {
        EventManager.GameStateChanged.DetachHandler(GameStateChanged_Event);
    }

    private void OnDestroy()
    {
        DetachFromEvents();
    }

    void Start()
    {
        // Raised in Start rather than Awake, so listeners that attach in their own Awake receive
        // the initial mode.
        EventManager.MusicModeChanged.Raise(this, new MusicModeChangedEventArgs() { MusicMode = Mode });
    }

    private void GameStateChanged_Event(object sender, ValueChangedEventArgs<GameState> e)
    {
        if (e.New == GameState.Playing)
        {
            if (e.Old == GameState.Paused)
            {
                Resume();
            }
            else
            {
                Play();
            }
        }
        else if (e.New == GameState.Paused)
        {
            Pause();
        } 
        else 
        {
            Stop();
        }
    }

    private void Pause()
    {
        MusicSource.Pause();
    }

    private void Stop()
    {
        MusicSource.Stop();
    }

    private void Resume()
    {
        MusicSource.Play();
    }

    private void Play()
    {
        MusicSource.Play();
    }

    public void PlaySingle(AudioClip clip)
    {
        // Assigning a clip and calling Play restarts the source, so a new effect cuts off the one
        // still playing on that source.
        SfxSource.clip = clip;
        SfxSource.Play();
    }

    public void PlayLaser(AudioClip clip)
    {
        SfxSourceLaser.clip = clip;
        SfxSourceLaser.Play();
    }

    public void PlayHighscore()
    {
        SfxSourceHighscore.Play();
    }

    public void PlayCoin(AudioClip clip)
    {
        SfxSourceCoin.clip = clip;
        SfxSourceCoin.Play();
    }

    public void PlayBalloonInflate(AudioClip clip)
    {
        SfxSourceBalloonInflate.clip = clip;
        SfxSourceBalloonInflate.Play();
    }

    public void PlayBalloonDeflate(AudioClip clip)
    {
        SfxSourceBalloonDeflate.clip = clip;
        SfxSourceBalloonDeflate.Play();
    }

    public void PlaySplitter()
    {
        SfxSourceSplitter.Play();
    }

    public void PlayBonusBall()
    {
        SfxSourceBonus.Play();
    }

    public void PlayBonusBallOpen()
    {
        SfxSourceBonusOpen.Play();
    }
    public void RandomizeSfx(params AudioClip[] clips)
    {
        int randomIndex = Random.Range(0, clips.Length);
        // The pitch stays on SfxSource afterwards, so later PlaySingle calls inherit the last
        // random pitch.
        float randomPitch = Random.Range(LowPitchRange, HighPitchRange);

        SfxSource.pitch = randomPitch;
        SfxSource.clip = clips[randomIndex];
        SfxSource.Play();
    }

    internal void ToggleMusicMode()
    {
        if (Mode == MusicMode.Sound) 
        {
            Mode = MusicMode.NoSound;
            // Music stops at once, and with the handler detached, later state changes do not
            // restart it.
            Stop();
            EventManager.GameStateChanged.DetachHandler(GameStateChanged_Event);
        } else 
        {
            // Switching back does not start music; it begins at the next change into Playing.
            Mode = MusicMode.Sound;
            EventManager.GameStateChanged.DetachHandler(GameStateChanged_Event);
            EventManager.GameStateChanged.AttachHandler(GameStateChanged_Event);
        }

        PlayerPrefs.SetInt(Constants.PlayerPrefMusic, (int)Mode);
        PlayerPrefs.Save();
        EventManager.MusicModeChanged.Raise(this, new MusicModeChangedEventArgs() { MusicMode = Mode });
    }
}
