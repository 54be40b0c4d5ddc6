/*
 * Runs a rider enemy whose form depends on version. For versions other than "V2_", it keeps its
 * shell and sitting attack while health stays at or above removeShellPercent of the starting
 * health, then jumps off with a blast and runs on foot. "V2_" starts on foot. ChangeHealth keeps
 * currentPercent up to date, Attack and the walk loop completion read it, and animation loop
 * completions drive the jump, run and damage steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class LarvaRiderCharacter : EnemyCharacter
{
	[SerializeField]
	private ArmatureComponentRemoveScript BlastAnimation;
	[SerializeField]
	protected string blastState;
	[SerializeField]
	protected string nakedRunState = "Run";
	[SerializeField]
	protected string jumpState = "Jump";
	[Range(1, 99)]
	[SerializeField]
	private const int removeShellPercent = 75;
	[SerializeField]
	private int currentPercent;
	[SerializeField]
	private double origionalHealth;
	[SerializeField]
	private string currentState;

	[SerializeField]
	protected string sittingAttack = "Ride_Attack";

	[SerializeField]
	protected bool makeSpeedDouble;

	/// <summary>
	/// Replaces the base Start without calling it. It derives missing state names from version and
	/// name unless version is empty or "V2_", and without an armature component the object destroys
	/// itself.
	/// </summary>
	protected override void Start()
	{
		if (!string.IsNullOrEmpty(version)
			&& version != "V2_")
		{
			if (string.IsNullOrEmpty(walkState))
			{
				walkState = version + name + "_Walk";
			}
			if (string.IsNullOrEmpty(attackState))
			{
				attackState = version + name + "_Attack";
			}
			if (string.IsNullOrEmpty(deathState))
			{
				deathState = version + name + "_Death";
			}
		}
		if (_armatureComponent != null)
		{
			animator = _armatureComponent.armature.animation;
			_armatureComponent.AddEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
			if (animator != null)
			{
				animator.Play(walkState);
			}
		}
		else
		{
			print("removing " + Name + " from game, because there is no armature component on it.");
			Destroy(gameObject);
		}
		fileters = GetComponentsInChildren<MeshRenderer>();
	}

	public override void Initialize(int id,
		string name,
		double health,
		bool canFly,
		double speed,
		double interval,
		double damage,
		double stopAt,
		bool canShoot,
		int coins,
		int elixierPoints)
	{
		base.Initialize(id, name, health, canFly, speed, interval, damage, stopAt, canShoot, coins, elixierPoints);
		// The starting health that ChangeHealth divides by.
		origionalHealth = health;
		currentPercent = (int)(origionalHealth / health) * 100;
		currentState = string.Empty;
	}

	public override void Create(int deadWeaponGiveAwayId = 0, int deadWeaponGiveAwayCount = 0, double moreHealth = 0, string version = "", bool positionOverride = false)
	{
		base.Create(deadWeaponGiveAwayId, deadWeaponGiveAwayCount, moreHealth, version, positionOverride);
		// "V2_" skips the shell: the rider runs from creation, and its speed is multiplied by 3
		// when makeSpeedDouble is set.
		if (version == "V2_")
		{
			walkState = walkState.Replace(version, string.Empty);
			attackState = attackState.Replace(version, string.Empty);
			deathState = deathState.Replace(version, string.Empty);
			walkState = nakedRunState;
			currentState = nakedRunState;
			canMove = true;
			if (makeSpeedDouble)
			{
				speed *= 3;
			}
			currentState = nakedRunState;
			if (walkSound != null)
			{
				SFXManager.Instance.PlaySound(walkSound);
			}
		}
	}

	override protected void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
	{
		switch (type)
		{
			case "loopComplete":
				// Damage is published once per completed loop of either attack animation.
				if (eventObject.animationState.name == attackState || eventObject.animationState.name == sittingAttack)
				{
					publishEvent(this);
				}
				else if (eventObject.animationState.name == deathState)
				{
					RemoveGameObject();
				}
				else if (eventObject.animationState.name == walkState)
				{
					if (version != "V2_")
					{
						// Checked on every walk loop. With removeShellPercent at 75, a rider at
						// 80% keeps walking, while one at 70% stops, jumps and spawns the blast.
						if (currentPercent >= removeShellPercent)
						{
							currentState = walkState;
							animator.Play(walkState, 1);
						}
						else
						{
							canMove = false;
							currentState = jumpState;
							animator.Play(jumpState, 1);

							if (BlastAnimation != null)
							{
								ArmatureComponentRemoveScript obj = Instantiate(BlastAnimation, transform.position, Quaternion.identity);
								if (obj != null)
								{
									obj.Initialize(blastState, null);
								}
							}
						}
					}
				}
				else if (eventObject.animationState.name == jumpState)
				{
					// After the jump, a rider touching the main character attacks at once.
					// Otherwise a non-"V2_" rider starts running, with speed multiplied by 3 when
					// makeSpeedDouble is set.
					if (collidingWithMainChar)
					{
						currentState = attackState;
						animator.Play(attackState);

						if (attackSound != null)
						{
							SFXManager.Instance.PlaySound(attackSound);
						}
					}
					else if (version != "V2_")
					{
						canMove = true;
						if (makeSpeedDouble)
						{
							speed *= 3;
						}
						currentState = nakedRunState;
						animator.Play(nakedRunState);
						if (walkSound != null)
						{
							SFXManager.Instance.PlaySound(walkSound);
						}
					}
				}
				else if (eventObject.animationState.name == nakedRunState)
				{
					if (walkSound != null)
					{
						SFXManager.Instance.PlaySound(walkSound);
					}
				}
				break;
		}
	}

	override protected void Attack()
	{
		// Chooses the attack by form. "V2_" and any unmatched case use attackState, and an intact
		// shell uses sittingAttack. A rider still in sittingAttack after dropping below the
		// threshold jumps off instead of attacking.
		if (version == "V2_")
		{
			currentState = attackState;
			animator.Play(attackState);
			if (attackSound != null)
			{
				SFXManager.Instance.PlaySound(attackSound);
			}
		}
		else if (currentPercent >= removeShellPercent)
		{
			currentState = sittingAttack;
			animator.Play(sittingAttack);
			if (attackSound != null)
			{
				SFXManager.Instance.PlaySound(attackSound);
			}
		}
		else if (currentState == sittingAttack)
		{
			canMove = false;
			currentState = jumpState;
			animator.Play(jumpState, 1);

			if (BlastAnimation != null)
			{
				ArmatureComponentRemoveScript obj = Instantiate(BlastAnimation, transform.position, Quaternion.identity);
				if (obj != null)
				{
					obj.Initialize("Blast", null);
				}
			}
		}
		else
		{
			currentState = attackState;
			animator.Play(attackState);
			if (attackSound != null)
			{
				SFXManager.Instance.PlaySound(attackSound);
			}
		}
	}

	override protected void ChangeHealth()
	{
		// Truncates a float percentage to an int: health 59 of 80 gives 73.75, stored as 73, which
		// is below 75. It is computed before base.ChangeHealth runs.
		currentPercent = (int)(((float)health / (float)origionalHealth) * 100);
		base.ChangeHealth();
	}
}
