/*
 * Gives an enemy that ducks into a hiding animation when an arrow hits it and then reappears. An
 * arrow hit runs the base damage handling and starts the StartHiding coroutine. That coroutine
 * plays the hide and appear animations and stops movement in between. AnimationEventHandler waits
 * for the appear animation to complete, then resumes attacking or walking. The hiding flag, shared
 * by all three, keeps a second hit from starting another hide cycle while one is running.
 */
using UnityEngine;
using System.Collections;
using System;
using DragonBones;

public class BoxiCharacter : EnemyCharacter
{
    private bool hiding;

    //--------------------------------------------------------------------------
    [SerializeField]
    private AudioClip hideSound;

    private string hideState = "hide";
    private string appearState = "appear";


    //--------------------------------------------------------------------------
    protected override void OnArrowHitHandler(GameObject otherCharacter, Weapon weapon)
    {
        // Hits that land while hide is the last animation played are ignored completely, so a
        // hidden enemy takes no damage.
        if (gameObject != null && otherCharacter.Equals(gameObject) && animator.lastAnimationName != hideState)
        {
            base.OnArrowHitHandler(otherCharacter, weapon);
            if (!hiding)
            {
                StartCoroutine("StartHiding");
            }
        }
    }

    //----------------------------------------------------------------------------

    IEnumerator StartHiding()
    {
        hiding = true;
        // The hide animation plays once, and movement stops for a random pause of 1.5 to 2.5
        // seconds before the appear animation plays once.
        yield return new WaitForSeconds(0.1f);
        animator.Play(hideState, 1);
        if (hideSound != null)
        {
            SFXManager.Instance.PlaySound(hideSound);
        }
        canMove = false;
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.5f));
        if (animator != null)
        {
            animator.Play(appearState, 1);
        }
    }

    //----------------------------------------------------------------------------

    protected override void AnimationEventHandler(string type, EventObject eventObject)
    {
        // Only LOOP_COMPLETE is handled, so other animation event types never reach the base
        // handler.
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == appearState)
                {
                    // Clearing the flag here, after the appear animation ends, lets the next arrow
                    // hit start a new hide.
                    hiding = false;

                    if (collidingWithMainChar)
                    {
                        StopAndAttack();
                    }
                    else
                    {
                        animator.Play(walkState);
                        canMove = true;
                    }
                }
                else
                {
                    base.AnimationEventHandler(type, eventObject);
                }
                break;
        }
    }
}
