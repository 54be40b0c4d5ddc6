using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game settings ui.
/// </summary>
public class GameSettingsUI : PopupBase
{
    #region variables
    /// <summary>
    /// The music.
    /// </summary>
    [SerializeField]
    Toggle music;
    /// <summary>
    /// The sound.
    /// </summary>
    [SerializeField]
    Toggle sound;
    /// <summary>
    /// The vibrate.
    /// </summary>
    [SerializeField]
    Toggle vibrate;
    #endregion
    #region methods
    /// <summary>
    /// Inits the UI.
    /// </summary>
    protected override void InitializeUI()
    {
        // Run the base setup first so shared popup state exists before the toggles are looked up.
        base.InitializeUI();

        // Requires direct children named "Music", "Sound" and "Vibrate", each with a Toggle. These
        // lookups overwrite any references assigned in the Inspector.
        music = transform.Find("Music").GetComponent<Toggle>();
        sound = transform.Find("Sound").GetComponent<Toggle>();
        vibrate = transform.Find("Vibrate").GetComponent<Toggle>();
    }

    /// <summary>
    /// Inits the events.
    /// </summary>
    protected override void InitializeEvents()
    {
        // This is a static event, so it keeps this instance alive until RemoveEvents unsubscribes
        // the same handler.
        PauseUI.SHOW_SETTING_MENU += ShowPopup;

    }
    /// <summary>
    /// Show this instance.
    /// </summary>
    public override void Show(string targetAction = null)
    {
        base.Show(targetAction);
        // Plays the popup animation at twice normal speed.
        animator.timeScale = 2;

        // Syncs the toggles to the saved flags on every open, so they reflect changes made
        // elsewhere.
        music.isOn = GameData.Instance.IsSoundOn;
        sound.isOn = GameData.Instance.IsSfxOn;
        vibrate.isOn = GameData.Instance.IsVibrationOn;


    }
    /// <summary>
    /// Hides the UI.
    /// </summary>
    public void HideUI()
    {
        lastAction = "hide";
        Hide();
    }
    /// <summary>
    /// Shows the terms.
    /// </summary>
    public void ShowTerms()
    {
        SFXManager.Instance.PlaySoundTap();
        lastAction = "terms";
    }
    /// <summary>
    /// Shows the credits.
    /// </summary>
    public void ShowCredits()
    {
        SFXManager.Instance.PlaySoundTap();
        lastAction = "credits";
        Application.OpenURL("http://www.mibenix.com");
    }

    /// <summary>
    /// Toggles the ads.
    /// </summary>
    public void ToggleAds()
    {
    }

    /// <summary>
    /// Toggles the music.
    /// </summary>
    public void ToggleMusic()
    {
        lastAction = "music";
        GameData.Instance.IsSoundOn = music.isOn;
        SoundManager.Instance.PlayBackgroundMusic(GameData.Instance.IsSoundOn);

    }
    /// <summary>
    /// Toggles the sound.
    /// </summary>
    public void ToggleSound()
    {
        lastAction = "sound";
        GameData.Instance.IsSfxOn = sound.isOn;
        // The tap is played after the flag is applied, so it is heard when sound has just been
        // turned on.
        SFXManager.Instance.PlayBackgroundMusic(GameData.Instance.IsSfxOn);
        SFXManager.Instance.PlaySoundTap();
    }
    /// <summary>
    /// Toggles the vibrate.
    /// </summary>
    public void ToggleVibrate()
    {
        lastAction = "vibrate";
        GameData.Instance.IsVibrationOn = vibrate.isOn;
        // Vibrates only when the option is switched on, as feedback.
        if (GameData.Instance.IsVibrationOn)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Shows the popup.
    /// </summary>
    void ShowPopup()
    {
        Show();
    }
    /// <summary>
    /// Removes the events.
    /// </summary>
    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        PauseUI.SHOW_SETTING_MENU -= ShowPopup;

    }
    #endregion
}
