/*
 * Starts the walk animation at a random frame from 1 to 9, so copies move out of step.
 */
using UnityEngine;

public class HarrySmall : MinionCharacter
{
	protected override void Start()
	{
		base.Start();

		if (animator != null)
		{
			animator.GotoAndPlayByFrame(walkState, System.Convert.ToUInt32(Random.Range(1, 10)), -1);
		}
	}

}
