/*
 * One persistent AudioSource plays one sound effect at a time, and each new clip replaces the one
 * playing. A second copy created later destroys itself in Awake. Nothing plays when the clip is
 * null or the SFX setting is off.
 */
using UnityEngine;

public class SFXManager : MonoBehaviour
{
    public static SFXManager Instance { get; private set; }

    public AudioClip Shotgun;
    public AudioClip Shotgun2;
    public AudioClip ShotgunReload;
    public AudioClip Handgun;
    public AudioClip M29;
    public AudioClip M29Reload;
    public AudioClip Mp5;
    public AudioClip SniperFire;
    public AudioClip GranedLauncherFire;

    [SerializeField]
    private AudioClip tapSound;
    [SerializeField]
    private AudioSource audioSource;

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

    public void PlaySound(AudioClip clip, bool isLooping = false, bool skipIfPlaying = false)
    {
        if (clip == null || !GameData.Instance.IsSfxOn)
        {
            return;
        }
        // Skips only when this same clip is already playing; a different clip still cuts off the
        // current one.
        if (skipIfPlaying && audioSource.isPlaying && audioSource.clip == clip)
        {
            return;
        }
        audioSource.clip = clip;
        audioSource.loop = isLooping;
        audioSource.Play();
    }

    public void PlaySoundTap()
    {
        PlaySound(tapSound);
    }

    public void StopSound()
    {
        audioSource.Stop();
    }

    public void PlayBackgroundMusic(bool on)
    {
        // Passing true does nothing here; only false has an effect.
        if (!on)
        {
            StopSound();
        }
    }
}
