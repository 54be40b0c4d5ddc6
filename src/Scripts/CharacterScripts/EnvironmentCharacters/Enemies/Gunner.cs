/*
 * Runs a walking shooter on a timer loop. Create schedules Attack after interval, and Attack plays
 * the attack animation and tweens a bullet toward the nearest NPC or the main character. The
 * attack loop's completion calls WalkRandom, which picks a direction and schedules the next
 * Attack. The target choice sets collidingWithMainChar, which publishEvent reads when the bullet
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Gunner : EnemyCharacter
{
	protected float backSpeed;
	protected float origionalSpeed;

	[SerializeField]
	protected GameObject Bullet;

	override protected void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
	{
		switch (type)
		{
			case "loopComplete":
				if (eventObject.animationState.name == attackState)
				{
					WalkRandom();
				}
				else if (eventObject.animationState.name == deathState)
				{
					RemoveGameObject();
				}
				break;
		}
	}

	override public void Create(int deadWeaponGiveAwayId = 0, int deadWeaponGiveAwayCount = 0, double moreHealth = 0, string version = "", bool positionOverride = false)
	{
		base.Create(deadWeaponGiveAwayId, deadWeaponGiveAwayCount, moreHealth, version, positionOverride);

		origionalSpeed = speed;
		// Captured after base.Create; WalkRandom switches speed between this and origionalSpeed.
		backSpeed = -speed;

		Invoke("Attack", interval);
	}

	override protected void publishEvent(IEnemyCharacter enemy)
	{
		if (collidingWithMainChar)
		{
			DisptachToMain(enemy);
		}
		else {
			DisptachToNPC(enemy);
		}
	}

	protected virtual void WalkRandom()
	{
		canMove = true;
		animator.Play(walkState);

		float randomDelay = Random.Range(-0.5f, 1.5f);
		var attackTime = interval + randomDelay;

		// Forward bound is x = 4. For example, x = 4.5 always walks forward, while x = 2, if above
		// stopAt, walks back only when Random.Range(0, 5) returns 0.
		if (transform.position.x < stopAt)
		{
			speed = backSpeed;
			Invoke("Attack", attackTime);
		}
		else if (transform.position.x > 4)
		{
			speed = origionalSpeed;
			Invoke("Attack", attackTime);
		}
		else {
			int randomI = Random.Range(0, 5);
			if (randomI == 0)
			{
				speed = backSpeed;
				Invoke("Attack", attackTime);
			}
			else {
				speed = origionalSpeed;
				Invoke("Attack", attackTime);
			}
		}
	}

	override protected void Attack()
	{
		if (paused)
		{
			WalkRandom();
			return;
		}

		canMove = false;
		if (animator != null)
		{
			if (attackSound != null)
			{
				SFXManager.Instance.PlaySound(attackSound);
			}
			animator.Play(attackState, 1);
			Vector2 posToShoot = mainCharPos;
			posToShoot.y += 1f;
			GameObject closest = GetClosestObject();

			if (closest != null)
			{
				if (npcColliders == null)
					npcColliders = new List<INPCCharacter>();

				npcColliders.Add(closest.GetComponent<INPCCharacter>());
				collidingWithMainChar = false;
				posToShoot = closest.transform.position;
			}
			else {
				collidingWithMainChar = true;
			}

			// Damage does not depend on the bullet touching anything: it goes out through
			// publishEvent when the 0.2 s tween ends, and then the bullet is destroyed.
			GameObject bullet = Instantiate(Bullet, transform.position, Quaternion.identity);
			bullet.name = "EnemyBullet";

			bullet.transform.DOMove(posToShoot, .2f)
		.OnComplete(() =>
		{
			publishEvent(this);
			GameObject.Destroy(bullet);
		});
		}
	}

	protected GameObject GetClosestObject()
	{
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
		GameObject closest = null;

		foreach (GameObject item in npcs)
		{
			// The first NPC seeds the search; with <=, ties go to the later NPC, and no NPCs gives
			// null.
			if (!closest)
			{
				closest = item;
			}
			if (Vector3.Distance(transform.position, item.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
			{
				closest = item;
			}
		}
		return closest;
	}

	override protected void Remove()
	{
		CancelInvoke("Attack");
		base.Remove();
	}
}
