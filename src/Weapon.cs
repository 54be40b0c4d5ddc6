/*
 * Holds one weapon's stored fields, with damage and upgrade costs for each level and JSON strings
 * parsed into dictionaries. Getters pick values by currentLevel. Weapon id 1 takes its ammo price
 * and count limits from the secondary_weapon object in extra, and id 4 divides its damage by a
 * slow_damage step count. Setters and UpdateCount write straight to the Weapons and Player tables
 * through GameData.Instance.Database. The Count setter also asks WeaponsManager to unlock the
 * weapon, places it in a free character slot and raises static events.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using MiniJSON;

[Serializable]
public class Weapon {

    protected string name;
    protected string subTitle;
    protected string description;
    protected string extra;
    /// <summary>
    /// JSON object that maps a level number, as a string, to a price multiplier; it is parsed into
    /// priceData.
    /// </summary>
    protected string cost_per_weapon;

    protected bool primary;
    protected bool has_quiver;

    public static event WeaponEvents CountChanged;
    public static event WeaponEvents WeaponThrown;
    public static event WeaponEvents WeaponUnlocked;

    protected int id;
    protected int currentLevel;
    protected int quiver_max;

    public int signature;
    protected int count;

    /// <summary>
    /// upgrade_level_N is the coin cost of moving from level N-1 to N. damage_level_N is the damage
    /// at level N, for levels 0 to 6.
    /// </summary>
    protected int upgrade_level_1;
    protected int upgrade_level_2;
    protected int upgrade_level_3;
    protected int upgrade_level_4;
    protected int upgrade_level_5;
    protected int upgrade_level_6;

    /// <summary>
    /// buy_multiplier is both the count added by one purchase and the base ammo price; max_weapon
    /// caps count.
    /// </summary>
    protected int max_weapon;
    protected int buy_multiplier;
    protected int buy_cost;

    protected double spawn_time;
    protected double damage_level_0;
    protected double damage_level_1;
    protected double damage_level_2;
    protected double damage_level_3;
    protected double damage_level_4;
    protected double damage_level_5;
    protected double damage_level_6;

    /// <summary>
    /// Parsed from extra; it stays null when extra is null.
    /// </summary>
    protected Dictionary<string, object> extraData;
    protected Dictionary<string, object> priceData;

    /// <summary>
    /// The optional columns default to a count cap of 200, 5 per purchase and a buy cost of 1000.
    /// </summary>
    public Weapon(int id, string name, bool primary, string subTitle, string description, int count, int currentLevel, double damage_level_0, double damage_level_1, double damage_level_2, double damage_level_3, double damage_level_4, double damage_level_5, double damage_level_6,
        int upgrade_level_1, int upgrade_level_2, int upgrade_level_3, int upgrade_level_4, int upgrade_level_5, int upgrade_level_6,
        double spawn_time = 0, string cost_per_weapon = "", int max_weapon = 200, int buy_multiplier = 5, bool has_quiver = false, int quiver_max = 0, int buy_cost = 1000, string extra = null) {

        this.id = id;
        this.name = name;
        this.primary = primary;
        this.subTitle = subTitle;
        this.description = description;
        this.currentLevel = currentLevel;

        this.damage_level_0 = damage_level_0;
        this.damage_level_1 = damage_level_1;
        this.damage_level_2 = damage_level_2;
        this.damage_level_3 = damage_level_3;
        this.damage_level_4 = damage_level_4;
        this.damage_level_5 = damage_level_5;
        this.damage_level_6 = damage_level_6;

        this.upgrade_level_1 = upgrade_level_1;
        this.upgrade_level_2 = upgrade_level_2;
        this.upgrade_level_3 = upgrade_level_3;
        this.upgrade_level_4 = upgrade_level_4;
        this.upgrade_level_5 = upgrade_level_5;
        this.upgrade_level_6 = upgrade_level_6;

        this.spawn_time = spawn_time;
        this.count = count;

        this.cost_per_weapon = cost_per_weapon;
        priceData = (Dictionary<string, object>)Json.Deserialize(cost_per_weapon);

        this.max_weapon = max_weapon;
        this.buy_multiplier = buy_multiplier;
        this.has_quiver = has_quiver;
        this.quiver_max = quiver_max;
        this.buy_cost = buy_cost;
        this.extra = extra;
        signature = 0;
        if (extra != null) {
            extraData = (Dictionary<string, object>)Json.Deserialize(extra);
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; null is
    /// returned as null.
    /// </summary>
    private static string EscapeSql(string value) {
        return value == null ? null : value.Replace("'", "''");
    }

    public string Name {
        get {
            return name;
        }
    }

    /// <summary>
    /// For id 1 with secondary_weapon data, the price is the entry at current_level in the
    /// comma-separated prices, or 0 past the end: prices "50,80" at level 1 give 80. Other weapons
    /// pay buy_multiplier times the priceData multiplier for the current level, truncated, where a
    /// missing entry counts as 1: multiplier 2.5 with buy_multiplier 5 gives 12.
    /// </summary>
    public int RequiredCoinsForAmmoCountChange {
        get {
            if (id == 1 && extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null) {
                Dictionary<string, object> data = (Dictionary<string, object>)extraData["secondary_weapon"];
                int level = 0;
                string[] prices = null;

                if (data.ContainsKey("current_level")) {
                    level = Convert.ToInt32(data["current_level"]);
                }

                if (data.ContainsKey("prices")) {
                    prices = Convert.ToString(data["prices"]).Split(',');
                }

                if (prices != null && level < prices.Length) {
                    return Convert.ToInt32(prices[level]);
                }
                
                return 0;
            }

            float multiply = 1.0f;
            if (priceData != null && priceData.ContainsKey(currentLevel.ToString())) {
                 multiply = (float)Convert.ToDouble(priceData[currentLevel.ToString()]);
            }

            return (int)(multiply * buy_multiplier);
        }
    }

    /// <summary>
    /// Cost of the next level: level 0 returns upgrade_level_1, and so on. At level 6 or any
    /// unlisted level the result is 0, which SlotsButton reads as no upgrade to buy.
    /// </summary>
    public int RequiredCoinsForLevelupgrade {
        get {
            int returnedValue = 0;
            switch (currentLevel) {
                case 0:
                    returnedValue = upgrade_level_1;
                    break;
                case 1:
                    returnedValue = upgrade_level_2;
                    break;
                case 2:
                    returnedValue = upgrade_level_3;
                    break;
                case 3:
                    returnedValue = upgrade_level_4;
                    break;
                case 4:
                    returnedValue = upgrade_level_5;
                    break;
                case 5:
                    returnedValue = upgrade_level_6;
                    break;
                default:
                    break;
            }

            return returnedValue;
        }
    }

    /// <summary>
    /// Damage at the current level, or 0 for a level outside 0 to 6.
    /// </summary>
    public double Damage {
        get {
            double returnedValue = 0;
            switch (currentLevel) {
                case 0:
                    returnedValue = damage_level_0;
                    break;
                case 1:
                    returnedValue = damage_level_1;
                    break;
                case 2:
                    returnedValue = damage_level_2;
                    break;
                case 3:
                    returnedValue = damage_level_3;
                    break;
                case 4:
                    returnedValue = damage_level_4;
                    break;
                case 5:
                    returnedValue = damage_level_5;
                    break;
                case 6:
                    returnedValue = damage_level_6;
                    break;
            }

            // Weapon id 4 splits its damage over slow_damage.steps parts (10 by default), so 30 at
            // the current level gives 3 per part.
            if ( id == 4) {
                int steps = 10;
                if (extraData != null && extraData.ContainsKey("slow_damage") && extraData["slow_damage"] != null) {
                    Dictionary<string, object> data = (Dictionary<string, object>)extraData["slow_damage"];
                    if (data.ContainsKey("steps")) {
                        steps = Convert.ToInt32(data["steps"]);
                    }
                }

                return returnedValue / steps;
            }
            return returnedValue;
        }

        // Changes only the in-memory value for the current level; nothing is written to the
        // database here.
        set {
            switch (currentLevel) {
                case 0:
                    damage_level_0 = value;
                    break;
                case 1:
                    damage_level_1 = value;
                    break;
                case 2:
                    damage_level_2 = value;
                    break;
                case 3:
                    damage_level_3 = value;
                    break;
                case 4:
                    damage_level_4 = value;
                    break;
                case 5:
                    damage_level_5 = value;
                    break;
                case 6:
                    damage_level_6 = value;
                    break;
            }
        }
    }

    /// <summary>
    /// For id 1, true while current_level still points at a price. For other weapons, true while
    /// one more purchase stays within max_weapon: count 195 plus 5 reaches 200 and passes, while
    /// 196 does not.
    /// </summary>
    public bool CanUpgradeCount {
        get {
            if (id == 1 && extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null) {
                Dictionary<string, object> data = (Dictionary<string, object>)extraData["secondary_weapon"];
                int level = 0;
                string[] prices = null;

                if (data.ContainsKey("current_level")) {
                    level = Convert.ToInt32(data["current_level"]);
                }

                if (data.ContainsKey("prices")) {
                    prices = Convert.ToString(data["prices"]).Split(',');
                }

                return prices != null && level < prices.Length;
            }
            return count + buy_multiplier <= max_weapon;
        }
    }

    /// <summary>
    /// Levels run from 0 to 6, and damage_level_6 is the last one.
    /// </summary>
    public bool CanUpgradeLevel {
        get {
            return currentLevel < 6;
        }
    }

    public bool IsPrimary {
        get {
            return primary;
        }
    }

    public string Description {
        get {
            return description;
        }
    }

    public int Id {
        get {
            return id;
        }
    }

    public double SpawnTime {
        get {
            return spawn_time;
        }
    }

    /// <summary>
    /// Records one purchase. Most weapons gain buy_multiplier in count, and only the count is
    /// saved. Id 1 instead moves current_level in its secondary_weapon JSON up by one and saves the
    /// whole extra JSON; a missing current_level leaves the JSON as it was.
    /// </summary>
    public void UpdateCount() {
        if (id != 1) {
            count += buy_multiplier;
        }

        string query = null;

        if (id == 1) {
            if (extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null) {
                extra = Json.Serialize(extraData);
                Dictionary<string, object> data = (Dictionary<string, object>)extraData["secondary_weapon"];
                int level = 0;
                if (data.ContainsKey("current_level")) {
                    level = Convert.ToInt32(data["current_level"]);
                    level++;
                    // Stored as a string; Convert.ToInt32 accepts either form on the next read.
                    data["current_level"] = level.ToString();
                    extraData["secondary_weapon"] = data;
                }
                extra = Json.Serialize(extraData);
            }
            query = "update Weapons set extra = '" + EscapeSql(extra) + "' where id = " + id;
        } else {
            query = "update Weapons set counts = " + count + " where id = " + id;
        }

        GameData.Instance.Database.ExecuteNonQuery(query);
    }

    /// <summary>
    /// Setting the count saves it and asks WeaponsManager.UnlockWeapon whether the weapon has just
    /// become unlocked. If it has, the weapon goes into a free character slot: slots 0 and 1 for
    /// primaries, where only slot 1 is written, and slots 2 to 4 for secondaries. For id 1 the
    /// count is not changed, and only WeaponThrown is raised.
    /// </summary>
    public int Count {
        get {
            return count;
        }
        set {
            if (id != 1) {
                count = value;
                string query = "update Weapons set counts = " + count + " where id = " + id;

                bool unlocked = WeaponsManager.Instance.UnlockWeapon(this, false);

                GameData.Instance.Database.ExecuteNonQuery(query);

                if (unlocked) {
                    int index = 0;

                    if (WeaponsManager.Instance.MainCharWeapons != null) {
                        string[] charWeapons = WeaponsManager.Instance.MainCharWeapons;
                        if (IsPrimary) {
                            // index stops at the first empty primary slot, or at 2 if both are
                            // filled.
                            for (index = 0; index < 2; index++) {
                                if (string.IsNullOrEmpty(charWeapons[index])) {
                                    break;
                                }
                            }

                            if (index == 1) {
                                query = "UPDATE Player Set primary_weapon_2 = '" + EscapeSql(name) + "'";
                            }

                        }
                        else {
                            // An empty value or the text "null" marks a free secondary slot; index
                            // reaches Length when none is free.
                            for (index = 2; index < charWeapons.Length; index++) {
                                if (string.IsNullOrEmpty(charWeapons[index]) || charWeapons[index].Equals("null")) {
                                    break;
                                }
                            }

                            switch (index) {
                                case 2:
                                    query = "UPDATE Player Set secondary_weapon_1 = '" + EscapeSql(name) + "'";
                                    break;
                                case 3:
                                    query = "UPDATE Player Set secondary_weapon_2 = '" + EscapeSql(name) + "'";
                                    break;
                                case 4:
                                    query = "UPDATE Player Set secondary_weapon_3 = '" + EscapeSql(name) + "'";
                                    break;
                            }
                        }
                    }

                    GameData.Instance.Database.ExecuteNonQuery(query);
                    // Reloads the character's weapon slots, so the new placement is visible before
                    // WeaponUnlocked listeners run.
                    WeaponsManager.Instance.ParseMainCharWeapons();

                    if (WeaponUnlocked != null) {
                        WeaponUnlocked(this);
                    }
                }


                // Quiver weapons raise WeaponThrown first, then CountChanged.
                if (has_quiver && WeaponThrown != null) {
                    WeaponThrown(this);
                }

                if (CountChanged != null) {
                    CountChanged(this);
                }
            }
            else if (WeaponThrown != null) {
                WeaponThrown(this);
            }
        }
    }

    /// <summary>
    /// Writes this weapon's current level to the row given by weaponId, which may differ from id.
    /// </summary>
    public void Unlcok(int weaponId) {
        string query = "update Weapons set currentLevel = " + currentLevel + " where id = " + weaponId;

        GameData.Instance.Database.ExecuteNonQuery(query);
    }

    /// <summary>
    /// Any value is saved immediately; Damage and RequiredCoinsForLevelupgrade return 0 for levels
    /// they don't list.
    /// </summary>
    public int CurrentLevel {
        get {
            return currentLevel;
        }
        set {
            currentLevel = value;
            string query = "update Weapons set currentLevel = " + currentLevel + " where id = " + id;

            GameData.Instance.Database.ExecuteNonQuery(query);
        }
    }

    public string SubTitle {
        get {
            return subTitle;
        }
    }

    public bool HasQuiver {
        get {
            return has_quiver;
        }
    }

    public int MaxQuiver {
        get {
            return quiver_max;
        }
    }

    public int BuyCost {
        get {
            return buy_cost;
        }
    }

    /// <summary>
    /// Quiver size is quiver_max plus the bonus stored in secondary_weapon.data under the
    /// current_level key. quiver_max 10 with data {"2": 5} at level 2 gives 15; without that data
    /// the bonus is 0.
    /// </summary>
    public int TotalQuever {
        get {
            int quiverUpgradeStep = 0;
            int currentQuiverUpgare = 0;
            if (extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null) {
                Dictionary<string, object> data = (Dictionary<string, object>)extraData["secondary_weapon"];
                if (data.ContainsKey("current_level")) {
                    quiverUpgradeStep = Convert.ToInt32(data["current_level"]);
                    if (data.ContainsKey("data")) {
                        Dictionary<string, object> quiverUpgrareData = (Dictionary<string, object>)data["data"];
                        if (quiverUpgrareData != null && quiverUpgrareData.ContainsKey(quiverUpgradeStep.ToString())) {
                            currentQuiverUpgare = Convert.ToInt32(quiverUpgrareData[quiverUpgradeStep.ToString()]);
                        }
                    }
                }
            }

            return quiver_max + currentQuiverUpgare;
        }
    }

    /// <summary>
    /// Returns the parsed dictionary itself, so edits made through it change later getters and what
    /// UpdateCount serializes.
    /// </summary>
    public Dictionary<string, object> ExtraData {
        get {
            return extraData;
        }
    }
}
