/*
 * Lazily created singleton that caches the weapon list, the unlocked weapon names and the farmer's
 * five slot entries, all read from GameData.Instance.Database. Every public getter goes through
 * Check, which reparses everything when nothing is loaded yet or when GameData now holds a
 * different database object, so callers need not call ParseData first. UnlockWeapon writes to the
 * database and updates the in-memory caches in step, so they stay current without a reparse.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Weapons manager.
/// - reads the weapons and the unlocked ones from the database
/// - knows the farmer's weapon slots (Player): 0-1 primary, 2-4 secondary
/// </summary>
public class WeaponsManager
{
    /// <summary>
    /// Player column names in the index order of mainCharWeapons; UnlockWeapon's 0..1 and 2..4
    /// ranges depend on this order.
    /// </summary>
    private static readonly string[] SLOTS = { "primary_weapon_1", "primary_weapon_2", "secondary_weapon_1", "secondary_weapon_2", "secondary_weapon_3" };

    private static WeaponsManager _instance;
    private List<Weapon> weapons;
    private List<string> unlockedWeapons;
    private string[] mainCharWeapons;
    /// <summary>
    /// Check compares this by reference with GameData.Instance.Database to notice that the database
    /// was replaced.
    /// </summary>
    private SqliteDatabase parsedFrom;

    public static WeaponsManager Instance
    {
        get { return _instance ?? (_instance = new WeaponsManager()); }
    }

    public void ParseData()
    {
        parsedFrom = GameData.Instance.Database;
        weapons = new List<Weapon>();
        // Ordered by id, so Find over the list returns the lowest id when two rows share a name.
        foreach (DataRow row in parsedFrom.ExecuteQuery("SELECT * FROM Weapons ORDER BY id").Rows)
        {
            // The helpers read the loop's current row; Convert.ToString further down turns a NULL
            // text column into an empty string.
            Func<string, int> i = column => GameData.ToInt(row[column]);
            Func<string, double> d = column => GameData.ToDouble(row[column]);
            weapons.Add(new Weapon(i("id"), row["name"].ToString(), GameData.ToBool(row["is_primary"]), Convert.ToString(row["subTitle"]), Convert.ToString(row["description"]),
                i("counts"), i("currentLevel"), d("damage_level_0"), d("damage_level_1"), d("damage_level_2"), d("damage_level_3"), d("damage_level_4"), d("damage_level_5"), d("damage_level_6"),
                i("upgrade_level_1"), i("upgrade_level_2"), i("upgrade_level_3"), i("upgrade_level_4"), i("upgrade_level_5"), i("upgrade_level_6"),
                d("spawn_time"), Convert.ToString(row["cost_per_weapon"]), i("max_weapon"), i("buy_multiplier"), GameData.ToBool(row["has_quiver"]), i("quiver_max"), i("buy_cost"),
                Convert.ToString(row["extra"])));
        }

        unlockedWeapons = new List<string>();
        foreach (DataRow row in parsedFrom.ExecuteQuery("SELECT name FROM Unlocked_Weapon").Rows)
        {
            string name = Convert.ToString(row["name"]);
            // Duplicate rows in Unlocked_Weapon collapse into one entry.
            if (!unlockedWeapons.Contains(name)) unlockedWeapons.Add(name);
        }
        ParseMainCharWeapons();
    }

    public void ParseMainCharWeapons()
    {
        // Only the first Player row is read; an empty Player table makes Rows[0] throw.
        DataRow row = GameData.Instance.Database.ExecuteQuery("SELECT * FROM Player").Rows[0];
        mainCharWeapons = new string[SLOTS.Length];
        for (int index = 0; index < SLOTS.Length; index++)
        {
            string name = Convert.ToString(row[SLOTS[index]]);
            // Both an empty value and the text "null" mark a free slot, which UnlockWeapon can
            // then fill.
            mainCharWeapons[index] = string.IsNullOrEmpty(name) || name == "null" ? null : name;
        }
    }

    private void Check()
    {
        // Either condition rebuilds all three caches at once, including the slots.
        if (weapons == null || parsedFrom != GameData.Instance.Database)
        {
            ParseData();
        }
    }

    public List<Weapon> Weapons
    {
        get { Check(); return weapons; }
    }

    public List<string> UnlockedWeapons
    {
        get { Check(); return unlockedWeapons; }
    }

    public string[] MainCharWeapons
    {
        get { Check(); return mainCharWeapons; }
    }

    public bool isUnlocked(string weaponName)
    {
        return UnlockedWeapons.Contains(weaponName);
    }

    public Weapon GetWeaponByName(string weaponName)
    {
        return Weapons.Find(weapon => weapon.Name == weaponName);
    }

    /// <summary>
    /// Unlocks the weapon; one bought in the shop also gets a free slot of the farmer.
    /// </summary>
    /// <returns><c>true</c> when it was locked before.</returns>
    public bool UnlockWeapon(Weapon weapon, bool fromShop)
    {
        // This also loads the caches through UnlockedWeapons, so the fields used below are filled;
        // an already unlocked weapon causes no write.
        if (isUnlocked(weapon.Name))
        {
            return false;
        }

        // Doubling single quotes keeps the name a valid SQL literal; the escaped form is used in
        // both statements, the raw name in the caches.
        string name = weapon.Name.Replace("'", "''");
        SqliteDatabase database = GameData.Instance.Database;
        database.ExecuteNonQuery("INSERT INTO Unlocked_Weapon VALUES (" + weapon.Id + ", '" + name + "')");
        unlockedWeapons.Add(weapon.Name);

        if (fromShop)
        {
            // Example: a secondary weapon with slot 2 taken and slot 3 free goes to index 3; if 2,
            // 3 and 4 are all taken, it stays unlocked but gets no slot.
            int first = weapon.IsPrimary ? 0 : 2;
            int last = weapon.IsPrimary ? 1 : 4;
            for (int index = first; index <= last; index++)
            {
                if (mainCharWeapons[index] == null)
                {
                    // The UPDATE has no WHERE, so it sets every Player row, of which
                    // ParseMainCharWeapons reads only the first.
                    database.ExecuteNonQuery("UPDATE Player SET " + SLOTS[index] + " = '" + name + "'");
                    mainCharWeapons[index] = weapon.Name;
                    break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Name of a give-away of the level data: -1 health, -2 potions, -3 coins, 50 and up an NPC (Npc id), else a weapon (Weapons id).
    /// </summary>
    public string GetGiveAwayWeaponName(int id)
    {
        switch (id)
        {
            case -1:
                return "Health";
            case -2:
                return "Potions";
            case -3:
                return "Coin";
        }

        // Ids of 50 and up only ever look up Npc, and a missing row gives null; any other id,
        // including negatives other than the three above, searches Weapons by id.
        if (id >= 50)
        {
            List<DataRow> rows = GameData.Instance.Database.ExecuteQuery("SELECT name FROM Npc WHERE id = " + id).Rows;
            return rows.Count > 0 ? rows[0]["name"].ToString() : null;
        }

        Weapon weapon = Weapons.Find(w => w.Id == id);
        return weapon == null ? null : weapon.Name;
    }
}
