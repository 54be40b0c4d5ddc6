/*
 * Runs one enemy from spawn to removal. The enemy walks or flies toward a fixed point, and it
 * stops when it touches the player or an NPC trigger. There it plays a DragonBones attack
 * animation, and at the end of each loop it reports the hit through static events. It takes damage
 * from bullets and NPCs and, once health drops to zero or below, plays a death animation and then
 * destroys itself. Initialize resets stats, Create places the enemy, sets its draw depth and
 * health bar and subscribes to game-wide events, and Start hooks the animation callback. The flags
 * canMove, paused, cardFoundAnim and freez together decide whether Update moves it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using DG.Tweening;


[RequireComponent(typeof(Collider2D))]
public class EnemyCharacter : MonoBehaviour, IEnemyCharacter {

    /// <summary>
    /// Raised after an attack loop ends while the enemy touches the player and no NPC.
    /// </summary>
    public static event EnemyCharacterEvent EnemyAttack;
    /// <summary>
    /// Raised once per touching NPC after each attack loop ends.
    /// </summary>
    public static event EnemyCharacterEventNPC EnemyAttackNPC;
    public static event EnemyCharacterEvent EnemyBorn;
    /// <summary>
    /// Raised from DispatchKilledEvent, which Remove guards with once, so at most one time per
    /// enemy. It carries the last weapon that hit, or null after an NPC hit.
    /// </summary>
    public static event EnemyKilledEvent Enemykilled;
    public static event EnemyCharacterEvent EnemyTutorial;

    [SerializeField]
    protected int id;

    [SerializeField]
    protected int coins;

    [SerializeField]
    protected int elixierPoints;

    [SerializeField]
    protected double maxHealth;

    [SerializeField]
    protected double health;

    [SerializeField]
    protected double damage;

    /// <summary>
    /// Fraction of max health removed by the latest hit, for example 50 damage on 200 max health
    /// gives 0.25.
    /// </summary>
    [SerializeField]
    protected float percent;

    /// <summary>
    /// Amplitude of the vertical bob for flyers. Create sets it to a random size between 0.3 and
    /// 0.7 with a random sign.
    /// </summary>
    [SerializeField]
    protected float flyOscilation;

    [SerializeField]
    protected string version;

    [SerializeField]
    protected bool canFly;

    [SerializeField]
    protected bool isShooting;

    [SerializeField]
    protected bool canShoot;

    [SerializeField]
    protected float speed;

    [SerializeField]
    protected float interval;

    /// <summary>
    /// X scale of the health bar. It starts at 0 and grows toward 1 as damage builds up, so it
    /// shows damage taken, not health left.
    /// </summary>
    [SerializeField]
    protected float currentHealthScale;

    [SerializeField]
    protected float stopAt;

    [SerializeField]
    protected bool canMove;

    [SerializeField]
    protected Animation animator;

    [SerializeField]
    protected Collider2D charCollider;

    /// <summary>
    /// Renderers under this object that are tinted red on a hit. Start fills the array, so it is
    /// empty for hits that land before Start runs.
    /// </summary>
    [SerializeField]
    protected MeshRenderer[] fileters;

    [SerializeField]
    protected bool isVisibleOnCamera;

    [SerializeField]
    protected string _deadWeaponGiveAwayName;

    [SerializeField]
    protected int _deadWeaponGiveAwayCount;

    protected Weapon _lastHitWeapon;

    [SerializeField]
    protected WeaponsUI weaponUi;

    /// <summary>
    /// Set by Remove so a second call does nothing once the enemy is dying.
    /// </summary>
    protected bool once;

    protected bool critical;

    public int signature;

    /// <summary>
    /// Target that ground enemies walk toward. Update overwrites it every frame.
    /// </summary>
    protected Vector2 mainCharPos = new Vector2(-5.4f, 0.1f);     

    [SerializeField]
    protected Transform healthBar;

    [SerializeField]
    protected Transform healthTransform;

    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    [Header("Character Animation States")]
    [SerializeField]
    protected string deathState;

    [SerializeField]
    protected string walkState;

    [SerializeField]
    protected string attackState;

    [SerializeField]
    protected string origionalSortingLayerName;

    [SerializeField]
    protected int origionalSortingOrderDepth;

    /// <summary>
    /// Set to 10 while frozen and 1 otherwise. It slows both the animation speed and the walk
    /// speed.
    /// </summary>
    protected int freezDivider;
    protected bool freez;
    protected bool paused, cardFoundAnim;

    [Header("Common Settings")]
    [SerializeField]
    protected List<INPCCharacter> npcColliders;

    [SerializeField]
    protected bool collidingWithMainChar;

    [Header("Sfx Settings")]
    [SerializeField]
    protected AudioClip bornSound;

    [SerializeField]
    protected AudioClip deathSound;

    [SerializeField]
    protected AudioClip attackSound;

    [SerializeField]
    protected AudioClip walkSound;

    Tutorial tutorial = null;

    /// <summary>
    /// Fills in any missing animation names, hooks the loop-complete callback and starts the walk
    /// animation. Without an armature, the object is destroyed at once.
    /// </summary>
    protected virtual void Start() {

        // Default names join version and object name, for example version "" and name "Orc" give
        // "Orc_Walk".
        if (string.IsNullOrEmpty(walkState)) {
            walkState = this.version + this.name + "_Walk";
        }

        if (string.IsNullOrEmpty(attackState)) {
            attackState = this.version + this.name + "_Attack";
        }

        if (string.IsNullOrEmpty(deathState)) {
            deathState = this.version + this.name + "_Death";
        }

        if(_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            // The check stops the listener from being added twice, which would run
            // AnimationEventHandler twice for each loop.
            if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
                _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

            if (animator != null)
            {
                // A play count of -1 leaves the number of repeats to the animation data.
                animator.Play(walkState, -1);
            }
        }
        else
        {
            print("removing " + Name + " from game, because there is no armature component on it.");
            Destroy(this.gameObject);
        }

        fileters = transform.GetComponentsInChildren<MeshRenderer>();
    }

    /// <summary>
    /// Resets stats and all runtime flags for a new life. canMove stays false until Create turns it
    /// on. Health and maxHealth both start at the given value, and Create then adds any extra
    /// health.
    /// </summary>
    public virtual void Initialize(int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot,
        int coins, int elixierPoints) {
        this.id = id;
        this.name = name;
        this.health = this.maxHealth = health;
        this.isShooting = false;
        this.canFly = canFly;
        this.speed = (float)speed;
        this.interval = (float)interval;
        this.damage = damage;
        this.stopAt = System.Convert.ToSingle(stopAt);
        this.canShoot = canShoot;
        this.coins = coins;
        this.elixierPoints = elixierPoints;
        canMove = false;
        this._lastHitWeapon = null;
        if(_armatureComponent == null)
        {
            _armatureComponent = GetComponent<UnityArmatureComponent>();
        }
        charCollider = GetComponent<Collider2D>();
        isVisibleOnCamera = false;
        once = false;
        origionalSortingOrderDepth = 0;
        freezDivider = 1;
        freez = false;
        paused = cardFoundAnim = false;
        collidingWithMainChar = false;
        tutorial = null;
    }

    /// <summary>
    /// Both the attack and death animations are played with a count of 1, so each reaches this
    /// handler when it finishes. After an attack, publishEvent decides whether to strike again or
    /// walk on. After death, the object is destroyed.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
        switch (type) {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == attackState) {
                    publishEvent(this);
                }
                else if (eventObject.animationState.name == deathState) {
                    RemoveGameObject();
                }
                break;
        }
    }

    /// <summary>
    /// Passes its own gameObject, so the identity check in OnArrowHitHandler always matches.
    /// </summary>
    public void HitEnemy(Weapon weapon)
    {
        OnArrowHitHandler(this.gameObject, weapon);
    }

    /// <summary>
    /// NPCCharacter.Hit is static, so every enemy receives every NPC hit, and only the enemy that
    /// matches applies it. Nothing happens until the enemy has been seen by a camera.
    /// </summary>
    protected virtual void OnNPCHitHandler(IEnemyCharacter enemyCharacter, INPCCharacter npcCharacter) {
        if (enemyCharacter != null && enemyCharacter.Equals(this)) {
            if (isImmortal) {
                return;
            }

            GameObject hitEffectClone = TapObjectPool.Instance.GetPooledObject();
            hitEffectClone.SetActive(true);
            hitEffectClone.transform.position = this.transform.position;

            // For example, with maxHealth 200 and NPC damage 50, percent is 0.25 and the bar grows
            // by a quarter, capped at 1.
            percent = npcCharacter.Damage / (float)maxHealth;
            health -= npcCharacter.Damage;
            currentHealthScale += percent;
            if (currentHealthScale >= 1.0f) {
                currentHealthScale = 1.0f;
            }
            healthTransform.gameObject.SetActive(true);
            healthBar.DOScaleX(currentHealthScale, 0.25f);
            // Clearing the weapon makes the kill event report no weapon if this hit is fatal.
            this._lastHitWeapon = null;
            // Health is checked 0.1 s later, which lets the red tint show before ChangeHealth
            // restores the colour or starts death.
            Invoke("ChangeHealth", 0.1f);
            foreach (MeshRenderer filter in fileters)
            {
                filter.material.DOColor(Color.red, 0.1f);
            }
        }
    }

    /// <summary>
    /// Bullet.Hit is static, so this filters by gameObject identity. The weapon's damage updates
    /// health, the bar and the last-hit weapon used by the kill event.
    /// </summary>
    protected virtual void OnArrowHitHandler(GameObject otherCharacter, Weapon weapon)
    {
        if (otherCharacter.Equals(this.gameObject)) {
            if (isImmortal) {
                return;
            }

            // Weapons named "Moltov" and "Drum" skip the pooled hit effect. The pool may return
            // null, so the effect is null-checked.
            if (!(weapon.Name.Equals("Moltov") || weapon.Name.Equals("Drum")))
            {
                GameObject hitEffectClone = TapObjectPool.Instance.GetPooledObject();
                if (hitEffectClone != null)
                {
                    hitEffectClone.SetActive(true);
                    hitEffectClone.transform.position = this.transform.position;
                }
            }

            percent = (float)weapon.Damage / (float)maxHealth;
            health -= weapon.Damage;
            currentHealthScale += percent;
            if (currentHealthScale >= 1.0f) {
                currentHealthScale = 1.0f;
            }
            healthTransform.gameObject.SetActive(true);
            healthBar.DOScaleX(currentHealthScale, 0.25f);
            this._lastHitWeapon = weapon;

            Invoke("ChangeHealth", 0.1f);
           
            foreach (MeshRenderer filter in fileters)
            {
                filter.material.DOColor(Color.red, 0.1f);
            }
            
        }
    }

    /// <summary>
    /// Runs after each hit. If health is zero or below, the tint is cleared at once and removal
    /// starts. Otherwise the tint fades back to white.
    /// </summary>
    protected virtual void ChangeHealth()
    {
        if (health <= 0)
        {
            foreach (MeshRenderer filter in fileters)
            {
                filter.material.DOColor(Color.white, 0.0f);
            }
            Remove();
        }
        else
        {
            foreach (MeshRenderer filter in fileters)
            {
                filter.material.DOColor(Color.white, 0.1f);
            }
        }

    }
    
    /// <summary>
    /// weaponUi is only looked up in Create when the give-away count is above zero, so other
    /// enemies skip the give-away.
    /// </summary>
    protected virtual void DispatchKilledEvent() {
        if (Enemykilled != null)
        {
            Enemykilled(this, this._lastHitWeapon, transform.position);
        }
        if (weaponUi != null)
        {
            weaponUi.GenerateGiveAwayWeaponHolder(_deadWeaponGiveAwayName, _deadWeaponGiveAwayCount);
        }
    }
    
    /// <summary>
    /// Makes the enemy inert: it hides the health bar, disables the collider and stops movement and
    /// coroutines, then reports the kill once. Destruction comes either when the death animation
    /// finishes or at once if there is no death animation.
    /// </summary>
    protected virtual void Remove()
    {
        if (!once)
        {
            if (tutorial != null) {
                // A tutorial enemy being killed completes tutorial 1.
                TutorialHandler.Instance.Complete(1);
            }
            transform.Find("Base").gameObject.SetActive(false);
            charCollider.enabled = false;
            DispatchKilledEvent();
            once = true;
            canMove = false;
            StopAllCoroutines();

            if (animator != null && !string.IsNullOrEmpty(deathState)) {
                if (deathSound != null) {
                    SFXManager.Instance.PlaySound(this.deathSound, isLooping: false);
                }
                animator.Play(deathState, 1);
            } else {
                RemoveGameObject();
            }
        }
    }

    /// <summary>
    /// Tweens on the bar and on the object are killed first so they don't run on a destroyed
    /// object. OnDestroy then unsubscribes the events.
    /// </summary>
    protected virtual void RemoveGameObject() {
        healthTransform.DOKill();
        this.gameObject.DOKill();
        Destroy(this.gameObject);
    }


    /// <summary>
    /// Starts the enemy's life after Initialize. It prefixes animation names with the version and
    /// resolves any weapon give-away. It also may start tutorial 1, picks a spawn position unless
    /// positionOverride is set, applies extra health, sets draw depth, resets the health bar and
    /// subscribes to events.
    /// </summary>
    public virtual void Create(int deadWeaponGiveAwayId = 0, int deadWeaponGiveAwayCount = 0, double moreHealth = 0,string version="",bool positionOverride=false) {

        if (EnemyBorn != null) {
            EnemyBorn(this);
        }

        this.walkState = version + walkState;
        this.attackState = version + attackState;
        // An empty death name stays empty, so Remove still sees that there is no death animation.
        this.deathState = string.IsNullOrEmpty(deathState) ? deathState : version + deathState;
        _deadWeaponGiveAwayCount = deadWeaponGiveAwayCount;
        if (deadWeaponGiveAwayCount > 0)
        {
            _deadWeaponGiveAwayName = WeaponsManager.Instance.GetGiveAwayWeaponName(deadWeaponGiveAwayId);
            weaponUi = FindObjectOfType<WeaponsUI>();
        }
        this.version = version;
        gameObject.SetActive(true);

        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(1);
        // During the first tutorial, the collider is off until TutorialTime turns it back on.
        if (tutorial != null && !GameData.Instance.IsWorldOneTutorialCompleted) {
            TutorialHandler.Instance.StartTutorial(true);
            charCollider.enabled = false;
            StartCoroutine("TutorialTime");
        }

        flyOscilation = Random.Range(0.3f, 0.7f);
        // The upper bound is exclusive, so rand is 0 or 1, which gives an even chance of flipping
        // the sign.
        int rand = Random.Range(0, 2);
        if (rand == 0) {
            flyOscilation = -flyOscilation;
        }

        if (!positionOverride)
        {
            transform.position = EnemyManager.Instance.GetRandomPosition(canFly);
        }
        

        // Builds on the maxHealth that Initialize set, for example 100 plus moreHealth 20 makes
        // both values 120.
        this.health = this.maxHealth = this.maxHealth + moreHealth;
        this.canMove = true;

        origionalSortingLayerName = _armatureComponent.sortingLayerName;
        if (canFly)
        {
            // Flyers draw above every ground row.
            origionalSortingOrderDepth = 50 * 1000 + EnemyManager.Instance.sortingOrder;

        }
        else
        {
            // Exact float comparison with the three row heights gives offsets of 0, 5000 and
            // 10000. A y that matches no row keeps the depth set earlier, which Initialize sets to
            // 0.
            if (transform.position.y == EnemyManager.Instance.Pos[0])
            {
                origionalSortingOrderDepth = EnemyManager.Instance.sortingOrder;

            } else if (transform.position.y == EnemyManager.Instance.Pos[1])
            {
                origionalSortingOrderDepth = 5000 + EnemyManager.Instance.sortingOrder;
            }

            if (transform.position.y == EnemyManager.Instance.Pos[2])
            {
                origionalSortingOrderDepth = 10000 + EnemyManager.Instance.sortingOrder;
            }
        }
        ChangeSortingDepth(origionalSortingLayerName);

        currentHealthScale = 0.0f;
        // The bar is found by child path and starts hidden at zero scale until the first hit shows
        // it.
        this.healthTransform = this.transform.Find("Base");
        this.healthBar = this.healthTransform.Find("Scaler");
        healthBar.DOScaleX(currentHealthScale, 0);
        healthTransform.gameObject.SetActive(false);

        AddEvents();
        if (bornSound != null)
        {
            SFXManager.Instance.PlaySound(this.bornSound, isLooping: false);
        }
        
    }

    /// <summary>
    /// After 4 s it halts the enemy, freezes the animation and shows the tutorial prompt half a
    /// unit to the right. After another 0.2 s it turns the collider back on and triples its size,
    /// treating it as a BoxCollider2D.
    /// </summary>
    IEnumerator TutorialTime() {
        yield return new WaitForSeconds(4f);
        canMove = false;
        if (EnemyTutorial != null) {
            EnemyTutorial(this);
        }
        if (animator != null) {
            animator.Stop();
        }
        var pos = new Vector3(this.transform.position.x + 0.5f, this.transform.position.y, this.transform.position.z);
        TutorialHandler.Instance.DisplayUI(1, pos);
        yield return new WaitForSeconds(0.2f);
        charCollider.enabled = true;
        var col2d = (charCollider as BoxCollider2D);
        col2d.size = col2d.size * 3f;
    }

    /// <summary>
    /// Subscribes to static game events. Each one must be matched in RemoveEvents, which OnDestroy
    /// and the main-character-killed handler call.
    /// </summary>
    protected void AddEvents() {

        MainChar.Killed += OnMainCharacterKilledHandler;
        Bullet.Hit += OnArrowHitHandler;
        NPCCharacter.Hit += OnNPCHitHandler;
        Penguin.PenguinFreezed += OnPenguineFreez;
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        CardFoundHandler.GAME_PAUSED += OnCardFoundPausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        NPCCharacter.Killed += OnNpcCharacterKilled;
        MainChar.RoundOver += OnRoundOverHandler;
    }

    /// <summary>
    /// Card pauses use their own flag, so Update stays stopped while either kind of pause is
    /// active.
    /// </summary>
    void OnCardFoundPausedHandler(bool cardPaused) {
        cardFoundAnim = cardPaused;
        if (animator != null) {
            animator.timeScale = cardPaused ? 0 : 1;
        }
    }

    void OnGamePausedHandler() {
        paused = true;
        if (animator != null) {
            animator.timeScale = 0;
        }
    }

    void OnGameUnPausedHandler() {
        paused = false;
        if (animator != null) {
            animator.timeScale = 1;
        }
    }

    /// <summary>
    /// Moves the object to layer 0 for 0.2 s, then back to layer 8. Restarting the coroutine by
    /// name makes each call extend the window.
    /// </summary>
    public void EnableForHit() {
        this.gameObject.layer = 0;
        StopCoroutine("DisableHit");
        StartCoroutine("DisableHit");
    }

    IEnumerator DisableHit() {
        yield return new WaitForSeconds(0.2f);
        this.gameObject.layer = 8;
    }

    /// <summary>
    /// Applies one depth to the armature and to the bar background, and one level higher to the
    /// bar's UI sprite so it draws on top.
    /// </summary>
    protected void ChangeSortingDepth(string sortingLayerName) {
        _armatureComponent.sortingOrder = origionalSortingOrderDepth;
        _armatureComponent.sortingLayerName = sortingLayerName;
        transform.Find("Base").GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
        transform.Find("Base").GetComponent<SpriteRenderer>().sortingOrder = origionalSortingOrderDepth;
        transform.Find("Base/Scaler/UI").GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
        transform.Find("Base/Scaler/UI").GetComponent<SpriteRenderer>().sortingOrder = origionalSortingOrderDepth + 1;
    }
    
    /// <summary>
    /// Moves the enemy onto the "Effects" layer while show is true, and back to its original layer
    /// otherwise.
    /// </summary>
    public void ShowEffect(bool show = false) {
        string layerName = origionalSortingLayerName;
        if (show) {
            layerName = "Effects";
        }
        ChangeSortingDepth(layerName);
    }

    /// <summary>
    /// Frozen animation plays at one tenth speed. freezDivider is only updated when an animator
    /// exists.
    /// </summary>
    protected virtual void OnPenguineFreez(bool freez) {
        this.freez = freez;
        if (animator != null) {
            freezDivider = freez ? 10 : 1;
            animator.timeScale = freez ? 1.0f / freezDivider : 1.0f;
        }
    }

    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar) {
        canFly = false;
        canMove = false;
        RemoveEvents();
    }

    /// <summary>
    /// Movement only happens while canMove is set and no pause is active. Flyers use FlyUpdate, and
    /// ground enemies step straight at the target without overshooting it.
    /// </summary>
    protected virtual void Update() {
        if (!canMove) {
            return;
        }

        if (paused || cardFoundAnim) {
            return;
        }

        //For test only
        mainCharPos = new Vector2(-5.4f, -1.0f);

        if (canFly)
        {
            FlyUpdate();
        }
        else {
            if (freez) {
                // Integer division: freezDivider 10 gives 10/2 = 5, so a speed of 2 becomes 0.4
                // units per second.
                float s = speed / (freezDivider / 2);
                transform.position = Vector2.MoveTowards(transform.position, mainCharPos, s * Time.deltaTime);
            } else {
                transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
            }
        }

    
    }

    /// <summary>
    /// Being seen by a camera makes the enemy damageable. Only Initialize clears this flag.
    /// </summary>
    protected virtual void OnBecameVisible() {
        isVisibleOnCamera = true;
    }

    /// <summary>
    /// Flyers drift left at full speed and bob up and down on a sine of level time. They stop only
    /// when a trigger contact sets canMove false.
    /// </summary>
    protected virtual void FlyUpdate() {
        if (paused) {
            return;
        }
        var y = Mathf.Sin(Time.timeSinceLevelLoad);
        transform.position = new Vector3(transform.position.x - speed * Time.deltaTime,
            transform.position.y + y * flyOscilation * Time.deltaTime, transform.position.z);
    }

    /// <summary>
    /// NPCs are added without a duplicate check, and each exit removes one entry. Touching either
    /// the player or an NPC stops movement and starts an attack.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")|| other.CompareTag("NPC")) {
            if (other.CompareTag("NPC")) {
                if (npcColliders == null) {
                    npcColliders = new List<INPCCharacter>();
                }
                npcColliders.Add(other.GetComponent<INPCCharacter>());
            } else if (other.tag.Equals("Player")) {
                collidingWithMainChar = true;
            }
            StopAndAttack();
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other) {
        if (other.CompareTag("NPC")) {
            var npc = other.GetComponent<INPCCharacter>();
            if (npcColliders != null && npcColliders.Contains(npc)) {
                npcColliders.Remove(npc);
            }
        }
    }

    /// <summary>
    /// Dropping killed NPCs makes the next attack loop target the remaining NPCs, the player, or
    /// nobody.
    /// </summary>
    void OnNpcCharacterKilled(INPCCharacter npcChar) {
        if (npcColliders != null && npcColliders.Contains(npcChar)) {
            npcColliders.Remove(npcChar);
        }
    }

    protected virtual void StopAndAttack() {
        canMove = false;
        Attack();
    }

    /// <summary>
    /// Vector from one point to another times power, using x and y only, for example (0,0) to (3,4)
    /// with power 2 gives (6,8).
    /// </summary>
    protected Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos, float power = 1.0f) {
        return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y)) * power;
    }

    /// <summary>
    /// Plays the attack once, and its end comes back through AnimationEventHandler. The sound plays
    /// on every attack.
    /// </summary>
    protected virtual void Attack() {
        if (animator != null) {

            if (attackSound != null) {
                SFXManager.Instance.PlaySound(this.attackSound, isLooping: false);
            }

            animator.Play(attackState, 1);
        }
    }

    public virtual void SendEvent(IEnemyCharacter enemy) {
        publishEvent(enemy);
    }

    /// <summary>
    /// Runs after each attack loop. Touching NPCs are hit and attacked again. Otherwise the player
    /// is hit if touching. If neither is touching, the enemy goes back to walking.
    /// </summary>
    protected virtual void publishEvent(IEnemyCharacter enemy) {
        if ((npcColliders == null || npcColliders.Count == 0)) {
            if (collidingWithMainChar) {
                DisptachToMain(enemy);
                StopAndAttack();
            } else {
                canMove = true;
                animator.Play(walkState, -1);
                if (walkSound != null) {
                    SFXManager.Instance.PlaySound(this.walkSound, isLooping: false);
                }
            }
        } else {
            DisptachToNPC(enemy);
            StopAndAttack();
        }
    }

    protected void DisptachToMain(IEnemyCharacter enemy) {
        if (EnemyAttack != null) {
            EnemyAttack(enemy);
        }
    }

    /// <summary>
    /// Raises one event per touching NPC, so two NPCs get two events per loop.
    /// </summary>
    protected void DisptachToNPC(IEnemyCharacter enemy) {
        if (npcColliders != null) {
            for (int i = 0; i < npcColliders.Count; i++) {
                if (EnemyAttackNPC != null) {
                    EnemyAttackNPC(enemy, npcColliders[i]);
                }
            }
        }
    }

    protected virtual void OnDestroy() {
        RemoveEvents();
    }

    protected virtual void RemoveEvents() {

        MainChar.Killed -= OnMainCharacterKilledHandler;
        Bullet.Hit -= OnArrowHitHandler;
        NPCCharacter.Hit -= OnNPCHitHandler;
        Penguin.PenguinFreezed -= OnPenguineFreez;
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        CardFoundHandler.GAME_PAUSED -= OnCardFoundPausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        NPCCharacter.Killed -= OnNpcCharacterKilled;
        MainChar.RoundOver -= OnRoundOverHandler;
    }

    /// <summary>
    /// Detaching the loop callback means attack loops no longer report hits and a death animation
    /// no longer destroys the object. The event subscriptions stay in place.
    /// </summary>
    private void OnRoundOverHandler(MainChar mainChar)
    {
        if (_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
    }

    public Collider2D CharCollider {
        get { return this.charCollider; }
    }

    public int Id {
        get { return id; }
    }

    public float StopAt {
        get { return this.stopAt; }
    }

    public string Name {
        get { return this.name; }
    }

    public double Health {
        get { return this.health; }
    }

    public bool CanFly {
        get { return this.canFly; }
    }

    public float Speed {
        get { return this.speed; }
    }

    public float Interval {
        get { return this.interval; }
    }

    public double Damage {
        get { return this.damage; }
    }

    /// <summary>
    /// An enemy is immortal until it has first been visible to a camera.
    /// </summary>
    public bool isImmortal {
        get { return !this.isVisibleOnCamera; }
    }

    public int Signature {
        get { return this.signature; }
    }

    public string Version {
        get { return this.version; }
    }

    public bool IsShooting {
        get { return this.isShooting; }
    }

    public int Coins {
        get { return this.coins; }
    }

    public int ElixierPoints {
        get { return this.elixierPoints; }
    }

}
