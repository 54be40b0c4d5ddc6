/*
 * Plays a list of DragonBones animation states one after another, each with the audio clip at the
 * same index, and when the last state finishes it raises CHAPTER_END, marks the world-one tutorial
 * completed and loads the "game" scene. Activate(true) finds the armature, hooks a loop-complete
 * listener and starts the first state. Each LOOP_COMPLETE for the current state advances the
 * shared index and plays the next one. Activate(false) unhooks the listener and hides the object.
 */
using UnityEngine;
using DragonBones;

public delegate void StoryEvent();
public class Story : MonoBehaviour
{
    [SerializeField]
    protected DragonBones.Animation animator;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private string[] animationStates;
    [SerializeField]
    private AudioClip[] animationStatesAudio;
    /// <summary>
    /// Index into both animationStates and animationStatesAudio, so the two arrays are read as
    /// parallel lists.
    /// </summary>
    [SerializeField]
    private int currentAnimationCount;

    public static event StoryEvent CHAPTER_END;

    void Start()
    {
        Activate(true);
    }

    /// <summary>
    /// The default of false deactivates, so callers must pass true to start the sequence, as Start
    /// does.
    /// </summary>
    public void Activate(bool active=false)
    {
        if(active)
        {
            if (_armatureComponent == null)
            {
                _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
            }

            if (_armatureComponent != null)
            {
                animator = _armatureComponent.armature.animation;
                // The guard keeps a second Activate(true) from registering the handler twice,
                // which would advance the index twice per loop.
                if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
                {
                    _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
                }

                // Resetting to zero restarts the sequence from the first state on every
                // activation.
                currentAnimationCount = 0;
                PlayState(animationStates[currentAnimationCount]);
            }
        }else
        {
            RemoveEvents();
        }
        gameObject.SetActive(active);
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                // Loop events from any state other than the current one are ignored, so the index
                // moves only when the expected state finishes.
                if (eventObject.animationState.name == animationStates[currentAnimationCount])
                {
                    string animationState = null;
                    // Example: with three states, finishing the third makes the index 3, the
                    // length check fails, animationState stays null and the chapter ends.
                    currentAnimationCount++;
                    if (animationStates.Length > currentAnimationCount)
                    {
                        animationState = animationStates[currentAnimationCount];
                    }

                    // A null or empty entry in the array also ends the chapter early.
                    if (!string.IsNullOrEmpty(animationState))
                    {
                        PlayState(animationState);
                    }
                    else
                    {
                        if (CHAPTER_END != null)
                        {
                            CHAPTER_END.Invoke();
                        }

                        RemoveEvents();
                        GameData.Instance.IsWorldOneTutorialCompleted = true;
                        UnityEngine.SceneManagement.SceneManager.LoadScene("game");
                    }
                }
                break;                        
        }
    }

    private void PlaySound(string stateName)
    {
        // The clip is picked by the current index, not by the state name, so the index must be
        // updated before PlayState is called.
        SoundManager.Instance.PlaySound(animationStatesAudio[currentAnimationCount]);
    }

    private void PlayState(string stateName)
    {
        PlaySound(stateName);
        if (animator != null)
        {
            // A play count of 1 plays the state once, so one loop-complete event follows each
            // state.
            animator.Play(stateName, 1);
        }
    }

    
    private void RemoveEvents()
    {
        if(_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
