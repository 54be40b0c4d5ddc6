using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//secondary weapon: flies down like the bee, then burns where it lands, hitting the enemies in reach a number of times (the weapon's "slow_damage" steps)
public class Molotov : KamikazeBee
{
    [SerializeField]
    private float burnInterval = 0.5f;

    protected override void Explode()
    {
        rigid.velocity = Vector2.zero;
        rigid.isKinematic = true;
        StartCoroutine("Burn");
    }

    IEnumerator Burn()
    {
        int steps = 10;
        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("slow_damage"))
        {
            Dictionary<string, object> data = (Dictionary<string, object>)weaponRef.ExtraData["slow_damage"];
            if (data.ContainsKey("steps"))
            {
                steps = System.Convert.ToInt32(data["steps"]);
            }
        }

        while (steps > 0)
        {
            if (!paused)
            {
                Blow();
                steps--;
            }
            yield return new WaitForSeconds(burnInterval);
        }
        DestroyGameObject();
    }
}
