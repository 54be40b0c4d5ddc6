/*
 * Ally NPC that shoots at the nearest ground enemy to its right. Create sets a two-shot supply
 * and, when interval is positive, schedules the first CheckAndShoot. Animation loop completions
 * drive the decision cycle, and each finished appear, walk, stand, reload or attack loop runs
 * CheckAndShoot again. CheckAndShoot fires from the hand, reloads when empty, stands when the
 * target is behind, or walks when no target exists. The trigger handlers and publishEvent are
 * empty overrides.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pig : NPCCharacter
{
    #region Inherited Functions
    public override void Create()
    {
        base.Create(); // base.Create() must be the first line

        shoot = false;
        // Two shots per load; each finished reload animation adds 2 more.
        bullets = 2;

        // If interval is 0 or less, nothing is scheduled, and the first check comes from the
        // appear or walk loop completing.
        if (interval > 0)
        {
            Invoke("CheckAndShoot", interval);
        }
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
    }

    protected override void OnTriggerExit2D(Collider2D other)
    {
    }

    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        switch (type)
        {
            case DragonBones.EventObject.LOOP_COMPLETE:
                // Finishing appear or walk resumes walking and checks again, so a walking pig
                // rechecks every walk cycle.
                if (eventObject.animationState.name == appear || eventObject.animationState.name == walk)
                {
                    canMove = true;
                    PlayState(walk);
                    CheckAndShoot();
                }
                else if (eventObject.animationState.name == stand || eventObject.animationState.name == reload || eventObject.animationState.name == attack)
                {
                    if (eventObject.animationState.name == reload)
                    {
                        // Ammo is added only when the reload loop finishes, for example 0 becomes
                        // 2.
                        bullets += 2;
                    }
                    CheckAndShoot();
                }

                if (eventObject.animationState.name == death)
                {
                    RemoveObject();
                }

                break;
        }
    }

    protected override void publishEvent(INPCCharacter npcChar)
    {
    }

    #endregion

    void CheckAndShoot()
    {
        // While paused, any pending call is cancelled and a single new one is queued after
        // interval, so checks keep polling until unpaused.
        if (paused)
        {
            CancelInvoke("CheckAndShoot");
            Invoke("CheckAndShoot", interval);
            return;
        }

        closestObject = GetClosestObject();

        if (closestObject != null)
        {
            float xDiff = closestObject.transform.position.x - transform.position.x;
            // Shoots only targets to the right. For example, an enemy at x 5 with the pig at x 2
            // gives xDiff 3.
            if (xDiff > 0 && bullets > 0)
            {
                StopAndAttack();
                var endPos = closestObject.transform.position;
                // The force is the raw hand-to-target offset, not normalized. An offset of (4, 3)
                // gives an angle of about 36.87°.
                var force = GetForceFrom(hand.position, closestObject.transform.position);
                float angle = Mathf.Atan2(force.y, force.x) * Mathf.Rad2Deg;
                var newMeat = CreateArrow(angle);
                // The end x is one unit past the target.
                newMeat.Throw(new Vector2(force.x, force.y), angle, endPos.x + 1f);

                IEnemyCharacter enemy = closestObject.GetComponent<IEnemyCharacter>();
                enemy.EnableForHit();
                bullets--;
            }
            else if (bullets <= 0)
            {
                canMove = false;
                PlayState(reload);

                if (reloadSound != null)
                {
                    SFXManager.Instance.PlaySound(reloadSound);
                }

            }
            else
            {
                // The target is behind but ammo remains, so the pig stands; the stand loop's
                // completion triggers the next check.
                NextAction();
            }
        }
        else
        {
            // No ground enemy was found, so the pig keeps walking.
            canMove = true;
            PlayState(walk);
        }

    }

    void NextAction()
    {
        canMove = false;
        PlayState(stand);
    }

    private Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
    {
        return new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y);
    }

    /// <summary>
    /// Create Arrow
    /// </summary>
    private Bullet CreateArrow(float angle)
    {
        var newMeat = Instantiate(BulletRef);
        // Every arrow is initialized with the weapon name "M29", whatever BulletRef holds. It is
        // then parented to the hand, placed there and rotated by angle.
        newMeat.Initialize("M29");
        newMeat.transform.SetParent(hand);
        newMeat.transform.position = hand.position;
        newMeat.transform.eulerAngles = new Vector3(0, 0, angle);
        return newMeat;
    }

    /// <summary>
    /// Gets the closest object.
    /// </summary>
    /// <returns>The closest object.</returns>
    private GameObject GetClosestObject()
    {
        // Only objects tagged "enemy" that have IEnemyCharacter and CanFly false are considered.
        // An empty result returns null.
        var enemies = GameObject.FindGameObjectsWithTag("enemy");
        List<GameObject> groundEnemies = new List<GameObject>();
        for (int Index = 0; Index < enemies.Length; Index++)
        {
            IEnemyCharacter enemy = enemies[Index].GetComponent<IEnemyCharacter>();
            if (enemy != null && !enemy.CanFly)
            {
                groundEnemies.Add(enemies[Index]);
            }
        }

        GameObject closest = null;
        foreach (GameObject go in groundEnemies)
        {
            if (!closest)
            {
                closest = go;
            }

            // Because the test uses <=, ties go to the later object in the list.
            if (Vector3.Distance(transform.position, go.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
            {
                closest = go;
            }
        }

        return closest;
    }

    protected bool shoot;
    /// <summary>
    /// Remaining shots, reset to 2 in Create.
    /// </summary>
    private int bullets;
    public Bullet BulletRef;
    [SerializeField]
    private Transform hand;
    [SerializeField]
    protected AudioClip reloadSound;

    /// <summary>
    /// Animation state names compared against in AnimationEventHandler.
    /// </summary>
    [SerializeField]
    private string stand = "Standing";
    [SerializeField]
    private string reload = "Reload";
}
