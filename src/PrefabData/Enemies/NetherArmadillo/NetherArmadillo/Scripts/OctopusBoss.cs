/*
 * Drives a boss that alternates between walking and shooting on timers. Create schedules the first
 * Attack, the attack animation's loop completion calls WalkRandom, and WalkRandom schedules the
 * next Attack. Attack aims at the nearest NPC or else the main character, starts Shoot, and sets
 * collidingWithMainChar, which publishEvent reads later to route damage. ChangeHealth swaps
 * walkState and attackState once, which changes the animations both methods play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OctopusBoss : EnemyCharacter
{
	protected float changeStatePercent = .2f;
	protected float backSpeed;
	protected float origionalSpeed;
	[SerializeField]
	protected EnemyBullet enemyBullet;

	protected bool stateChanged;
	[SerializeField]
	protected Transform shotgunHand;
	[SerializeField]
	protected Transform mp5Hand;

	/// <summary>
	/// Played during the weapon switch; its loop completion restarts the walk and attack cycle
	/// through WalkRandom.
	/// </summary>
	protected string walkTransition = "Taking_Mp5";
	protected string walkWithMp5State = "Walk_ShotgunMp5";
	protected string shootWithShotgunMp5 = "Shoot_ShotgunMp5";

	override protected void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
	{
		switch (type)
		{
			case DragonBones.EventObject.LOOP_COMPLETE:
				if (eventObject.animationState.name == walkTransition)
				{
					WalkRandom();
				}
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

	override public void Create(int deadWeaponGiveAwayId = 0,
		int deadWeaponGiveAwayCount = 0,
		double moreHealth = 0,
		string version = "",
		bool positionOverride = false)
	{
		// Passes true for positionOverride whatever the caller gave, then pins the boss to y = -1.
		base.Create(deadWeaponGiveAwayId, deadWeaponGiveAwayCount, moreHealth, version, true);
		transform.position = new Vector3(transform.position.x, -1, transform.position.z);
		// Adds 20000 to the manager's sorting order to put the boss in a high sorting band.
		origionalSortingOrderDepth = 20000 + EnemyManager.Instance.sortingOrder;
		ChangeSortingDepth(origionalSortingLayerName);
		origionalSpeed = speed;
		backSpeed = -speed;
		stateChanged = false;
		// The first attack comes 8 seconds after spawning; WalkRandom schedules each later one.
		Invoke("Attack", 8f);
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

	protected void WalkRandom()
	{
		canMove = true;
		animator.Play(walkState);

		float randomDelay = Random.Range(-0.5f, 1.5f);
		var attackTime = interval + randomDelay;

		// Left of stopAt the boss walks back and right of x = 5 it walks forward. Between them,
		// Random.Range(0, 5) returns 0 to 4, so it reverses with a 1-in-5 chance.
		if (transform.position.x < stopAt)
		{
			speed = backSpeed;
			Invoke("Attack", attackTime);
		}
		else if (transform.position.x > 5)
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

	override protected void ChangeHealth()
	{
		base.ChangeHealth();

		// Runs on the first health change where currentHealthScale is above changeStatePercent. It
		// cancels the pending attack and holds the boss still until the walkTransition loop
		// completes.
		if (!stateChanged && currentHealthScale > changeStatePercent)
		{
			print(stateChanged + ",currentHealthScale " + currentHealthScale + ",changeStatePercent " + changeStatePercent);
			animator.Play(walkTransition, 1);
			stateChanged = true;
			canMove = false;
			CancelInvoke("Attack");
			walkState = walkWithMp5State;
			attackState = shootWithShotgunMp5;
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

			// Any NPC takes priority over the main character, and the flag set here decides where
			// publishEvent sends damage.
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

			if (enemyBullet != null)
			{
				StartCoroutine("Shoot", posToShoot);
			}
		}
	}

	IEnumerator Shoot(Vector2 posToShoot)
	{
		Vector3 vel = GetForceFrom(shotgunHand.position, posToShoot, 1f);
		float angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg;

		float nAngle = 0f;
		EnemyBullet _bullet = null;

		// Above the threshold, ten single shots fire 0.1 s apart, each within 15 degrees of the
		// aim, and after the first one a five-pellet spread fires at offsets of -3, -1.5, 0, 1.5
		// and 3 degrees. At or below it, only that spread fires, after a 0.1 s wait.
		if (currentHealthScale > changeStatePercent)
		{
			for (int i = 0; i < 10; ++i)
			{
				nAngle = angle + Random.Range(-15f, 15f);
				_bullet = CreateBullet(nAngle);
				_bullet.Throw(vel, nAngle, posToShoot.x);
				SFXManager.Instance.PlaySound(SFXManager.Instance.Mp5);
				yield return new WaitForSeconds(.1f);

				if (i == 0)
				{
					for (int j = -2; j <= 2; ++j)
					{
						nAngle = angle + j * 1.5f;
						_bullet = CreateBullet(nAngle);
						_bullet.Throw(vel, nAngle, posToShoot.x);
					}
					SFXManager.Instance.PlaySound(SFXManager.Instance.Shotgun);
				}
			}
		}
		else {
			yield return new WaitForSeconds(.1f);

			for (int j = -2; j <= 2; ++j)
			{
				nAngle = angle + j * 1.5f;
				_bullet = CreateBullet(nAngle);
				_bullet.Throw(vel, nAngle, posToShoot.x);
			}
			SFXManager.Instance.PlaySound(SFXManager.Instance.Shotgun);
		}
	}

	protected GameObject GetClosestObject()
	{
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
		GameObject closest = null;

		foreach (GameObject item in npcs)
		{
			// The first NPC seeds the search; because the test is <=, a later NPC at an equal
			// distance wins. With no NPCs the result is null.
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

	EnemyBullet CreateBullet(float angle)
	{
		EnemyBullet bullet = Instantiate(enemyBullet);
		bullet.Initialize(this);

		bullet.name = "EnemyBullet";

		return bullet;
	}
}
