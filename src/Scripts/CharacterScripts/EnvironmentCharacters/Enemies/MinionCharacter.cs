/*
 * Shrinks the minion to 80% scale after creation whenever version is not empty; the default empty
 * version leaves the scale unchanged.
 */
using UnityEngine;

public class MinionCharacter : EnemyCharacter
{

	public override void Create(int deadWeaponGiveAwayId = 0, int deadWeaponGiveAwayCount = 0, double moreHealth = 0, string version = "", bool positionOverride = false)
	{
		base.Create(deadWeaponGiveAwayId, deadWeaponGiveAwayCount, moreHealth, version, positionOverride);
		if (version != string.Empty)
		{
			transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
	}
}
