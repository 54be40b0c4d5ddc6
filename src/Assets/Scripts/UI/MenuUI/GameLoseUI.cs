using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Manages game lose UI.
/// </summary>
public class GameLoseUI : GameWinUI
{
    /// <summary>
    /// The Play Button.
    /// </summary>
    [SerializeField]
    private Button playButton;
    
    protected override void InitializeEvents()
    {
        // base.InitializeEvents is not called, and this popup subscribes only to GameLose.
        MainChar.GameLose += ShowPopup;
    }

    /// <summary>
    /// Show the UI with the specified targetAction.
    /// </summary>
    /// <param name="targetAction">Target action.</param>
    public override void Show(string targetAction)
    {
        base.Show(targetAction);

        var node = NodesManager.Instance.GetNodeById(1);
        // Play is offered only once node 1 has been cleared.
        playButton.gameObject.SetActive(node.Cleared);
    }

    protected override void Shown()
    {
        base.Shown();
    }

    /// <summary>
    /// Hides the user interface.
    /// </summary>
    public override void HideUI()
    {
        // lastAction is set before Hide so the close knows which action to follow.
        lastAction = "play";
        Hide();
    }

    protected override void updateDB(bool cleared = false, int stars = 0)
    {
        base.updateDB(false, 0);    //explicitly ask update false to prevent changes in db for this level
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        MainChar.GameLose -= ShowPopup;
    }
    public void ShowLevelSelection()
    {
        lastAction = "level_selection";
        Hide();
    }
}
