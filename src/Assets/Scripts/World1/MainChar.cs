/*
 * Drives the player character for one round: it loads its stats and weapon loadout from the Player
 * table, turns taps into shots and animations, and keeps health, kill count and coins. Initialize
 * must run first, because it fills the health and weapon fields and finds the HUD, weapon UI and
 * animator that Update and the shooting code use. Other game objects reach it only through static
 * events, which AddEvents subscribes and RemoveEvents unsubscribes. Update, ThrowBullet and the
 * animation loop handler share the isPressed and isWeaponThrown flags to pace firing and
 * reloading. The round ends through ShowGameOverUI and the DisplayGameOverNow coroutine, which
 * raise GameWin or GamePotion; HandlePosionResponse then either resumes play or cleans up and
 * raises GameLose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DragonBones;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// Every event below passes the raising character, so static subscribers can tell which instance
/// fired it.
/// </summary>
public delegate void MainCharEvent(MainChar player);

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class MainChar : MonoBehaviour
{
    /// <summary>
    /// These events are static, so handlers are shared by every MainChar. Born is raised by
    /// Initialize and on resuming, RoundOver by ShowGameOverUI, Killed, GameWin and GamePotion by
    /// DisplayGameOverNow, GameLose by HandlePosionResponse and WeaponChanged by the weapon switch
    /// handler.
    /// </summary>
    public static event MainCharEvent Killed;
    public static event MainCharEvent Born;
    public static event MainCharEvent RoundOver;
    public static event MainCharEvent GameWin;
    public static event MainCharEvent GameLose;
    public static event MainCharEvent GamePotion;
    public static event MainCharEvent WeaponChanged;

    /// <summary>
    /// Current health: enemy attacks lower it, give-away health events raise it, and no clamp is
    /// applied, so it can go below zero.
    /// </summary>
    [SerializeField] double totalHealth;
    /// <summary>
    /// Health as loaded from the database; it seeds the enemy bar and is restored when the player
    /// stays in the game after a potion.
    /// </summary>
    [SerializeField] double origionalHealth;
    [SerializeField]
    public GameInit gameInit;
    [SerializeField]
    private const float power = 1f;
    [SerializeField]
    private string name;
    [SerializeField]
    private UnityEngine.Transform hand;
    [SerializeField]
    private string description;
    [SerializeField]
    private string current_weapon;
    [SerializeField]
    private string primary_weapon_1;
    [SerializeField]
    private string primary_weapon_2;

    [SerializeField]
    private string secondary_weapon_1;

    [SerializeField]
    private string secondary_weapon_2;
    [SerializeField]
    private string secondary_weapon_3;

    [SerializeField]
    private int enemyKilled = 0;

    [SerializeField]
    private int giveAwayWeapons = 0;

    [SerializeField]
    private int coinsEarned;

    [SerializeField]
    private int bonusEarned;

    [SerializeField]
    public static int signature = 0;

    [SerializeField]
    private Weapon currentWeapon;

    public Bullet BulletRef;

    public Bullet sniperBulletRef;
    public Projectile BulletProjectileRef;


    [SerializeField]
    private bool isPressed = false;

    [SerializeField]
    private bool isWeaponThrown;


    [SerializeField]
    private bool isAnimationPlaying;


    [SerializeField]
    private HudUI hudUI = null;

    [SerializeField]
    private NPCHudUI npchudUI = null;

    [SerializeField]
    private WeaponsUI weaponUi;

    [SerializeField]
    private MultikillData multikillData;

    /// <summary>
    /// Ensures at most one Health give-away per round, from the low-health check in the attack
    /// handler.
    /// </summary>
    private bool healthGiven;


    /// <summary>
    /// Screen-space position of the last tap that reached the raycast; the tutorial coroutine
    /// passes it to PerformAction.
    /// </summary>
    private Vector3 lastMousePos = Vector3.zero;

    /// <summary>
    /// Also counts enemies removed when the player resumes after a potion, because
    /// HandlePosionResponse adds them here.
    /// </summary>
    public int EnemyKilled
    {
        get
        {
            return enemyKilled;
        }
    }

    public bool AdsUsed
    {
        get;
        set;
    }

    /// <summary>
    /// Reset to zero in Initialize; nothing else in this class changes it.
    /// </summary>
    public int AttemptCount
    {
        get;
        set;
    }

    UnityArmatureComponent _armatureComponent = null;
    
    [SerializeField]
    private DragonBones.Animation animator;
    /// <summary>
    /// While true, Update ignores all input; set by the pause event and by a pending tutorial, and
    /// cleared by unpause or by an enemy tutorial event.
    /// </summary>
    private bool paused;
    /// <summary>
    /// Toggled after each shotgun volley to alternate between the two shotgun sounds.
    /// </summary>
    private bool even;

    private bool cardFoundAnim;
    /// <summary>
    /// Set by the final-wave event; on resume it decides whether the final wave is generated again.
    /// </summary>
    private bool finalWave;
    private Tutorial tutorial;

    /// <summary>
    /// Coins shown on the HUD for this round: kill coins plus multikill and pickup bonuses, each
    /// divided by the replay divider when RootUI.cleared is set.
    /// </summary>
    public int RoundCoins
    {
        get;
        private set;
    }

    #region Output

    /// <summary>
    /// Order matters here: the database fields must be loaded before the weapon switch and enemy
    /// bar use them, the animator must be found before the switch plays an animation, and the HUD
    /// must be found before the switch handler, which uses it without a null check.
    /// </summary>
    public void Initialize()
    {
        string query = "select * from Player";
        DataTable table = GameData.Instance.Database.ExecuteQuery(query);

        List<DataRow> rows = table.Rows;

        // Each row overwrites the same fields, so with several rows the last one wins; with none,
        // the fields keep their serialized values.
        foreach (DataRow eachRow in rows)
        {
            // int.Parse throws when the total_health column does not hold integer text; the weapon
            // columns are passed as raw objects so that null values survive.
            Initialize(eachRow["name"].ToString(),
                eachRow["description"].ToString(),
                int.Parse(eachRow["total_health"].ToString()),
                eachRow["current_weapon"].ToString(),
                eachRow["primary_weapon_1"],
                eachRow["primary_weapon_2"],
                eachRow["secondary_weapon_1"],
                eachRow["secondary_weapon_2"],
                eachRow["secondary_weapon_3"]);
        }

        // Without a DragonBones armature on this object, the animator keeps whatever value was
        // serialized in the inspector.
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
        }

        enemyKilled = 0;
        giveAwayWeapons = 0;

        hudUI = FindObjectOfType<HudUI>();
        npchudUI = FindObjectOfType<NPCHudUI>();
        if (hudUI != null)
        {
            hudUI.ResetQuiver();
        }
        // Also finds the WeaponsUI that the tutorial coroutine and Update rely on.
        UpdateWeaponHUD();

        // Applies the loaded weapon, which writes it back to the database, refreshes the HUD and
        // starts its idle or reload animation.
        OnWeponSwitchHandler(current_weapon);


        if (hudUI != null)
        {
            hudUI.StartEnemyBar(origionalHealth);
        }

        // Paired with RemoveEvents, which runs on death, cleanup and destroy; subscribing twice
        // would make every handler run twice per event.
        AddEvents();

        DisplayHudUI(true);

        // Static, so this resets the counter for every instance, not just this one.
        signature = 0;

        // A fresh collector each round, so kills from an earlier round never feed into multikill
        // detection.
        multikillData = new MultikillData();

        if (Born != null)
        {
            Born(this);
        }

        SoundManager.Instance.PlayState(SoundManager.State.Normal);
        AttemptCount = 0;
        coinsEarned = 0;
        bonusEarned = 0;
        healthGiven = false;
        paused = cardFoundAnim = false;
        finalWave = false;
        RoundCoins = 0;

        if (hudUI != null)
        {
            hudUI.OnCoinsChangedHandler(RoundCoins);
        }

        print(EnemyManager.Instance.Stats.ToString());

        // A pending tutorial holds input off until an enemy raises its tutorial event.
        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(1);

        if (tutorial != null && !GameData.Instance.IsWorldOneTutorialCompleted)
        {
            paused = true;
        }

        if (!GameData.Instance.IsWorldOneTutorialCompleted && !TutorialHandler.Instance.skipAllTutorial)
        {
            // Started by name; RemoveEvents' StopAllCoroutines is what ends it.
            StartCoroutine("TutotialCountDown");
        }
    }

    /// <summary>
    /// Once a second, looks up the band that current health falls in and runs that band's scripted
    /// weapon actions once, marking the step in worldOneTutorialSteps so later ticks skip it.
    /// Example: health 30 lies in (25, 35], so step_25 runs the two actions and switches to Sniper
    /// if the key is absent. Health of 10 or less, between 40 and 45, or above 145 matches no band.
    /// The loop only ends when the coroutine is stopped.
    /// </summary>
    IEnumerator TutotialCountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if(totalHealth > 10 && totalHealth <= 25)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_10"))
                {
                    // The key is added before the actions so that no later tick repeats this step,
                    // even if health stays in the band.
                    GameData.Instance.worldOneTutorialSteps.Add("step_10", true);

                    weaponUi.PerformAction("Penguin", lastMousePos);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                    weaponUi.PerformAction("Elephant", lastMousePos);
                    OnWeponSwitchHandler("Shotgun");
                }
            }
            else if (totalHealth > 25 && totalHealth<=35)
            {
                if (!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_25"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_25", true);
                    weaponUi.PerformAction("Penguin", lastMousePos);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                    OnWeponSwitchHandler("Sniper");
                }
                
            }
            else if (totalHealth >35 && totalHealth <= 40)
            {
                if (!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_35"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_35", true);
                    weaponUi.PerformAction("Penguin", lastMousePos);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                }
            }
            else if(totalHealth > 45 && totalHealth <= 50)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_45"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_45", true);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                    OnWeponSwitchHandler("Shotgun");
                }
            }
            else if(totalHealth > 50 && totalHealth <= 60)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_50"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_50", true);                    
                    weaponUi.PerformAction("Penguin", lastMousePos);
                }
            }
            else if(totalHealth > 60 && totalHealth <= 75)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_60"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_60", true);
                    weaponUi.PerformAction("Elephant", lastMousePos);
                    OnWeponSwitchHandler("Sniper");
                }
            }
            else if(totalHealth > 75 && totalHealth <= 85)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_75"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_75", true);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                    weaponUi.PerformAction("Penguin", lastMousePos);
                    NPCManager.Instance.Generate("Chicken");
                }
            }
            else if(totalHealth > 85 && totalHealth <= 100)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_85"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_85", true);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                    OnWeponSwitchHandler("Shotgun");
                }
            }
            else if(totalHealth > 100 && totalHealth <= 115)
            {
                if(!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_100"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_100", true);
                    weaponUi.PerformAction("Elephant", lastMousePos);
                }
            }
            else if(totalHealth > 115 && totalHealth <= 125)
            {
                if (!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_115"))
                {
                    GameData.Instance.worldOneTutorialSteps.Add("step_115", true);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                    OnWeponSwitchHandler("Sniper");
                }
            }
            else if(totalHealth > 125 && totalHealth <= 145)
            {
                // Within a single tick the order of spawning and marking does not matter, since
                // the key check happens only once per tick.
                if (!GameData.Instance.worldOneTutorialSteps.ContainsKey("step_125"))
                {
                    NPCManager.Instance.Generate("Chicken");
                    GameData.Instance.worldOneTutorialSteps.Add("step_125", true);
                    weaponUi.PerformAction("Kamikaze Bee", lastMousePos);
                }
            }
        }
    }

    /// <summary>
    /// Health on the HUD is refreshed whether showing or hiding; the NPC HUD is shown only when
    /// NPCManager reports NPCs available and is hidden otherwise.
    /// </summary>
    private void DisplayHudUI(bool show = false)
    {
        if (hudUI != null)
        {
            hudUI.ChangeHealthUI(totalHealth);

            if (show)
            {
                hudUI.Show();
            }
            else
            {
                hudUI.Hide();
            }
        }

        if (npchudUI != null)
        {
            if (NPCManager.Instance.Available)
            {
                if (show)
                {
                    npchudUI.Show();
                }
                else
                {
                    npchudUI.Hide();
                }
            }
            else
            {
                npchudUI.Hide();
            }
        }
    }

    /// <summary>
    /// Hooks enemy, give-away, coin, multikill, pause and wave events to this instance; the list
    /// must stay in step with RemoveEvents.
    /// </summary>
    void AddEvents()
    {
        EnemyCharacter.EnemyAttack += OnEnemyAttackHandler;
        EnemyCharacter.EnemyTutorial += OnEnemyTutorialHandler;
        WeaponsUI.WeaponSwitched += OnWeponSwitchHandler;
        EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
        GiveAwayWeaponHolder.Added += OnGiveAwayWeaponAvailableHandler;
        GiveAwayWeaponHolder.Removed += OnGiveAwayWeaponRemovedHandler;
        GiveAwayWeapon.HealthChanged += OnHealthChangeHandler;
        GiveAwayWeapon.PotionChanged += OnPotionsChangeHandler;
        GiveAwayWeapon.CoinsRecieved += OnCoinsRecievedHandler;
        CoinPouchHandler.CoinChanged += OnCoinsRecievedHandler;
        GiveAwayWeapon.NPCFound += OnNPCRecievedHandler;
        MultikillData.Multikill += OnMultikillHandler;
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        CardFoundHandler.GAME_PAUSED += OnCardFoundPausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        PauseUI.REPLAY += OnGameRaplayHandler;
        PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
        EnemyManager.FinalWave += OnFinalWaveGenerated;
        if (_armatureComponent != null)
        {
            // Every completed animation loop goes through AnimationEventHandler, which is what
            // continues firing and triggers reloads.
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

    }

    /// <summary>
    /// gameInit is still usable after CleanUp because Unity's Destroy takes effect at the end of
    /// the frame.
    /// </summary>
    void OnGameRaplayHandler()
    {
        CleanUp();
        if (gameInit != null)
        {
            gameInit.StartRound();
        }
    }

    void OnShowMainMenuHandler()
    {
        CleanUp();
    }

    /// <summary>
    /// Only the flag is recorded; the event's argument is ignored.
    /// </summary>
    void OnFinalWaveGenerated(bool generated)
    {
        finalWave = true;
    }

    /// <summary>
    /// Freezes only the animation; paused is not set, so Update keeps taking input during a card
    /// animation.
    /// </summary>
    void OnCardFoundPausedHandler(bool cardPaused)
    {
        cardFoundAnim = cardPaused;
        if (animator != null)
        {
            animator.timeScale = cardPaused ? 0 : 1;
        }
    }

    /// <summary>
    /// Clearing isPressed stops held fire, so no shot continues when the animation resumes.
    /// </summary>
    void OnGamePausedHandler()
    {
        isPressed = false;
        paused = true;
        if (animator != null)
        {
            animator.timeScale = 0;
        }
    }

    /// <summary>
    /// Clearing isWeaponThrown lets the first tap after unpausing fire at once, without waiting for
    /// an animation loop.
    /// </summary>
    void OnGameUnPausedHandler()
    {
        paused = false;
        isWeaponThrown = false;
        if (animator != null)
        {
            animator.timeScale = 1;
        }
    }


    /// <summary>
    /// Pays the configured multikill bonus at the kill position; it goes to RoundCoins and
    /// bonusEarned but not to coinsEarned.
    /// </summary>
    void OnMultikillHandler(MultikillData data)
    {
        int coins = GameData.Instance.Multikill;
        GameObject multikill = Instantiate(TapObjectPool.Instance.multikillObject, data.Position, Quaternion.identity);
        multikill.GetComponent<MultikillReleaseScript>().Initialize("Multikill_Text");
        // Integer division on replays: a bonus of 25 with a divider of 2 gives 12.
        coins = RootUI.cleared ? coins / GameData.Instance.ReplayCoinsDevider : coins;

        RoundCoins += coins;
        CallBackScript coinMessage = MessagePool.Instance.GetPooledObject();
        coinMessage.transform.position = data.Position;
        string message = coins.ToString();
        coinMessage.Tween(message);

        bonusEarned += coins;
        if (GameData.Instance.IsVibrationOn)
        {
            Handheld.Vibrate();
        }

        if (hudUI != null)
        {
            hudUI.OnCoinsChangedHandler(RoundCoins);
        }
    }

    /// <summary>
    /// change may be negative; no clamp is applied.
    /// </summary>
    void OnHealthChangeHandler(int change)
    {
        totalHealth += change;
        if (hudUI != null)
        {
            hudUI.ChangeHealthUI(totalHealth);
        }
    }

    void OnPotionsChangeHandler(int change)
    {
        GameData.Instance.Potions += change;
    }


    /// <summary>
    /// The count passed in is not used; NPCManager is always asked to parse one.
    /// </summary>
    void OnNPCRecievedHandler(int change)
    {
        NPCManager.Instance.ParseData(1);
        if (NPCManager.Instance.Available && npchudUI != null)
        {
            npchudUI.Show();
        }
    }

    /// <summary>
    /// The same replay division as the multikill bonus: 15 coins with a divider of 2 adds 7 to both
    /// totals.
    /// </summary>
    void OnCoinsRecievedHandler(int change)
    {
        RoundCoins += RootUI.cleared ? change / GameData.Instance.ReplayCoinsDevider : change;
        bonusEarned += (RootUI.cleared ? change / GameData.Instance.ReplayCoinsDevider : change);
        if (hudUI != null)
        {
            hudUI.OnCoinsChangedHandler(RoundCoins);
        }
    }

    void OnGiveAwayWeaponAvailableHandler(Weapon weapon)
    {
        giveAwayWeapons++;
    }

    void OnGiveAwayWeaponRemovedHandler(Weapon weapon)
    {
        giveAwayWeapons--;
    }

    /// <summary>
    /// Besides unsubscribing, this stops every coroutine on this object, including the tutorial
    /// loop and any pending animation handler.
    /// </summary>
    void RemoveEvents()
    {
        EnemyCharacter.EnemyAttack -= OnEnemyAttackHandler;
        EnemyCharacter.EnemyTutorial -= OnEnemyTutorialHandler;
        WeaponsUI.WeaponSwitched -= OnWeponSwitchHandler;
        EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;
        GiveAwayWeaponHolder.Added -= OnGiveAwayWeaponAvailableHandler;
        GiveAwayWeaponHolder.Removed -= OnGiveAwayWeaponRemovedHandler;
        GiveAwayWeapon.HealthChanged -= OnHealthChangeHandler;
        GiveAwayWeapon.PotionChanged -= OnPotionsChangeHandler;
        GiveAwayWeapon.CoinsRecieved -= OnCoinsRecievedHandler;
        CoinPouchHandler.CoinChanged -= OnCoinsRecievedHandler;
        GiveAwayWeapon.NPCFound -= OnNPCRecievedHandler;
        MultikillData.Multikill -= OnMultikillHandler;
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        CardFoundHandler.GAME_PAUSED -= OnCardFoundPausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        PauseUI.REPLAY -= OnGameRaplayHandler;
        PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
        EnemyManager.FinalWave -= OnFinalWaveGenerated;
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// Counts the kill, feeds multikill detection and pays the enemy's coins into coinsEarned and
    /// RoundCoins, divided on replays.
    /// </summary>
    void OnEnemyCharacterKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 position)
    {
        enemyKilled++;
        DetectMultiKill(weapon, position);
        int coins = RootUI.cleared ? (enemy.Coins / GameData.Instance.ReplayCoinsDevider) : enemy.Coins;
        coinsEarned +=  coins;
        RoundCoins += coins;
        CallBackScript coinMessage = MessagePool.Instance.GetPooledObject();
        if (coinMessage != null)
        {
            coinMessage.transform.position = position;
            string message = coins.ToString();
            coinMessage.Tween(message);
        }

        // Reaching the enemy total starts the level-cleared flow.
        if (enemyKilled >= EnemyManager.Instance.TotalEnemy)
        {
            ShowGameOverUI(true);
        }

        if (hudUI != null)
        {
            hudUI.OnCoinsChangedHandler(RoundCoins);
        }

    }

    /// <summary>
    /// Only kills by Shotgun, Kamikaze Bee or Moltov are collected for multikill; a null weapon or
    /// any other name is ignored.
    /// </summary>
    void DetectMultiKill(Weapon weapon, Vector3 position)
    {
        if (weapon != null)
        {
            switch (weapon.Name)
            {
                case "Shotgun":
                case "Kamikaze Bee":
                case "Moltov":
                    multikillData.Add(weapon, position);
                    break;
            }
        }
    }

    /// <summary>
    /// Used both by the WeaponsUI switch event and internally whenever a weapon runs dry; every
    /// fallback switches to Shotgun.
    /// </summary>
    void OnWeponSwitchHandler(string weaponName)
    {
        current_weapon = weaponName;
        currentWeapon = WeaponsManager.Instance.GetWeaponByName(current_weapon);
        // Single quotes are doubled so the name stays inside the SQL literal, and a null name is
        // written as an empty string. With no WHERE clause, every Player row gets the value.
        string query = "UPDATE Player SET current_weapon = '" + (current_weapon == null ? "" : current_weapon.Replace("'", "''")) + "'";
        GameData.Instance.Database.ExecuteNonQuery(query);

        hudUI.OnWeaponsSwitchedHandler(current_weapon);

        // Must follow the currentWeapon lookup, since the animation choice reads its HasQuiver
        // flag.
        ChooseCurrentCharTransformBasedOnWeapon();

        SFXManager.Instance.PlaySoundTap();

        if (WeaponChanged != null)
        {
            WeaponChanged(this);
        }
    }

    public void UpdateWeaponHUD()
    {
        weaponUi = FindObjectOfType<WeaponsUI>();

        if (weaponUi != null)
        {
            weaponUi.UpdateWeapons(this);
        }
    }
    /// <summary>
    /// Picks the animation for a weapon just switched to. For a quiver weapon whose quiver is not
    /// full, Mp5, M29, Handgun, GrenadeLauncher and Sniper reload only when the quiver is empty and
    /// idle otherwise, while any other quiver weapon reloads at once. Without a quiver refill, a
    /// held button fires straight away; otherwise the weapon idles. Reload sounds are the M29 clip
    /// for M29 and the shotgun clip for every other weapon.
    /// </summary>
    void ChooseCurrentCharTransformBasedOnWeapon()
    {
        if (currentWeapon.HasQuiver && hudUI != null && hudUI.QuiverCounter < hudUI.MaxQuiver)
        {
            if (current_weapon == "Mp5" || current_weapon == "M29" || current_weapon == "Handgun" || current_weapon == "GrenadeLauncher" || current_weapon == "Sniper")
            {
                if (hudUI.QuiverCounter <= 0)
                {
                    animator.Play(current_weapon + "_Reload", -1);
                    if (current_weapon == "M29")
                    {
                        SFXManager.Instance.PlaySound(SFXManager.Instance.M29Reload);
                    }
                    else
                    {
                        SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload);
                    }
                }
                else
                {
                    animator.Play(current_weapon + "_Idle", -1);
                }
            }
            else
            {
                animator.Play(current_weapon + "_Reload", -1);
                if (current_weapon == "M29")
                {
                    SFXManager.Instance.PlaySound(SFXManager.Instance.M29Reload);
                }
                else
                {
                    SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload);
                }
            }

        }
        else if (isPressed)
        {
            // Shoot plays once, so its loop-complete event hands control back to the animation
            // handler.
            animator.Play(current_weapon + "_Shoot", 1);
            ThrowBullet();
            isWeaponThrown = true;

        }
        else
        {
            animator.Play(current_weapon + "_Idle", -1);
        }
    }
    /// <summary>
    /// Handles taps only, and only when not paused and not over a UI element; a press is dropped
    /// while a weapon is being dragged from the weapon UI.
    /// </summary>
    void Update()
    {
        if (paused)
        {
            return;
        }

        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        #region Events
        if (Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0)
        {
            if (weaponUi.currentDrag != null)
            {
                isPressed = false;
                return;
            }

            if (GameData.Instance.isDraggingScondaryWeapon)
            {
                isPressed = false;
                return;
            }
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            lastMousePos = Input.mousePosition;
            // A zero-direction 2D raycast returns the collider lying under the tap point, if there
            // is one.
            RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);
            Vector2 force = GetForceFrom(hand.transform.position, mousePos);
            Collider2D colidedWith = hit.collider;
            // Atan2 gives the hand-to-tap angle in degrees, from -180 to 180, with 0 pointing
            // right.
            float angle = Mathf.Atan2(force.y, force.x) * Mathf.Rad2Deg;
            if (colidedWith != null)
            {
                // Taps on weapon slots never fire.
                if (colidedWith.tag.Equals("slots"))
                {
                    isPressed = false;
                    return;
                }
                else if (colidedWith.tag.Equals("giveaway"))
                {
                    colidedWith.GetComponent<GiveAwayWeaponHolder>().Reveal();
                    if (weaponUi != null)
                    {
                        weaponUi.UpdateWeapons(this);
                    }
                    isPressed = false;
                    return;
                } else if (colidedWith.tag.Equals("CoinPouch"))
                {
                    colidedWith.GetComponent<CoinPouchHandler>().Reveal();
                }
            }

            // Only targets to the right of the hand fire: a direction of (-1, 0.1) gives about 174
            // degrees and is rejected, while (1, 1) gives 45 degrees and passes.
            if (angle > 90 || angle < -90)
            {
                isPressed = false;
                return;
            }

            if (!isWeaponThrown)
            {
                // A quiver weapon fires only while the HUD quiver counter is above zero; with an
                // empty quiver the press is still recorded below, so the loop handler can reload.
                if (currentWeapon.HasQuiver)
                {
                    if (hudUI.QuiverCounter > 0)
                    {
                        isPressed = true;
                        animator.Play(current_weapon + "_Shoot", 1);
                        ThrowBullet();
                        isWeaponThrown = true;
                    }
                }
                else
                {
                    isPressed = true;
                    animator.Play(current_weapon + "_Shoot", 1);
                    ThrowBullet();
                    isWeaponThrown = true;
                }
            }
            // Set even when no shot started, so a held button counts as pressed for the next
            // animation loop.
            isPressed = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isPressed = false;
        }

        #endregion
    }

    /// <summary>
    /// Runs the handler as a coroutine so that one branch can wait before reloading.
    /// </summary>
    void AnimationEventHandler(string type, EventObject eventObject)
    {
        StartCoroutine(AnimationEventHandlerInternal(type, eventObject));
    }
    /// <summary>
    /// Runs after every completed animation loop. A finished reload refills the quiver first. With
    /// the button held, an empty quiver reloads if the weapon still has ammo and otherwise switches
    /// to Shotgun, and a loaded one shoots again. With the button up, isWeaponThrown is cleared and
    /// the code picks reload or idle, using the same five-weapon rule as the switch animation.
    /// </summary>
    IEnumerator AnimationEventHandlerInternal(string type, EventObject eventObject)
    {

        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                Weapon weapon = WeaponsManager.Instance.GetWeaponByName(current_weapon);
                if (eventObject.animationState.name == current_weapon + "_Reload")
                {
                    hudUI.QuiverFiller();
                }

                if (isPressed)
                {
                    if (weapon.HasQuiver && hudUI != null && hudUI.QuiverCounter <= 0)
                    {
                        // The ammo check reads the currentWeapon field, while the quiver check
                        // above uses the weapon looked up again by name.
                        if (currentWeapon.Count > 0)
                        {
                            animator.Play(current_weapon + "_Reload", -1);
                            if (current_weapon == "M29")
                            {
                                SFXManager.Instance.PlaySound(SFXManager.Instance.M29Reload);
                            }
                            else
                            {
                                SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload);
                            }
                        }
                        else
                        {
                            OnWeponSwitchHandler("Shotgun");
                        }

                    }
                    else
                    {
                        animator.Play(current_weapon + "_Shoot", 1);
                        ThrowBullet();
                    }
                }
                else
                {
                    isWeaponThrown = false;
                    if (weapon.HasQuiver && hudUI != null && hudUI.QuiverCounter < hudUI.MaxQuiver)
                    {
                        if (current_weapon == "Mp5" || current_weapon == "M29" || current_weapon == "Handgun" || current_weapon == "GrenadeLauncher" || current_weapon == "Sniper")
                        {
                            if (currentWeapon.Count <= 0)
                            {
                                OnWeponSwitchHandler("Shotgun");
                            }
                            else if (hudUI.QuiverCounter <= 0)
                            {
                                animator.Play(current_weapon + "_Reload", -1);
                                if (current_weapon == "M29")
                                {
                                    SFXManager.Instance.PlaySound(SFXManager.Instance.M29Reload);
                                }
                                else
                                {
                                    SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload);
                                }
                            }
                            else
                            {
                                animator.Play(current_weapon + "_Idle", -1);
                            }
                        }
                        else
                        {
                            // Other quiver weapons wait 0.15 seconds and reload only if no new
                            // shot began in the meantime, since Update sets isWeaponThrown again
                            // when it fires.
                            yield return new WaitForSeconds(0.15f);
                            if (!isWeaponThrown)
                            {
                                animator.Play(current_weapon + "_Reload", -1);
                                if (current_weapon == "M29")
                                {
                                    SFXManager.Instance.PlaySound(SFXManager.Instance.M29Reload);
                                }
                                else
                                {
                                    SFXManager.Instance.PlaySound(SFXManager.Instance.ShotgunReload);
                                }
                            }
                        }
                    }
                    else
                    {
                        animator.Play(current_weapon + "_Idle", -1);
                    }
                }

                break;
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Aims from the hand toward the pointer in world space. The Sniper hits every EnemyCharacter
    /// along a 12-unit ray at once, while other weapons only mark the enemies within 1 unit of the
    /// tap as hittable. Bullets or a projectile are then spawned for the current weapon, and its
    /// ammo count is lowered.
    /// </summary>
    private void ThrowBullet()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 force = GetForceFrom(hand.transform.position, mousePos);
        float angle = Mathf.Atan2(force.y, force.x) * Mathf.Rad2Deg;

        if (current_weapon == "Sniper")
        {
            Vector2 touch = new Vector2(mousePos.x, mousePos.y);
            Vector2 direction = (mousePos - hand.transform.position).normalized;
            // cast ray in that direction
            RaycastHit2D[] hits = Physics2D.RaycastAll(hand.transform.position, direction, 12f);
            // Draws the sniper ray in red for one second as a debug aid.
            Debug.DrawLine(hand.transform.position, touch + direction * 10, Color.red, 1);
            // we hit something
            if (hits != null && hits.Length > 0)
            {
                foreach (RaycastHit2D rh in hits)
                {
                    EnemyCharacter ec = rh.collider.GetComponent<EnemyCharacter>();
                    if (ec != null)
                    {
                        ec.HitEnemy(currentWeapon);
                    }
                }
            }
        }
        else
        {
            Collider2D[] hits = Physics2D.OverlapCircleAll(mousePos, 1f);
            if (hits != null && hits.Length > 0)
            {
                foreach (Collider2D hit in hits)
                {
                    IEnemyCharacter ec = hit.GetComponent<IEnemyCharacter>();
                    if (ec != null)
                    {
                        ec.EnableForHit();
                    }
                }
            }
        }



        // Fires five pellets at -3, -1.5, 0, 1.5 and 3 degrees around the aim: an aim of 20
        // degrees gives 17, 18.5, 20, 21.5 and 23. Ammo drops by one per volley, through the last
        // pellet's Weapon.
        if (current_weapon.Equals("Shotgun") && hudUI.QuiverCounter > 0)
        {
            Bullet blt = null;
            signature++;
            for (int i = -2; i <= 2; i++)
            {
                float ang = angle + i * 1.5f;
                blt = CreateArrow(ang);
                blt.Throw(new Vector2(force.x, force.y), ang, mousePos.x + 1);
            }
            blt.Weapon.Count--;
            if (even)
            {
                SFXManager.Instance.PlaySound(SFXManager.Instance.Shotgun);
            }
            else
            {
                SFXManager.Instance.PlaySound(SFXManager.Instance.Shotgun2);
            }
            even = !even;
        }
        else if (current_weapon.Equals("Handgun") && hudUI.QuiverCounter > 0)
        {
            Bullet blt = CreateArrow(angle);
            if (blt.Weapon.Count > 0)
            {
                blt.Throw(new Vector2(force.x, force.y), angle, mousePos.x);
                blt.Weapon.Count--;
                SFXManager.Instance.PlaySound(SFXManager.Instance.Handgun);
            }
            else
            {
                Destroy(blt.gameObject);
                OnWeponSwitchHandler("Shotgun");
            }

        }
        else if (current_weapon.Equals("Sniper") && hudUI.QuiverCounter > 0)
        {
            // Uses the sniper prefab; the damage itself was already dealt by the raycast above.
            Bullet blt = CreateArrow(angle, true);
            if (blt.Weapon.Count > 0)
            {
                blt.Throw(new Vector2(force.x, force.y), angle, mousePos.x);
                blt.Weapon.Count--;
                SFXManager.Instance.PlaySound(SFXManager.Instance.SniperFire);
            }
            else
            {
                Destroy(blt.gameObject);
                OnWeponSwitchHandler("Shotgun");
            }
        }
        else if (current_weapon.Equals("GrenadeLauncher") && hudUI.QuiverCounter > 0)
        {
            Projectile blt = CreateProjectileBullet(angle);
            if (blt.Weapon.Count > 0)
            {
                // A projectile is thrown at the tap point rather than along a force and angle.
                blt.Throw(mousePos);
                blt.Weapon.Count--;
                SFXManager.Instance.PlaySound(SFXManager.Instance.GranedLauncherFire);
            }
            else
            {
                Destroy(blt.gameObject);
                OnWeponSwitchHandler("Shotgun");
            }
        }
        else if (current_weapon.Equals("M29"))
        {
            Bullet blt = null;
            float ang = angle + UnityEngine.Random.Range(-4f, 4f);
            blt = CreateArrow(ang);
            if (blt.Weapon.Count > 0)
            {
                blt.Throw(new Vector2(force.x, force.y), ang, mousePos.x);
                blt.Weapon.Count--;
                SFXManager.Instance.PlaySound(SFXManager.Instance.M29);
            }
            else
            {
                Destroy(blt.gameObject);
                OnWeponSwitchHandler("Shotgun");
            }
        }
        else if (current_weapon.Equals("Mp5"))
        {
            Bullet blt = null;
            for (int i = 0; i < 2; i++)
            {
                float ang = angle + UnityEngine.Random.Range(-15f, 15f);
                blt = CreateArrow(ang);
                if (blt.Weapon.Count > 0)
                {
                    blt.Throw(new Vector2(force.x, force.y), ang, mousePos.x);
                    blt.Weapon.Count--;
                    SFXManager.Instance.PlaySound(SFXManager.Instance.Mp5);
                }
                else
                {
                    Destroy(blt.gameObject);
                    OnWeponSwitchHandler("Shotgun");
                }
            }
        }
    }



    /// <summary>
    /// Spawns from the normal or sniper prefab, tags the bullet with the current weapon name,
    /// parents it to the hand at the hand's position and rotates it by angle around z.
    /// </summary>
    Bullet CreateArrow(float angle, bool sniper = false)
    {
        Bullet blt = null;
        if (sniper)
        {
            blt = Instantiate<Bullet>(sniperBulletRef);
        }
        else
        {
            blt = Instantiate<Bullet>(BulletRef);
        }
        if (blt != null)
        {
            blt.Initialize(current_weapon);
            blt.transform.SetParent(hand);
            blt.transform.position = hand.transform.position;
            blt.transform.eulerAngles = new Vector3(0, 0, angle);
        }
        return blt;
    }

    /// <summary>
    /// Unlike CreateArrow, no rotation is applied; the throw target sets the direction.
    /// </summary>
    Projectile CreateProjectileBullet(float angle)
    {
        Projectile blt = Instantiate<Projectile>(BulletProjectileRef);
        blt.Initialize(current_weapon);
        blt.transform.SetParent(hand);
        blt.transform.position = hand.transform.position;
        return blt;
    }

    /// <summary>
    /// Any enemy tutorial event lifts the input pause set by a pending tutorial.
    /// </summary>
    private void OnEnemyTutorialHandler(IEnemyCharacter enemy)
    {
        paused = false;
    }

    /// <summary>
    /// Subtracts the enemy's damage. Once per round, if health drops below 30 on a replayed level
    /// that is not yet cleared, a Health give-away worth the node's HealthOnReplay is offered. At
    /// zero or below the round ends.
    /// </summary>
    void OnEnemyAttackHandler(IEnemyCharacter enemy)
    {
        totalHealth -= enemy.Damage;

        Node node = NodesManager.Instance.GetNodeById(RootUI.selectedLevel);
        if (totalHealth < 30 && !node.Cleared && node.PlayedCount > 0 && !healthGiven)
        {
            WeaponsUI ui = FindObjectOfType<WeaponsUI>();
            ui.GenerateGiveAwayWeaponHolder("Health", node.HealthOnReplay);
            healthGiven = true;
        }

        if (hudUI != null)
        {
            hudUI.ChangeHealthUI(totalHealth);
        }
        if (totalHealth <= 0)
        {
            // RemoveEvents must come first: it stops all coroutines, and ShowGameOverUI starts
            // DisplayGameOverNow, which would otherwise be stopped at once.
            RemoveEvents();

            ShowGameOverUI();
        }
    }

    /// <summary>
    /// Starts the coroutine by name so that StopCoroutine("DisplayGameOverNow") can reach it.
    /// </summary>
    private void ShowGameOverUI(bool levelCleared = false)
    {
        if (RoundOver != null)
        {
            RoundOver(this);
        }

        if (hudUI != null)
        {
            hudUI.ActivatePause(false);
        }
        SoundManager.Instance.PlayState(SoundManager.State.End);

        StartCoroutine("DisplayGameOverNow", levelCleared);
    }

    /// <summary>
    /// Answers the potion offer raised by DisplayGameOverNow, so it first undoes that method's
    /// Time.timeScale of 0. Staying clears the field, restores full health, subscribes the events
    /// again and raises Born. Leaving destroys the character and raises GameLose.
    /// </summary>
    public void HandlePosionResponse(bool stayInGame = false)
    {
        Time.timeScale = 1;
        print("MainChar->HandlePosionResponse:: stayInGame ? " + stayInGame + ",final wave: "
        +finalWave+", killed: "+enemyKilled+", total : "+EnemyManager.Instance.TotalEnemy+", weapon "
            +current_weapon+", count: "+currentWeapon.Count);
        if (stayInGame)
        {
            if (hudUI != null)
            {
                hudUI.ActivatePause(true);
                hudUI.ResetQuiver();
            }

            // Enemies cleared away are counted as killed, so the kill handler's comparison with
            // TotalEnemy can still reach the total.
            enemyKilled += EnemyManager.Instance.RemoveAllEnemy();
            NPCManager.Instance.RemoveAllNPC();
            if (weaponUi != null)
            {   
                weaponUi.CleanUp();
            }
            

            totalHealth = origionalHealth;
            hudUI.ChangeHealthUI(totalHealth);
            hudUI.OnWeaponsSwitchedHandler(current_weapon);

            // Needed because the death path removed every subscription.
            AddEvents();
            isWeaponThrown = false;
            if (Born != null)
            {
                Born(this);
            }

            if (npchudUI != null && NPCManager.Instance.Available)
            {
                npchudUI.Show();
            }

            print("enemyKilled: " + enemyKilled + ", total enemy : " + EnemyManager.Instance.TotalEnemy);
            if (finalWave)
            {
                SoundManager.Instance.PlayState(SoundManager.State.Intense);
                EnemyManager.Instance.GenrateFinalWave();
            }
            else
            {
                // With no level data left there is nothing more to spawn, so the level counts as
                // cleared straight away.
                if (EnemyManager.Instance.LevelData.Count > 0)
                {
                    SoundManager.Instance.PlayState(SoundManager.State.Normal);
                }
                else
                {
                    
                    ShowGameOverUI(true);
                }
            }



        }
        else
        {
            if (hudUI != null)
            {
                hudUI.ActivatePause(false);
            }
            CleanUp();

            SoundManager.Instance.PlayState(SoundManager.State.GameOver);

            DisplayHudUI(false);
            if (GameLose != null)
            {
                GameLose(this);
            }
        }
    }

    /// <summary>
    /// Stops music, logs a Splash analytics event with the coin total and app version, waits one
    /// second and then loads the story scene asynchronously, yielding each frame until it is done.
    /// </summary>
    IEnumerator LoadGame()
    {
        SoundManager.Instance.StopSound(null);
        print("loading scene");
        Analytics.CustomEvent("Splash", new Dictionary<string, object> {
            { "coins", GameData.Instance.Coins },{ "version", Application.version}
                    });

        yield return new WaitForSeconds(1f);

        AsyncOperation async = SceneManager.LoadSceneAsync("story");

        while (!async.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Raises Killed on both win and loss. Before the first-world tutorial is complete, it shows
    /// the flashback for 2.5 seconds and loads the story scene. Otherwise, after 3 seconds, it
    /// polls once a second: a cleared level waits for no give-aways and all enemies spawned, then
    /// cleans up and raises GameWin, while a loss freezes time and raises GamePotion.
    /// </summary>
    IEnumerator DisplayGameOverNow(bool levelCleared = false)
    {
        isPressed = false;


        print("level is cleared in DisplayGameOverNow: " + levelCleared+", giveAwayWeapons: "+giveAwayWeapons);
        if (!levelCleared)
        {
            // On a loss the give-away count is zeroed so that it cannot hold up the flow.
            giveAwayWeapons = 0;
        }

        if (Killed != null)
        {
            Killed(this);
        }
        if (!GameData.Instance.IsWorldOneTutorialCompleted)
        {
            SoundManager.Instance.StopSound();
            SFXManager.Instance.StopSound();
            gameInit.showFlashBack(true);
            yield return new WaitForSeconds(2.5f);
            gameInit.showFlashBack(false);
            StartCoroutine(LoadGame());
            // Stopping by name ends this coroutine only; LoadGame was started by reference and
            // keeps running.
            StopCoroutine("DisplayGameOverNow");
            yield return new WaitForSeconds(1);
        }
        else
        {
            yield return new WaitForSeconds(3f);
            while (true)
            {
                if (levelCleared)
                {
                    if (giveAwayWeapons <= 0 && EnemyManager.Instance.AllSpawned)
                    {
                        StopCoroutine("DisplayGameOverNow");
                        CleanUp();
                        SoundManager.Instance.PlayState(SoundManager.State.GameOver);
                        if (GameWin != null)
                        {
                            GameWin(this);
                        }
                        DisplayHudUI(false);
                    }
                }
                else
                {
                    StopCoroutine("DisplayGameOverNow");

                    if (GamePotion != null)
                    {
                        // Time stops before the event, so the game stays frozen until
                        // HandlePosionResponse resets the scale.
                        Time.timeScale = 0;
                        GamePotion(this);
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }
    }

    /// <summary>
    /// Tears down everything the round touched outside this object: event subscriptions, enemies,
    /// NPCs, the HUD enemy bar, the gameInit view and the weapon UI.
    /// </summary>
    private void CleanOthers()
    {
        RemoveEvents();
        EnemyManager.Instance.RemoveAllEnemy();
        NPCManager.Instance.RemoveAllNPC();
        if (hudUI != null)
        {
            hudUI.CleanEnemy();
        }

        if (gameInit != null)
        {
            gameInit.Hide();
        }

        if (weaponUi != null)
        {
            weaponUi.CleanUp();
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the lines after it still run and the log
    /// prints False.
    /// </summary>
    private void CleanUp()
    {
        CleanOthers();
        if (gameObject != null)
        {
            Destroy(gameObject);
        }

        StopAllCoroutines();
        print("removed = " + (gameObject == null));
    }

    /// <summary>
    /// Removing handlers that are no longer subscribed has no effect, so calling RemoveEvents again
    /// after CleanUp is fine.
    /// </summary>
    void OnDestroy()
    {
        enemyKilled = 0;
        giveAwayWeapons = 0;
        RemoveEvents();
    }


    #endregion


    #region Input
    /// <summary>
    /// Sets both current and original health from the same value. The weapon columns arrive as
    /// objects: null stays null and anything else becomes its ToString.
    /// </summary>
    public void Initialize(string _name, string description, int total_health, string current_weapon, object primary_weapon_1, object primary_weapon_2, object secondary_weapon_1, object secondary_weapon_2, object secondary_weapon_3)
    {
        name = _name;
        this.description = description;
        totalHealth = total_health;

        origionalHealth = total_health;

        this.current_weapon = current_weapon;

        this.primary_weapon_1 = primary_weapon_1 == null ? null : primary_weapon_1.ToString();
        this.primary_weapon_2 = primary_weapon_2 == null ? null : primary_weapon_2.ToString();

        this.secondary_weapon_1 = secondary_weapon_1 == null ? null : secondary_weapon_1.ToString();
        this.secondary_weapon_2 = secondary_weapon_2 == null ? null : secondary_weapon_2.ToString();
        this.secondary_weapon_3 = secondary_weapon_3 == null ? null : secondary_weapon_3.ToString();
    }
    #endregion

    #region Properties
    public string Name
    {
        get
        {
            return name;
        }
    }

    public string Description
    {
        get
        {
            return description;
        }
    }

    public double TotalHealth
    {
        get
        {
            return totalHealth;
        }
    }

    public Weapon CurrentWeapon
    {
        get
        {
            return currentWeapon;
        }
    }

    public int CoinsEarned
    {
        get
        {
            return coinsEarned;
        }
    }

    public int BonusEarned
    {
        get
        {
            return bonusEarned;
        }
    }

    #endregion

    /// <summary>
    /// Only ids 1 and 2 map to the primary weapons; any other id returns null.
    /// </summary>
    public Weapon GetSelectedWeaponByID(int id)
    {
        Weapon weapon = null;
        switch (id)
        {
            case 1:
                weapon = WeaponsManager.Instance.GetWeaponByName(primary_weapon_1);
                break;

            case 2:
                weapon = WeaponsManager.Instance.GetWeaponByName(primary_weapon_2);
                break;
        }
        return weapon;
    }

    /// <summary>
    /// Drops z and scales the difference: a hand at (0, 0, 0) and a pointer at (3, 4, -10) give (3,
    /// 4).
    /// </summary>
    Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
    {
        return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y)) * power;
    }

    /// <summary>
    /// Returns seven slots: primary weapons in 0 and 1, secondary weapons in 2 to 4, and null in
    /// slots 5 and 6.
    /// </summary>
    public string[] SelectedWeapons()
    {
        string[] visibleWeapons = new string[7];
        visibleWeapons[0] = primary_weapon_1;
        visibleWeapons[1] = primary_weapon_2;
        visibleWeapons[2] = secondary_weapon_1;
        visibleWeapons[3] = secondary_weapon_2;
        visibleWeapons[4] = secondary_weapon_3;
        return visibleWeapons;
    }

    /// <summary>
    /// Seven slots, with only indexes 0 and 1 filled.
    /// </summary>
    public string[] SelectedPrimaryWeapons()
    {
        string[] visibleWeapons = new string[7];
        visibleWeapons[0] = primary_weapon_1;
        visibleWeapons[1] = primary_weapon_2;

        return visibleWeapons;
    }

    public string[] SelectedSecondaryWeapons()
    {
        string[] visibleWeapons = new string[3];

        visibleWeapons[0] = secondary_weapon_1;
        visibleWeapons[1] = secondary_weapon_2;
        visibleWeapons[2] = secondary_weapon_3;

        return visibleWeapons;
    }

    /// <summary>
    /// Changes only the in-memory names; ids outside 1 to 2 for primary or 1 to 3 for secondary are
    /// ignored, and nothing here writes to the database.
    /// </summary>
    public void SetWeapons(bool primary, int id, string weaponName)
    {
        if (primary)
        {
            switch (id)
            {
                case 1:
                    primary_weapon_1 = weaponName;
                    break;
                case 2:
                    primary_weapon_2 = weaponName;
                    break;
            }
        }
        else
        {
            switch (id)
            {
                case 1:
                    secondary_weapon_1 = weaponName;
                    break;
                case 2:
                    secondary_weapon_2 = weaponName;
                    break;
                case 3:
                    secondary_weapon_3 = weaponName;
                    break;
            }
        }
    }
}
