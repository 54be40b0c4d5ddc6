using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the final wave animation in game.
/// </summary>
public class FinalWave : MonoBehaviour
{
    [SerializeField]
    protected DragonBones.Animation animator;

    [SerializeField]
    protected DragonBones.UnityArmatureComponent _armatureComponent;

    [SerializeField]
    protected string openingState = "Apprear";

    [SerializeField]
    protected string closingState = "Disappear";

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        // This always replaces the serialized reference with the first armature found in the
        // children.
        _armatureComponent = GetComponentInChildren<DragonBones.UnityArmatureComponent>();

        // Subscribing in Awake and unsubscribing in OnDestroy keeps these handlers live while the
        // object is inactive, which lets OnFinalWaveGenerated reactivate it.
        EnemyManager.FinalWave += OnFinalWaveGenerated;
        PauseUI.REPLAY += OnGameRaplayHandler;
        PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
        MainChar.GameLose += OnRoundOverHandler;
        MainChar.GameWin += OnRoundOverHandler;
    }

    /// <summary>
    /// Raises the game raplay handler event.
    /// </summary>
    private void OnGameRaplayHandler()
    {
        AutoClose();
    }

    /// <summary>
    /// Raises the show main menu handler event.
    /// </summary>
    private void OnShowMainMenuHandler()
    {
        AutoClose();
    }

    /// <summary>
    /// Raises the game win handler event.
    /// </summary>
    /// <param name="mainChar">Main character</param>
    protected virtual void OnRoundOverHandler(MainChar mainChar)
    {
        AutoClose();
    }

    /// <summary>
    /// Raises the final wave generated event.
    /// </summary>
    /// <param name="generated">If set to <c>true</c> the single hit final wave generated.</param>
    private void OnFinalWaveGenerated(bool generated)
    {
        gameObject.SetActive(true);
        animator.Play(openingState, 1);
        // Invoke and CancelInvoke find AutoClose by its string name, so renaming the method
        // silently disables the timed close.
        Invoke("AutoClose", 3f);
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        if(_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            if (!_armatureComponent.HasEventListener(DragonBones.EventObject.LOOP_COMPLETE))
            {
                _armatureComponent.AddEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
            }
        }

        _armatureComponent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Auto close this instance.
    /// </summary>
    private void AutoClose()
    {
        // Cancelling the timer keeps an early close from replay, the menu or the end of a round
        // from being followed by a second close.
        CancelInvoke("AutoClose");
        animator.Play(closingState, 1);
    }

    /// <summary>
    /// Raises the animation event handler event.
    /// </summary>
    /// <param name="type">The event type</param>
    /// <param name="eventObject">The event data</param>
    protected virtual void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        switch (type)
        {
            case DragonBones.EventObject.LOOP_COMPLETE:

                // Finishing the opening animation needs no action. Only the end of the closing
                // animation hides the object.
                if (eventObject.animationState.name == openingState)
                {
                }
                else if (eventObject.animationState.name == closingState)
                {
                    gameObject.SetActive(false);
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles when destroy event is dispatched
    /// </summary>
    private void OnDestroy()
    {
        EnemyManager.FinalWave -= OnFinalWaveGenerated;
        PauseUI.REPLAY -= OnGameRaplayHandler;
        PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;

        MainChar.GameWin -= OnRoundOverHandler;
        MainChar.GameLose -= OnRoundOverHandler;

        if (_armatureComponent.HasEventListener(DragonBones.EventObject.LOOP_COMPLETE))
        {
            _armatureComponent.RemoveEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
