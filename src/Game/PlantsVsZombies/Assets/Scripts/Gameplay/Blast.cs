/*
 * Area blast bullet that does no physical collisions. After base initialization it disables its
 * collider, plays its DefaultState animation and plays its sound. It destroys itself when that
 * animation completes a loop. Enemies are hit only through SendEnemies, which dispatches an event
 * for each object it is given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;

public class Blast : Bullet
{
    #region Override
    public override void Initialize(string nameOfWeapon){

        base.Initialize(nameOfWeapon);

        if (coll != null)
        {
            // With the collider off, hits arrive only through SendEnemies.
            coll.enabled = false;
        }

        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            if (animator != null)
            {
                animator.Play(DefaultState, -1);
            }
            // The listener drives self-destruction once the blast animation loops.
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        if (audioClip != null)
        {
            // if the gameobject is disabled when the PlaySound gets called, then the next time the object gets enabled all the sounds that waiting to be played 
            //in the queue are played #bug
            SFXManager.Instance.PlaySound(audioClip);
        }
    }

    /// <summary>
    /// Passes each object to DispatchEvent; an empty list does nothing.
    /// </summary>
    public void SendEnemies(List<GameObject> enemies)
    {
        foreach (GameObject go in enemies)
        {
            DispatchEvent(go);
        }
    }

    #endregion

    #region Private Functions

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:

                // Only a loop of DefaultState destroys the object; loops of other animations are
                // ignored.
                if (eventObject.animationState.name.Equals(DefaultState))
                {
                    Destroy(gameObject);
                }
                break;
        }
    }
    #endregion

    #region UnityEngine
    public override string ToString()
    {
        return string.Format("Kamikaze Bee");
    }
    #endregion

    #region Private Variables
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private DragonBones.Animation animator;
    [SerializeField]
    private string DefaultState = "Blast";
    #endregion
}
