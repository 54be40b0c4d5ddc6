/*
 * Stays where it is placed and plays its stomp animation for stomps play-throughs. Each
 * loop-complete event hits the enemies in reach through the inherited Blow, and the complete event
 * destroys it. Its Start replaces the base Start, so it never gets the bee's dive velocity.
 * Pausing freezes the animation by setting its time scale.
 */
using UnityEngine;
using DragonBones;

//secondary weapon: stands where WeaponsUI places it and stomps a few times, each stomp hitting the enemies in reach
public class Elephant : KamikazeBee
{
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private string stompState = "Attack";

    [SerializeField]
    private int stomps = 3;

    private DragonBones.Animation animator;

    protected override void Start()
    {
        // Replaces whatever was assigned in the inspector with the component on this object.
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        animator = _armatureComponent.armature.animation;
        _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        _armatureComponent.AddEventListener(EventObject.COMPLETE, AnimationEventHandler);
        animator.Play(stompState, stomps);
    }

    void AnimationEventHandler(string type, EventObject eventObject)
    {
        // Both events come to this one handler; every event other than a loop completion ends the
        // elephant.
        if (type == EventObject.LOOP_COMPLETE)
        {
            Blow();
        }
        else
        {
            DestroyGameObject();
        }
    }

    protected override void OnGamePausedHandler()
    {
        base.OnGamePausedHandler();
        // The null check covers a pause that arrives before Start has fetched the animation.
        if (animator != null) animator.timeScale = 0;
    }

    protected override void OnGameUnPausedHandler()
    {
        base.OnGameUnPausedHandler();
        if (animator != null) animator.timeScale = 1;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_armatureComponent != null)
        {
            // Removes the listeners so the armature no longer calls into a destroyed elephant.
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            _armatureComponent.RemoveEventListener(EventObject.COMPLETE, AnimationEventHandler);
        }
    }
}
