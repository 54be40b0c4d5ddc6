/*
 * Delegate types for enemy events: the enemy alone, with an NPC, or with a weapon and a position.
 */
using UnityEngine;

public delegate void EnemyCharacterEvent(IEnemyCharacter enemy);
public delegate void EnemyCharacterEventNPC(IEnemyCharacter enemy, INPCCharacter npc);
public delegate void EnemyKilledEvent(IEnemyCharacter enemy, Weapon weapon, Vector3 position);
