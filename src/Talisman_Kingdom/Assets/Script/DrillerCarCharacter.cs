/*
 * Declares an enemy that adds nothing to its inherited EnemyCharacter behaviour.
 */
using UnityEngine;

public class DrillerCarCharacter : EnemyCharacter
{

}
