/*
 * Plays the music for each game state on one persistent AudioSource and destroys any later
 * duplicate in Awake. PlayState picks the clip for a state; the end and game-over clips play once
 * and the others loop. Play keeps a clip running when it is asked for again, and it loads the clip
 * even while sound is off so that PlayBackgroundMusic(true) can start it later.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public enum State { Menu, Normal, Intense, Breaks, End, GameOver }

    public static SoundManager Instance { get; private set; }

    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip menu;
    [SerializeField]
    private AudioClip[] normal;
    [SerializeField]
    private AudioClip intense;
    [SerializeField]
    private AudioClip breaks;
    [SerializeField]
    private AudioClip end;
    [SerializeField]
    private AudioClip gameOver;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayState(State state)
    {
        switch (state)
        {
            case State.Menu: Play(menu, true); break;
            case State.Normal:
                // Rotates through the normal tracks by soundLoopCounter: with 3 tracks, a counter
                // of 5 picks index 2.
                Play(normal[GameData.Instance.soundLoopCounter % normal.Length], true);
                break;
            case State.Intense: Play(intense, true); break;
            case State.Breaks: Play(breaks, true); break;
            case State.End: Play(end, false); break;
            case State.GameOver: Play(gameOver, false); break;
        }
    }

    public void PlaySound(AudioClip clip)
    {
        Play(clip, false);
    }

    //stops the music, or only the given clip if that one is playing
    public void StopSound(AudioClip clip = null)
    {
        // A clip that isn't the loaded one leaves the music running.
        if (clip == null || audioSource.clip == clip)
        {
            audioSource.Stop();
        }
    }

    public void PlayBackgroundMusic(bool on)
    {
        if (!on)
        {
            audioSource.Stop();
        }
        else if (audioSource.clip != null && !audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    void Play(AudioClip clip, bool loop)
    {
        // Asking again for the clip already playing leaves it running instead of restarting it.
        if (clip != null && audioSource.clip == clip && audioSource.isPlaying)
        {
            return;
        }
        audioSource.Stop();
        audioSource.clip = clip;
        audioSource.loop = loop;
        if (clip != null && GameData.Instance.IsSoundOn)
        {
            audioSource.Play();
        }
    }
}
