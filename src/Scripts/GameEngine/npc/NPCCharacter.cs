/*
 * Drives a single allied NPC during play. It holds per-level stats parsed from a JSON string,
 * walks right across the field, stops to attack enemies it touches, and takes damage until it dies
 * and destroys itself. NPCManager calls Initialize on a template with a database row, clones it
 * and calls Create on the clone, which subscribes to pause and enemy events and starts the appear
 * or walk animation. Trigger callbacks keep a list of touching enemies, and each completed attack
 * loop raises the static Hit event once per enemy in that list. Enemy attacks arrive through
 * EnemyAttackNPC and are filtered to this instance. RemoveEvent must run before destruction to
 * drop the static subscriptions.
 */
using System.Collections.Generic;
using DragonBones;
using DG.Tweening;
using System;
using UnityEngine;
using System.Linq;
using MiniJSON;

/// <summary>
/// Carries the character concerned; it is the type of the static Killed event.
/// </summary>
public delegate void NPCCharacterEvent(INPCCharacter npcChar);
/// <summary>
/// Carries the enemy being struck and the NPC striking it; it is the type of the static Hit event.
/// </summary>
public delegate void NPCCharacterEvents(IEnemyCharacter enemyChar, INPCCharacter npcChar);

public class NPCCharacter : MonoBehaviour, INPCCharacter
{
    /// <summary>
    /// Static, so one subscriber list serves every NPC instance. It is raised once per touching
    /// enemy each time an attack loop completes.
    /// </summary>
    public static event NPCCharacterEvents Hit;
    /// <summary>
    /// Raised at most once per NPC, guarded by the killed flag, just before the death animation
    /// starts.
    /// </summary>
    public static event NPCCharacterEvent Killed;

    [Header("Core Features")]
    [SerializeField] protected int _id;
    protected int _cost;
    protected int _buy_cost;
    protected int _level;
    [SerializeField] protected string _name;
    [SerializeField] protected string _subTitle;
    [SerializeField] protected string _description;
    /// <summary>
    /// Raw JSON with one object per level under keys such as level_1. Each object may hold health,
    /// damage, speed, interval, cost and description.
    /// </summary>
    [SerializeField] protected string _dataJSON;

    [SerializeField] protected float maxHealth;
    [SerializeField] protected float health;
    [SerializeField] protected float speed;
    [SerializeField] protected float interval;
    [SerializeField] protected float _damage;
    [SerializeField] protected string walk = "Walk";
    [SerializeField] protected string attack = "Attack";
    [SerializeField] protected string death = "Death";

    /// <summary>
    /// Fraction of the health bar shown as damage taken. Create sets it to 0, and each hit adds
    /// damage divided by maxHealth, capped at 1.
    /// </summary>
    [SerializeField] protected float currentHealthScale;
    [SerializeField] protected float percent;

    [SerializeField] protected bool _unlocked;
    [SerializeField] protected bool _equipped;
    [SerializeField] protected bool canMove;
    [SerializeField] protected bool paused;
    [SerializeField] protected bool freez;
    [SerializeField] protected bool once;

    [Header("Character related changes")]
    [SerializeField] protected Animation animator;
    [SerializeField] protected UnityArmatureComponent _armatureComponent;
    [SerializeField] protected GameObject closestObject;
    [SerializeField]
    protected string appear;
    [SerializeField] protected string origionalSortingLayerName;

    protected Transform healthBar;
    protected Collider2D charCollider;
    protected List<IEnemyCharacter> enemyColliders;

    /// <summary>
    /// Sorting order shared by the armature and the Base sprite; the health UI sprite is drawn at
    /// this value plus one.
    /// </summary>
    [SerializeField] protected int origionalSortingOrderDepth;
    /// <summary>
    /// Parsed form of _dataJSON. Initialize fills it, or the level-based getters parse it on first
    /// use.
    /// </summary>
    [SerializeField] private Dictionary<string, object> _data;

    /// <summary>
    /// Set on the first fatal hit so the kill branch runs only once, even if more attacks land
    /// before the death animation ends.
    /// </summary>
    private bool killed;



    [Header("Sound")]
    [SerializeField] protected AudioClip bornSound;
    [Header("Sound")]
    [SerializeField] protected AudioClip attackSound;
    [Header("Sound")]
    [SerializeField] protected AudioClip deathSound;

