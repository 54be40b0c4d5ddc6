/*
 * Shows the end-of-round win popup: MainChar.GameWin opens it through ShowPopup, which resets
 * three FancyText counters (earning, bonus, total) and fills them from the character. Timed Invoke
 * calls then reveal them one after another: earning, then BonusAppear after 0.25s, then
 * TotalAppear after 0.5s, then optionally DoubleUpCoinsAppear after 1s. Shown adds the level's
 * bonus coins, credits GameData with the total and records the win through updateDB. An optional
 * rewarded ad can double the reward through the static DOUBELED_UP event. Closed then routes by
 * lastAction to the upgrade shop, a replay or level selection.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

#region delegates
/// <summary>
/// Game win UI event.
/// </summary>
public delegate void GameWinUIEvent(int val);
#endregion
/// <summary>
/// lastAction is set by HideUI or Replay before hiding, and Closed reads it to choose the next
/// screen, so it must be set before Hide is called.
/// </summary>
public class GameWinUI : PopupBase
{
    #region events
    /// <summary>
    /// Occurs when doubled up.
    /// </summary>
    public static event GameWinUIEvent DOUBELED_UP;
    #endregion
    #region variables
    /// <summary>
    /// The upgrade U.
    /// </summary>
    [SerializeField]
    protected ShopUI upgradeUI;

    /// <summary>
    /// The double up.
    /// </summary>
    [SerializeField]
    protected Button doubleUp;
    /// <summary>
    /// The game init.
    /// </summary>
    [SerializeField]
    protected GameInit gameInit;

    /// <summary>
    /// The earning.
    /// </summary>
    [SerializeField]
    FancyText earning;
    /// <summary>
    /// The bonus.
    /// </summary>
    [SerializeField]
    FancyText bonus;
    /// <summary>
    /// The total.
    /// </summary>
    [SerializeField]
    FancyText total;
    /// <summary>
    /// The total score.
    /// </summary>
    protected int totalScore;
    /// <summary>
    /// The star animation.
    /// </summary>
    [SerializeField]
    protected Animator starAnimation;

    /// <summary>
    /// The main char health.
    /// </summary>
    protected double mainCharHealth;

    /// <summary>
    /// The tutorial.
    /// </summary>
    Tutorial tutorial;
    #endregion
    #region methods
    /// <summary>
    /// Inits the UI.
    /// </summary>
    protected override void InitializeUI()
    {
        base.InitializeUI();
        // Each FancyText records its image's current anchored position as its resting place, so
        // these must be built while the layout is still in its authored state.
        earning = new FancyText(transform.Find("earning").GetComponent<Image>());
        bonus = new FancyText(transform.Find("bonus").GetComponent<Image>());
        total = new FancyText(transform.Find("total").GetComponent<Image>());

        // The double-up button is optional; with a null doubleUp, ShowPopup, TotalAppear and Hide
        // skip every double-up step.
        Transform t = transform.Find("Panel/DoubleUp");
        if (t != null)
        {
            doubleUp = t.GetComponent<Button>();

        }
    }
    /// <summary>
    /// Inits the events.
    /// </summary>
    protected override void InitializeEvents()
    {
        // The static events hold references to this instance, so RemoveEvents must detach the same
        // handlers.
        MainChar.GameWin += ShowPopup;
        CoinsDoubleUpUI.DOUBELED_UP_COINS += OnCoinsDoubledUpHandler;
    }

    /// <summary>
    /// Raises the coins doubled up handler event.
    /// </summary>
    /// <param name="val">Value.</param>
    private void OnCoinsDoubledUpHandler(int val)
    {
        // The coin credit uses the total from before it doubles. Shown already added that total T
        // once, so adding T again here brings the player's overall gain to 2T, which matches the
        // doubled figure shown.
        earning.TextValue *= 2;
        earning.UpdateText();
        GameData.Instance.Coins += total.TextValue;
        bonus.TextValue *= 2;
        bonus.UpdateText();
        total.TextValue *= 2;
		total.UpdateText();
    }
    /// <summary>
    /// Shows the popup.
    /// </summary>
    /// <param name="mainChar">Main char.</param>
    protected virtual void ShowPopup(MainChar mainChar)
    {
        if (starAnimation != null)
        {
            starAnimation.Play("StartAnimation");
        }

        // Health is stored now because Shown runs later and uses it to compute stars and bonus
        // coins.
        mainCharHealth = mainChar.TotalHealth;
        earning.Reset();
        bonus.Reset();
        total.Reset();
        // totalScore and total hold earning plus bonus before the level bonus is added; for
        // example, 40 coins and 10 bonus give a starting total of 50.
        earning.TextValue = mainChar.CoinsEarned;
        bonus.TextValue = mainChar.BonusEarned;
        totalScore = mainChar.CoinsEarned + mainChar.BonusEarned;
        total.TextValue = totalScore;
        if (doubleUp != null)
        {
            // A zero-duration scale tween collapses the button, so DoubleUpCoinsAppear can grow it
            // from nothing.
            doubleUp.GetComponent<RectTransform>().DOScale(0, 0);
            doubleUp.gameObject.SetActive(false);
        }
        Show();

        earning.Appear();
        // The string must match a method name exactly, because Invoke looks the method up by name
        // at run time.
        Invoke("BonusAppear", 0.25f);
    }
    /// <summary>
    /// Statics the state.
    /// </summary>
    protected override void StaticState()
    {
        // A static state still runs Shown, so the reward is credited and the level is recorded
        // even without the animated entry.
        Shown();
    }
    /// <summary>
    /// Shown this instance.
    /// </summary>
    protected override void Shown()
    {
        base.Shown();
        Node node = NodesManager.Instance.GetNodeById(RootUI.selectedLevel);
        // GetBonusCoins returns coins in x and stars in y; the casts truncate any fraction.
        Vector2 coinsAndStars = node.RoundEndData.GetBonusCoins(mainCharHealth);
        int stars = (int)coinsAndStars.y;
        int bonusCoins = (int)coinsAndStars.x;
        // On a level already cleared, integer division shrinks the bonus; for example, 90 coins
        // with a divider of 3 gives 30.
        bonusCoins = node.Cleared == true ? bonusCoins / GameData.Instance.ReplayCoinsDevider : bonusCoins;
        if (starAnimation != null)
            starAnimation.SetInteger("param", stars);

        // Adding the bonus to both bonus and total keeps total equal to earning plus bonus. From
        // 40 and 10, a bonus of 30 gives 40, 40 and 80.
        bonus.TextValue = bonus.TextValue + bonusCoins;
        this.bonus.UpdateText();
        total.TextValue = total.TextValue + bonusCoins;
        total.UpdateText();


        // The whole displayed total is credited here, once per Shown call.
        GameData.Instance.Coins += total.TextValue;

		print ("got stars: "+stars+", bonus: "+bonusCoins+", total "+total.TextValue+", game Coins: "+GameData.Instance.Coins);

        updateDB(true,stars);

    }
    /// <summary>
    /// Updates the db.
    /// </summary>
    /// <param name="cleared">If set to <c>true</c> cleared.</param>
    /// <param name="stars">Stars.</param>
    protected virtual void updateDB(bool cleared=false, int stars = 0)
    {
        // A win always arrives with cleared set to true, so the analytics event name resolves to
        // gameWin.
        RootUI.cleared = cleared;        
        NodesManager.Instance.UpdateNode(RootUI.selectedLevel, cleared, stars);



        string customEventName = cleared == true ? "gameWin" : "gameLose";
        var customEventData = new Dictionary<string, object>();
        customEventData.Add("level", RootUI.selectedLevel);
        customEventData.Add("potions", GameData.Instance.Potions);
        customEventData.Add("coins", GameData.Instance.Coins);
        customEventData.Add("stars", stars);
        customEventData.Add("cleared", cleared);
        customEventData.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
        customEventData.Add("version", Application.version);

        // The event records the player's coins after this round's credit, because Shown adds the
        // coins before calling this method.
        Analytics.CustomEvent(customEventName, customEventData);


        ConsoleApp.Log("updateDB " + GameData.Instance.UserLevel + ", last action: " + lastAction + ", RootUI.cleared: " + RootUI.cleared);
        ActivateButtons();
    }

    /// <summary>
    /// Bonus the appear.
    /// </summary>
    void BonusAppear()
    {
        bonus.Appear();
        Invoke("TotalAppear", 0.5f);
    }

    /// <summary>
    /// Totals the appear.
    /// </summary>
    void TotalAppear()
    {
        total.Appear();

        // In 2X mode the doubling event fires at once with the current total, with no ad, and the
        // buttons appear straight away.
        if(GameData.Instance.Mode2X)
        {
            //doesn't need to promot the player. he already win. simply run.

            if (DOUBELED_UP != null)
            {
                DOUBELED_UP(total.TextValue);
            }

            DisplayButtons(true);
            ActivateButtons(false);

        }
        else if (doubleUp != null && GameData.Instance.IsAdsAvailable)
        {
            // The double-up offer appears only when ads are available; otherwise the buttons are
            // shown right away.
            Invoke("DoubleUpCoinsAppear", 1f);
        }
        else
        {
            DisplayButtons(true);
            ActivateButtons(false);
        }
    }
    /// <summary>
    /// Doubles up coins appear.
    /// </summary>
    void DoubleUpCoinsAppear()
    {
        // The three counters rise 100 units to make room for the double-up button.
        earning.MoveUp();
        bonus.MoveUp();
        total.MoveUp();        
        if(GameData.Instance.UserLevel>2 && !TutorialHandler.Instance.skipAllTutorial)
        {
            // Tutorial 8 is offered only above user level 2 and only when tutorials aren't
            // skipped. The reference is kept so that OnDoubleUpClick or Hide can close it.
            tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(8);
            print("looking for tutorial: " + (tutorial == null));
            if (tutorial!=null)
            {
                TutorialHandler.Instance.DisplayUI(8);
            }

        }

                
        doubleUp.gameObject.SetActive(true);
        doubleUp.interactable = true;
        doubleUp.GetComponent<RectTransform>().DOScale(1f, 0.25f);
        // The other buttons come back half a second after the offer, while the button's 0.25s
        // scale-in runs.
        Invoke("EnableButtons", 0.5f);
    }
    /// <summary>
    /// Ons the double up click.
    /// </summary>
    public void OnDoubleUpClick()
    {
        if(tutorial!=null)
        {
            TutorialHandler.Instance.Complete(8);

        }
        tutorial = null;
        SFXManager.Instance.PlaySoundTap();
        // Disabling the button before the ad stops a second tap from starting another ad.
        doubleUp.interactable = false;
        doubleUp.GetComponent<RectTransform>().DOScale(0f, 0.25f);


        var options = new ShowOptions();
        options.resultCallback = DoubledUp;
        // Unity Ads calls DoubledUp with the outcome once the ad ends.
        Advertisement.Show("game_win", options);
    }
    /// <summary>
    /// Doubleds up.
    /// </summary>
    /// <param name="result">Result.</param>
    void DoubledUp(ShowResult result)
    {
        // Only a fully watched ad triggers doubling; skipped or failed ads leave the reward
        // unchanged.
        if (result == ShowResult.Finished)
        {

            if (DOUBELED_UP != null)
            {
                DOUBELED_UP(total.TextValue);
            }

            string customEventName = "AdWateched";
            var customEventData = new Dictionary<string, object>();
            customEventData.Add("from", "gameWin");
            customEventData.Add("level", RootUI.selectedLevel);
            customEventData.Add("potions", GameData.Instance.Potions);
            customEventData.Add("coins", GameData.Instance.Coins);
            // The logged amount is half the total as it stands when the callback runs.
            customEventData.Add("coinsEarned", total.TextValue / 2);
            customEventData.Add("version",Application.version);
            Analytics.CustomEvent(customEventName, customEventData);
        }
    }
    /// <summary>
    /// Enables the buttons.
    /// </summary>
    void EnableButtons()
    {
        DisplayButtons(true);
    }
    /// <summary>
    /// Hides the UI.
    /// </summary>
    public virtual void HideUI()
    {
        RootUI.cleared = false;
        // Players below level 3 go back to level selection; everyone else takes the "play" route,
        // which opens the upgrade shop.
        if (GameData.Instance.UserLevel < 3)
        {
            lastAction = "level_selection";
        }
        else
        {
            lastAction = "play";
        }
        ConsoleApp.Log("Hiding " + GameData.Instance.UserLevel + ", last action: " + lastAction);
        Hide();
    }


    /// <summary>
    /// Replay this instance.
    /// </summary>
    public void Replay()
    {
        lastAction = "replay";
        Hide();
    }
    /// <summary>
    /// Hide this instance.
    /// </summary>
    public override void Hide()
    {
        // Any tutorial 8 overlay is closed so that it doesn't stay over the next screen.
        if(tutorial!=null)
        {
            TutorialHandler.Instance.Hide(8);
        }
        tutorial = null;
        if (doubleUp != null)
        {
            doubleUp.GetComponent<RectTransform>().DOScale(0, 0.25f);
        }
        DisplayButtons(false, 0.25f);
        // Each counter fades out while drifting 200 units above its resting place.
        earning.Disappear();
        bonus.Disappear();
        total.Disappear();



        base.Hide();
    }
    /// <summary>
    /// Closed this instance.
    /// </summary>
    protected override void Closed()
    {
        base.Closed();
        switch (lastAction)
        {
            case "play":
                if (upgradeUI != null )
                {
                    SFXManager.Instance.PlaySoundTap();
                    upgradeUI.Show();

                    // The next level is selected and capped at TOTAL_LEVELS; for example, a value
                    // one past the cap is set back to the cap.
                    RootUI.selectedLevel+=1;
                    if(RootUI.selectedLevel >= GameData.TOTAL_LEVELS)
                    {
                        RootUI.selectedLevel = GameData.TOTAL_LEVELS;
                    }

                }
                break;
            case "replay":
                if (gameInit != null )
                {
                    SFXManager.Instance.PlaySoundTap();
                    gameInit.StartRound();
                }
                break;

            // "hide" and any other action match no case, so only the base close behaviour runs.
            case "level_selection":
                if (rootUI != null )
                {
                    SFXManager.Instance.PlaySoundTap();
                    rootUI.ShowLevelSelection();
                }
                break;

        }
    }

    /// <summary>
    /// Removes the events.
    /// </summary>
    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        MainChar.GameWin -= ShowPopup;
        CoinsDoubleUpUI.DOUBELED_UP_COINS -= OnCoinsDoubledUpHandler;
    }
    #region fancy text
    /// <summary>
    /// Animates one number on the win panel. It slides in from 300 units to a random side, rests at
    /// its captured position, and its text scrambles to TextValue once each move finishes.
    /// </summary>
    [System.Serializable]
    class FancyText
    {
        /// <summary>
        /// The image.
        /// </summary>
        [SerializeField]
        private Image image;
        /// <summary>
        /// The rect.
        /// </summary>
        [SerializeField]
        private RectTransform rect;
        /// <summary>
        /// The initialization position.
        /// </summary>
        [SerializeField]
        private Vector2 initPos;
        /// <summary>
        /// The final position.
        /// </summary>
        [SerializeField]
        private Vector2 finalPos;
        /// <summary>
        /// The text field.
        /// </summary>
        [SerializeField]
        private Text textField;
        /// <summary>
        /// The canvas group.
        /// </summary>
        [SerializeField]
        private CanvasGroup canvasGroup;
        /// <summary>
        /// The text value.
        /// </summary>
        public int TextValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameWinUI+FancyText"/> class.
        /// </summary>
        /// <param name="image">Image.</param>
        public FancyText(Image image)
        {
            // The image must carry a CanvasGroup and a child at Image/Text; the fades and text
            // updates depend on both.
            canvasGroup = image.GetComponent<CanvasGroup>();
            this.image = image;
            rect = image.rectTransform;
            this.finalPos = this.rect.anchoredPosition;

            // Random.Range with integer bounds excludes the upper bound, so side is either 0 or 1.
            int side = Random.Range(0,2);

            if (side == 0)
            {
                this.initPos = new Vector2(this.finalPos.x - 300, this.finalPos.y);
            }
            else
            {
                this.initPos = new Vector2(this.finalPos.x + 300, this.finalPos.y);
            }

            InitUI();

            Reset();

        }
        /// <summary>
        /// Inits the UI.
        /// </summary>
        private void InitUI()
        {
            textField = image.rectTransform.Find("Image/Text").GetComponent<Text>();
            textField.text = "0";

        }
        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            // Snaps back to the off-side start and fades out, ready for the next Appear.
            rect.anchoredPosition = initPos;
            canvasGroup.DOFade(0, 0.25f);
        }

        /// <summary>
        /// Appear this instance.
        /// </summary>
        public void Appear()
        {
            canvasGroup.DOFade(1, 0.25f);
            // The number is written only after the slide ends, so a value set before Appear shows
            // up when the counter arrives.
            this.rect.DOAnchorPos(finalPos, 0.25f).OnComplete(UpdateText);
        }
        /// <summary>
        /// Moves up.
        /// </summary>
        public void MoveUp()
        {
            // Moves relative to the resting position rather than the current one, so repeated
            // calls don't stack.
            this.rect.DOAnchorPos(new Vector2(finalPos.x, finalPos.y + 100), 0.25f).OnComplete(UpdateText);
        }
        /// <summary>
        /// Updates the text.
        /// </summary>
        public void UpdateText()
        {
            // The text tweens to the new value with numeral scrambling over 0.25s, so changes to
            // TextValue stay hidden until this runs.
            this.textField.DOText(TextValue.ToString(), 0.25f, true, ScrambleMode.Numerals);
        }

        /// <summary>
        /// Disappear this instance.
        /// </summary>
        public void Disappear()
        {
            canvasGroup.DOFade(0, 0.25f);
            this.rect.DOAnchorPos(new Vector2(finalPos.x, finalPos.y + 200),0.25f);

        }
    }
    #endregion



    #endregion
}
