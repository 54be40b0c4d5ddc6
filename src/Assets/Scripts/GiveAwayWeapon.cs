using UnityEngine;

public delegate void GiveAwayWeaponEvent(string param, Transform giveAway);
public delegate void GiveAwayWeaponChangeEvent(int change);

//the reward inside a give-away holder (named after it: a weapon, "Health", "Potions", "Coin" or an NPC)
public class GiveAwayWeapon : MonoBehaviour
{
    public static event GiveAwayWeaponEvent Collect;
    public static event GiveAwayWeaponChangeEvent HealthChanged;
    public static event GiveAwayWeaponChangeEvent PotionChanged;
    public static event GiveAwayWeaponChangeEvent CoinsRecieved;
    public static event GiveAwayWeaponChangeEvent NPCFound;

    [SerializeField]
    private int count;

    private GiveAwayWeaponHolder holder;

    public void Initialize(string name, int count, GiveAwayWeaponHolder holder, HudUI hudUI)
    {
        this.name = name;
        this.count = count;
        this.holder = holder;
    }

    //called by the holder when it is tapped: grants the reward, then flies to the hud (WeaponsUI and HudUI move it)
    public void Reveal()
    {
        transform.SetParent(holder.transform.parent, true);
        Weapon weapon = WeaponsManager.Instance.GetWeaponByName(name);

        switch (name)
        {
            case "Health":
                if (HealthChanged != null) HealthChanged(count);
                break;
            case "Potions":
                if (PotionChanged != null) PotionChanged(count);
                break;
            case "Coin":
                if (CoinsRecieved != null) CoinsRecieved(count);
                break;
            default:
                if (weapon != null)
                {
                    weapon.Count += count;
                }
                else if (NPCManager.Instance.UnlockNPC(name) && NPCFound != null)
                {
                    NPCFound(count);
                }
                break;
        }
        print("give away collected: " + name + " x" + count);

        if (Collect != null)
        {
            Collect(name, transform);
        }

        if (weapon == null)
        {
            Destroy(gameObject, 2.5f);
        }
    }

    public override string ToString()
    {
        return name;
    }
}
