/*
 * Drives the top-level menu flow. Start delays Initialize by one second. Initialize optionally
 * wipes saved prefs, logs analytics, starts ads, fills any unassigned references by object name
 * and passes this instance to each sub-screen. It then fades out a cover layer before showing the
 * main menu or the level selection. ShowLevelSelection loads the tutorial or the main database and
 * then starts level 1 directly, opens the shop tutorial or shows the map. A selected level is
 * stored in static fields before StartGame logs analytics and starts the round. A coroutine raises
 * the static TIMER_TICK every second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

using VoxelBusters.NativePlugins;
using System;

public class RootUI : MonoBehaviour
{
    #region Public variables
    /// <summary>
    /// Static, so other screens can read the chosen level. It is written by OnLevelSelected and
    /// read by StartGame and ShowRoundInfo to look up the node. Defaults to 1.
    /// </summary>
    public static int selectedLevel = 1;
    /// <summary>
    /// Raised once per second by StartTimer. That coroutine starts only when
    /// BonusDaysData.CanStartTimer is true during ShowLevelSelection.
    /// </summary>
    public static event TimerEvent TIMER_TICK;
    #endregion

    #region UI Elements
    [SerializeField]
    private Image dummyLayer;

    [SerializeField]
    private HudUI hudUI;
    [SerializeField]
    private ShopUI shopUI;
    [SerializeField]
    private MiniShopUI miniShopUI;
    [SerializeField]
    private PotionPurchaseConfirmPopup potionPurchaseConfirmPopup;

    [SerializeField]
    private LevelSelectionUI levelSelecionUI;
    [SerializeField]
    private MainMenuUI mainMenu;
    [SerializeField]
    private PauseUI pauseMenu;
    [SerializeField]
    private GameWinUI gameWinMenu;
    [SerializeField]
    private CoinsDoubleUpUI coinsDoubleUpUI;
    [SerializeField]
    private GameLoseUI gameLoseMenu;
    [SerializeField]
    private GameSettingsUI gameSettingsUI;
    [SerializeField]
    private DailyBonusUI dailyBonusUI;
    [SerializeField]
    private WheelOfFortune wheelOfFortune;
    [SerializeField]
    private ContinueUI continueUI;
    /// <summary>
    /// Static copy of the selected node's Cleared flag, written in OnLevelSelected.
    /// </summary>
    public static bool cleared;
    #endregion

    #region Miscellaneous Elements
    [SerializeField]
    private CanvasGroup roundInfo;
    [SerializeField]
    private CanvasGroup flashBack;
    /// <summary>
    /// When ticked in the Inspector, Initialize deletes all PlayerPrefs as its very first step.
    /// </summary>
    [SerializeField]
    private bool clearPlayerPrefs;
    [SerializeField]
    private Image partcleImage;
    [SerializeField]
    private GameInit game;
    #endregion

    #region Unity and Overridden Functions
   
    /// <summary>
    /// Initializes the data.
    /// </summary>
    private void Initialize(){
        if (clearPlayerPrefs)
        {
            PlayerPrefs.DeleteAll();
        }

        string eventName = "GameScreen";
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("coins", GameData.Instance.Coins);
        data.Add("version", Application.version);
        // Logs a "GameScreen" event with the current coin count and app version each time
        // Initialize runs.
        Analytics.CustomEvent(eventName, data);

        // Ads are initialized once; later runs skip this because isInitialized is already true.
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(GameData.Instance.unityAdsId);
        }
        
        // Each reference below is looked up only if the Inspector left it empty. Panels come from
        // this transform by child name, the rest from the whole scene by object name.
        if (dummyLayer == null)
        {
            dummyLayer = transform.Find("DummyPanel").GetComponent<Image>();
        }

        if (levelSelecionUI == null)
        {
            levelSelecionUI = transform.Find("LevelSelection").GetComponent<LevelSelectionUI>();
        }

        if (mainMenu == null)
        {
            mainMenu = transform.Find("MainMenu").GetComponent<MainMenuUI>();
        }

        if (pauseMenu == null)
        {
            pauseMenu = transform.Find("PauseUI").GetComponent<PauseUI>();
        }

        if (gameWinMenu == null)
        {
            gameWinMenu = transform.Find("GameWin").GetComponent<GameWinUI>();
        }

        if (coinsDoubleUpUI == null)
        {
            coinsDoubleUpUI = transform.Find("CoinsDoubleUpUI").GetComponent<CoinsDoubleUpUI>();
        }


        if (gameLoseMenu == null)
        {
            gameLoseMenu = transform.Find("GameLose").GetComponent<GameLoseUI>();
        }


        if (gameSettingsUI == null)
        {
            gameSettingsUI = transform.Find("GameSettingsUI").GetComponent<GameSettingsUI>();
        }

        if (dailyBonusUI == null)
        {
            dailyBonusUI = transform.Find("DailyBonusUI").GetComponent<DailyBonusUI>();
        }

        if (wheelOfFortune == null)
        {
            wheelOfFortune = transform.Find("WheelOfFortune").GetComponent<WheelOfFortune>();
        }

        if (game == null)
        {
            game = GameObject.Find("Game").GetComponent<GameInit>();
        }

        if (roundInfo == null)
        {
            roundInfo = GameObject.Find("RoundInfo").GetComponent<CanvasGroup>();
        }

        if (flashBack == null)
        {
            flashBack = GameObject.Find("FlashBack").GetComponent<CanvasGroup>();
        }

        if(continueUI == null){
            continueUI = GameObject.Find("ContinueUI").GetComponent<ContinueUI >();
        }


        if(hudUI == null){
            hudUI = GameObject.Find("HudUI").GetComponent<HudUI>();
        }
        
        if (partcleImage == null)
        {
            partcleImage = GameObject.Find("ParticleSystem").GetComponent<Image>();
        }

        // Zero-duration fades make the round info and flash back invisible immediately.
        roundInfo.DOFade(0, 0);
        flashBack.DOFade(0, 0);

        // Each sub-screen's Initialize receives this RootUI instance.
        CardFoundHandler.Instance.Initialize();
        mainMenu.Initialize(this);

        gameSettingsUI.Initialize(this);
        pauseMenu.Initialize(this);
        gameWinMenu.Initialize(this);
        coinsDoubleUpUI.Initialize(this);

        gameLoseMenu.Initialize(this);
        shopUI.Initialize(this);
        miniShopUI.Initialize(this);
        this.potionPurchaseConfirmPopup.Initialize(this);
        // Level selection is only hidden here; its Initialize call happens in ShowMainMenu.
        levelSelecionUI.Hide();

        dailyBonusUI.Initialize(this);
        wheelOfFortune.Initialize(this);
        continueUI.Initialize(this);
        // Removed again in OnDestroy.
        NodeUI.LEVEL_SELECTED += OnLevelSelected;

        // The cover layer fades over one second. skipMainMenu decides whether level selection or
        // the main menu follows when the fade completes.
        if(GameData.Instance.skipMainMenu){
            dummyLayer.DOFade(0f,1f).OnComplete(ShowLevelSelection);
        }
        else{
            dummyLayer.DOFade(0f, 1f).OnComplete(ShowMainMenu);
        }
    }

    /// <summary>
    /// Raises the level selected event.
    /// </summary>
    /// <param name="node">Node.</param>
    void OnLevelSelected(Node node){
        // Stores the node's state in the statics before StartGame, which fetches the node again by
        // selectedLevel.
        selectedLevel = node.Id;
        cleared = node.Cleared;
        StartGame();
    }

    /// <summary>
    /// Shows the main menu.
    /// </summary>
    public void ShowMainMenu()
    {
        // The cover layer is disabled once its fade has finished.
        dummyLayer.gameObject.SetActive(false);
        shopUI.Hide();

        // Initialized here but kept hidden until ShowLevelSelection or ShowShopMenu's callers show
        // it.
        levelSelecionUI.Initialize(this);
        levelSelecionUI.Hide();
        mainMenu.Show();

        SoundManager.Instance.PlayState(SoundManager.State.Menu);
    }

    public void ShowLevelSelection()
    {
        dummyLayer.gameObject.SetActive(false);

      
        // Until the world-one tutorial is done, and unless all tutorials are skipped, the tutorial
        // database is loaded and level 1 starts straight away.
        if (!GameData.Instance.IsWorldOneTutorialCompleted && !TutorialHandler.Instance.skipAllTutorial)
        {
            print("time to show tutorial world");
            // Both branches keep this order: create the database, initialize the tutorial handler,
            // then parse nodes before any GetNodeById.
            GameData.Instance.CreateDatabase(GameData.TUTORIAL_DATABASE_NAME);
            TutorialHandler.Instance.Initialize();
            NodesManager.Instance.ParseData();

            Node node = NodesManager.Instance.GetNodeById(1);
            OnLevelSelected(node);
        }
        else
        {
            GameData.Instance.CreateDatabase(GameData.DATABASE_NAME);
            TutorialHandler.Instance.Initialize();
            NodesManager.Instance.ParseData();

            bool needToShowShopTutorial = false;
            mainMenu.Hide();
            // The shop tutorial is considered only at user level 3, when tutorials aren't skipped
            // and the shop tutorial isn't finished.
            if (GameData.Instance.UserLevel == 3 && !TutorialHandler.Instance.skipAllTutorial)
            {
                needToShowShopTutorial = !GameData.Instance.ShopTutorialFinished;
            }

            // A true result means a new system clock, which schedules the reward notification.
            // SendNotification itself acts only above user level 1.
            bool isNewSystemClock = BonusDaysData.Instance.Initialize();
            if (isNewSystemClock)
            {
                SendNotification();
            }

            if (BonusDaysData.Instance.CanStartTimer())
            {
                // Runs until OnDestroy's StopAllCoroutines. Each pass through this branch with
                // CanStartTimer true starts another one.
                StartCoroutine(StartTimer());
            }

            // The shop tutorial takes precedence and the map is not shown. Otherwise, user level 1
            // goes straight into level 1 and higher levels see the map.
            if (needToShowShopTutorial)
            {
                shopUI.Show(null);
            }
            else
            {
                shopUI.Hide();

                if (GameData.Instance.UserLevel == 1)
                {
                    Node node = NodesManager.Instance.GetNodeById(1);
                    OnLevelSelected(node);
                }
                else
                {
                    levelSelecionUI.Show();
                }
            }
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Invoke calls by method name, so Initialize must keep that name or the call silently does
        // nothing.
        Invoke("Initialize", 1f);
    }

    /// <summary>
    /// Sends the notification.
    /// </summary>
    public void SendNotification()
    {
        if (GameData.Instance.UserLevel > 1)
        {
            // Fires once, NotificationSeconds from now, with no repeat.
            CrossPlatformNotification _notification = CreateNotification(BonusDaysData.Instance.NotificationSeconds, eNotificationRepeatInterval.NONE);

            NPBinding.NotificationService.ScheduleLocalNotification(_notification);
        }
    }

    /// <summary>
    /// Starts the timer.
    /// </summary>
    /// <returns>The timer.</returns>
    IEnumerator StartTimer()
    {
        // Loops until the coroutine is stopped. With no subscribers, the tick is skipped but the
        // one-second wait still happens.
        while (true)
        {
            if (TIMER_TICK != null)
            {
                TIMER_TICK();
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Shows the shop menu.
    /// </summary>
    public void ShowShopMenu(string targetAction = null)
    {
        SFXManager.Instance.PlaySoundTap();

        levelSelecionUI.Hide();
        shopUI.Show(targetAction);
    }

    /// <summary>
    /// Resets the state of the particle.
    /// </summary>
    public void ResetParticleState()
    {
        partcleImage.DOFade(0, 0);
    }

    /// <summary>
    /// Shows the particles.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    public void ShowParticles(bool value)
    {
        // Fades in over 1 second and out over a slower 4 seconds, both linear.
        if (value == true)
        {
            partcleImage.DOFade(1, 1).SetEase(Ease.Linear);
        }
        else
        {
            partcleImage.DOFade(0, 4).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Starts the game.
    /// </summary>
    public void StartGame()
    {
        // Logs "gameStart" with potions, coins, the node's play count and cleared flag, ad
        // availability and version.
        Node node = NodesManager.Instance.GetNodeById(selectedLevel);
        string eventName = "gameStart";
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("potions", GameData.Instance.Potions);
        data.Add("coins", GameData.Instance.Coins);
        data.Add("playeedCount", node.PlayedCount);
        data.Add("cleared", node.Cleared);
        data.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
        data.Add("version", Application.version);
        Analytics.CustomEvent(eventName, data);

        // Cycles through 0, 1, 2; for example, 2 becomes 3 and wraps to 0.
        GameData.Instance.soundLoopCounter++;
        if (GameData.Instance.soundLoopCounter > 2)
        {
            GameData.Instance.soundLoopCounter = 0;
        }

        // All menus are hidden before the round begins.
        mainMenu.Hide();
        levelSelecionUI.Hide();
        shopUI.Hide();
        game.StartRound();
    }

    /// <summary>
    /// Shows the round info.
    /// </summary>
    public void ShowRoundInfo()
    {
        // Does nothing while the world-one tutorial is incomplete.
        if(!GameData.Instance.IsWorldOneTutorialCompleted){
            return;
        }

        Node node = NodesManager.Instance.GetNodeById(selectedLevel);
        roundInfo.transform.Find("TitleText").GetComponent<Text>().text = node.Title;
        roundInfo.transform.Find("DescriptionText").GetComponent<Text>().text = node.Description;
        // Timeline: a 0.5 s fade-in, a 2 s hold, then a 0.5 s fade-out, about 3 s in total.
        roundInfo.DOFade(1, 0.5f).OnComplete(() =>
        {
            DOVirtual.DelayedCall(2f, () =>
            {
                roundInfo.DOFade(0, 0.5f);
            });
        });
    }

    /// <summary>
    /// Shows the flash back.
    /// </summary>
    public void ShowFlashBack(bool block = false)
    {
        // With block true, the overlay catches raycasts so clicks don't reach the UI beneath; the
        // default false lets them through. Nothing here fades it back out.
        flashBack.blocksRaycasts = block;
        flashBack.DOFade(1, 0.5f);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        // Stops the timer coroutines and unsubscribes, so this instance gets no more level
        // selections.
        StopAllCoroutines();
        NodeUI.LEVEL_SELECTED -= OnLevelSelected;
    }

    /// <summary>
    /// Create a 'Notification' with the specified _fireAfterSec and _repeatIntervale.
    /// </summary>
    /// <param name="_fireAfterSec">Fire after sec.</param>
    /// <param name="_repeatInterval">Repeat interval.</param>
    private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
        // User info to get notification info
        System.Collections.IDictionary _userInfo = new Dictionary<string, string>
        {
			{"data", "3_hour"}
	    };

        // Android Specifc  
        CrossPlatformNotification.AndroidSpecificProperties _androidProperties     = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle  = "Farm Gun";
        _androidProperties.TickerText    = "Hey There, your rewards are ready!!";
        _androidProperties.LargeIcon     = "Icon_FarmGuns_128.png";

        // Schedule request
        CrossPlatformNotification _notification = new CrossPlatformNotification
        {
            AlertBody               = "Hey There, your rewards are ready!!",
            FireDate                = System.DateTime.Now.AddSeconds(_fireAfterSec),
            RepeatInterval          = _repeatInterval,
            UserInfo                = _userInfo,
            AndroidProperties       = _androidProperties
        };
        // FireDate is local Now plus _fireAfterSec. The text, icon and user info are fixed; only
        // the delay and repeat interval vary.
        return _notification;
    }
    #endregion
}
