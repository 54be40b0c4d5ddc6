/*
 * Pause popup opened by HudUI's GAME_PAUSED event. Each button stores a lastAction and hides the
 * popup. Closed, which PopupBase calls from HidePopup after any closing animation, turns that
 * action into the matching static event. Settings raises its event right away and leaves the popup
 * open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public delegate void PauseUIEvent();


public class PauseUI : PopupBase
{
    public static event PauseUIEvent GAME_UN_PAUSED;
    public static event PauseUIEvent REPLAY;
    public static event PauseUIEvent SHOW_MAIN_MENU;
    public static event PauseUIEvent SHOW_SETTING_MENU;

    protected override void InitializeEvents()
    {
        HudUI.GAME_PAUSED += ShowPopup;
    }

    private void ShowPopup()
    {
        Show();
        // Runs after Show, which takes animator from the armature, so the popup animations play at
        // double speed.
        animator.timeScale = 2;
    }

    protected override void Shown()
    {
        base.Shown(); 
        // The first button is enabled only once the level with id 1 is cleared.
        this.buttons[0].interactable = NodesManager.Instance.GetNodeById(1).Cleared;
    }
    
    public void HideUI()
    {
        lastAction = "unpause";
        Hide();
    }

    public void Replay()
    {
       lastAction = "replay"; 
       Hide();
    }

    public void Settings()
    {
        lastAction = "settings";
        SFXManager.Instance.PlaySoundTap();
        
        if (SHOW_SETTING_MENU != null)
            SHOW_SETTING_MENU();
    }

    public void ShowLevelSelection()
    {
        lastAction = "level_selection";
        Hide();
    }

    protected override void Closed()
    {
        base.Closed();
        // "settings" and an empty action fall to the default branch and do nothing.
        switch (lastAction)
        {
            case "unpause":
                SFXManager.Instance.PlaySoundTap();
                if (GAME_UN_PAUSED != null)
                    GAME_UN_PAUSED();
                break;
            case "replay":
                SFXManager.Instance.PlaySoundTap();
                if (REPLAY != null)
                    REPLAY();
                break;
            case "level_selection":
                SFXManager.Instance.PlaySoundTap();
                if (SHOW_MAIN_MENU != null)
                    SHOW_MAIN_MENU();
                // Level selection raises SHOW_MAIN_MENU and also asks rootUI to show the main menu
                // when a rootUI was given.
                if(rootUI !=null)
                    rootUI.ShowMainMenu();
                    break;
            default:
                break;
        }
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        HudUI.GAME_PAUSED -= ShowPopup;
    }
}
