/*
 * Drives one selectable shop slot for a weapon or an NPC. An unlocked slot plays a DragonBones
 * animation and a locked one plays a Unity Animator clip; the slot also shows a buy icon when
 * coins cover a cost and toggles equip and unequip buttons. Initialize must run after
 * instantiation to store the item, category and index and to attach click listeners. Selecting a
 * slot raises the static Selected event, and every slot hides its equip buttons on it. The buttons
 * come back only when the armature finishes a loop after a click. Clear undoes every subscription
 * and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

using DragonBones;

public class SlotsButton : MonoBehaviour {

    /// <summary>
    /// Shown when the coin total covers the item's next cost; it may be left unassigned.
    /// </summary>
    [SerializeField]
    private GameObject buyIcon = null;
    [SerializeField]
    protected DragonBones.Animation _animator = null;
    [SerializeField]
    protected Animator _unityAnimator = null;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent = null;

    [SerializeField]
    private RectTransform rect = null;
    [SerializeField]
    private ShopUI _shopUI = null;

    /// <summary>
    /// Set by Initialize: categorie is the shop tab, and index is the slot's position within that
    /// tab, compared against GameData.Instance.shopSelectedItems.
    /// </summary>
    private string itemName = null;
    private int categorie = 0;
    private int index = 0;

    private bool unlocked = false;
    /// <summary>
    /// True only after a click has gone through Select. It makes the loop-complete handler show
    /// equip buttons for clicked slots only.
    /// </summary>
    private bool isClick = false;

    /// <summary>
    /// Static events shared by all slots. Equiped passes the item name with true for an equip and
    /// false for an unequip.
    /// </summary>
    public static event SlotsButtonEvent Selected;
    public static event SlotsButtonExtendedEvent Equiped;

    public string openingState = "open";

    [SerializeField]
    private Button equipButton = null;
    [SerializeField]
    private Button unEquipButton = null;

    /// <summary>
    /// Falls back to the child armature and its own RectTransform. The static subscriptions are
    /// made here, so they exist even before Initialize; Clear and OnDestroy remove them.
    /// </summary>
    private void Awake() {
        if (_armatureComponent == null) {
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        }

        if (rect == null) {
            rect = GetComponent<RectTransform>();
        }

        SlotsButton.Selected += OnSlotSelected;
        CardEquipButton.UnEquip += OnCardUnEquipHandler;
        GameData.CoinsChanged += OnCoinsChanged;
    }

    /// <summary>
    /// Mirrors an unequip made from a card by matching the item name.
    /// </summary>
    private void OnCardUnEquipHandler(string cardName) {
        if (cardName.Equals(itemName)) {
            OnUnEquipHandler();
        }
    }

    /// <summary>
    /// Marks the slot unlocked, shows its armature and takes the click path, which also saves the
    /// slot as its category's selection.
    /// </summary>
    public void OnWeaponUnlocked() {
        unlocked = true;
        _armatureComponent.gameObject.SetActive(unlocked);
        ClickHandler();
    }

    /// <summary>
    /// Binds the slot to an item and resets isClick. The button listeners added here are removed in
    /// Clear.
    /// </summary>
    public void Initialize(ShopUI shop, string itemName, int categorie = 0, bool isUnlocked = true, int index = 0) {
        _shopUI = shop;

        this.itemName = itemName;
        this.categorie = categorie;
        this.index = index;
        unlocked = isUnlocked;

        name = this.itemName;
        isClick = false;

        if (_armatureComponent != null) {
            // The armature's animation handles unlocked playback, and its loop-complete event
            // drives the equip buttons.
            _animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        if (_unityAnimator == null) {
            _unityAnimator = GetComponent<Animator>();
        }

        // Nothing plays when there is no armature. The slot at index 0 is selected even when
        // locked, so each category starts with an item shown.
        if (_animator != null) {
            _armatureComponent.gameObject.SetActive(isUnlocked);
            if (isUnlocked || index == 0) {
                Select(false);
            }
            else {
                // A locked slot shows its static Image and plays the Unity Animator state named
                // after the item.
                gameObject.GetComponent<Image>().enabled = true;
                _unityAnimator.Play(itemName);
            }
        }

        equipButton.gameObject.SetActive(false);
        unEquipButton.gameObject.SetActive(false);

        // Equip buttons start hidden; only AnimationEventHandler shows them again.
        GetComponent<Button>().onClick.AddListener(ClickHandler);
        equipButton.onClick.AddListener(OnEquipHandler);
        unEquipButton.onClick.AddListener(OnUnEquipHandler);
        // Sets the buy icon for the current coins right away instead of waiting for a change
        // event.
        OnCoinsChanged(GameData.Instance.Coins);
    }

    /// <summary>
    /// Any slot's selection, this one's included, hides this slot's equip buttons.
    /// </summary>
    private void OnSlotSelected(string itemName, int categorie, int index, SlotsButton slot) {
        equipButton.gameObject.SetActive(false);
        unEquipButton.gameObject.SetActive(false);
    }

    private void OnEquipHandler() {
        equipButton.gameObject.SetActive(false);
        unEquipButton.gameObject.SetActive(true);

        if (Equiped != null) {
            Equiped(itemName, true);
        }
    }


    private void OnUnEquipHandler() {
        if (equipButton != null) {
            equipButton.gameObject.SetActive(true);
        }
        if (unEquipButton != null) {
            unEquipButton.gameObject.SetActive(false);
        }

        if (Equiped != null) {
            Equiped(itemName, false);
        }
    }

    /// <summary>
    /// Plays the item's animation and raises Selected. A click always fires it. Otherwise it fires
    /// only when this slot is the category's saved selection or none is saved (below 0). With
    /// shopSelectedItems[1] = 2, only the slot with index 2 in category 1 announces itself when
    /// built.
    /// </summary>
    private void Select(bool fromClick = false) {
        isClick = false;
        equipButton.gameObject.SetActive(false);
        unEquipButton.gameObject.SetActive(false);


        if (unlocked) {
            gameObject.GetComponent<Image>().enabled = false;
            // This item's armature animation name has no space.
            if (itemName == "Kamikaze Bee") {
                _animator.Play("KamikazeBee", 1);
            } else {
                _animator.Play(itemName, 1);
            }
        }
        else {
            gameObject.GetComponent<Image>().enabled = true;
            _unityAnimator.Play(itemName);
        }

        if (Selected != null) {
            if (fromClick) {
                Selected(itemName, categorie, index, this);
            }
            else
                if (GameData.Instance.shopSelectedItems[categorie] > -1) {
                    if (index == GameData.Instance.shopSelectedItems[categorie]) {
                        Selected(itemName, categorie, index, this);
                    }
                }
                else {
                    Selected(itemName, categorie, index, this);
                }
        }
    }

    /// <summary>
    /// Only unlocked items are saved as the category's selection, but locked ones are still
    /// selected. isClick is set after Select because Select resets it to false.
    /// </summary>
    private void ClickHandler() {

        if (unlocked) {
            GameData.Instance.shopSelectedItems[categorie] = index;
        }

        Select(true);
        isClick = true;
        SFXManager.Instance.PlaySoundTap();
    }

    private void ChangeBuyIcon(bool visible) {
        if (buyIcon != null) {
            buyIcon.SetActive(visible);
        }
    }

    /// <summary>
    /// Decides the buy icon. An NPC gets it when its buy cost is affordable. An unlocked weapon
    /// gets it when a nonzero level-upgrade cost is affordable, and a locked weapon when its buy
    /// cost is. An item neither manager knows gets no icon.
    /// </summary>
    private void OnCoinsChanged(int coins) {
        Weapon weapon = WeaponsManager.Instance.GetWeaponByName(itemName);

        ChangeBuyIcon(false);
        if (weapon == null) {
            NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(itemName);
            if (npc != null && npc.BuyCost <= coins) {
                ChangeBuyIcon(true);
            }
        } else {
            if (WeaponsManager.Instance.isUnlocked(itemName)) {
                if (weapon.RequiredCoinsForLevelupgrade > 0 && weapon.RequiredCoinsForLevelupgrade <= coins) {
                    ChangeBuyIcon(true);
                }
                if (weapon.RequiredCoinsForAmmoCountChange > 0 && weapon.RequiredCoinsForAmmoCountChange <= coins) {
                }
            } else if (weapon.BuyCost <= coins) {
                ChangeBuyIcon(true);
            }
        }
    }

    /// <summary>
    /// At each completed loop, for a clicked, unlocked item other than Shotgun, shows equip or
    /// unequip to match the current equipment. The Image is re-enabled in every case.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
        switch (type) {
            case EventObject.LOOP_COMPLETE:

                bool isEquip = EquipmentHandler.Instance.isEquiped(itemName);

                if (itemName != "Shotgun" && unlocked && isClick) {
                    if (isEquip) {
                        equipButton.gameObject.SetActive(false);
                        unEquipButton.gameObject.SetActive(true);
                    } else {
                        equipButton.gameObject.SetActive(true);
                        unEquipButton.gameObject.SetActive(false);
                    }
                }
                GetComponent<Image>().enabled = true;

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Removes every listener that Awake and Initialize added, then destroys the GameObject. ShopUI
    /// calls this for each old slot when the tab changes.
    /// </summary>
    public void Clear() {
        if (_armatureComponent != null) {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        GetComponent<Button>().onClick.RemoveListener(ClickHandler);
        equipButton.onClick.RemoveListener(OnEquipHandler);
        unEquipButton.onClick.RemoveListener(OnUnEquipHandler);

        SlotsButton.Selected -= OnSlotSelected;
        CardEquipButton.UnEquip -= OnCardUnEquipHandler;
        GameData.CoinsChanged -= OnCoinsChanged;

        Destroy(gameObject);
    }

    /// <summary>
    /// Repeats the static unsubscribes for slots destroyed without Clear; removing a handler that
    /// is not attached has no effect.
    /// </summary>
    private void OnDestroy() {
        SlotsButton.Selected -= OnSlotSelected;
        CardEquipButton.UnEquip -= OnCardUnEquipHandler;
        GameData.CoinsChanged -= OnCoinsChanged;
    }
}
