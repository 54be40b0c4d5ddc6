/*
 * Runs as the single enemy manager. It loads enemy definitions and a level's wave script from the
 * SQLite database, tallies them into LevelStats, and spawns enemies from the script in a
 * coroutine. ParseData must run first: it fills the template list from child objects, initialises
 * the templates from the Enemy table, parses the level and starts spawning. The script is a list
 * of comma tokens. Inside a token, '_' separates items that run together, '|' separates parameters
 * and '>' adds suffixes. Negative ids are control events. enemyLeft goes up on each spawn and down
 * on each kill; -1 events wait on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The bool tells listeners whether spawning is active, or for FinalWave, that the wave started.
/// </summary>
public delegate void EnemyManagerEvent(bool arg);

/// <summary>
/// Enemy manager.
/// - Reads the level data from database
/// - Handles generating enemy at a timely interval
/// - Handles enemy remove subscription
/// - Handles pausing & unpausing
/// - Provides random positions
/// - Provides manager for overall stats of the game
/// </summary>
public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// The enemies.
    /// all the enemies spawned are parented to this transform
    ///  for easy cleanup when going back to menu
    /// </summary>
    [SerializeField]
    private Transform enemies;

    /// <summary>
    /// The enemy character list.
    /// read from data base,
    /// this class acts like a pool
    /// </summary>
    [SerializeField]
    private List<EnemyCharacter> enemyCharacterList;

    /// <summary>
    /// The id of current level selected for playing.
    /// </summary>
    [SerializeField]
    int currentLevelId;

    /// <summary>
    /// The data for the current level data,
    /// read from the data base
    /// </summary>
    [SerializeField]
    List<string> _levelData;

    /// <summary>
    /// The <c>total</c> enemy spawn in this level excluding etc the final wave
    /// </summary>
    [SerializeField]
    int totalEnemy = 0;

    /// <summary>
    /// The <c>enemies</c> left alive
    /// </summary>
    int enemyLeft;

    /// <summary>
    /// The <c>enemies</c> Spanwed
    /// </summary>
    int enemyGenerated;

    /// <summary>
    /// Set only when GenerateEnemy has used up every entry of _levelData.
    /// </summary>
    bool allSpawned;
    /// <summary>
    /// The counter used in generating position in sequence
    /// </summary>
    int localCounter;

    /// <summary>
    /// all the statistics aggregated that can be read at end
    /// </summary>
    LevelStats stats;

    /// <summary>
    /// used to pause the spawning
    /// </summary>
    bool paused = false;

    /// <summary>
    /// <c>Event</c> used to notify during the enemy generation
    /// </summary>
    public static event EnemyManagerEvent Generated;
    /// <summary>
    /// Raised with true when an enemy with Id 8 or 13 is spawned.
    /// </summary>
    public static event EnemyManagerEvent BossGenerated;
    /// <summary>
    /// used to seting the different sortingOrder for each spawned enemy
    /// so obscuration of different characters are handled by the renderer
    /// and looks good
    /// </summary>
    public int sortingOrder = 1000;

    /// <summary>
    /// The sortingOrder for NPCcharacter
    /// </summary>
    public int sortingOrderNPC = 2000;

    /// <summary>
    /// positions that are sequential
    /// </summary>
    float[] pos = {-0.75f, -1.35f, -2f};

	/// <summary>
	/// Raised with true when a -4 entry is processed.
	/// </summary>
	public static event EnemyManagerEvent FinalWave;

	/// <summary>
	/// Set by the first Awake; later copies destroy themselves.
	/// </summary>
	static EnemyManager _instance;

	public static EnemyManager Instance
	{
		get
		{
			return _instance;
		}
	}


    public int TotalEnemy
    {
        get
        {
            return totalEnemy;
        }
    }

    public bool AllSpawned
    {
        get
        {
            return allSpawned;
        }
    }

    /// <summary>
    /// Returns the array itself, so callers that write to it change the spawn rows.
    /// </summary>
    public float[] Pos
    {
        get
        {
            return pos;
        }
    }

    public List<string> LevelData
    {
        get
        {
            return _levelData;
        }
    }

    public LevelStats Stats
    {
        get
        {
            return stats;
        }
    }

    void Awake()
	{
		// A second manager destroys its own object. The first one subscribes to the game's static
		// events and survives scene loads.
		if(_instance != null && _instance != this)
		{
			Destroy(this.gameObject);
		}
		else
		{
			EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
            Penguin.PenguinFreezed += OnPenguineFreez;
            HudUI.GAME_PAUSED += OnGamePausedHandler;
            PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
            TutorialHandler.TUTORIAL_START += OnTutorialStateHandler;
            TutorialHandler.TUTORIAL_END += OnTutorialStateHandler;
			_instance = this;
			DontDestroyOnLoad(this);
		}
	}

    /// <summary>
    /// Stops the spawning while a tutorial pauses the game, and starts it again after.
    /// </summary>
    /// <param name="pauseGamePlay">If set to <c>true</c> pause GamePlay</param>
    void OnTutorialStateHandler(bool pauseGamePlay)
    {
        // true stops the spawn coroutine; false restarts it, but only when the object is active.
        if(pauseGamePlay)
        {
            StopCoroutine("GenerateEnemy");
        }
        else
        {
            if (this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
            {
                StartCoroutine("GenerateEnemy");
            }
        }
    }


    /// <summary>
    /// Parses the data.
    /// </summary>
    /// <param name="levelId">Level identifier.</param>
    /// sets the level Id
    /// reads level data from data base accordingly
    public void ParseData(int levelId = 1)
    {
        // Templates are collected from child objects only while the list is empty. They are
        // deactivated so they act as prefabs for Instantiate.
        currentLevelId = levelId;
        if(enemyCharacterList == null)
        {
            enemyCharacterList = new List<EnemyCharacter>();
        }

        if(enemyCharacterList.Count == 0)
        {
            foreach (Transform child in this.transform)
            {
                if(child.GetComponent<EnemyCharacter>() != null)
                {
                    enemyCharacterList.Add(child.GetComponent<EnemyCharacter>());
                    child.gameObject.SetActive(false);
                }
            }
        }

        // get all the enemies from the	database
        SqliteDatabase sqDb = new SqliteDatabase(GameData.DATABASE_NAME);
        string query = "select * from Enemy";
        DataTable dt = sqDb.ExecuteQuery(query);
        
        foreach (DataRow row in dt.Rows)
        {
            string name = row["Name"].ToString();
            // Rows whose Name matches no template are skipped, and GetEnemyByName logs them. Each
            // cell goes through ToString before parsing, so a non-numeric value throws.
            IEnemyCharacter enemy = GetEnemyByName(name);
            if(enemy != null)
            {
                enemy.Initialize(
                    int.Parse(row["id"].ToString()),
			        name,
			        System.Convert.ToDouble(row["Health"].ToString()),
			        System.Convert.ToBoolean(row["CanFly"].ToString()),
			        System.Convert.ToDouble(row["Speed"].ToString()),
			        System.Convert.ToDouble(row["Interval"].ToString()),
			        int.Parse(row["Damage"].ToString()),
			        System.Convert.ToDouble(row["StopAt"].ToString()),
			        System.Convert.ToBoolean(row["CanShoot"].ToString()),
			        int.Parse(row["coins"].ToString()),
			        int.Parse(row["elixier_points"].ToString())
                );
            }
        }

        // populate the wave data and stats
        parseLevelDataFromDataBase();

        StartSpawning();
    }
        
	/// <summary>
	/// Rebuilds _levelData and a fresh LevelStats from the LevelData rows of the current level.
	/// With resetEnemy false, as in the final wave, totalEnemy is kept and tokens are not tallied
	/// here.
	/// </summary>
	void parseLevelDataFromDataBase(bool resetEnemy = true)
    {
        string levelQuery = "select * from LevelData where node_id = " + currentLevelId;

        DataTable ldt = GameData.Instance.Database.ExecuteQuery(levelQuery);

        List<DataRow> dataRows = ldt.Rows;
        _levelData = new List<string>();

        stats = new LevelStats();
        if(resetEnemy)
        {
            totalEnemy = 0;
        }
        foreach(DataRow row in dataRows)
        {
            if(row["data"] != null)
            {
                string d = row["data"].ToString();
                // Example: data "1_2,-3|2.5,-1" becomes the entries "1_2", "-3|2.5" and "-1".
                string[] commaSeparated = d.Split(',');
                foreach(string individualElem in commaSeparated)
                {
                    _levelData.Add(individualElem);
                    if(resetEnemy)
                    {
                        ParseIndividualElement(individualElem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tallies one token into stats and totalEnemy. "0" counts as an empty slot in the stats total.
    /// A token not starting with '-' is read as enemies that spawn together, with any '&gt;' suffix
    /// removed. A token starting with '-' is read as events, and only -2 weapon giveaways are
    /// recorded.
    /// </summary>
    void ParseIndividualElement(string s)
    {
        // 0 is handled as empty (no enemy)
        if(s.Equals(",") || s.Equals("0")) 
        {
            stats.addEmpty(s);
        } 
        else if(!s.StartsWith("-"))
        {
            string[] spanAtSameTime = s.Split('_');
            if(spanAtSameTime == null)
            {
                totalEnemy++;
                int enemyID = int.Parse(s);
                stats.AddEnemy(GetEnemyByID(enemyID));
            }
            else
            {
                // to display coins _2 > 20
                foreach(string individualEnemy in spanAtSameTime)
                {
                    
                    string[] indiviualInfo = individualEnemy.Split('>');
                    int enemyID = int.Parse(indiviualInfo[0]);
                    stats.AddEnemy(GetEnemyByID(enemyID));
                }
                // Example: "3>20_5" adds enemies 3 and 5 to stats and adds 2 to totalEnemy.
                totalEnemy += spanAtSameTime.Length;
            }
        }
        else
        {
            // events, only weapon give aways are counted
            string[] events = s.Split('_');
            foreach(string individualEvent in events)
            {
                int weaponId = 0;
                int weaponCount = 0;
                string[] separated = individualEvent.Split('|');
                // Example: "-2|51|3>10" yields event -2, weapon 51 and count 3; stats keeps that
                // count under the weapon's name.
                int eventID = int.Parse(separated[0].Split('>')[0]);
                if(eventID == -2 && separated.Length > 1)
                {
                    weaponId = int.Parse(separated[1]);
                    if(separated.Length > 2)
                    {
                        weaponCount = int.Parse(separated[2].Split('>')[0]);
                    }
                    string weaponName = WeaponsManager.Instance.GetGiveAwayWeaponName(weaponId);
                    stats.AddOtherStats(weaponName, weaponCount);
                }
            }
        }
    }

    /// <summary>
    /// Starts the spawning.
    /// </summary>
    public void StartSpawning()
    {
        // Resets counters and sort orders for a new run. The spawn parent is the child named
        // "enemies".
        enemyLeft = 0;
        enemyGenerated = 0;
        paused = false;
        sortingOrder = 1000;
        sortingOrderNPC = 2000;
        localCounter = 0;
        allSpawned = false;
        enemies = this.transform.Find("enemies");

        if(this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
        {
            StartCoroutine("GenerateEnemy");
        }
    }

    /// <summary>
    /// Onpenguine freez.
    /// Coordinates the pausing of spawning when wolf is frozen by penguine
    /// </summary>
    /// <param name="freez">If set to <c>true</c> freez.</param>
    void OnPenguineFreez(bool freez)
    {
        // While the freeze lasts, spawning stops; afterwards it resumes. Listeners receive the
        // freeze state through Generated.
        if(!this.gameObject.activeSelf)
        {
            return;
        }
        if(freez)
        {
            StopCoroutine("GenerateEnemy");
        }
        else
        {
            if(this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
            {
                StartCoroutine("GenerateEnemy");
            }
        }
        if(Generated != null)
        {
            Generated(freez);
        }
    }

    /// <summary>
    /// Raises the enemy character killed handler event.
    /// </summary>
    /// <param name="enemy">Enemy.</param>
    void OnEnemyCharacterKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 Position)
    {
        // Every kill event lowers the count; -1 entries block while it stays above 0.
        enemyLeft -= 1;
    }

    void OnGamePausedHandler()
    {
        // Listeners are told spawning stopped; unpausing only clears the flag and raises nothing.
        paused = true;
        if(Generated != null)
        {
            Generated(false);
        }
    }

    void OnGameUnPausedHandler()
    {
        paused = false;
    }

	public void GenrateFinalWave()
	{
        // Reloads the script without resetting totalEnemy, then keeps only the part from the first
        // exact "-4" token onward. That -4 entry is itself replayed, and if none exists the whole
        // level replays. The kept tokens are tallied again, which adds to totalEnemy, and the
        // coroutine is restarted.
        parseLevelDataFromDataBase(false);
        
        int index = _levelData.IndexOf("-4");
        if(index > -1)
        {
            _levelData.RemoveRange(0, index);
        }
        foreach(string individualElem in _levelData)
        {
            ParseIndividualElement(individualElem);
        }
        if(this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
        {
            StartCoroutine("GenerateEnemy");
        }
	}

    /// <summary>
    /// Generates the enemy.
    /// </summary>
    /// <returns>The enemy.</returns>
    /// generating enemies
    /// while paused will not generate
    /// will pause if there's an ongoing animation going on
    /// also handles events
    IEnumerator GenerateEnemy()
    {
        // Each pass handles the head entry unless the game is paused or a card animation is
        // running, then waits waitForSecond, which is 1 s unless a -3 item changes it. The loop
        // ends, and allSpawned is set, only when the list is empty.
        while(_levelData.Count > 0)
        {
			float waitForSecond = 1.0f;
            if(!paused 
			   && !CardFoundHandler.Instance.AnimationRunning
			   )
            {
				
                string str = _levelData[0];
                string[] levelDataSeparated = str.Split('_');
                bool waitForNextEvent = false;
                foreach(string s in levelDataSeparated)
                {
                    int giveAwayWeaponId = 0;
                    int giveAwayWeaponCount = 0;

                    string version = "";
                    // Item format is id>extraHealth>version|param1|param2. Example: "4>50>2|7|3"
                    // spawns enemy 4 with 50 extra health and version "V2_", giving away weapon 7
                    // three times.
                    string[] seperated = s.Split('|');
                    string[] id = seperated[0].Split('>');
                    int eventID = int.Parse(id[0]);
                    int extraHealth = 0;
                    if(id.Length == 2)
                    {
                        extraHealth = int.Parse(id[1]);
                    }
                    if(id.Length == 3)
                    {
                        extraHealth = int.Parse(id[1]);
                        version = "V" + id[2] + "_";
                    }

                    // waiting until all enemies are killed
                    if(eventID == -1 && enemyLeft > 0)
                    {
                        // waiting for enemy to finish
                        waitForNextEvent = true;
                        
                    }
                    else if(eventID == -2)  // displaying weapons
                    {
                        // Format: -2|weaponId|count>extraTime. Example: "-2|12|5>3" offers weapon
                        // 12, count 5, with 3 extra time.
                        if(seperated.Length > 1)
                        {
                            giveAwayWeaponId = int.Parse(seperated[1]);
                            int extraTime = 0;
                            if(seperated.Length > 2)
                            {
                                string[] levelInfo = seperated[2].Split('>');
                                giveAwayWeaponCount = int.Parse(levelInfo[0]);
                                if(levelInfo.Length == 2)
                                {
                                    extraTime = int.Parse(levelInfo[1]);
                                }
                            }

                            WeaponsUI ui = FindObjectOfType<WeaponsUI>();
                            string weaponName = WeaponsManager.Instance.GetGiveAwayWeaponName(giveAwayWeaponId);

                            int playedCount = NodesManager.Instance.GetNodeById(RootUI.selectedLevel).PlayedCount;
                            // dont generate if already unlocked
                            if(!(
                                giveAwayWeaponId >= 50 
                                && NPCManager.Instance.isUnlocked(weaponName)
                            ))
                            {
                                // On a first play, and for negative ids, the giveaway is shown as
                                // written. On replays, a positive id is swapped for a random
                                // unlocked weapon taken from index 1 up to Count-1.
                                if(playedCount > 0)
                                {
                                    if(giveAwayWeaponId < 0)
                                    {
                                        ui.GenerateGiveAwayWeaponHolder(weaponName, giveAwayWeaponCount, extraTime);
                                    }
                                    else
                                    {
                                        List<string> unlocked = WeaponsManager.Instance.UnlockedWeapons;
                                        int randomIndex = UnityEngine.Random.Range(1, unlocked.Count);

                                        if(randomIndex != 0)
                                        {
                                            Weapon giveAwayWeapon = WeaponsManager.Instance.GetWeaponByName(weaponName);
                                            Weapon unlockedWeapon = giveAwayWeapon;
                                            if(unlocked.Count > 1)
                                            {
                                                unlockedWeapon = WeaponsManager.Instance.GetWeaponByName(unlocked[randomIndex]);
                                            }

                                            string[] mainCharWeapon = WeaponsManager.Instance.MainCharWeapons;
                                            int exists = System.Array.IndexOf(mainCharWeapon, unlockedWeapon.Name);
                                            // When the substitute is one of the main character's
                                            // weapons, the count is drawn again in 1..count-1. A
                                            // primary substitute redraws once more if the listed
                                            // weapon is primary, or multiplies the count by 20 if
                                            // it is not (3 becomes 60). A non-primary substitute
                                            // gets 1. Other substitutes are dropped, and the
                                            // listed weapon is shown unchanged.
                                            if(exists > -1)
                                            {

                                                giveAwayWeaponCount = UnityEngine.Random.Range(1, giveAwayWeaponCount);
                                                if(giveAwayWeaponCount != 0)
                                                {
                                                    if(unlockedWeapon.IsPrimary)
                                                    {
                                                        if(giveAwayWeapon.IsPrimary)
                                                        {
                                                            giveAwayWeaponCount = UnityEngine.Random.Range(1, giveAwayWeaponCount);
                                                        }
                                                        else
                                                        {
                                                            giveAwayWeaponCount *= 20;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        giveAwayWeaponCount = 1;
                                                    }
                                                    weaponName = unlockedWeapon.Name;
                                                    ui.GenerateGiveAwayWeaponHolder(weaponName, giveAwayWeaponCount, extraTime);
                                                }
                                            }
                                            else
                                            {
                                                ui.GenerateGiveAwayWeaponHolder(weaponName, giveAwayWeaponCount, extraTime);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ui.GenerateGiveAwayWeaponHolder(weaponName, giveAwayWeaponCount, extraTime);
                                }
                            }
                        }
                    }
                    else if(eventID == -3)  // NOP wait for the seconds given;
                    {
                        if(seperated.Length > 1)
                        {
                            // Parsed with the invariant culture so "2.5" means 2.5 seconds in any
                            // locale; it sets the wait that follows this token.
                            waitForSecond = System.Convert.ToSingle(seperated[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    else if(eventID == -4) // Triggering FinalWave
                    {
                        // Switches the music to the break state and tells listeners the final wave
                        // has begun.
                        SoundManager.Instance.PlayState(SoundManager.State.Breaks);
                        
                        if(FinalWave != null)
                        {
                            FinalWave(true);
                        }

                    }
                    else if(eventID == -5)
                    {
                        // Shows a coin pouch only when a WeaponsUI is present.
                        WeaponsUI ui = FindObjectOfType<WeaponsUI>();
                        if(ui != null)
                        {
                            ui.GenerateCoinPouchHolder();
                        }
                    }
                    else
                    {
                        // Giveaway parameters on enemy items apply only while the level is not yet
                        // cleared; otherwise they stay 0.
                        if(!RootUI.cleared)
                        {
                            if(seperated.Length > 1)
                            {
                                giveAwayWeaponId =  int.Parse(seperated[1]);
                            }

                            if(seperated.Length > 2)
                            {
                                giveAwayWeaponCount = int.Parse(seperated[2]);
                            }
                        }

                        // An unknown id returns no template, so GenerateEnemy spawns nothing and
                        // returns null.
                        EnemyCharacter enemy = GetEnemyByID(eventID);
                        GenerateEnemy(enemy, giveAwayWeaponId, giveAwayWeaponCount, extraHealth, version);
                    }

                    if(Generated != null)
                    {
                        // Raised for every item, but true only for ids 0 to 9; control events and
                        // ids of 10 or more send false.
                        bool generate = (eventID >=0 && eventID < 10);
                        Generated(generate);
                    }
                } // for loop
                
                // waiting for this event to be over
                // before starting the next event in the level data
                if(!waitForNextEvent)
                {
					_levelData.RemoveAt(0);
                }

            }
			yield return new WaitForSeconds(waitForSecond);
        }
        // Stays false if the coroutine is stopped before the list is empty.
        allSpawned = true;
    }

    /// <summary>
    /// Clones the template and restores its name, since Instantiate appends "(Clone)". Create runs
    /// before the clone is parented under the enemies transform. A null template returns null and
    /// changes no counter.
    /// </summary>
    public EnemyCharacter GenerateEnemy(EnemyCharacter refrenceEnemy, 
                                        int _giveAwayWeaponId = 0,
                                        int _giveAwayWeaponCount = 0, 
                                        int extraHealth = 0, 
                                        string version = "",
                                        bool positionOverride = false)
    {
        EnemyCharacter enemy = null;
        if(refrenceEnemy != null)
        {
            enemy = Instantiate(refrenceEnemy);
            enemy.gameObject.name = refrenceEnemy.gameObject.name;
            enemy.Create(_giveAwayWeaponId, _giveAwayWeaponCount, extraHealth, version, positionOverride);
            enemy.transform.parent = enemies;
            enemyGenerated++;
            enemyLeft++;
            // Each spawn pushes the draw order up by the running count. From 1000, the first spawn
            // gives 1001 and the second gives 1003.
            sortingOrder += enemyGenerated;
			// Id 10 adds an extra count to generated, left and total, so a -1 wait needs two kills
			// for it.
			if(enemy.Id == 10)
			{
				// two of them so twice is how its handles since ffire vs watergun
				enemyGenerated++;
				enemyLeft++;
                totalEnemy++;
				sortingOrder += enemyGenerated;
			}
            if(enemy.Id == 8 || enemy.Id == 13)
            {
                if(BossGenerated != null)
                {
                    BossGenerated(true);
                }
            }
        }
        return enemy;
    }

    /// <summary>
    /// Destroys every child of the enemies transform and lowers enemyLeft once per child. Destroy
    /// takes effect at the end of the frame, so the loop still sees every child. Returns how many
    /// were removed.
    /// </summary>
    public int RemoveAllEnemy()
    {
        int removedCount = 0;
        foreach(Transform t in enemies)
        {
            enemyLeft--;
            removedCount++;
            Destroy(t.gameObject);
        }

        return removedCount;
    }

    /// <summary>
    /// Gets the name of the enemy by its.
    /// </summary>
    /// <returns>The enemy by name.</returns>
    /// <param name="enemyName">Enemy name.</param>
    /// reference is populuated from ParseData()
    /// data coming from database
    public EnemyCharacter GetEnemyByName(string enemyName)
    {
        // Linear search; the first template whose Name matches wins.
        if(enemyCharacterList == null || enemyCharacterList.Count == 0)
        {
            return null;
        }

        foreach(EnemyCharacter e in enemyCharacterList)
        {
            if(e.Name.Equals(enemyName))
            {
                return e;
            }
        }
        Debug.Log("couldnt found: " + enemyName);
        return null;
    }

    /// <summary>
    /// Like GetEnemyByName but matches on Id and returns null without logging.
    /// </summary>
    public EnemyCharacter GetEnemyByID(int id)
    {
        if(enemyCharacterList == null || enemyCharacterList.Count == 0)
        {
            return null;
        }

        foreach(EnemyCharacter e in enemyCharacterList)
        {
            if(e.Id.Equals(id))
            {
                return e;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the random position of enemy.
    /// </summary>
    /// <returns>The random position.</returns>
    public Vector3 GetRandomPosition(bool fly = false)
    {
        // Flying enemies start at x 11 with y between 0.5 and 1. Ground enemies start at x 8 to
        // 10, with y cycling through pos in order. Example: with localCounter at 2, y is -2, the
        // counter reaches 3 and wraps to 0.
        if(fly)
        {
            return new Vector3(11.0f, UnityEngine.Random.Range(0.5f, 1f), 0f);
        }
        
        float y = pos[localCounter++];
        if(localCounter > 2)
        {
            localCounter = 0;
        }

        return new Vector3(UnityEngine.Random.Range(8f, 10f), y, 0f);
    }

    // removing all event and memory handling
    protected virtual void OnDestroy()
    {
        // Unsubscribes from the static events so they no longer call into a destroyed manager.
        StopCoroutine("GenerateEnemy");
        EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;
        Penguin.PenguinFreezed -= OnPenguineFreez;
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        TutorialHandler.TUTORIAL_START -= OnTutorialStateHandler;
        TutorialHandler.TUTORIAL_END -= OnTutorialStateHandler;
    }
}



/// <summary>
/// Totals for one parsed level: summed health and coins of the listed enemies, a slot count,
/// per-name enemy counts and giveaway counts. A new instance is made on every
/// parseLevelDataFromDataBase call.
/// </summary>
public class LevelStats
{
    double health;
    int coins;
    int _total;

    Dictionary<string, int> others;
    Dictionary<string, int> enemies;

    public LevelStats()
    {
        health = 0;
        coins = 0;
        _total = 0;
        others = new Dictionary<string, int>();
        enemies = new Dictionary<string, int>();
    }


    public int Total
    {
        get
        {
            return _total;
        }
    }
    /// <summary>
    /// The enemy is read without a null check; each call adds its health and coins, raises the
    /// total and bumps its name's count.
    /// </summary>
    public void AddEnemy(IEnemyCharacter enemy)
    {
        health += enemy.Health;
        coins += enemy.Coins;
        _total++;

        if(!enemies.ContainsKey(enemy.Name))
        {
            enemies[enemy.Name] = 1;
        }
        else
        {
            int value = enemies[enemy.Name] + 1;
            enemies[enemy.Name] = value;
        }
    }

    public void AddOtherStats(string key, int value)
    {
        // Overwrites the value, so a second giveaway of the same weapon keeps only the last count.
        others[key] = value;
    }

    public void addEmpty(string s)
    {
        // Only "0" counts as an empty slot in the total.
        if(s.Equals("0"))
        {
            _total++;
        }
    }

    public double Health
    {
        get
        {
            
                return health;
        }
    }

    public int Coins
    {
        get
        {
            return coins;
        }
    }

    public override string ToString()
    {
        string othersText = "\nother data\n";
        string enemiesText = "\nenemies data\n";
        foreach (KeyValuePair<string, int> pair in others)
        {
            othersText += pair.Key + " : " +  pair.Value + "\n";
        }

        foreach (KeyValuePair<string, int> pair in enemies)
        {
            enemiesText += pair.Key + " : " +  pair.Value + "\n";
        }
        // Builds a multi-line debug summary of the totals followed by the per-enemy and other
        // counts.
        return string.Format("LevelEnemyStats:\nHealth={0}, \nCoins={1}{2}{3}\nTotal={4}", Health, Coins, enemiesText, othersText, Total);
    }
}
