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

	override public void Create(int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0, double moreHealth = 0, string version = "", bool positionOverride = false)
	{
		base.Create(DeadWeaponGiveAwayName, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);

		origionalSpeed = speed;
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

		float randomPosition = Random.Range(-0.5f, 1.5f);
		var attackTime = interval + randomPosition;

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
			GameObject go = GetClosestObject();

			if (go != null)
			{
				if (npcColliders == null)
					npcColliders = new List<INPCCharacter>();

				npcColliders.Add(go.GetComponent<INPCCharacter>());
				collidingWithMainChar = false;
				posToShoot = go.transform.position;
			}
			else {
				collidingWithMainChar = true;
			}

			GameObject bullet = (GameObject)Instantiate(Bullet, transform.position, Quaternion.identity);
			bullet.name = "EnemyBullet";

			bullet.transform.DOMove(posToShoot, .2f)
		.OnComplete(() =>
		{
			publishEvent(this);
			GameObject.Destroy(bullet.gameObject);
		});
		}
	}

	protected GameObject GetClosestObject()
	{
		GameObject[] g = GameObject.FindGameObjectsWithTag("NPC");
		GameObject go = null;

		foreach (GameObject item in g)
		{
			if (!go)
			{
				go = item;
			}
			if (Vector3.Distance(transform.position, item.transform.position) <= Vector3.Distance(transform.position, go.transform.position))
			{
				go = item;
			}
		}
		return go;
	}

	override protected void Remove()
	{
		CancelInvoke("Attack");
		base.Remove();
	}
}
