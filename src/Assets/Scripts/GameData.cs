using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Handlers get the value just written, so they need not read the setting again.
/// </summary>
public delegate void GameDataEvent(int value);

/// <summary>
/// Game data.
/// - opens the database the game plays on (the main one or the world-one tutorial one)
/// - keeps the player's settings in the single row of table GameSettings
/// </summary>
public class GameData
{
    public const string DATABASE_NAME = "farmguns_v2.db";
    public const string TUTORIAL_DATABASE_NAME = "farmguns_tutorial.db";
    public static readonly string[] OLD_DATABASE_NAMES = { "farmguns.db" };
    public const int TOTAL_LEVELS = 48;

    public static event GameDataEvent CoinsChanged;
    public static event GameDataEvent PotionsChanged;

    public string unityAdsId = "1234567";
    public bool skipMainMenu = false;
    public int ReplayCoinsDevider = 2;
    public int Multikill = 50;
    public int ElixierFillTime = 10;

    public Dictionary<string, bool> worldOneTutorialSteps = new Dictionary<string, bool>();
    public int soundLoopCounter;
    public int[] shopSelectedItems = { -1, -1, -1, -1 };
    public bool isDraggingScondaryWeapon;

    private static GameData _instance;
    private SqliteDatabase database;
    private string databaseName;

    public static GameData Instance
    {
        // Created on first access and kept in a static field for the rest of the run.
        get { return _instance ?? (_instance = new GameData()); }
    }

    /// <summary>
    /// Opens the database with the given name, created from its template when missing.
    /// </summary>
    public void CreateDatabase(string name)
    {
        database = new SqliteDatabase(name);
        databaseName = name;
    }

    public SqliteDatabase Database
    {
        get
        {
            // Any setting read before CreateDatabase opens the main database, not the tutorial
            // one.
            if (database == null)
            {
                CreateDatabase(DATABASE_NAME);
            }
            return database;
        }
    }

    #region GameSettings
    public int Coins
    {
        get { return ToInt(GetSetting("coins")); }
        set
        {
            SetSetting("coins", value);
            // The event fires after the write, so a handler that reads Coins sees the new value.
            if (CoinsChanged != null) CoinsChanged(value);
        }
    }

    public int Potions
    {
        get { return ToInt(GetSetting("potions")); }
        set
        {
            SetSetting("potions", value);
            if (PotionsChanged != null) PotionsChanged(value);
        }
    }

    public bool IsSoundOn { get { return ToBool(GetSetting("is_sound_on")); } set { SetSetting("is_sound_on", value); } }
    public bool IsSfxOn { get { return ToBool(GetSetting("is_sfx_on")); } set { SetSetting("is_sfx_on", value); } }
    public bool IsVibrationOn { get { return ToBool(GetSetting("is_vibration_on")); } set { SetSetting("is_vibration_on", value); } }
    public bool Mode2X { get { return ToBool(GetSetting("mode_2x")); } set { SetSetting("mode_2x", value); } }
    public bool CodeShared { get { return ToBool(GetSetting("code_shared")); } set { SetSetting("code_shared", value); } }
    public bool ShopTutorialFinished { get { return ToBool(GetSetting("shop_tutorial_finished")); } set { SetSetting("shop_tutorial_finished", value); } }

    /// <summary>
    /// Kept in the main database whichever database is open; once done the game goes on with the main database.
    /// </summary>
    public bool IsWorldOneTutorialCompleted
    {
        get { return ToBool(GetSetting("is_world_one_tutorial_completed", MainDatabase)); }
        set
        {
            SetSetting("is_world_one_tutorial_completed", value, MainDatabase);
            // Setting it false, or setting it true while the main database is already open, keeps
            // the current connection.
            if (value && databaseName != DATABASE_NAME)
            {
                CreateDatabase(DATABASE_NAME);
            }
        }
    }

    private SqliteDatabase MainDatabase
    {
        get
        {
            // Reading Database first opens a database if none is open, so databaseName is set
            // before the comparison below.
            SqliteDatabase current = Database;
            // While the tutorial database is open, this opens a second handle on the main file;
            // otherwise it reuses the current one.
            return databaseName == DATABASE_NAME ? current : new SqliteDatabase(DATABASE_NAME);
        }
    }

    private object GetSetting(string column, SqliteDatabase db = null)
    {
        // Assumes GameSettings has at least one row and reads only the first.
        return (db ?? Database).ExecuteQuery("SELECT " + column + " FROM GameSettings").Rows[0][column];
    }

    /// <summary>
    /// The UPDATE has no WHERE clause, so it writes every row. The value is joined in as text, so a
    /// bool is stored as "True" or "False", which ToBool parses back.
    /// </summary>
    private void SetSetting(string column, object value, SqliteDatabase db = null)
    {
        (db ?? Database).ExecuteNonQuery("UPDATE GameSettings SET " + column + " = '" + value + "'");
    }
    #endregion

    /// <summary>
    /// The highest node the player has unlocked (1 before any database exists).
    /// </summary>
    public int UserLevel
    {
        get
        {
            // With nothing opened and no main database file on disk, this returns 1 without
            // touching NodesManager.
            if (database == null && !File.Exists(Path.Combine(Application.persistentDataPath, DATABASE_NAME)))
            {
                return 1;
            }
            int level = 1;
            // Takes the highest Id among unlocked nodes, never less than 1. With nodes 1 to 3
            // unlocked and node 4 locked, the result is 3.
            foreach (Node node in NodesManager.Instance.Nodes)
            {
                if (!node.Locked && node.Id > level) level = node.Id;
            }
            return level;
        }
    }

    public bool IsAdsAvailable
    {
        get { return Advertisement.IsReady(); }
    }

    internal static double ToDouble(object value)
    {
        double result;
        // Formats the value with the invariant culture and parses it as a float. A null or
        // unparsable value gives 0.
        return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
    }

    internal static int ToInt(object value)
    {
        // The cast truncates toward zero: "2.9" gives 2 and "-1.5" gives -1.
        return (int)ToDouble(value);
    }

    internal static bool ToBool(object value)
    {
        bool result;
        // Only text that bool.TryParse accepts as true, such as "True" or "true", gives true; "1"
        // or garbage gives false.
        return bool.TryParse(Convert.ToString(value), out result) && result;
    }
}
