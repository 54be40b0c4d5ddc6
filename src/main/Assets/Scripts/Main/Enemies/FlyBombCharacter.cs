/*
 * Runs a flying bomb enemy whose attack spawns a blast effect 4 units above itself, reports the
 * hit, and removes the enemy 0.1 s later. publishEvent sends the hit to touching NPCs first, then
 * to the main character; with neither, the bomb goes back to walking.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fly bomb character.
/// </summary>
public class FlyBombCharacter : EnemyCharacter 
{
    /// <summary>
    /// The blast prefab.
    /// </summary>
    [SerializeField]
    private ArmatureComponentRemoveScript blast;

    /// <summary>
    /// Attack this instance.
    /// </summary>
    protected override void Attack()
    {
        if(attackSound != null)
        {
            SFXManager.Instance.PlaySound(attackSound, false, false);
        }
        // Places the blast 4 units above the enemy and starts it on the "Blast" state.
        ArmatureComponentRemoveScript blastInstance = Instantiate(blast, new Vector2(transform.position.x, transform.position.y + 4f), Quaternion.identity);
        if(blastInstance != null)
        {
            blastInstance.Initialize(DefaultState);
        }
        publishEvent(this);
        StartCoroutine(KillMeNatuarally());
    }



    /// <summary>
    /// The 0.1 s delay lets the blast and the hit dispatch run before the enemy is removed.
    /// </summary>
    IEnumerator KillMeNatuarally()
    {
        yield return new WaitForSeconds(0.1f);
        Remove();
    }


    [SerializeField]
    private const string DefaultState = "Blast";


    /// <summary>
    /// Publishs the event.
    /// </summary>
    /// <param name="enemy">Enemy.</param>
    protected override void publishEvent(IEnemyCharacter enemy)
    {
        // Touching NPCs take priority over the main character; with no target at all, the bomb can
        // move again and walks on.
        if(npcColliders == null || npcColliders.Count == 0)
        {
            if(collidingWithMainChar)
            {
                DisptachToMain(this);
            }
            else
            {
                canMove = true;
                animator.Play(walkState, -1);
            }
        }
        else
        {
            DisptachToNPC(this);
        }
    }
}
