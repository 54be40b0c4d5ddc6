/*
 * Drives a flying enemy that glides in from off-screen, wanders inside a fixed box and fires
 * bullets at the main character or at an NPC. Create keeps movement off until the entry tween
 * ends, then turns it on and, when canShoot is set, starts the Shoot loop. Each shot stops
 * movement and plays the attack animation; AnimationEventHandler turns movement back on when that
 * animation's loop completes. ShootToMainChar records in collidingWithMainChar and npcColliders
 * who was aimed at, and publishEvent reads them when the bullet lands. The sound and shoot
 * coroutines are started by name so OnDestroy can stop them by the same names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using DG.Tweening;

public class FlyChar : EnemyCharacter 
{	
	/// <summary>
	/// Time.time at which FlyUpdate next picks a new random direction.
	/// </summary>
	float nextDirectionChangeTime;
	
	/// <summary>
	/// Current horizontal speed factor, drawn from [-3, 2) and negated whenever the enemy touches
	/// the left or right edge of the box.
	/// </summary>
	float randomX;
	
	/// <summary>
	/// Current vertical speed factor, drawn from [-3, 2) and negated whenever the enemy touches the
	/// top or bottom edge of the box.
	/// </summary>
	float randomY;

	/// <summary>
	/// Box the enemy wanders in; FlyUpdate reflects the direction at these edges and clamps the
	/// position to them.
	/// </summary>
	float maxX = 6f;
	float minX = -4.5f;
	float maxY = 3f;
	float minY = -2f;

    [SerializeField]
    private GameObject Bullet;
    public override void Create(int deadWeaponGiveAwayId = 0, int deadWeaponGiveAwayCount = 0, double moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(deadWeaponGiveAwayId, deadWeaponGiveAwayCount, moreHealth, version, positionOverride);
        // Stays false while the entry tween runs, so FlyUpdate returns early and does not fight
        // the tween.
        canMove = false;

        if(walkSound != null)
        {
            StartCoroutine("PlaySound", walkSound);
        }
        float t = Random.Range(1.0f, 1.5f);
        // Integer Random.Range excludes the maximum, so the entry point has x in 5..7 and y in
        // -2..1, reached in 1 to 1.5 seconds.
        transform.DOMove(new Vector3(Random.Range(5,8), Random.Range(-2,2), transform.position.z), t).OnComplete(() => 
        {
            canMove = true;
            // The tween callback can fire after the object has been deactivated, and a coroutine
            // cannot be started on an inactive object.
            if(canShoot && this.gameObject != null && this.gameObject.activeSelf)
            {
            	StartCoroutine("Shoot");
            }
        });
    }

    /// <summary>
    /// Plays the clip back to back for as long as the coroutine lives; clip never changes inside
    /// the loop, so only StopCoroutine ends it.
    /// </summary>
    protected virtual IEnumerator PlaySound(AudioClip clip)
    {
        while(clip != null)
        {
            SFXManager.Instance.PlaySound(clip, false, false);
            yield return new WaitForSeconds(clip.length);
        }
    }

	protected override void FlyUpdate()
	{	
		if(paused)
		{
			return;
		}

        if(!canMove)
        {
            return;
        }
		
		// Example: at Time.time 10 a new direction is drawn, and the next change comes between
		// 10.5 and 11.5.
		if (Time.time >= nextDirectionChangeTime)
		{
			randomX = Random.Range(-3f,2f);
			randomY = Random.Range(-3f,2f);
			nextDirectionChangeTime  = Time.time + Random.Range(0.5f,1.5f);
		}
		
		transform.Translate(new Vector3(randomX, randomY, 0) * speed * Time.deltaTime);

		// Reflects the direction at an edge; the clamp below then pulls any overshoot back inside
		// the box.
		if(transform.position.x >= maxX || transform.position.x <= minX)
		{
			randomX = -randomX;
		}

		if(transform.position.y >= maxY || transform.position.y <= minY)
		{
			randomY = -randomY;
		}

        transform.position = new Vector3(Mathf.Clamp(transform.position.x, minX, maxX), 
                                         Mathf.Clamp(transform.position.y, minY, maxY), 
                                         transform.position.z);

	}

    /// <summary>
    /// Handles only loop-complete events. When the attack loop ends, it plays death if health is
    /// gone and walk otherwise, then lets the enemy move again. When the death loop ends, it
    /// removes the object.
    /// </summary>
    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
	{
		switch (type) 
		{
		case DragonBones.EventObject.LOOP_COMPLETE:
			if (eventObject.animationState.name == attackState) 
			{
				if(animator != null)
                {
					if(health <= 0)
                    {
						animator.Play(deathState, -1);
					}
                    else
                    {
                        animator.Play(walkState, -1);
                    }
				}
                canMove = true;
			}
            else if (eventObject.animationState.name == deathState) 
            {
                RemoveGameObject();
            }
            break;
		}
	}

	/// <summary>
	/// Scans every object tagged "NPC" and keeps the nearest one; with &lt;=, a later object at an
	/// equal distance replaces an earlier one. Returns null when no NPC exists.
	/// </summary>
	GameObject GetClosestObject()
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("NPC");
        GameObject closest = null;
        foreach (GameObject obj in objects)
        {
			if(!closest)
			{
				closest = obj;
			}
			
            if(Vector3.Distance(transform.position, obj.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
			{
				closest = obj;
			}
        }
        return closest;
    }	

    /// <summary>
    /// Fires forever at intervals of interval plus up to one random second. A paused or dead enemy
    /// skips the shot but keeps looping. Movement stays off until the attack animation loop
    /// completes.
    /// </summary>
    IEnumerator Shoot()
    {
         while(true)
         {
            yield return new WaitForSeconds(interval + Random.Range(0f, 1f));
            if(!paused && health > 0)
            {
                canMove = false;
                Attack();
                // Short delay so the bullet appears after the attack animation has begun.
                yield return new WaitForSeconds(0.1f);
                ShootToMainChar();
            }
         }
    }

    void ShootToMainChar()
    {
        // moving it slightly above
        GameObject closest = GetClosestObject();
        // The default target is the main character's position, raised by 0.5 to 1.5 and moved
        // right by 1.
        Vector2 target = mainCharPos;
        target.y += Random.Range(0.5f, 1.5f);
        target.x ++;

        // if any npc i would rather just shoot at them and remove npc
        if(closest != null)
        {
            // An NPC is targeted only when it lies at least 2 units to the left. Example: enemy at
            // x 6 and NPC at x 3 gives dist 3, so the NPC is shot.
            float dist = transform.position.x - closest.transform.position.x;
            if(dist >= 2)
            {
                if(npcColliders == null )
                    {
                        npcColliders = new List<INPCCharacter>();
                    }
                    // Records the NPC so that DisptachToNPC, reached through publishEvent, has a
                    // target to act on.
                    npcColliders.Add(closest.GetComponent<INPCCharacter>());
                    collidingWithMainChar = false;
                    target = closest.transform.position;
            }
            else
            {
                collidingWithMainChar = true;
            }
        }
        else
        {
            collidingWithMainChar = true;
        }

        GameObject bullet = Instantiate(this.Bullet, transform.position, Quaternion.identity);
        bullet.name = "EnemyBullet";

        // The hit is reported only when the 0.25 s tween lands, so the flag set above decides who
        // takes it.
        bullet.transform.DOMove(target, 0.25f).SetEase(Ease.InSine).OnComplete(() => 
        {
            publishEvent(this);
            Destroy(bullet);
        });
    }

    // it can either notifying its kill
    protected override void publishEvent(IEnemyCharacter enemy)
    {
        // Sends the hit to the main character or to the recorded NPCs, as chosen by
        // ShootToMainChar.
        if(collidingWithMainChar)
        {
            DisptachToMain(enemy);
        }
        else
        {
            DisptachToNPC(enemy);
        }
    }

    public override string ToString()
    {
        return string.Format("FlyChar");
    }

    protected override void OnDestroy()
    {
        // Stops the named coroutines before the base cleanup so no sound or shot runs on a
        // destroyed enemy.
        if(walkSound != null)
        {
            StopCoroutine("PlaySound");
        }
        StopCoroutine("Shoot");
        base.OnDestroy();
    }
}
