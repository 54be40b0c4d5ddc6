/*
 * Drives the in-game weapon HUD: it puts icons for the character's selected weapons into two
 * primary and three secondary slots, keeps count labels and button states in line with weapon
 * counts, and handles pointer input. Tapping a primary slot switches weapon, and dragging a
 * secondary icon into the world deploys it. Handlers for static game events are added in Awake and
 * removed in OnDestroy. UpdateWeapons is the central rebuild: it clears the slots, creates icons
 * from prefabs looked up by name, registers the count labels, then refreshes the counts. Input is
 * read only between the Born and RoundOver events. Give-away pickups spawned here fly to their
 * matching slot icon when collected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public delegate void WeaponsUIEvent(string param);
public class WeaponsUI : MonoBehaviour
{
    [SerializeField]
    private Transform base_1;
    [SerializeField]
    private Transform base_2;

    [SerializeField]
    private Transform secondary_base_1;
    [SerializeField]
    private Transform secondary_base_2;
    [SerializeField]
    private Transform secondary_base_3;

    [SerializeField]
    private MainChar mainChar;
    [SerializeField]
    private HudUI hudUI;

    /// <summary>
    /// Icon prefabs; GetWeaponIconPrefabByName matches them by GameObject name, so each prefab's
    /// name must equal its weapon name.
    /// </summary>
    public List<Transform> weaponIcons;

    /// <summary>
    /// Name of the icon child in the slot pressed on mouse down. On release it decides between a
    /// switch and a deploy, and it is cleared after every release.
    /// </summary>
    [SerializeField]
    private string selectionStartWith;

    [SerializeField]
    private GiveAwayWeaponHolder giveAwayWeaponHolder;

    [SerializeField]
    private CoinPouchHandler coinPouchHolder;

    [SerializeField]
    private bool isMouseDown;

    /// <summary>
    /// Icon clones now shown in the primary slots, named after their weapons. They are rebuilt on
    /// each UpdateWeapons, and their count gives the next free slot number on unlock.
    /// </summary>
    [SerializeField]
    private List<Transform> primaryBases;
    [SerializeField]
    private List<Transform> secondaryBases;

    /// <summary>
    /// Copy of a secondary icon that follows the pointer while dragging; it is destroyed on release
    /// or in CleanUp.
    /// </summary>
    [field: SerializeField]
    public Transform currentDrag { get; private set; }

    /// <summary>
    /// Deployable weapon prefabs, found in PerformAction by GameObject name.
    /// </summary>
    [SerializeField]
    public GameObject[] secondaryWeapons;

    [SerializeField]
    public List<GiveAwayWeapon> giveAwayWeapons;

    [SerializeField]
    private Transform weaponsContainer;

    [SerializeField]
    private Transform giveAwayContainers;

    [SerializeField]
    private Text primary_base_1_text;
    [SerializeField]
    private Text primary_base_2_text;

    [SerializeField]
    private Text secondary_base_1_text;
    [SerializeField]
    private Text secondary_base_2_text;
    [SerializeField]
    private Text secondary_base_3_text;

    /// <summary>
    /// Count labels renamed to weapon names so UpdateCount can find them by name; rebuilt in
    /// UpdateWeapons.
    /// </summary>
    [SerializeField]
    private List<Text> countList;

    /// <summary>
    /// Set by Born and cleared by RoundOver; CheckState reads no input while it is false.
    /// </summary>
    private bool isRoundRunning;

    /// <summary>
    /// Holds tutorial 2 when it was still unfinished as a secondary give-away was collected.
    /// CheckState completes that tutorial after a deploy; it is not cleared there.
    /// </summary>
    private Tutorial tutorial;

    public static event WeaponsUIEvent WeaponSwitched;

    void Awake()
    {
        CallBackScript.CallBack += CallBackScriptCallHandler;
        Weapon.CountChanged += OnWeaponCountChangedHandler;
        Weapon.WeaponUnlocked += OnWeaponUnlockedHandler;
        MainChar.WeaponChanged += MainCharWeaponChanged;
        MainChar.RoundOver += OnRoundOverHandler;
        MainChar.Born += OnRoundStartHandler;
        GiveAwayWeapon.Collect += OnGiveAwayWeaponCollect;
        tutorial = null;
    }

    /// <summary>
    /// Only the listed weapon names are handled; for any other name the pickup is left untouched.
    /// Primary names look for their target among primaryBases, the rest among secondaryBases.
    /// </summary>
    private void OnGiveAwayWeaponCollect(string param, Transform giveAway)
    {
        if (
            param == "Shotgun" ||
            param == "Handgun" ||
            param == "Mp5" ||
            param == "M29" ||
            param == "Moltov" ||
            param == "Kamikaze Bee" ||
            param == "Penguin" ||
            param == "Elephant" ||
            param == "Drum" ||
            param == "GrenadeLauncher" ||
            param == "Sniper"
            )
        {
            // Vector2.zero doubles as "no matching slot icon", which later picks shrinking over
            // flying.
            Vector2 position = Vector2.zero;
            if (param == "Shotgun" || param == "Mp5" || param == "M29" || param == "Handgun" || param == "GrenadeLauncher" || param == "Sniper")
            {
                foreach (Transform transform in primaryBases)
                {
                    if (transform.name.Equals(param))
                    {
                        position = transform.position;
                        break;
                    }
                }
            }
            else
            {
                foreach (Transform transform in secondaryBases)
                {
                    if (transform.name.Equals(param))
                    {
                        position = transform.position;
                        break;
                    }
                }
            }

            if (param == "Moltov" || param == "Kamikaze Bee" || param == "Penguin" || param == "Elephant" || param == "Drum")
            {
                tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(2);
                if (tutorial != null)
                {
                    // The tutorial target is offset from the icon. Example: an icon at (2, -3)
                    // gives (2.5, -4, -1).
                    Vector3 targetPosition = new Vector3(position.x + 0.5f, position.y - 1f, -1);
                    // The tutorial UI gets a copy, because the original is animated and then
                    // destroyed below.
                    GameObject clone = Instantiate(giveAway.gameObject);
                    TutorialHandler.Instance.DisplayUI(2, targetPosition, clone.transform);
                }
            }

            // If no icon matched, the pickup shrinks to nothing over 0.5 s; otherwise it moves to
            // the icon. Either way it is destroyed when the tween completes.
            if (position.Equals(Vector2.zero))
            {
                giveAway.DOScale(Vector2.zero, 0.5f)
                    .SetEase(Ease.InCubic)
                    .OnComplete(() =>
                    {
                        Destroy(giveAway.gameObject);
                    });
            }
            else
            {
                giveAway.DOMove(position, 0.5f)
                    .SetEase(Ease.InCubic)
                    .OnComplete(() =>
                    {
                        Destroy(giveAway.gameObject);
                    });
            }
        }
    }

    /// <summary>
    /// Only "OnWeaponIconClick" is handled, and WeaponSwitched is raised only when the clicked name
    /// differs from the equipped weapon, so clicking the current weapon does nothing.
    /// </summary>
    private void CallBackScriptCallHandler(string Method, string param)
    {
        if (Method == "OnWeaponIconClick")
        {
            if (!mainChar.CurrentWeapon.Name.Equals(param))
            {
                // weapon changed
                if(WeaponSwitched != null)
                {
                    WeaponSwitched.Invoke(param);
                }
            }
        }
    }

    private void OnTweenCompleteHandler(Transform giveAway)
    {

    }

    private void OnRoundStartHandler(MainChar mainChar)
    {
        this.isRoundRunning = true;
    }

    private void OnRoundOverHandler(MainChar mainChar)
    {
        this.isRoundRunning = false;
    }

    /// <summary>
    /// For each primary icon, the slot's parent Animator plays "IconSelected" plus a punch scale
    /// when the icon matches the equipped weapon, and "IconBase" otherwise. Every slot parent
    /// therefore needs an Animator.
    /// </summary>
    private void MainCharWeaponChanged(MainChar mainCharacter)
    {
        string weaponName = mainCharacter.CurrentWeapon.Name;

        foreach (Transform transform in primaryBases)
        {
            if (transform.name == weaponName)
            {
                transform.parent.GetComponent<Animator>().Play("IconSelected");
                transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.2f), 0.25f, 10, 1f);
            }
            else
            {
                transform.parent.GetComponent<Animator>().Play("IconBase");
            }
        }
    }

    /// <summary>
    /// Starts a rebuild with empty icon lists and clears the old icon objects from every slot.
    /// </summary>
    private void Init()
    {
        this.primaryBases = new List<Transform>();
        this.secondaryBases = new List<Transform>();

        CleanUpPrimaryWeapons();
        CleanUpSecondaryWeapons();
    }

    /// <summary>
    /// The new weapon takes the next 1-based slot. Example: with one primary icon shown,
    /// SetWeapons(true, 2, name) is called. When 2 primary or 3 secondary slots are full nothing is
    /// assigned, but the UI is still rebuilt.
    /// </summary>
    private void OnWeaponUnlockedHandler(Weapon weapon)
    {
        if (weapon.IsPrimary)
        {
            if (this.primaryBases.Count < 2)
            {
                mainChar.SetWeapons(true, primaryBases.Count + 1, weapon.Name);
            }
        }
        else
        {
            if (this.secondaryBases.Count < 3)
            {
                mainChar.SetWeapons(false, secondaryBases.Count + 1, weapon.Name);
            }
        }

        UpdateWeapons(mainChar);
    }
    
    /// <summary>
    /// A button is interactable only while its weapon's Count is at least 1, so a count of 0
    /// disables the icon. Null weapons are ignored.
    /// </summary>
    private void OnWeaponCountChangedHandler(Weapon weapon)
    {
        if(weapon == null)
        {
            return;
        }
        foreach (Transform transform in secondaryBases)
        {
            if (transform.name.Equals(weapon.Name))
            {
                Button btn = transform.GetComponent<Button>();
                btn.interactable = weapon.Count >= 1;
            }
        }

        foreach (Transform transform in primaryBases)
        {
            if (transform.name.Equals(weapon.Name))
            {
                Button btn = transform.GetComponent<Button>();
                btn.interactable = weapon.Count >= 1;
            }
        }

        UpdateCount(weapon);
    }

    /// <summary>
    /// Children without a Text component are treated as icon clones. In base_1 such a child is
    /// destroyed only if it has a child named "infinite"; in base_2 every one is destroyed.
    /// </summary>
    private void CleanUpPrimaryWeapons()
    {
        foreach (Transform transform in this.base_1)
        {
            Text txt = transform.GetComponent<Text>();
            if (txt == null)
            {
                if (transform.Find("infinite") != null)
                {
                    Destroy(transform.gameObject);
                }
            }
        }
        foreach (Transform transform in this.base_2)
        {
            Text txt = transform.GetComponent<Text>();
            if (txt == null)
            {
                Destroy(transform.gameObject);
            }
        }
    }

    /// <summary>
    /// In all three secondary slots, every child without a Text component is destroyed.
    /// </summary>
    private void CleanUpSecondaryWeapons()
    {
        foreach (Transform transform in this.secondary_base_1)
        {
            Text txt = transform.GetComponent<Text>();
            if (txt == null)
            {
                Destroy(transform.gameObject);
            }
        }
        foreach (Transform transform in this.secondary_base_2)
        {
            Text txt = transform.GetComponent<Text>();
            if (txt == null)
            {
                Destroy(transform.gameObject);
            }
        }
        foreach (Transform transform in this.secondary_base_3)
        {
            Text txt = transform.GetComponent<Text>();
            if (txt == null)
            {
                Destroy(transform.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns null when no character is assigned.
    /// </summary>
    public string [] allSelectedWeapons
    {
        get
        {
            if(mainChar != null)
            {
                return mainChar.SelectedWeapons();
            }
            return null;
        }
    }

    /// <summary>
    /// Each call creates and initializes its own coin pouch instance.
    /// </summary>
    public void GenerateCoinPouchHolder()
    {
        CoinPouchHandler coinPouchHandler = Instantiate(coinPouchHolder);
        coinPouchHandler.Initialize();
    }

    /// <summary>
    /// While tutorial 5 is unfinished the holder appears at x = -1 and y between -1 and -0.5;
    /// otherwise x is in [0, 5] and y in [0.5, 1]. z is copied from this object.
    /// </summary>
    public void GenerateGiveAwayWeaponHolder(string giveAwayWeaponName, int giveAwayWeaponCount = 1, int extraTime = 0)
    {
        GiveAwayWeaponHolder giveAwayWeaponHolderClone = Instantiate(this.giveAwayWeaponHolder);
        Tutorial giveAwayTutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(5);
        if(giveAwayTutorial != null)
        {
            giveAwayWeaponHolderClone.transform.position = new Vector3(-1, Random.Range(-0.5f, -1), this.transform.position.z);
        }
        else
        {
            giveAwayWeaponHolderClone.transform.position = new Vector3(Random.Range(0f, 5f), Random.Range(0.5f, 1), this.transform.position.z);
        }

        if (this.giveAwayContainers != null)
        {
            giveAwayWeaponHolderClone.transform.parent = this.giveAwayContainers;
        }

        // The prefab is matched by comparing its ToString() result with the requested name. If
        // nothing matches, the holder stays empty and is never initialized.
        foreach (GiveAwayWeapon giveAwayWeapon in giveAwayWeapons)
        {
            if (giveAwayWeapon.ToString().Equals(giveAwayWeaponName))
            {
                GiveAwayWeapon giveAwayWeaponClone = Instantiate(giveAwayWeapon, giveAwayWeaponHolderClone.transform, false);
                // Renamed so name-based lookups, such as the Collect handler, see the weapon name
                // and not an instance name.
                giveAwayWeaponClone.name = giveAwayWeaponName;
                giveAwayWeaponClone.Initialize(giveAwayWeaponName, giveAwayWeaponCount, giveAwayWeaponHolderClone, this.hudUI);
                giveAwayWeaponHolderClone.Initialize(giveAwayWeaponClone, extraTime);
                break;
            }            
        }        
    }

    /// <summary>
    /// Weapons are split by IsPrimary in the order SelectedWeapons returns them. Names
    /// WeaponsManager doesn't know are skipped. Only the first 2 primary and first 3 secondary
    /// weapons get slots.
    /// </summary>
    public void UpdateWeapons(MainChar mainChar)
    {
        this.mainChar = mainChar;      
        this.countList = new List<Text>();
        Init();
        string[] weapons = mainChar.SelectedWeapons();
        List<string> primaryWeapons = new List<string>();
        List<string> secondaryWeapons = new List<string>();
        foreach (string weapon in weapons)
        {
            if (weapon != null)
            {
                if (!string.IsNullOrEmpty(weapon) || !weapon.Equals("null"))
                {
                    Weapon weaponData = WeaponsManager.Instance.GetWeaponByName(weapon);
                    if(weaponData == null)
                    {
                        continue;
                    }
                    if (weaponData.IsPrimary)
                    {
                        primaryWeapons.Add(weapon);
                    }
                    else
                    {
                        secondaryWeapons.Add(weapon);
                    }
                }
            }
        }
        DisplayPrimaryWeapons(primaryWeapons);
        DisplaySecondaryWeapons(secondaryWeapons);

        // update weapon count
        foreach (string weapon in weapons)
        {
            if (weapon != null)
            {
                Weapon weaponData = WeaponsManager.Instance.GetWeaponByName(weapon);
                if(weaponData == null)
                {
                    continue;
                }
                OnWeaponCountChangedHandler(weaponData);
            }
        }
    }

    /// <summary>
    /// The first primary weapon goes into base_1 and the second into base_2. base_2 is hidden when
    /// fewer than two exist; base_1 is only ever shown here, never hidden. Example: ["Shotgun"]
    /// puts Shotgun in base_1 and hides base_2.
    /// </summary>
    private void DisplayPrimaryWeapons(List<string> primaryWeapons)
    {
        CleanUpPrimaryWeapons();
        List<Transform> weaponIconPrefabList = new List<Transform>();
        foreach (string primaryWeapon in primaryWeapons)
        {
            weaponIconPrefabList.Add(GetWeaponIconPrefabByName(primaryWeapon));
        }
        Transform clone = null;
        if (weaponIconPrefabList.Count > 0)
        {
            this.base_1.gameObject.SetActive(true);
            // Created at the slot position and parented to it. The name is set to the weapon name
            // so the name-based lookups in the handlers and in CheckState find it.
            clone = Instantiate(weaponIconPrefabList[0], this.base_1.position, Quaternion.identity, this.base_1);
            clone.name = primaryWeapons[0];
            if (this.primary_base_1_text != null)
            {
                // Renaming the label to the weapon name is what links it to that weapon in
                // UpdateCount.
                this.primary_base_1_text.name = clone.name;
                this.countList.Add(this.primary_base_1_text);
            }
            this.primaryBases.Add(clone);
        }

        if (weaponIconPrefabList.Count > 1)
        {
            this.base_2.gameObject.SetActive(true);
            clone = Instantiate(weaponIconPrefabList[1], this.base_2.position, Quaternion.identity, this.base_2);
            clone.name = primaryWeapons[1];
            if (this.primary_base_2_text != null)
            {
                this.primary_base_2_text.name = clone.name;
                this.countList.Add(this.primary_base_2_text);
            }
            this.primaryBases.Add(clone);
        }
        else
        {
            this.base_2.gameObject.SetActive(false);
        }

        foreach (string primaryWeapon in primaryWeapons)
        {
            UpdateCount(WeaponsManager.Instance.GetWeaponByName(primaryWeapon));
        }
    }

    /// <summary>
    /// Returns the first prefab whose name matches exactly, or null.
    /// </summary>
    private Transform GetWeaponIconPrefabByName(string weaponName)
    {
        foreach (Transform weaponIcon in this.weaponIcons)
        {
            if (weaponIcon.name.Equals(weaponName))
            {
                return weaponIcon;
            }
        }
        return null;
    }

    /// <summary>
    /// Works like the primary version but with three slots, each hidden when unused. Example: two
    /// secondary weapons fill slots 1 and 2 and hide slot 3.
    /// </summary>
    private void DisplaySecondaryWeapons(List<string> secondaryWeapons)
    {
        CleanUpSecondaryWeapons();
        List<Transform> weaponIconPrefabList = new List<Transform>();
        foreach (string secondaryWeapon in secondaryWeapons)
        {
            weaponIconPrefabList.Add(GetWeaponIconPrefabByName(secondaryWeapon));
        }
        Transform clone = null;
        if (weaponIconPrefabList.Count > 0)
        {
            this.secondary_base_1.gameObject.SetActive(true);
            clone = Instantiate(weaponIconPrefabList[0], this.secondary_base_1.position, Quaternion.identity, this.secondary_base_1);
            clone.name = secondaryWeapons[0];
            if (this.secondary_base_1_text != null)
            {
                this.secondary_base_1_text.name = clone.name;
                this.countList.Add(this.secondary_base_1_text);
            }
            this.secondaryBases.Add(clone);
        }else
        {
            this.secondary_base_1.gameObject.SetActive(false);
        }

        if (weaponIconPrefabList.Count > 1)
        {
            this.secondary_base_2.gameObject.SetActive(true);
            clone = Instantiate(weaponIconPrefabList[1], this.secondary_base_2.position, Quaternion.identity, this.secondary_base_2);
            clone.name = secondaryWeapons[1];
            if (this.secondary_base_2_text != null)
            {
                this.secondary_base_2_text.name = clone.name;
                this.countList.Add(this.secondary_base_2_text);
            }
            this.secondaryBases.Add(clone);
        }
        else
        {
            this.secondary_base_2.gameObject.SetActive(false);
        }

        if (weaponIconPrefabList.Count > 2)
        {
            this.secondary_base_3.gameObject.SetActive(true);
            clone = Instantiate(weaponIconPrefabList[2], this.secondary_base_3.position, Quaternion.identity, this.secondary_base_3);
            clone.name = secondaryWeapons[2];
            if (this.secondary_base_3_text != null)
            {
                this.secondary_base_3_text.name = clone.name;
                this.countList.Add(this.secondary_base_3_text);
            }
            this.secondaryBases.Add(clone);
        }
        else
        {
            this.secondary_base_3.gameObject.SetActive(false);
        }

        foreach (string secondaryWeapon in secondaryWeapons)
        {
            UpdateCount(WeaponsManager.Instance.GetWeaponByName(secondaryWeapon));
        }
    }

    private void Update()
    {
        CheckState();
    }

    /// <summary>
    /// Reads the pointer only during a round. Press, drag and release are handled in the same
    /// frame-by-frame method, and the state is kept in selectionStartWith, currentDrag and
    /// isMouseDown.
    /// </summary>
    private void CheckState()
    {
        if (!this.isRoundRunning)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A zero-direction ray tests only what lies under the pointer's world position.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit.collider != null)
            {
                if (hit.collider.tag.Equals("slots"))
                {
                    Transform slot = hit.collider.transform;
                    if (slot.childCount > 1)
                    {
                        // The slot's child at index 1 is read as its icon. The names "infinite"
                        // and "Text" mean there is no draggable weapon there.
                        selectionStartWith = slot.GetChild(1).name;
                        if (!selectionStartWith.Equals("infinite"))
                        {
                            // Any other name must resolve in WeaponsManager; only non-primary
                            // weapons start a drag.
                            if(!selectionStartWith.Equals("Text") && !WeaponsManager.Instance.GetWeaponByName(selectionStartWith).IsPrimary)
                            {
                                // Only fully opaque icons (alpha of at least 0.99) can be dragged.
                                if (slot.GetChild(1).GetComponent<SpriteRenderer>().color.a >= 0.99f)
                                {
                                    currentDrag = Instantiate(slot.GetChild(1), new Vector3(slot.position.x, slot.position.y, slot.position.z), Quaternion.identity);
                                    currentDrag.name = slot.GetChild(1).name;
                                    currentDrag.DOPunchScale(new Vector3(2, 2, 2), 0.25f, 10, 1f);
                                    isMouseDown = true;
                                }
                            }                            
                        }
                    }
                }
            }
        }

        if (isMouseDown && currentDrag != null)
        {
            // The drag copy follows the pointer, with z flattened to 0.
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mouseWorldPos.z = 0;
            currentDrag.position = mouseWorldPos;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isMouseDown = false;

            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            // Releasing over a slot never deploys: this branch switches only when press and
            // release hit the same primary icon that isn't equipped. A secondary drag released
            // over a slot is just discarded below.
            if (selectionStartWith != "infinite" && selectionStartWith != "Text" && hit.collider != null && hit.collider.tag.Equals("slots"))
            {
                if (hit.collider.transform.childCount > 1)
                {
                    string hitCollideName = hit.collider.transform.GetChild(1).name;
                    if (
                        selectionStartWith != null &&
                        selectionStartWith.Equals(hitCollideName) &&
                        !mainChar.CurrentWeapon.Name.Equals(hitCollideName) && WeaponsManager.Instance.GetWeaponByName(hitCollideName).IsPrimary
                    )
                    {
                        // weapon changed
                        if (WeaponSwitched != null)
                        {
                            WeaponSwitched.Invoke(hitCollideName);
                        }
                    }
                }
            }else if(currentDrag != null)
            {
                // Releasing a drag anywhere other than a slot deploys that weapon at the pointer.
                PerformAction(currentDrag.name, Input.mousePosition);
                if (tutorial != null)
                {
                    TutorialHandler.Instance.Complete(2);
                }
            }
            
            if(currentDrag != null)
            {
                Destroy(currentDrag.gameObject);
            }
            // Cleared so the next press starts fresh; a release after a press off any slot finds
            // null here.
            selectionStartWith = null;
        }
    }

    /// <summary>
    /// Finds the prefab by name and spawns it. Penguin goes to x = -2 and Elephant to x = 0, both
    /// with y in [-1.25, -1]. Drum goes to the pointer x at y = 4. Kamikaze Bee and Moltov go to
    /// the pointer x minus 4 at y = 5; example: pointer x 3 gives (-1, 5). Other names land at
    /// (pointer x, 0). An unknown name spawns nothing.
    /// </summary>
    public void PerformAction(string weaponName, Vector3 pos)
    {
        pos = Camera.main.ScreenToWorldPoint(pos);
        pos.z = 0;
        GameObject weapon = null;
        for (int i = 0; i < this.secondaryWeapons.Length; i++)
        {
            if (this.secondaryWeapons[i].name.Equals(weaponName))
            {
                weapon = this.secondaryWeapons[i];
                break;
            }
        }

        if (weapon != null)
        {
            GameObject clone = Instantiate(weapon);
            bool isCommonPos = true;
            float posX = pos.x;
            float posY = 0f;
            switch (weapon.name)
            {
                case "Penguin":
                    posX = -2f;
                    posY = Random.Range(-1f, -1.25f);
                    clone.GetComponent<Penguin>().Initialize(weapon.name);
                    // Each case calls Initialize first and then takes one from Count, once per
                    // deploy.
                    clone.GetComponent<Penguin>().Count -= 1;
                    break;
                case "Elephant":
                    posX = 0;
                    posY = Random.Range(-1f, -1.25f);
                    clone.GetComponent<Elephant>().Initialize(weapon.name);
                    clone.GetComponent<Elephant>().Count -= 1;
                    break;
                case "Drum":
                    // Drum sets its own position before Initialize, so the shared placement below
                    // is skipped.
                    isCommonPos = false;
                    posY = 4;
                    clone.transform.position = new Vector3(posX, posY, pos.z);
                    clone.GetComponent<Drum>().Initialize(weapon.name);
                    clone.GetComponent<Drum>().Count -= 1;
                    break;
                case "Kamikaze Bee":
                    posY = 5;
                    posX -= 4;
                    clone.GetComponent<KamikazeBee>().Initialize(weapon.name);
                    clone.GetComponent<KamikazeBee>().Count -= 1;
                    break;
                case "Moltov":
                    posY = 5;
                    posX -= 4;
                    clone.GetComponent<Molotov>().Initialize(weapon.name);
                    clone.GetComponent<Molotov>().Count -= 1;
                    break;
            }

            if (isCommonPos)
            {
                clone.transform.position = new Vector3(posX, posY, pos.z);
            }

            if (this.weaponsContainer != null)
            {
                // Parenting under weaponsContainer lets CleanUp destroy every deployed weapon.
                clone.transform.parent = this.weaponsContainer;
            }
        }
    }

    /// <summary>
    /// Writes the weapon's Count into every label named after it. Nothing happens for a null weapon
    /// or an empty label list.
    /// </summary>
    private void UpdateCount(Weapon weapon)
    {
        if (weapon != null && this.countList != null && this.countList.Count > 0)
        {
            foreach (Text text in this.countList)
            {
                if (text != null)
                {
                    if (text.name.Equals(weapon.Name))
                    {
                        text.text = weapon.Count.ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys deployed weapons, the drag copy and all give-aways. isMouseDown and
    /// selectionStartWith are left as they are.
    /// </summary>
    public void CleanUp()
    {
        if (this.weaponsContainer != null)
        {
            foreach (Transform weapon in this.weaponsContainer)
            {
                Destroy(weapon.gameObject);
            }
        }

        if (this.currentDrag != null)
        {
            Destroy(this.currentDrag.gameObject);
        }

        if (this.giveAwayContainers != null)
        {
            foreach (Transform giveAway in this.giveAwayContainers)
            {
                Destroy(giveAway.gameObject);
            }
        }
    }

    /// <summary>
    /// Removes every handler added in Awake, so the static events stop calling into this destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        currentDrag = null;
        isMouseDown = false;
        selectionStartWith = null;
        Weapon.CountChanged -= OnWeaponCountChangedHandler;
        CallBackScript.CallBack -= CallBackScriptCallHandler;
        Weapon.WeaponUnlocked -= OnWeaponUnlockedHandler;
        MainChar.WeaponChanged -= MainCharWeaponChanged;
        MainChar.RoundOver -= OnRoundOverHandler;
        MainChar.Born -= OnRoundStartHandler;
        GiveAwayWeapon.Collect -= OnGiveAwayWeaponCollect;
    }
}
