/*
 * Runs an enemy that loops through appear, attack and disappear. Appear moves it to a random spot
 * with the collider and health bar hidden, and the walk loop's completion calls Attack. Attack
 * re-enables collision and throws a projectile. The attack and disappear loop completions then
 * hide it again and schedule the next Appear 1 to 3 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RopeShooter : EnemyCharacter
{
	[SerializeField]
	private GameObject Bullet;
	[SerializeField]
	private Transform hand;

	private string disappearState = "Disappear";
	private string fallingState = "FallingToDeath";

	private float minX = -2f;
	private float maxX = 4f;

	protected override void Start()
	{
		base.Start();
		Appear();
	}

	void Appear()
	{
		if (animator != null)
		{
			animator.Play(walkState, 1);
			if (walkSound != null)
			{
				SFXManager.Instance.PlaySound(walkSound);
			}
			EnableCollision(false);

			transform.position = GetRandomPosition();
			if (bornSound != null)
			{
				SFXManager.Instance.PlaySound(bornSound);
			}
		}
	}

	/// <summary>
	/// An empty override, so none of the base class's per-frame logic runs for this enemy.
	/// </summary>
	protected override void Update()
	{
	}

	override protected void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
	{
		switch (type)
		{
			case DragonBones.EventObject.LOOP_COMPLETE:
				if (eventObject.animationState.name == walkState)
				{
					Attack();
				}
				else if (eventObject.animationState.name == attackState)
				{
					animator.Play(disappearState, 1);
					EnableCollision(false);
				}
				else if (eventObject.animationState.name == disappearState)
				{
					Invoke("Appear", Random.Range(1f, 3f));
				}
				else if (eventObject.animationState.name == deathState)
				{
					RemoveGameObject();
				}
				break;
		}
	}

	override protected void Attack()
	{
		if (animator != null)
		{
			if (attackSound != null)
			{
				SFXManager.Instance.PlaySound(attackSound);
			}
			animator.Play(attackState, 1);
			EnableCollision(true);
			StartCoroutine("ThrowBullet");
		}
	}

	IEnumerator ThrowBullet()
	{
		// The bullet spawns 0.55 s into the attack and reaches a point within half a unit,
		// vertically, of the main character in 0.15 s. Damage is published only when that tween
		// completes.
		yield return new WaitForSeconds(.55f);
		GameObject bullet = Instantiate(Bullet);
		bullet.transform.position = hand.position;
		bullet.name = "EnemyBullet";

		Vector2 posToShoot = mainCharPos;
		posToShoot.y += Random.Range(-0.5f, .5f);

		bullet.transform.DOMove(posToShoot, .15f)
			.SetEase(Ease.InSine)
			.OnComplete(() =>
			{
				publishEvent(this);
				GameObject.Destroy(bullet);
			});
	}

	override protected void publishEvent(IEnemyCharacter enemy)
	{
		DisptachToMain(enemy);
	}

	override protected void Remove()
	{
		// once blocks repeated deaths. The enemy drops to y = -2 over 0.25 s, then plays
		// deathState, whose loop completion removes the object.
		if (!once)
		{
			EnableCollision(false);
			transform.Find("Base").gameObject.SetActive(false);
			DispatchKilledEvent();
			once = true;
			canMove = false;
			if (animator != null && !string.IsNullOrEmpty(fallingState))
			{
				if (deathSound != null)
				{
					SFXManager.Instance.PlaySound(deathSound);
				}
				animator.Play(fallingState, 1);
				EnableCollision(false);
				// Stops a pending reappearance from showing the dying enemy again.
				CancelInvoke("Appear");
				transform.DOMoveY(-2, 0.25f)
						.SetEase(Ease.InSine)
						.OnComplete(() =>
						{
							animator.Play(deathState, 1);
						});
			}
			else {
				RemoveGameObject();
			}
		}
	}

	private Vector3 GetRandomPosition()
	{
		// x falls between -2 and 4, and y between 0 and 1.
		return new Vector3(Random.Range(minX, maxX), Random.Range(0f, 1f), 0f);
	}

	void EnableCollision(bool value)
	{
		charCollider.enabled = value;
		healthTransform.gameObject.SetActive(value);
	}
}
