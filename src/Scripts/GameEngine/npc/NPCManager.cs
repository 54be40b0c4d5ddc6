/*
 * Keeps one persistent manager of NPC templates. Child NPCCharacter objects are collected and
 * deactivated as templates. ParseData fills them from the Npc table and records which are
 * unlocked, and Generate clones a template into the scene's npcHolder and calls Create on the
 * clone. Lookups go by GameObject name, which also keys the unlocked list used by the HUD cards.
 */
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using System;
using System.Linq;
using MiniJSON;

using UnityEngine.SceneManagement;

public class NPCManager : MonoBehaviour
{
    [SerializeField] private List<NPCCharacter> _npcCharacterList;
    [SerializeField] private List<string> unlockedNpcList;
    [SerializeField] private Transform npcHolder;

    private static NPCManager _instance;
    public bool Available { get; private set; }
    protected NPCManager() { }

    public static NPCManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// A later duplicate destroys its own GameObject. The first instance survives scene loads and
    /// listens for them so it can find the holder.
    /// </summary>
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            SceneManager.sceneLoaded += OnSceneLoadHandler;

            _instance = this;
            DontDestroyOnLoad(this);
        }
    }

    private void OnSceneLoadHandler(Scene scene, LoadSceneMode loadedSceneMode)
    {
        // Resources.FindObjectsOfTypeAll includes inactive objects, so a disabled holder is still
        // found. If no object is named npcHolder, tempObj is null and the next line throws.
        if (npcHolder == null && scene.name == "game")
        {
            GameObject tempObj = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name.Equals("npcHolder"));
            npcHolder = tempObj.transform;
        }
    }
    /// <summary>
    /// Templates are gathered from children only on the first call, and hidden so they never act as
    /// live NPCs. Every call rebuilds the unlocked list and the Available flag from all Npc rows.
    /// Rows with no matching template are skipped, and the int and bool parses throw on malformed
    /// columns.
    /// </summary>
    public void ParseData( int levelId = 1)
    {
        Available = false;
        unlockedNpcList = new List<string>();

        if (_npcCharacterList == null)
        {
            _npcCharacterList = new List<NPCCharacter>();
        }
        if (_npcCharacterList.Count == 0)
        {
            foreach (Transform child in transform)
            {
                if (child.GetComponent<NPCCharacter>() != null)
                {
                    _npcCharacterList.Add(child.GetComponent<NPCCharacter>());
                    child.gameObject.SetActive(false);
                }
            }
        }

        string query = "select * from Npc";

        DataTable dataTable = GameData.Instance.Database.ExecuteQuery(query);

        List<DataRow> rows = dataTable.Rows;
        foreach (DataRow row in rows)
        {            
            string npc = row["name"].ToString();
            INPCCharacter npcCharacter = GetNpcCharacterByName(npc);
            if (npcCharacter != null)
            {
                npcCharacter.Initialize(  
                    int.Parse(row["id"].ToString()),
                    npc,
                    row["subTitle"].ToString(),
                    int.Parse(row["level"].ToString()),
                    Convert.ToBoolean(row["unlocked"].ToString()),
                    Convert.ToBoolean(row["equipped"].ToString()),
                    int.Parse(row["cost"].ToString()),
                    int.Parse(row["buy_cost"].ToString()),
                    row["data"].ToString()
                    );
                if (npcCharacter.Unlocked)
                {
                    unlockedNpcList.Add(npc);
                    Available = true;
                }

            }
        }
    }

    /// <summary>
    /// The clone's name is reset to the template's, because Instantiate appends (Clone) and later
    /// name lookups and analytics use it. npcHolder must already have been found.
    /// </summary>
    public void Generate(string npcName)
    {
        NPCCharacter npc = GetNpcCharacterByName(npcName);
        if (npc != null)
        {
            NPCCharacter npcInstance = Instantiate(npc);
            npcInstance.gameObject.name = npc.name;
            npcInstance.transform.parent = npcHolder;
            npcInstance.Create();
        }
    }

    /// <summary>
    /// Linear search by GameObject name. It returns null on an empty list or when nothing matches;
    /// only the no-match case is logged.
    /// </summary>
    public NPCCharacter GetNpcCharacterByName(string npcName)
    {
        if (_npcCharacterList == null || _npcCharacterList.Count == 0)
        {
            return null;
        }

        foreach (NPCCharacter npc in _npcCharacterList)
        {
            if (npc.name.Equals(npcName))
            {
                return npc;
            }
        }

        print("couldnt found: " + npcName);

        return null;
    }

    public bool isUnlocked(string npcName)
    {
        if (unlockedNpcList != null && unlockedNpcList.Count > 0)
        {
            return unlockedNpcList.Contains(npcName);
        }
        return false;
    }

    /// <summary>
    /// Returns true only for a name not yet unlocked. Concatenating true writes 'True', which
    /// Convert.ToBoolean accepts when ParseData reads it back.
    /// </summary>
    public bool UnlockNPC(string npcName,bool fromShop = false)
    {
        ConsoleApp.Log("------ " + npcName + "is unlocked: " + isUnlocked(npcName));
        if (!isUnlocked(npcName))
        {
            //update database
            SqliteDatabase _database = new SqliteDatabase(GameData.DATABASE_NAME);
            var query = "UPDATE Npc Set unlocked = '" + true + "' where name = '" + (npcName ?? string.Empty).Replace("'", "''") + "'";
            _database.ExecuteQuery(query);
            unlockedNpcList.Add(npcName);
            CardFoundHandler.Instance.ShowAnimation(npcName,fromShop);
            return true;
        }
        return false;
    }

    public List<string> UnlockedNpcList
    {
        get { return unlockedNpcList; }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the child enumeration stays intact while
    /// each child is marked for destruction.
    /// </summary>
    public void RemoveAllNPC()
    {
        if (npcHolder != null)
        {
            foreach (Transform child in npcHolder)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public List<NPCCharacter> AllNpcCharacters
    {
        get { return _npcCharacterList; }
    }
}
