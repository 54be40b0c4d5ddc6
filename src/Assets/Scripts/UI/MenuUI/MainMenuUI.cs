/// <summary>
/// The main menu: its play button leads to the level selection.
/// </summary>
public class MainMenuUI : PopupBase
{
    /// <summary>
    /// Play button handler.
    /// </summary>
    public void Play()
    {
        SFXManager.Instance.PlaySoundTap();
        rootUI.ShowLevelSelection();
    }
}
