using System;
using DragonBones;
using System.Collections;
using UnityEngine;

/// <summary>
/// This class is attached to any "character" that had an animation and once the state changes to "destroyAfterState" the gameObject is removed from the screen.
/// </summary>
public class ArmatureComponentRemoveScript : MonoBehaviour 
{
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    [SerializeField]
    protected DragonBones.Animation animator;

    private AudioClip audioClip;

    private String destroyAfterState = String.Empty;

    private Action<bool> callback;

    /// <summary>
    /// Initializes the component by setting the destroyAfterState.
    /// </summary>
    /// <param name="destroyAfterState">The name of the dragonBones state we want to remove the animation.</param>
    /// <param name="callback">A function that is called when animation is completed.</param>
    public void Initialize(String destroyAfterState, Action<bool> callback = null)
    {
        this.callback = callback;
        // Start plays this state, so Initialize has to run before Start for the intended state to
        // play.
        this.destroyAfterState = destroyAfterState;
        _armatureComponent = GetComponent<UnityArmatureComponent>();

        // Removed again in OnDestroy.
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
    }

    void Start()
    {
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

            if (animator != null)
            {
            
                // A play count of 1 plays the state once, so LOOP_COMPLETE fires a single time at
                // its end.
                animator.Play(destroyAfterState, 1);
            }

            if(audioClip != null)
            {
                SFXManager.Instance.PlaySound(audioClip);
            }
        }
    }

    protected virtual void AnimationEventHandler(String type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                // Loop completions of any other state are ignored.
                if(eventObject.animationState.name == destroyAfterState)
                {
                    animator.Stop();
                    // Started by name, so this string must match the RemoveMe method.
                    StartCoroutine("RemoveMe");
                }
                break;
            default:
                break;
        }    
    }

    //We are hiding the gameObject with half of a delay to prevent animation to "flash"
    private IEnumerator RemoveMe()
    {

        if(callback != null)
        {
            callback(true);
        }

        Renderer r = gameObject.GetComponent<Renderer>();

        if(r != null)
        {
            r.enabled = false;    
        }

        // The renderer is hidden at once and the object is destroyed 0.1 seconds later.
        yield return new WaitForSeconds(.1f);
        GameObject.Destroy(gameObject);
        StopAllCoroutines();

    }

    private void OnGamePausedHandler ()
    {
        // A time scale of 0 freezes the armature while paused; 1 restores normal speed.
        if(animator != null) animator.timeScale = 0;
    }

    private void OnGameUnPausedHandler ()
    {
        if(animator != null) animator.timeScale = 1;
    }

    void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;

        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
