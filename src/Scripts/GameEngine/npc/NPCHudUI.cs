/*
 * Runs the in-game NPC card bar and its milk resource. Once Show starts the FillBar coroutine, it
 * adds one point every second, capped at GameData's ElixierFillTime, animates the progress image
 * and passes one point to every card. Clicking a card spends its cost from the same total. Pause
 * stops the coroutine and unpause restarts it, while round over, replay and the main menu reset
 * the total, the shown cards and every card.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class NPCHudUI : MonoBehaviour
{
    [SerializeField] private RectTransform HudPanel;
    /// <summary>
    /// Slide duration in seconds used by Show and Hide.
    /// </summary>
    const float time = 0.5f;

    [SerializeField] private Image milkProgressBar;
    [SerializeField] private Transform cardContainer;
    [SerializeField] private Text counterText;


    /// <summary>
    /// Resource total in whole points, kept as a float so that dividing by the int fill time gives
    /// a fraction for the bar.
    /// </summary>
    [SerializeField] private float currentMilkPorgress = 0;
    [SerializeField] private List<NPCCard> cardIcons;
    [SerializeField] private List<string> currentCards;

    private bool _coroutineStarted = false;
    /// <summary>
    /// Maximum resource; it stays 0 until Show copies it from GameData.
    /// </summary>
    private int elixierFillTime;
  

  

    private void Start()
    {
        MainChar.RoundOver += OnRoundOverHandler;

        NPCCard.NPCCard_Clicked += OnNPCCardClickdHandler;

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        PauseUI.SHOW_MAIN_MENU += OnMainMenuClickHandler;
        PauseUI.REPLAY += OnReplayHandler;

        if (milkProgressBar == null)
        {
            milkProgressBar = transform.Find("bottom-layer/milk/loading_icon/loading_bar").GetComponent<Image>();
        }

        if (cardContainer == null)
        {
            cardContainer = transform.Find("bottom-layer/CardContainer");
        }

        foreach (Transform card in cardContainer)
        {
            NPCCard npc = card.GetComponent<NPCCard>();
            if (npc != null)
            {
                cardIcons.Add(npc);
            }
        }


        _coroutineStarted = false;
        currentMilkPorgress = 0;
        milkProgressBar.fillAmount = currentMilkPorgress;
        currentCards = new List<string>();
    }

    /// <summary>
    /// Spends the card's cost and sets the bar at once, killing any running fill tween so it cannot
    /// overwrite the new value. For example, 7 of 10 points and a cost of 4 leaves 3 points and a
    /// 0.3 fill.
    /// </summary>
    private void OnNPCCardClickdHandler(string objectName, int cost,NPCCard source)
    {
        currentMilkPorgress -= cost;
        float fillAmount = currentMilkPorgress / elixierFillTime;

        milkProgressBar.DOKill();
        milkProgressBar.fillAmount = fillAmount;
        UpdateText();
    }

    public void UpdateText()
    {
        if (counterText != null)
        {
            counterText.text = currentMilkPorgress + "/"+ elixierFillTime;
        }
    }

    private void OnRoundOverHandler(MainChar mainChar)
    {
        // The coroutine was started by name, so it has to be stopped by name as well.
        StopCoroutine("FillBar");
        ResetEverything();
    }

    IEnumerator FillBar()
    {        
        while (true)
        {
            yield return new WaitForSeconds(1f);

            // No points accrue while the card-found animation plays, or before any card has been
            // shown.
            if (!CardFoundHandler.Instance.AnimationRunning && currentCards.Count > 0)
            {

                currentMilkPorgress++;
                if (currentMilkPorgress >= elixierFillTime)
                {
                    currentMilkPorgress = elixierFillTime;
                }
                float fillAmount = currentMilkPorgress / elixierFillTime;

                UpdateText();

                milkProgressBar.DOKill();
                milkProgressBar.DOFillAmount(fillAmount, .2f).SetEase(Ease.Linear);           

                FillAllCards();
            }
        }
    }

    private void FillAllCards( int exlixierPoints = 1)
    {     
        foreach (NPCCard npccard in cardIcons)
        {
            npccard.Fill( exlixierPoints );
        }
    }


    /// <summary>
    /// Does nothing when tutorials are skipped or the first-world tutorial is unfinished. Cards are
    /// matched to unlocked NPCs by GameObject name and activated once each. The started flag keeps
    /// a second Show from running a second coroutine.
    /// </summary>
    public void Show()
    {
        if (TutorialHandler.Instance.skipAllTutorial)
        {
            return;
        }
        if (!GameData.Instance.IsWorldOneTutorialCompleted)
            return;

        if (NPCManager.Instance.Available)
        {
            for (int i = 0; i < NPCManager.Instance.UnlockedNpcList.Count; i++)
            {
                for (int k = 0; k < cardIcons.Count; k++)
                {
                    if (!currentCards.Contains(cardIcons[k].name) && NPCManager.Instance.UnlockedNpcList.Contains(cardIcons[k].name))
                    {
                        currentCards.Add(cardIcons[k].name);
                        cardIcons[k].npcHud = this;
                        cardIcons[k].Activate = true;
                    }
                }
            }
        }




        elixierFillTime = GameData.Instance.ElixierFillTime;
        if (!_coroutineStarted)
        {
            elixierFillTime = GameData.Instance.ElixierFillTime;
            _coroutineStarted = true;

            StartCoroutine("FillBar");
        }
        // Slides the panel up into view; Hide moves it back down to -200.
        HudPanel.DOAnchorPosY(100, time);
    }



    public float CurrentMilkPorgress
    {
        get { return currentMilkPorgress; }
    }

    public void Hide()
    {
        HudPanel.DOAnchorPosY(-200, time);
    }

    private void OnGamePausedHandler()
    {
        // Clearing the started flag lets a later Show or unpause start the coroutine again.
        StopCoroutine("FillBar");
        _coroutineStarted = false;
    }

    private void OnReplayHandler()
    {
        ResetEverything();

    }

    /// <summary>
    /// Clears points, shown cards and the started flag, and resets every card. It does not stop
    /// FillBar itself; OnRoundOverHandler stops it beforehand.
    /// </summary>
    private void ResetEverything()
    {
        milkProgressBar.DOKill();
        currentMilkPorgress = 0;
        milkProgressBar.fillAmount = currentMilkPorgress;
        currentCards = new List<string>();
        _coroutineStarted = false;
        foreach (NPCCard npccard in cardIcons)
        {
            npccard.Reset();
        }
        UpdateText();
    }

    private void OnMainMenuClickHandler()
    {
        Hide();
        ResetEverything();
    }

    private void OnGameUnPausedHandler()
    {        
        StartCoroutine("FillBar");
        _coroutineStarted = true;
    }

    /// <summary>
    /// The events are static and outlive this object, so every handler and coroutine is dropped
    /// when it is destroyed.
    /// </summary>
    private void RemoveEvents()
    {
        MainChar.RoundOver -= OnRoundOverHandler;

        NPCCard.NPCCard_Clicked -= OnNPCCardClickdHandler;
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        PauseUI.SHOW_MAIN_MENU -= OnMainMenuClickHandler;
        PauseUI.REPLAY -= OnReplayHandler;
        StopAllCoroutines();
    }
    private void OnDestroy()
    {
        _coroutineStarted = false;
        RemoveEvents();
    }
}