    public int Id
    {
        get { return _id; }
    }

    public string Name
    {
        get { return _name; }
    }

    public string SubTitle
    {
        get { return _subTitle; }
    }

    /// <summary>
    /// Looks up the entry for the current level, for example level_2 when _level is 2, and replaces
    /// the cached text if that entry has a description; otherwise the last stored value is
    /// returned. If _dataJSON does not parse into an object, _data stays null and ContainsKey
    /// throws. The Speed, Interval, Damage and BuyCost getters follow the same lookup pattern.
    /// </summary>
    public string Description
    {
        get
        {
            string key = "level_" + _level;
            if (_data == null)
            {
                _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;
            }

            if (_data.ContainsKey(key) && _data[key] != null)
            {
                Dictionary<string, object> obj = (Dictionary<string, object>)_data[key];
                if (obj.ContainsKey("description") && obj["description"] != null)
                {
                    _description = obj["description"].ToString();
                }
            }
            return _description;
        }
    }

    /// <summary>
    /// Setting the level also writes it to the Npc row matching this name, doubling any single
    /// quote in the name so it stays inside the SQL literal. No stats are reloaded here; the
    /// getters read the new level's entry on their next call.
    /// </summary>
    public int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            string query = "update Npc set level = " + _level + " where name = '" + (_name ?? string.Empty).Replace("'", "''") + "'";
            GameData.Instance.Database.ExecuteNonQuery(query);
        }
    }

    public float Health
    {
        get
        {
            string key = "level_" + _level;
            if (_data == null)
            {
                _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;
            }

            if (_data.ContainsKey(key) && _data[key] != null)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)_data[key];
                if (data.ContainsKey("health") && data["health"] != null)
                {
                    health = (float)Convert.ToDouble(data["health"].ToString());
                }
            }
            return health;
        }
    }

    public float Speed
    {
        get
        {
            string key = "level_" + _level;
            if (_data == null)
            {
                _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;
            }

            if (_data.ContainsKey(key) && _data[key] != null)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)_data[key];
                if (data.ContainsKey("speed") && data["speed"] != null)
                {
                    speed = (float)Convert.ToDouble(data["speed"].ToString());
                }
            }
            return speed;
        }
    }

    public float Interval
    {
        get
        {
            string key = "level_" + _level;
            if (_data == null)
            {
                _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;
            }

            if (_data.ContainsKey(key) && _data[key] != null)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)_data[key];
                if (data.ContainsKey("interval") && data["interval"] != null)
                {
                    interval = (float)Convert.ToDouble(data["interval"].ToString());
                }
            }
            return interval;
        }
    }

    public float Damage
    {
        get
        {
            string key = "level_" + _level;
            if (_data == null)
            {
                _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;
            }

            if (_data.ContainsKey(key) && _data[key] != null)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)_data[key];
                if (data.ContainsKey("damage") && data["damage"] != null)
                {
                    _damage = (float)Convert.ToDouble(data["damage"].ToString());
                }
            }
            return _damage;
        }
    }

    public bool Unlocked
    {
        get { return _unlocked; }
        set { _unlocked = value; }
    }

    public bool Equipped
    {
        get { return _equipped; }
        set { _equipped = value; }
    }

    public int Cost
    {
        get { return _cost; }
    }

    /// <summary>
    /// Only an unlocked character reads cost from its level entry, and int.Parse throws if that
    /// value is not an integer string. A locked character returns the buy_cost passed to
    /// Initialize.
    /// </summary>
    public int BuyCost
    {
        get
        {
            if (_unlocked)
            {
                string key = "level_" + _level;
                if (_data == null)
                {
                    _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;
                }

                if (_data.ContainsKey(key) && _data[key] != null)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)_data[key];
                    if (data.ContainsKey("cost") && data["cost"] != null)
                    {
                        _buy_cost = int.Parse(data["cost"].ToString());
                    }
                }
            }
            return _buy_cost;
        }
    }

    public bool Once
    {
        get { return once; }
    }

    public Dictionary<string, object> Data
    {
        get { return _data; }
    }

     /// <summary>
     /// Falls back to the first armature found among the children when none is assigned, since
     /// Create and ChangeSortingDepth dereference it.
     /// </summary>
     private void Awake()
    {
        if (_armatureComponent == null)
        {
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        }
    }

    /// <summary>
    /// Must run after Initialize, on an active clone. Health must already be positive, because
    /// PlayState plays nothing otherwise. Each call adds fresh event subscriptions that only
    /// RemoveEvent takes away.
    /// </summary>
    public virtual void Create()
    {
        gameObject.SetActive(true);
        // Spawns at x = -2 with a small random vertical spread between -1 and -1.25.
        transform.position = new Vector2(-2f, UnityEngine.Random.Range(-1f, -1.25f));
      
        // The DragonBones animation controller is only taken here, so animator is null before
        // Create; PlayState, Attack and the pause handlers check for that.
        animator = _armatureComponent.armature.animation;
        // Loop completion drives the state changes in AnimationEventHandler: appear leads to walk,
        // attack leads to damage dispatch, and death leads to removal.
        _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
       
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        EnemyCharacter.EnemyAttackNPC += OnEnemyAttackHandler;
        EnemyCharacter.Enemykilled += OnEnemyKilledHandler;

        healthBar = transform.Find("Base/Scaler");
        // A scale of 0 shows no damage. The zero-length tween applies it at once.
        currentHealthScale = 0f;

        healthBar.DOScaleX(currentHealthScale, 0f);

        charCollider = GetComponent<Collider2D>();
        // Without an appear animation the NPC starts walking at once; otherwise it stays put until
        // the appear loop completes.
        if (string.IsNullOrEmpty(appear))
        {
            canMove = true;
            PlayState(walk);
        }
        else
        {
            canMove = false;
            PlayState(appear);
            if (bornSound != null)
            {
                SFXManager.Instance.PlaySound(bornSound);
            }
        }
        origionalSortingLayerName = _armatureComponent.sortingLayerName;
        // Each spawn takes the next slot of a shared counter stepped by 5. For example, counter 0
        // gives order 7000 and the next NPC gets 7005, so later NPCs draw in front and this NPC's
        // +1 health UI stays below the next NPC.
        origionalSortingOrderDepth = 7000 + EnemyManager.Instance.sortingOrderNPC;
        EnemyManager.Instance.sortingOrderNPC += 5;
        ChangeSortingDepth(origionalSortingLayerName);
        // Reports the spawn to Unity Analytics with the NPC name and id, player level, selected
        // level, coins and app version.
        string eventName = "NPC_Used";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();

        //add parameters
        eventValues.Add("npc_name", name);
        eventValues.Add("id", _id);
        eventValues.Add("level", GameData.Instance.UserLevel);
        eventValues.Add("current_level", RootUI.selectedLevel);
        eventValues.Add("coins", GameData.Instance.Coins);
        eventValues.Add("version", Application.version);

        //raise event
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventValues);
        killed = false;
    }

    /// <summary>
    /// Gives the armature and the Base sprite the same layer and order, and the health bar's UI
    /// sprite order + 1 so it draws over the base. The Base and Base/Scaler/UI children must exist.
    /// </summary>
    private void ChangeSortingDepth(string sortingLayerName)
    {
        _armatureComponent.sortingOrder = origionalSortingOrderDepth;
        _armatureComponent.sortingLayerName = sortingLayerName;

        transform.Find("Base").GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
        transform.Find("Base").GetComponent<SpriteRenderer>().sortingOrder = origionalSortingOrderDepth;

        transform.Find("Base/Scaler/UI").GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
        transform.Find("Base/Scaler/UI").GetComponent<SpriteRenderer>().sortingOrder = origionalSortingOrderDepth + 1;
    }

    /// <summary>
    /// Every NPC receives every enemy attack, so the Equals check keeps only hits aimed at this
    /// instance.
    /// </summary>
    protected virtual void OnEnemyAttackHandler(IEnemyCharacter enemy, INPCCharacter npc)
    {
        if (Equals(npc))
        {
            // Damage is converted to a bar fraction. For example, maxHealth 200 and enemy damage
            // 50 add 0.25 to the scale and leave 150 health; the scale stops at 1.
            percent = (float)enemy.Damage / maxHealth;
            health -= (float)enemy.Damage;
            currentHealthScale += percent;
            if (currentHealthScale >= 1.0f)
            {
                currentHealthScale = 1.0f;
            }

           healthBar.DOScaleX(currentHealthScale, .25f);
            if (health <= 0 && !killed)
            {
                killed = true;
                // Hiding Base removes the health bar at once. Disabling the collider stops further
                // triggers. Death is played once through animator directly, because PlayState
                // refuses to play when health is not positive.
                transform.Find("Base").gameObject.SetActive(false);
                if (Killed != null)
                {
                    Killed(this);
                }
                // Only the enemy subscriptions are dropped here. The pause handlers and the
                // animation listener stay until the death loop completes and RemoveObject calls
                // RemoveEvent.
                EnemyCharacter.EnemyAttackNPC -= OnEnemyAttackHandler;
                EnemyCharacter.Enemykilled -= OnEnemyKilledHandler;

                canMove = false;
                charCollider.enabled = false;
                animator.Play(death, 1);
                if (deathSound != null)
                {
                    SFXManager.Instance.PlaySound(deathSound);
                }
            }
        }
    }

    /// <summary>
    /// State names are compared with the configured appear, attack and death strings, so those must
    /// match the armature's animation names.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == appear)
                {
                    canMove = true;
                    PlayState(walk);
                }
                else if (eventObject.animationState.name == attack)
                {
                    // Damage is dealt when each attack swing finishes: publishEvent either resumes
                    // walking or hits the touching enemies and swings again.
                    publishEvent(this);
                }
                if (eventObject.animationState.name == death)
                {
                    RemoveObject();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only objects tagged enemy that carry an IEnemyCharacter count. Contact stops movement and
    /// loops the attack animation; damage itself waits for loop completion.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("enemy") && other.GetComponent<IEnemyCharacter>() != null)
        {
            UnityEngine.Debug.Log("OnTriggerEnter2D: " + other.gameObject.name + ", name: " + name);
            if (enemyColliders == null)
            {
                enemyColliders = new List<IEnemyCharacter>();
            }
            enemyColliders.Add(other.GetComponent<IEnemyCharacter>());
            canMove = false;
            PlayState(attack);
            if (attackSound != null)
            {
                SFXManager.Instance.PlaySound(attackSound);
            }
        }
    }

    /// <summary>
    /// The empty-list check sits outside the tag test, so any exit resumes walking once no enemies
    /// remain. The collider check keeps a dead NPC from switching back to walk. If nothing ever
    /// entered, the list is null and nothing happens.
    /// </summary>
    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("enemy"))
        {
            UnityEngine.Debug.Log("OnTriggerExit2D: " + other.gameObject.name + ", name: " + name);
            IEnemyCharacter enemyChar = other.GetComponent<IEnemyCharacter>();
            if (enemyColliders != null && enemyColliders.Contains(enemyChar))
            {
                enemyColliders.Remove(enemyChar);
            }
        }

        if (enemyColliders != null && enemyColliders.Count == 0)
        {
            canMove = true;
            if (charCollider.enabled)
                PlayState(walk);
        }
    }

    /// <summary>
    /// A killed enemy is taken out of the contact list here. The next attack completion then sees
    /// fewer targets, or an empty list and resumes walking.
    /// </summary>
    private void OnEnemyKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 position)
    {
        if (enemyColliders != null && enemyColliders.Contains(enemy))
        {
            enemyColliders.Remove(enemy);
        }
    }

    /// <summary>
    /// Called on each attack loop completion. With no enemies left and health above zero it resumes
    /// walking; otherwise it dispatches damage and plays one more single attack.
    /// </summary>
    protected virtual void publishEvent(INPCCharacter npcChar)
    {
        if (enemyColliders == null || enemyColliders.Count == 0)
        {
            if (health > 0)
            {
                canMove = true;
                animator.Play(walk);
            }
        }
        else
        {
            DisptachToEnemy(npcChar);
            StopAndAttack();
        }
    }

    protected virtual void StopAndAttack()
    {
        canMove = false;
        Attack();
    }

    protected virtual void Attack()
    {
        if (animator != null && health > 0)
        {
            animator.Play(attack, 1);
            if (attackSound != null)
            {
                SFXManager.Instance.PlaySound(attackSound);
            }
        }
    }

    /// <summary>
    /// Raises Hit once for each enemy in the contact list, each time paired with this NPC.
    /// </summary>
    protected virtual void DisptachToEnemy(INPCCharacter npcChar)
    {
        for (int i = 0; i < enemyColliders.Count; i++)
        {
            if (Hit != null)
            {
                Hit(enemyColliders[i], npcChar);
            }
        }
    }
    /// <summary>
    /// Moves only while allowed and not paused: toward closestObject if it is set, otherwise right
    /// at speed units per second. Reaching x = 8.5 removes the NPC.
    /// </summary>
    protected virtual void Update()
    {
        if (!canMove || paused)
        {
            return;
        }

        if (closestObject != null)
        {
            transform.position = Vector2.MoveTowards(transform.position, closestObject.transform.position, speed * Time.deltaTime);


        }
        else
        {
            transform.position = new Vector2(transform.position.x + speed * Time.deltaTime, transform.position.y);
        }


        if (transform.position.x >= 8.5f)
        {
            RemoveObject();
        }
    }

    /// <summary>
    /// loop is passed to DragonBones as the play count, and the default -1 is used for walk, appear
    /// and the first attack. Nothing plays while animator is null or health is not positive.
    /// </summary>
    protected virtual void PlayState(string stateName, int loop = -1)
    {
        if (animator != null && health > 0)
        {
            animator.Play(stateName, loop);
        }
    }

    /// <summary>
    /// Undoes every subscription made in Create. Removing a handler that is already gone does
    /// nothing in C#, which covers the death path that dropped the enemy handlers earlier.
    /// </summary>
    protected virtual void RemoveEvent()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        EnemyCharacter.EnemyAttackNPC -= OnEnemyAttackHandler;
        EnemyCharacter.Enemykilled -= OnEnemyKilledHandler;
        _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
    }

    /// <summary>
    /// Reached when the death animation finishes or when the NPC walks past x = 8.5. The collider
    /// is disabled first so no triggers fire before Unity's deferred Destroy takes effect.
    /// </summary>
    protected virtual void RemoveObject()
    {
        charCollider.enabled = false;
        RemoveEvent();
        Destroy(gameObject);
    }

    /// <summary>
    /// Stores a database row and parses its JSON, then copies the current level's entry into the
    /// stat fields, with health starting equal to maxHealth. Missing keys leave the inspector
    /// values unchanged, and a missing level entry only logs. The level's cost replaces buy_cost
    /// only when the character is unlocked.
    /// </summary>
    public void Initialize(int id, string npcName, string subTitle, int level, bool unlocked, bool equipped, int cost, int buy_cost, string data)
    {
        _id = id;
        _name = npcName;
        _subTitle = subTitle;
        _level = level;
        _unlocked = unlocked;
        _equipped = equipped;
        _cost = cost;
        _buy_cost = buy_cost;
        _dataJSON = data;

        _data = Json.Deserialize(_dataJSON) as Dictionary<string, object>;

        string key = "level_" + _level;
        if (_data.ContainsKey(key) && _data[key] != null)
        {
            Dictionary<string, object> obj = (Dictionary<string, object>)_data[key];
            if (obj.ContainsKey("health") && obj["health"] != null)
            {
                health = maxHealth = (float)Convert.ToDouble(obj["health"]);
            }

            if (obj.ContainsKey("damage") && obj["damage"] != null)
            {
                _damage = (float)Convert.ToDouble(obj["damage"]);
            }

            if (obj.ContainsKey("speed") && obj["speed"] != null)
            {
                speed = (float)Convert.ToDouble(obj["speed"]);
            }
            if (obj.ContainsKey("cost") && obj["cost"] != null && _unlocked)
            {
                _buy_cost = int.Parse(obj["cost"].ToString());
            }

            if (obj.ContainsKey("description") && obj["description"] != null)
            {
                _description = obj["description"].ToString();
            }

            if (obj.ContainsKey("interval") && obj["interval"] != null)
            {
                interval = (float)Convert.ToDouble(obj["interval"]);
            }
        }
        else
        {
            print("data not found for " + name + ", : " + key);
        }
    }

    /// <summary>
    /// Pause freezes movement through the paused flag and stops the armature with a zero time
    /// scale; unpause restores the flag and scale 1.
    /// </summary>
    private void OnGamePausedHandler()
    {
        paused = true;
        if (animator != null)
        {
            animator.timeScale = 0;
        }
    }
    private void OnGameUnPausedHandler()
    {
        paused = false;
        if (animator != null)
        {
            animator.timeScale = 1;
        }
    }

    public void HitEnemy(Weapon weapon)
    {
    }
}
