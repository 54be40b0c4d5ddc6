/*
 * Runs the splash screen: it looks in persistent storage for a save database under an old name,
 * and if one exists while no current database does, it copies that saved progress into the current
 * database before loading the next scene. The upgrade runs in a coroutine that reads each old
 * table and turns its rows into UPDATE or INSERT statements gathered in one list. It applies them
 * all, deletes the old file, then starts the same LoadGame coroutine used when no upgrade is
 * needed. Update appends animated dots to loadingString, so each status change sets both
 * loadingText and loadingString. shotgunCurrentLevel carries a secondary weapon level from
 * CollectWeaponDataQuery to UpdateTables, so weapon collection must run before the tables are
 * updated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using MiniJSON;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class Splash : MonoBehaviour {

	public string sceneToLoad;
	public Text loadingText;
	public Text debugText;

	//Loading Dot effect variables
	private int counter;
	private float timeAccu = 0;
	public float delay = 0.25f;
	private string loadingString;


	//variables to store data
	private int shotgunCurrentLevel = 1;

	void Awake ()
	{
		
	}

	void Start ()
	{
		Advertisement.Initialize(GameData.Instance.unityAdsId);

        string fileName = null;
		string fileWithPath = null;

		// Takes the first name in GameData.OLD_DATABASE_NAMES that exists as a file; fileWithPath
		// keeps the last path checked, which is that file's path when one is found.
		foreach (string databaseName in GameData.OLD_DATABASE_NAMES)
		{
			fileWithPath = Application.persistentDataPath + "/" + databaseName;
			debugText.text = "looking for file: "+fileWithPath;
			if (File.Exists(fileWithPath))
			{
				fileName = databaseName;
				break;
			}
		}
        
		// If the current database already exists, the old file is ignored, so no upgrade runs and
		// the old file stays in place.
		if (File.Exists(Application.persistentDataPath + "/"+GameData.DATABASE_NAME))
		{
			fileName = null;
		}

	    debugText.text += "\nfound db file: " + fileName;

        if (fileName == null)
		{
			//FILE DOES NOT EXIST OR FILE WAS NOT UPDATED
			loadingText.text = "Loading";
			StartCoroutine(LoadGame());
		}
		else
		{
			// Resets the level to 1, the value UpdateTables treats as nothing to write, until
			// CollectWeaponDataQuery finds a saved level.
			shotgunCurrentLevel = 1;
            loadingText.text = "Upgrading";
			StartCoroutine(UpgradeDatabse(fileName, fileWithPath));
		}

		loadingString = loadingText.text;
	}

	/// <summary>
	/// Makes a value fit inside a single-quoted SQL literal by doubling each quote, so O'Neil
	/// becomes O''Neil; null becomes an empty string, so a null column is written as '' rather than
	/// NULL.
	/// </summary>
	private string SqlValue(object value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		return value.ToString().Replace("'", "''");
	}

	private void UpdateTables(List<string> queries)
	{

		SqliteDatabase database  = new SqliteDatabase(GameData.DATABASE_NAME);
		//execute queries
		foreach(string query in queries)
		{
			Debug.Log(query);
			debugText.text += "\n" + query;
			// The match is case-sensitive and only the statements from
			// CollectUnlockedWeaponDataQuery contain it; they go through ExecuteQuery while every
			// other statement uses ExecuteNonQuery.
			if (query.IndexOf("Insert into") > -1)
			{
				database.ExecuteQuery(query);
			}
			else
			{
				database.ExecuteNonQuery(query);
			}
		}

		// When a level other than 1 was read, it is written into the current_level of
		// secondary_weapon inside the extra JSON; each rewritten JSON is saved to the row whose id
		// is 1.
		if (shotgunCurrentLevel != 1)
		{
			string table 	= "Weapons";
			string sql		= "select * from " + table;
			DataTable dtWeapons = database.ExecuteQuery(sql);
			List<DataRow> rows	= dtWeapons.Rows;
			foreach(DataRow row in rows)
			{
				if (row["extra"] != null)
				{
					Dictionary<string, object> extra =(Dictionary<string, object>) Json.Deserialize(row["extra"].ToString());
					if (extra.ContainsKey("secondary_weapon") && extra["secondary_weapon"] != null )
					{
						int currentLevel = 0;
						Dictionary<string, object> secondaryWeapon =(Dictionary<string, object>)extra["secondary_weapon"];
						if (secondaryWeapon != null && secondaryWeapon.ContainsKey("current_level")  )
						{
							currentLevel = shotgunCurrentLevel;
							secondaryWeapon["current_level"] = currentLevel.ToString();
							string modifiedExtra = Json.Serialize(extra);
							sql = "update " + table + " set extra = '"+SqlValue(modifiedExtra)+"' where id = '1'";
							database.ExecuteNonQuery(sql);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the old database in a fixed order with a 0.2 second pause after each stage; the status
	/// text set after each stage names the data just collected.
	/// </summary>
	private IEnumerator UpgradeDatabse(string fileName, string fileWithPath)
	{
		//fetch data values from saved database
		SqliteDatabase database = new SqliteDatabase(fileName);

		yield return new WaitForEndOfFrame();

		//contains actual queries which needs to be executed
		List<string> queries = new List<string>();
		yield return new WaitForEndOfFrame();

		queries.AddRange(CollectUnlockedWeaponDataQuery(database));
		loadingText.text = "Collecting Unlocked Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect game settings
		queries.AddRange(CollectGameDataQuery(database));
		loadingText.text = "Collecting Game Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect player data
		queries.AddRange(CollectPlayerDataQuery(database));
		loadingText.text = "Collecting Player Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect bonus default data
		queries.AddRange(CollectBonusDataQuery(database));
		loadingText.text = "Collecting Bonus Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect npc data
		queries.AddRange(CollectNPCDataQuery(database));
		loadingText.text = "Collecting NPC Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect weapon data
		queries.AddRange(CollectWeaponDataQuery(database));
		loadingText.text = "Collecting Weapon Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect tutorial data
		queries.AddRange(CollectTutorialDataQuery(database));
		loadingText.text = "Collecting Tutorial Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(0.2f);

		//collect node data
		queries.AddRange(CollectNodeDataQuery(database));
		loadingText.text = "Collecting Node Data";
		loadingString = loadingText.text;

		yield return new WaitForSeconds(0.2f);

		// Statements run only after every table has been read, and the old file is deleted right
		// after them, so an exception before this point leaves the old file in place.
		UpdateTables(queries);
		//Delete old file
		File.Delete(fileWithPath);

		loadingText.text = "Upgrading Game Data";
		loadingString = loadingText.text;
		yield return new WaitForSeconds(1f);

		Debug.Log("dbUpdateDone: " + ", GameData.Instance.IsDatabaseUpgraded: ");
        loadingText.text = "Loading";
        loadingString = loadingText.text;
        // Loading is chained from here, because Start only starts LoadGame itself when no upgrade
        // runs.
        StartCoroutine(LoadGame());
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Builds one UPDATE that sets every column from the first row of the old table; it has no
	/// WHERE clause, so it applies to all rows of the current table, and an empty old table throws
	/// at rows[0].
	/// </summary>
	private List<string> CollectGameDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		//collect game settings
		string table 	= "GameSettings";
		string sql		= "select * from " + table;
		DataTable dtGameSettings = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtGameSettings.Rows;
		List<string>columns		 = dtGameSettings.Columns;
		DataRow row				 = rows[0];
		string modifiedSql 		 = "UPDATE "+table+" SET ";
		foreach(string column in columns)
		{
			modifiedSql = modifiedSql + column +" = '"+SqlValue(row[column])+"',";
		}
		// Example: columns a and b holding 1 and x give UPDATE GameSettings SET a = '1',b = 'x'
		// once the trailing comma is trimmed.
		modifiedSql = modifiedSql.TrimEnd(',');
		queries.Add(modifiedSql);
		return queries;
	}

	private List<string> CollectPlayerDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		//collect player data
		string table 	= "Player";
		string sql		= "select * from " + table;
		DataTable dtPlayer = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtPlayer.Rows;
		List<string>columns		 = dtPlayer.Columns;
		DataRow row				 = rows[0];
		string modifiedSql 		 = "UPDATE "+table+" SET ";
		int index = 0;
		foreach(string column in columns)
		{
			// Only columns from the fourth onward (index 3 and up) are copied; the first three
			// keep the values already in the current Player table.
			if (index > 2)
			{
				modifiedSql = modifiedSql + column +" = '"+SqlValue(row[column])+"',";
			}
			index++;
		}
		modifiedSql = modifiedSql.TrimEnd(',');
		queries.Add(modifiedSql);
		return queries;
	}

	private List<string> CollectBonusDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		//collect bonus data
		string table 	= "BonusData";
		string sql		= "select * from " + table;
		DataTable dtBonusData = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtBonusData.Rows;
		List<string>columns		 = dtBonusData.Columns;
		DataRow row				 = rows[0];
		string modifiedSql 		 = "UPDATE "+table+" SET ";
		int index 				 = 0;
		foreach(string column in columns)
		{
			// Only the first three columns (index 0 to 2) are copied; any later columns keep their
			// current values.
			if (index < 3)
			{
				modifiedSql = modifiedSql + column +" = '"+SqlValue(row[column])+"',";
			}
			index++;
		}
		modifiedSql = modifiedSql.TrimEnd(',');
		queries.Add(modifiedSql);
		return queries;
	}

	private List<string> CollectWeaponDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		//collect weapon data
		string table 	= "Weapons";
		string sql		= "select * from " + table;
		DataTable dtWeapons = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtWeapons.Rows;
		foreach(DataRow row in rows)
		{
			// Builds one UPDATE per weapon row that copies currentLevel and counts and is keyed by
			// id.
			string modifiedSql 		 = "UPDATE "+table+" SET currentLevel = '"+SqlValue(row["currentLevel"])+"' , counts = '"+SqlValue(row["counts"])+"' where id='"+SqlValue(row["id"])+"'";
			if (row["extra"] != null)
			{
				Dictionary<string, object> extra =(Dictionary<string, object>) Json.Deserialize(row["extra"].ToString());
				if (extra.ContainsKey("secondary_weapon") && extra["secondary_weapon"] != null )
				{
					int currentLevel = 0;
					Dictionary<string, object> secondaryWeapon =(Dictionary<string, object>)extra["secondary_weapon"];
					if (secondaryWeapon != null && secondaryWeapon.ContainsKey("current_level")  )
					{
						// Stores the secondary weapon level for UpdateTables; if several rows have
						// one, the last row read wins.
						currentLevel = Convert.ToInt32(secondaryWeapon["current_level"]);
						shotgunCurrentLevel = currentLevel;
					}
				}
			}

			queries.Add(modifiedSql);
		}
		return queries;
	}

	private List<string> CollectUnlockedWeaponDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		string table 	= "Unlocked_Weapon";
		string sql		= "select * from " + table;
		DataTable dtUnlockedWeapons = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtUnlockedWeapons.Rows;
		int index				 = 0;
		foreach(DataRow row in rows)
		{
			// Each row after the first becomes an INSERT of its id and name, which UpdateTables
			// runs through ExecuteQuery.
			if (index > 0)
			{
				//skip the very 1st WeaponsList entry
				sql				 = "Insert into " + table +" VALUES ";
				string data		 = "('"+SqlValue(row["id"])+"','"+SqlValue(row["name"])+"')"; 
				sql += data;
				queries.Add(sql);
			}
			index++;
		}

		return queries;
	}

	private List<string> CollectTutorialDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		string table 	= "Tutorial";
		string sql		= "select * from " + table;
		DataTable dtTutorial = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtTutorial.Rows;
		foreach(DataRow row in rows)
		{
			// Copies only the completed flag, matching rows by step.
			string modifiedSql 		 = "UPDATE "+table+" SET completed = '"+SqlValue(row["completed"])+"' where step='"+SqlValue(row["step"])+"'";
			queries.Add(modifiedSql);
		}

		return queries;
	}

	private List<string> CollectNPCDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		string table 	= "Npc";
		string sql		= "select * from " + table;
		DataTable dtNpc	 = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtNpc.Rows;
		foreach(DataRow row in rows)
		{
			// Copies level, unlocked and equipped for each NPC, matching by id.
			string modifiedSql 		 = "UPDATE "+table+" SET level = '"+SqlValue(row["level"])+"' , unlocked = '"+SqlValue(row["unlocked"])+"' , equipped = '"+SqlValue(row["equipped"])+"' where id='"+SqlValue(row["id"])+"'";
			queries.Add(modifiedSql);
		}

		return queries;
	}

	private List<string> CollectNodeDataQuery(SqliteDatabase database)
	{
		List<string> queries = new List<string>();

		string table 	= "Node";
		string sql		= "select * from " + table;
		DataTable dtNode	 = database.ExecuteQuery(sql);
		List<DataRow> rows		 = dtNode.Rows;
		foreach(DataRow row in rows)
		{
			// Copies locked, playCount, starRating and cleared for each node, matching by id.
			string modifiedSql 		 = "UPDATE "+table+" SET locked = '"+SqlValue(row["locked"])+"' , playCount = '"+SqlValue(row["playCount"])+"' , starRating = '"+SqlValue(row["starRating"])+"' , cleared = '"+SqlValue(row["cleared"])+"' where id='"+SqlValue(row["id"])+"'";
			queries.Add(modifiedSql);
		}

		return queries;
	}

	void Update()
	{
		timeAccu += Time.deltaTime;

		if (timeAccu >= delay)
		{
			// Every delay seconds, the counter % 4 result adds zero to three dots; for example,
			// counter 6 shows "Loading..".
			loadingText.text = loadingString.PadRight(loadingString.Length +counter % 4, '.');
			counter++;
			timeAccu = 0;
		}
	}

	private IEnumerator LoadGame() 
	{
		Debug.Log("loading scene");
		// Sends a Splash analytics event carrying coins and the app version, then waits one second
		// before loading.
		var eventName = "Splash";
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("coins", GameData.Instance.Coins);
		eventParams.Add("version", Application.version);
		Analytics.CustomEvent(eventName, eventParams);
		yield return new WaitForSeconds(1f);

		AsyncOperation async 		= SceneManager.LoadSceneAsync(sceneToLoad);

		// Yields one frame at a time until the asynchronous load of sceneToLoad reports done.
		while (!async.isDone)
		{
			yield return null;
		}
	}
}
