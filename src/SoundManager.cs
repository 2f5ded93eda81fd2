/*
 * Plays looping music and one-shot effects on two AudioSources, gated by a sound flag kept in
 * PlayerData. The first SoundManager found in the scene is cached and serves as the shared
 * instance. _musicState records what the music should be doing even while sound is off, so
 * ToggleSound can restart the track when sound is turned back on. Listeners of OnSoundToggled,
 * such as SoundBtn, hear every toggle.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public bool IsSoundOn
    {
        // There is no cached copy: each get and set goes straight through PlayerData.
        get { return PlayerData.GetBool(PlayerPrefsKeys.Sound); }
        private set { PlayerData.SetBool(PlayerPrefsKeys.Sound, value); }
    }

    [Header ("audio clips")]
    [SerializeField]
    private AudioClip _throwBall;
    [SerializeField]
    private AudioClip _score;
    [SerializeField]
    private AudioClip _star;
    [SerializeField]
    private AudioClip _gameOver;
    [SerializeField]
    private AudioClip _mainMenu;
    [SerializeField]
    private AudioClip _inGame;
    [Header("audio sources")]
    [SerializeField]
    private AudioSource _musicSource;
    [SerializeField]
    private AudioSource _sfxSource;

    private MusicState _musicState;
    public OnSoundToggledEvent OnSoundToggled = new OnSoundToggledEvent();

    private bool _isMusicStopped;

    private static SoundManager _instance;
    public static SoundManager Instance 
    { 
        get
        {
            // Looked up with FindObjectOfType on first use and then cached. If no SoundManager is
            // in the scene it stays null, and the lookup is tried again on the next access.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<SoundManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // First run defaults sound to on. An existing stored value, including off, is left
        // untouched.
        if (!PlayerData.HasKey(PlayerPrefsKeys.Sound))
        {
            IsSoundOn = true;
        }
        _musicSource.loop = true;
        _musicState = MusicState.stopped;
    }

    public void PlayMusic(Music music)
    {
        
        switch (music)
        {
            case Music.mainMenu:
                _musicSource.clip = _mainMenu;
                break;
            case Music.inGame:
                _musicSource.clip = _inGame;
                break;
            default:
                break;
        }
        // The state is set to playing before the sound check, so a track chosen while muted starts
        // when ToggleSound later turns sound on.
        _musicState = MusicState.playing;
        if (!IsSoundOn) return;
        _musicSource.Play();
    }

    public void PauseMusic()
    {
        
        if (!IsSoundOn) return;
        _musicState = MusicState.paused;
        _musicSource.Pause();
        
    }

    public void ResumeMusic()
    {
        _musicState = MusicState.playing;
        if (!IsSoundOn)
        {
            return;
        }
        _musicSource.Play();
    }

    public void StopMusic()
    {
        _musicState = MusicState.stopped;
        _musicSource.Stop();
    }

    public void PlaySfx(Sfx sfx)
    {
        if (!IsSoundOn) return;
        // Volume is reset on every call because the game-over case raises it to 0.25, and the
        // shared source would otherwise keep that level.
        _sfxSource.volume = 0.1f;
        switch (sfx)
        {
            case Sfx.throwBall:
                _sfxSource.clip = _throwBall;
                break;
            case Sfx.score:
                _sfxSource.clip = _score;
                break;
            case Sfx.star:
                _sfxSource.clip = _star;
                break;
            case Sfx.gameOver:
                _sfxSource.volume = 0.25f;
                _sfxSource.clip = _gameOver;
                break;
            default:
                break;
        }
        // There is a single effects source, and Play restarts it, so a new effect cuts off one
        // that is still playing.
        _sfxSource.Play();
    }

    public void ToggleSound()
    {
        IsSoundOn = !IsSoundOn;
        if (!IsSoundOn)
        {
            // Muting stops the music rather than pausing it, but _musicState is kept, so the track
            // can be restarted from the beginning later.
            _musicSource.Stop();
        }
        else
        {
            print("is clip here? " + _musicSource.clip + " music state: " + _musicState);
            // Music restarts only if a clip is assigned and the recorded state is playing. A
            // paused or stopped track stays silent.
            if (_musicSource.clip && _musicState == MusicState.playing)
            {
                ResumeMusic();
            }
        }
        OnSoundToggled.Invoke(IsSoundOn);
    }
}

public class OnSoundToggledEvent : UnityEngine.Events.UnityEvent<bool> { }
