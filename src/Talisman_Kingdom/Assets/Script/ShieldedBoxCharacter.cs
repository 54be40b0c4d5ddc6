/*
 * Gives a shielded driller car that breaks apart and leaves a fresh enemy behind. Remove runs
 * once, guarded by the inherited once flag. It spawns the Metal_Shatter smoke and plays the death
 * animation one time, with a sound. RemoveGameObject then creates refrenceEnemy at the same
 * position and parent, kills the tweens on the health bar and the car, and destroys the car.
 */
using UnityEngine;

public class DrillerCarShieldedCharacter : DrillerCarCharacter
{
    [SerializeField]
    protected ArmatureComponentRemoveScript SmokeAnimation;

    [SerializeField]
    protected EnemyCharacter refrenceEnemy;
    //----------------------------------------------------------------------------

    protected override void Remove()
    {
        // The once flag makes repeated Remove calls spawn only one smoke effect and one death
        // animation.
        if (!once)
        {
            once = true;
            //
            // Create smoke
            //
            if (SmokeAnimation != null)
            {
                ArmatureComponentRemoveScript smoke = Instantiate(SmokeAnimation, transform.position, Quaternion.identity);
                if (smoke != null)
                    smoke.Initialize("Metal_Shatter");
            }

            //
            // Death animation...
            //
            if (animator != null && !string.IsNullOrEmpty(deathState))
            {
                if (deathSound != null)
                {
                    SFXManager.Instance.PlaySound(deathSound);
                }
                // The death animation plays a single time and only if a death state name is set.
                // The sound plays only inside that branch.
                animator.Play(deathState, 1);
            }
        }
    }

    //----------------------------------------------------------------------------

    protected override void RemoveGameObject()
    {
        if (refrenceEnemy != null)
        {
            // The replacement keeps the prefab's name and is created with zero arguments and an
            // empty string. Parenting it to the car's parent keeps it in the same hierarchy.
            EnemyCharacter newEnemy = Instantiate(refrenceEnemy, transform.position, Quaternion.identity);
            newEnemy.gameObject.name = refrenceEnemy.name;
            newEnemy.Create(0, 0, 0, string.Empty, true);
            newEnemy.transform.parent = transform.parent;

            // Tweens on the health bar and on the car are killed without completing, before the
            // car is destroyed.
            DG.Tweening.DOTween.Kill(healthTransform, false);
            DG.Tweening.DOTween.Kill(gameObject, false);
            Destroy(gameObject);
        }
    }
}
