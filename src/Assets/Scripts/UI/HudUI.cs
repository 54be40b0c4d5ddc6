/*
 * Drives the in-game HUD: it slides the panels in and out, shows coin and potion counts, fills the
 * health bar, and runs the enemy progress bar and the weapon quivers. Start subscribes the
 * handlers to static game events and OnDestroy removes them. Weapon switches pick the active
 * quiver, and QuiverCounter and MaxQuiver read from that quiver. StartEnemyBar stores the total
 * health that ChangeHealthUI divides by, so it must run before health updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public delegate void HudUIEvent();

public class HudUI : MonoBehaviour
{
    /// <summary>
    /// Set only by StartEnemyBar and used as the divisor in ChangeHealthUI.
    /// </summary>
    private int origionalHealth = 0;
    [SerializeField] private RectTransform HudPanel = null;
    [SerializeField] private RectTransform quiver = null;
    [SerializeField] private RectTransform primaryBase = null;
    [SerializeField] private RectTransform secondaryBase = null;
    [SerializeField] private RectTransform heroBase = null;
    [SerializeField] private RectTransform coinIcon = null;
    [SerializeField] private RectTransform potionsIcon = null;

    [Range(0, 1)]
    [SerializeField] private const float time = 0.5f;
    [SerializeField] private Image healthBar = null;
    [SerializeField] private RectTransform headIcon = null;
    [SerializeField] private RectTransform HudEnemy = null;
    [SerializeField] private Text coinsText = null;
    [SerializeField] private Text potionsText = null;
    [SerializeField] private Button puaseButton = null;
    [SerializeField] private List<QuiverManager> quiversList = null;
    private QuiverManager activeQuiver = null;
    /// <summary>
    /// Set by the tutorial start and end events, and checked by Pause.
    /// </summary>
    private bool tutorialRunning;

    public static event HudUIEvent GAME_PAUSED;

    void Start()
    {
        GameData.PotionsChanged += OnPotionsChangedHandler;
        WeaponsUI.WeaponSwitched += OnWeaponsSwitchedHandler;
        Weapon.WeaponThrown += OnWeaponThrownHandler;
        PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
        EnemyManager.Generated += OnEnemyGenerateHandler;
        GiveAwayWeapon.Collect += OnGiveAwayWeaponCollect;
        TutorialHandler.TUTORIAL_START += OnTutorialStart;
        TutorialHandler.TUTORIAL_END += OnTutorialEnd;

        tutorialRunning = false;
    }

    /// <summary>
    /// The PauseGamePlay flag is ignored; any tutorial start blocks pausing.
    /// </summary>
    void OnTutorialStart(bool PauseGamePlay)
    {
        tutorialRunning = true;
    }
    void OnTutorialEnd(bool PauseGamePlay)
    {
        tutorialRunning = false;
    }

    public void ActivatePause(bool value)
    {
        if (puaseButton != null)
            puaseButton.enabled = value;
    }

    void OnGiveAwayWeaponCollect(string param, Transform giveAway)
    {
        // Other pickup names fall through, so their item is not animated.
        if (param == "Health" || param == "Coin" || param == "Potions")
        {
            Vector2 targetPos = Vector2.zero;
            switch (param)
            {
                case "Health":
                    targetPos = headIcon.position;
                    break;
                case "Coin":
                    targetPos = coinsText.transform.position;
                    break;
                case "Potions":
                    targetPos = potionsText.transform.position;
                    break;
                default:
                    break;
            }
            // The target is the icon's world position, so the item flies across the screen to the
            // matching HUD counter in 2.25 seconds.
            giveAway.DOMove(targetPos, 2.25f).SetEase(Ease.InOutCubic);
        }
    }

    public void Pause()
    {
        // Pausing is refused until the first-world tutorial is complete and also while a tutorial
        // is running.
        if (!GameData.Instance.IsWorldOneTutorialCompleted)
            return;
        if (tutorialRunning)
            return;
        SFXManager.Instance.PlaySoundTap();
        if (GAME_PAUSED != null) GAME_PAUSED();
    }


    void OnEnemyGenerateHandler(bool generated)
    {
        // Resumes or freezes the tweens on HudEnemy, including the slide started by StartEnemyBar.
        if (generated) HudEnemy.DOPlay();
        else HudEnemy.DOPause();
    }

    public void QuiverFiller()
    {
        foreach (QuiverManager quiver in quiversList)
        {
            quiver.QuiverFiller();
        }
    }

    public void OnWeaponsSwitchedHandler(string weaponName)
    {
        Weapon weapon = WeaponsManager.Instance.GetWeaponByName(weaponName);
        // Every quiver is hidden first, then only the one whose GameObject name equals the weapon
        // name is shown. If several match, the last one stays active.
        foreach (QuiverManager quiver in quiversList)
        {
            quiver.gameObject.SetActive(false);

            if (quiver.name.Equals(weaponName))
            {
                quiver.gameObject.SetActive(true);
                activeQuiver = quiver;
                activeQuiver.UpdateQuivers();
            }
        }

        // A weapon without a quiver clears activeQuiver, so QuiverCounter and MaxQuiver then
        // return 0.
        if (!weapon.HasQuiver) activeQuiver = null;
    }

    private void OnShowMainMenuHandler() { Hide(); }

    private void OnWeaponThrownHandler(Weapon weapon)
    {
        foreach (QuiverManager quiver in quiversList)
        {
            // Only quivers named after the thrown weapon react, so a throw is counted against that
            // weapon's quiver.
            if (quiver.name.Equals(weapon.Name))
            {
                quiver.OnWeaponThrow();
            }
        }
    }

    public void StartEnemyBar(double origionalHealth)
    {
        // Convert.ToInt32 rounds to the nearest integer, with ties going to the even number, so
        // 120.5 becomes 120.
        this.origionalHealth = Convert.ToInt32(origionalHealth);
        // The bar slides to x = -165 over the enemy total plus 10 seconds. CleanEnemy stops it and
        // snaps it back.
        HudEnemy.DOAnchorPosX(-165, EnemyManager.Instance.Stats.Total+10);
    }

    public void ResetQuiver()
    {
        // Rebuilds the list from the direct children of the quiver container. Children without a
        // QuiverManager are skipped, and each found manager is re-initialised.
        quiversList = new List<QuiverManager>();
        foreach (Transform item in quiver)
        {
            QuiverManager manager = item.GetComponent<QuiverManager>();
            if (manager != null)
            {
                quiversList.Add(manager);
                manager.InitializeData();
            }
        }
    }

    public void CleanEnemy()
    {
        // Killing the running slide first stops it from overriding the snap back to x = 250.
        HudEnemy.DOKill();
        HudEnemy.DOAnchorPosX(250, 0);
    }


    public void OnCoinsChangedHandler(int coins)
    {
        if (coinsText != null)
        {
            // The shown number is the argument plus the stored total, so 5 with 100 stored
            // displays 105.
            int coin = (coins + GameData.Instance.Coins);
            coinsText.DOText(coin.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    void OnPotionsChangedHandler(int potions)
    {
        if (potionsText != null)
        {
            potionsText.DOText(potions.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    public void Show()
    {
        // Refreshes the potion count before sliding the panels into view.
        OnPotionsChangedHandler(GameData.Instance.Potions);

        HudPanel.DOAnchorPosY(20, time);
        primaryBase.DOAnchorPosY(-10, time);
        heroBase.DOAnchorPosY(-10, time);

        secondaryBase.DOAnchorPosY(0, time);
        ActivatePause(true);
    }

    public void Hide()
    {
        HudPanel.DOAnchorPosY(280, time);
        primaryBase.DOAnchorPosY(-250, time);
        heroBase.DOAnchorPosY(-250, time);

        secondaryBase.DOAnchorPosY(-200, time);
    }

    public void ChangeHealthUI(double value)
    {
        if (healthBar != null)
        {
            // The cast makes this a float division, so 30 out of a stored 120 gives a fill of
            // 0.25.
            float fillValues = (float)value / origionalHealth;
            healthBar.DOFillAmount(fillValues, 0.1f);

            if (headIcon != null)
            {
                // Resetting the scale to 1 first keeps repeated punches from starting at a scale
                // left over from an earlier punch.
                headIcon.DOScale(1, 0);
                headIcon.DOPunchScale(Vector3.one, 0.25f, 10, 1);
            }
        }
    }

    public int QuiverCounter
    {
        get { if (activeQuiver != null) { return activeQuiver.QuiverCounter; } return 0; }
    }
    private void OnDestroy()
    {
        GameData.CoinsChanged -= OnCoinsChangedHandler;
        GameData.PotionsChanged -= OnPotionsChangedHandler;
        WeaponsUI.WeaponSwitched -= OnWeaponsSwitchedHandler;
        Weapon.WeaponThrown -= OnWeaponThrownHandler;
        PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
        EnemyManager.Generated -= OnEnemyGenerateHandler;
        GiveAwayWeapon.Collect -= OnGiveAwayWeaponCollect;
        TutorialHandler.TUTORIAL_START -= OnTutorialStart;
        TutorialHandler.TUTORIAL_END -= OnTutorialEnd;
    }
    public int MaxQuiver
    {
        get { if (activeQuiver != null) { return activeQuiver.MaxQuiver; } return 0; }
    }

    public RectTransform HeadIcon
    {
        get { return headIcon; }
    }

    public RectTransform CoinsIcon
    {
        get { return coinIcon; }
    }
    public RectTransform PotionsIcon
    {
        get { return potionsIcon; }
    }
}
