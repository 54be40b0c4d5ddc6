/*
 * Runs the shop popup, which shows weapons, NPC characters or an extras panel depending on a tab
 * index, and keeps its coin and potion counters in step with GameData. Show reads the tab from its
 * string argument and refreshes the counters. It then reparses weapon data through WeaponsManager
 * and rebuilds the tab through OnCategoriesClickHandler, and last it sends a shopOpen analytics
 * event. Every tab switch destroys the SlotsButton children under content and builds new ones from
 * slotButtonRef. Start subscribes to the static coin and potion events and to the two purchase
 * buttons, and OnDestroy removes all four.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

using DG.Tweening;

using MiniJSON;

public class ShopUI : PopupBase {

    /// <summary>
    /// Resized by DisplayContent to width 828.5 for tabs 0 to 2 and 1425 for tab 3, while its
    /// height is kept.
    /// </summary>
    [SerializeField]
    private RectTransform baseImage = null;
    /// <summary>
    /// The tab that is showing: 0 primary weapons, 1 secondary weapons, 2 NPC characters, 3 extras.
    /// When Show gets no target, this value carries over from the last open.
    /// </summary>
    [SerializeField]
    private int _lastOpenShopTabIndex = 0;

    /// <summary>
    /// Tab buttons in the same order as _lastOpenShopTabIndex. Each one needs an Animator with
    /// states named active and enactive.
    /// </summary>
    [SerializeField]
    private List<Button> _categories = null;

    /// <summary>
    /// Parent of the slot instances. Start looks it up by path when the inspector left it empty.
    /// </summary>
    [SerializeField]
    private Transform content = null;

    [SerializeField]
    private SlotsButton slotButtonRef = null;

    [SerializeField]
    private Button coinPurchase = null;

    [SerializeField]
    private Button potionPurchase = null;

    [SerializeField]
    private Text coinsText = null;
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Text potionText = null;

    [SerializeField]
    private ShopInfoPanel shopInfoPanel = null;

    [SerializeField]
    private BuyShopPanel buyShopPanel = null;

    [SerializeField]
    private NotEnoughCoinsPopup notEnoughCoins = null;

    [SerializeField]
    private PurchaseConfirmPopup purchaseConfirmPopup = null;

    [SerializeField]
    private ShopTutorial shopTutorial = null;

    protected override void Start() {
        base.Start();

        _armatureComponent = null;
        if (content == null) {
            content = transform.Find("Scroll View/Viewport/Content");
        }

        // These are static events, so OnDestroy must remove these handlers, or the destroyed popup
        // would still receive calls.
        GameData.CoinsChanged += OnCoinsChanged;
        GameData.PotionsChanged += OnPotionsChanged;

        coinPurchase.onClick.AddListener(ShowPurchaseTab);
        potionPurchase.onClick.AddListener(ShowPurchaseTab);
    }

    /// <summary>
    /// Switches to the extras tab unless it is already open. Both the coin and the potion purchase
    /// buttons call this.
    /// </summary>
    public void ShowPurchaseTab() {
        if (this._lastOpenShopTabIndex != 3) {
            Show("3");
        }
    }

    /// <summary>
    /// Tweens the counter to the new value over 0.25s with scrambled digits, and only when the
    /// value differs from the shown number, so repeated equal values don't restart the tween. The
    /// text on display must parse as an integer.
    /// </summary>
    private void OnCoinsChanged(int coins) {
        if (coinsText != null && int.Parse(coinsText.text) != coins) {
            coinsText.DOText(coins.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    private void OnPotionsChanged(int potions) {
        if (potionText != null && int.Parse(potionText.text) != potions) {
            potionText.DOText(potions.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    /// <summary>
    /// Both sub-popups are hidden first so neither stays over the shop. A null or empty
    /// targetAction keeps the previous tab; otherwise it must be an integer index, so "3" opens
    /// extras.
    /// </summary>
    public override void Show(string targetAction = null) {
        notEnoughCoins.Hide();
        purchaseConfirmPopup.Hide();

        base.Show(targetAction);

        if (!string.IsNullOrEmpty(targetAction)) {
            _lastOpenShopTabIndex = int.Parse(targetAction);
        }

        // Runs the current totals through the change handlers, so the counters are right even if
        // events fired while the shop was hidden.
        OnCoinsChanged(GameData.Instance.Coins);
        OnPotionsChanged(GameData.Instance.Potions);

        // Weapon data is reparsed before the slots are built, so unlock state and the character's
        // weapon slots are current when DisplayContent reads them.
        ParseWeaponsData();
        OnCategoriesClickHandler(_lastOpenShopTabIndex);

        string eventName = "shopOpen";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties["OpenShopTabIndex"] = _lastOpenShopTabIndex;
        properties["level"] = RootUI.selectedLevel;
        properties["potions"] = GameData.Instance.Potions;
        properties["coins"] = GameData.Instance.Coins;
        properties["version"] = Application.version;

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Starts the shop tutorial, if one is assigned, once the show transition has finished.
    /// </summary>
    protected override void Shown() {
        base.Shown();

        if (shopTutorial != null) {
            shopTutorial.Activate();
        }
    }

    /// <summary>
    /// Old slots are cleared before new ones are built. After that the tab animators switch so that
    /// only the button at index plays active. EquipmentHandler is resized to the same index, and
    /// the buy panel is set up only for the extras tab.
    /// </summary>
    public void OnCategoriesClickHandler(int index) {
        _lastOpenShopTabIndex = index;

        ClearContent();
        DisplayContent();

        for (int i = 0; i < this._categories.Count; i++) {
            if (i != index) {
                this._categories[i].GetComponent<Animator>().Play("enactive");
            } else {
                this._categories[i].GetComponent<Animator>().Play("active");
            }
        }
        EquipmentHandler.Instance.Resize(index);

        if (index == 3 && buyShopPanel != null) {
            buyShopPanel.Initialize();
        }
    }

    public void ParseWeaponsData() {
        WeaponsManager.Instance.ParseData();
        WeaponsManager.Instance.ParseMainCharWeapons();
    }

    /// <summary>
    /// Fills content for the current tab and tweens baseImage to that tab's width. Extras creates
    /// no slots and starts the resize after 0.1s.
    /// </summary>
    private void DisplayContent() {
        // Position among the slots that were actually created, passed to each slot as its index.
        // Only weapons that match the tab count: with [primary A, secondary B, primary C] on tab
        // 0, A gets 0 and C gets 1.
        int col = 0;

        Vector2 size = baseImage.sizeDelta;
        float delay = 0f;

        switch (_lastOpenShopTabIndex) {
            case 0:
            case 1:
                if (_lastOpenShopTabIndex == 0) {
                    titleText.text = "Primary Weapons";
                } else {
                    titleText.text = "Secondary Weapons";
                }
                size = new Vector2(828.5f, size.y);

                if (shopInfoPanel != null) {
                    shopInfoPanel.Activate = true;
                }

                if (buyShopPanel != null) {
                    buyShopPanel.Activate = false;
                }
                
                List<Weapon> weaponsList = WeaponsManager.Instance.Weapons;
                foreach (Weapon weapon in weaponsList) {
                    if (weapon.IsPrimary && _lastOpenShopTabIndex == 0) {
                        SlotsButton sl = Instantiate(slotButtonRef);
                        sl.transform.SetParent(content, false);

                        sl.Initialize(this, weapon.Name, _lastOpenShopTabIndex, WeaponsManager.Instance.isUnlocked(weapon.Name), col);
                        
                        col++;
                    }
                    else if (!weapon.IsPrimary && _lastOpenShopTabIndex == 1) {
                        SlotsButton sl = Instantiate(slotButtonRef);
                        sl.transform.SetParent(content, false);

                        sl.Initialize(this, weapon.Name, _lastOpenShopTabIndex, WeaponsManager.Instance.isUnlocked(weapon.Name), col);
                        ++col;
                    }
                }
                break;
            case 2:
                titleText.text = "NPC Characters";

                if (shopInfoPanel != null) {
                    shopInfoPanel.Activate = true;
                }

                if (buyShopPanel != null) {
                    buyShopPanel.Activate = false;
                }

                size = new Vector2(828.5f, size.y);
                // NPC data is parsed for the selected level before the list is read.
                NPCManager.Instance.ParseData(RootUI.selectedLevel);
                List<NPCCharacter> npcList = NPCManager.Instance.AllNpcCharacters;
                foreach (NPCCharacter npc in npcList) {
                    SlotsButton sl = Instantiate(slotButtonRef);
                    sl.transform.SetParent(content, false);

                    sl.Initialize(this, npc.Name, _lastOpenShopTabIndex, NPCManager.Instance.isUnlocked(npc.Name), col);
                    ++col;
                }
                break;
            case 3:
                titleText.text = "Extras";

                size = new Vector2(1425f, size.y);
                delay = 0.1f;

                if (shopInfoPanel != null) {
                    shopInfoPanel.Activate = false;
                }

                if (buyShopPanel != null) {
                    buyShopPanel.Activate = true;
                }
                break;
        }
        // The tween lasts 0.25s with InExpo easing; delay stays 0 on every tab but extras.
        baseImage.DOSizeDelta(size, 0.25f).SetDelay(delay).SetEase(Ease.InExpo);
    }

    /// <summary>
    /// Each slot destroys itself through SlotsButton.Clear, which also removes its listeners. Every
    /// child of content must carry a SlotsButton, since the result is used without a null check.
    /// </summary>
    private void ClearContent() {
        foreach (Transform item in content) {
            SlotsButton sl = item.GetComponent<SlotsButton>();
            sl.Clear();
        }
    }
    /// <summary>
    /// Plays the tap sound and reparses weapon data, then moves to level selection if a root UI is
    /// set.
    /// </summary>
    public void OnMapClick() {
        SFXManager.Instance.PlaySoundTap();
        ParseWeaponsData();

        if (rootUI != null) {
            rootUI.ShowLevelSelection();
        }
    }

    /// <summary>
    /// Removes exactly what Start added, before the base class cleans up.
    /// </summary>
    protected override void OnDestroy() {
        GameData.CoinsChanged -= OnCoinsChanged;
        GameData.PotionsChanged -= OnPotionsChanged;

        coinPurchase.onClick.RemoveListener(ShowPurchaseTab);
        potionPurchase.onClick.RemoveListener(ShowPurchaseTab);

        base.OnDestroy();
    }
}
