/*
 * Shows the daily bonus popup when BonusDaysData.BonusDay fires, storing that day's reward table
 * and filling in the day labels. Claim starts a coroutine that fades in a backdrop, opens the
 * briefcase animation and clones a hidden reward template once for each reward. Each reward is
 * credited through SaveRewards, and up to three clones are revealed with staggered tweens and
 * sounds. The coroutine then logs a "DLB" analytics event and hides the popup. InitializeUI finds
 * unassigned references by child path, and the open, stay and closing state hooks switch the
 * banner animation. ShowBonusHandler has to set rewardData before Claim is used.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;
using DragonBones;

public class DailyBonusUI : PopupBase
{
	/// <summary>
	/// Overwritten in InitializeUI from _bannerArmatureComponent, so whatever is set in the
	/// inspector is replaced.
	/// </summary>
	[Header ("Daily bonus related settings")]
	[SerializeField]
	protected DragonBones.Animation _bannerAnimator;
	[SerializeField]
	protected UnityArmatureComponent _bannerArmatureComponent;
	[SerializeField]
	protected DragonBones.Animation _briefCaseAnimator;
	[SerializeField]
	protected UnityArmatureComponent _briefCaseComponent;

    /// <summary>
    /// ShowBonusHandler writes indexes 0, 1 and 2 (previous, current and next day), so at least
    /// three labels are needed.
    /// </summary>
    [SerializeField]
    private List<Text> textFields;
	[SerializeField]
	private Text earnMoreText;
	[SerializeField]
	private GameObject leftDisplay;

    [SerializeField]
    protected AudioClip boxOpenAudio;
    [SerializeField]
    protected AudioClip revelAudioFirst;
    [SerializeField]
    protected AudioClip revelAudioSecond;
    [SerializeField]
    protected AudioClip revelAudioThird;

    /// <summary>
    /// Template kept inactive; StartRewards clones it under the same parent for each reward.
    /// </summary>
    [SerializeField]
    protected RectTransform rewardsTransform;
    [SerializeField]
    protected Image rewardsFadeBg;
    [SerializeField]
    private Button crossButton;

    /// <summary>
    /// Unity does not serialize Dictionary fields, so this is filled only by ShowBonusHandler.
    /// </summary>
    [SerializeField]
    private Dictionary<string, int> rewardData;

    [SerializeField]
    private GameObject dummyBriefcase;

    /// <summary>
    /// Initializes the events.
    /// </summary>
    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        BonusDaysData.BonusDay += ShowBonusHandler;
    }

    /// <summary>
    /// Claims the rewards the user available form daily bonus.
    /// </summary>
    public void Claim()
    {
        // Runs before the coroutine, whose SaveRewards looks weapons up in WeaponsManager.
        WeaponsManager.Instance.ParseData();
        SFXManager.Instance.PlaySoundTap();
        ActivateButtons(false);  
		if(dummyBriefcase != null)
		{
			dummyBriefcase.SetActive(false);
		}
        StartCoroutine(StartRewards());
    }

    /// <summary>
    /// Starts the daily bonus rewards.
    /// </summary>
    private IEnumerator StartRewards()
    {
        rewardsFadeBg.gameObject.SetActive(true);
        rewardsFadeBg.DOFade(0.75f, 0.25f);
        // The wait matches the fade duration, so the briefcase opens on a settled backdrop.
        yield return new WaitForSeconds(0.25f);

        _briefCaseAnimator.Play("Briefcase_Open", 1);
        if (boxOpenAudio != null)
        {
            SFXManager.Instance.PlaySound(boxOpenAudio);
        }
        yield return new WaitForSeconds(0.5f);

        // Rewards are ordered by dictionary enumeration through ElementAt, and that order decides
        // reveal position and sound.
        var count = rewardData.Keys.Count;
        var rewardItems = new List<RectTransform>();
        Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
        analyticsDict.Add("level", GameData.Instance.UserLevel);
        analyticsDict.Add("version", Application.version);
        for (var i = 0; i < count; i++)
        {
            var rewardObject = Instantiate(rewardsTransform.gameObject, rewardsTransform.parent);
            rewardItems.Add(rewardObject.GetComponent<RectTransform>());
            rewardObject.SetActive(true);

            var giveAwayName = rewardData.Keys.ElementAt(i);
            var quantity = rewardData.Values.ElementAt(i).ToString();

            var armatureComponent = rewardObject.GetComponentInChildren<UnityArmatureComponent>();

            var anim = armatureComponent.armature.animation;

            // The animation name for this reward has no space, unlike its reward key.
            if(giveAwayName == "Kamikaze Bee")
            {
                anim.Play("KamikazeBee", 1);
            }
            else
            {
                anim.Play(giveAwayName, 1);
            }

            // Rewards are credited while clones are built, before any reveal, so hiding the popup
            // partway still leaves them saved.
            SaveRewards(giveAwayName, System.Int32.Parse(quantity));

            // Keys are reward names with the quantity as a string, added next to the level and
            // version entries.
            analyticsDict.Add(giveAwayName, quantity);

            rewardObject.GetComponentInChildren<Text>().text = quantity;

            extraHidingPool.Add(rewardObject.transform);
            // Clones start hidden; the count-specific blocks below reveal them one by one.
            rewardObject.SetActive(false);
        }

        // Only counts of 1, 2 and 3 have reveal layouts; other counts are still credited and
        // logged but nothing is shown.
        if (rewardItems.Count == 1)
        {
            var first = rewardItems[0];
            first.gameObject.SetActive(true);
            // A zero-duration tween snaps the scale to zero so the next tween grows it from
            // nothing.
            first.DOScale(Vector3.zero, 0);

            // A single reward keeps its horizontal position and only rises to y 80.
            first.DOLocalMoveY(80f, 0.5f, false).SetEase(Ease.InCirc);
            first.DOScale(Vector3.one, 0.5f);
            if (revelAudioFirst != null)
            {
                SFXManager.Instance.PlaySound(revelAudioFirst);
            }
        }

        if (rewardItems.Count == 2)
        {
            var first = rewardItems[0];
            first.gameObject.SetActive(true);
            first.DOScale(Vector3.zero, 0);

            // Two rewards go to x -275 and 275, each revealed 0.5 seconds apart.
            first.DOLocalMove(new Vector2(-275f, 80f), 0.5f, false).SetEase(Ease.InCirc);
            first.DOScale(Vector3.one, 0.5f);
            if (revelAudioFirst != null)
            {
                SFXManager.Instance.PlaySound(revelAudioFirst);
            }

            yield return new WaitForSeconds(0.5f);

            var second = rewardItems[1];
            second.gameObject.SetActive(true);
            second.DOScale(Vector3.zero, 0);

            second.DOLocalMove(new Vector2(275f, 80f), 0.5f, false).SetEase(Ease.InCirc);
            second.DOScale(Vector3.one, 0.5f);
            if (revelAudioSecond)
            {
                SFXManager.Instance.PlaySound(revelAudioSecond);
            }
        }

        if (rewardItems.Count == 3)
        {
            var first = rewardItems[0];
            first.gameObject.SetActive(true);
            first.DOScale(Vector3.zero, 0);

            // Three rewards sit at x -325, the centre and 325, revealed in that order.
            first.DOLocalMove(new Vector2(-325f, 80f), 0.5f, false).SetEase(Ease.InCirc);
            first.DOScale(Vector3.one, 0.5f);
            if (revelAudioFirst != null)
            {
                SFXManager.Instance.PlaySound(revelAudioFirst);
            }

            yield return new WaitForSeconds(0.5f);

            var second = rewardItems[1];
            second.gameObject.SetActive(true);
            second.DOScale(Vector3.zero, 0);

            second.DOLocalMoveY(80f, 0.5f, false).SetEase(Ease.InCirc);
            second.DOScale(Vector3.one, 0.5f);
            if (revelAudioSecond)
            {
                SFXManager.Instance.PlaySound(revelAudioSecond);
            }

            yield return new WaitForSeconds(0.5f);

            var third = rewardItems[2];
            third.gameObject.SetActive(true);
            third.DOScale(Vector3.zero, 0);

            third.DOLocalMove(new Vector2(325f, 80f), 0.5f, false).SetEase(Ease.InCirc);
            third.DOScale(Vector3.one, 0.5f);
            if (revelAudioThird)
            {
                SFXManager.Instance.PlaySound(revelAudioThird);
            }

            yield return new WaitForSeconds(0.5f);
        }

		UnityEngine.Analytics.Analytics.CustomEvent("DLB", analyticsDict);
        // Holds the revealed rewards on screen for 2.5 seconds before closing.
        yield return new WaitForSeconds(2.5f);
        Hide();
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Saves rewards.
    /// </summary>
    /// <param name="giveAwayName">Give away name.</param>
    public void SaveRewards(string giveAwayName, int quantity = 0)
    {
        Weapon weapon = null;

		// Names must match exactly, for example "Potion" and not "Potions"; an unmatched name is
		// only printed.
		switch (giveAwayName)
        {
            case "Potion":
                GameData.Instance.Potions += quantity;
                break;
            case "Coins":
                GameData.Instance.Coins += quantity;
                break;
            case "Shotgun":
            case "Mp5":
            case "M29":
            case "Moltov":
			case "Kamikaze Bee":
            case "Penguin":
            case "Elephant":
            case "Drum":
            case "Handgun":
            case "GrenadeLauncher":
			case "Sniper":
                // A name not found in WeaponsManager returns null and is skipped, so nothing is
                // credited.
                weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
			if(weapon != null)
				{
                	weapon.Count += quantity;
				}
                break;
        }

        print("saving reward: " + giveAwayName + ", count: " + quantity);
    }

    /// <summary>
    /// Updates the database.
    /// </summary>
    protected override void UpdateDatabase()
    {
        base.UpdateDatabase();
    }

    /// <summary>
    /// Shows the bonus handler.
    /// </summary>
    private void ShowBonusHandler(int days, Dictionary<string, int> rewardData)
    {
        this.rewardData = rewardData;
        print("successive days: " + days);
        foreach (KeyValuePair<string, int> item in rewardData)
        {
            ConsoleApp.Log("key = " + item.Key + ", value: " + item.Value);
        }

        // Shown before the labels are set; the text changes apply to the visible popup.
        Show();

        // On day 1 the previous-day slot would read "Day 0", so that side is hidden.
        if (days == 1)
        {
            leftDisplay.SetActive(false);
        }

        // For example, days 3 gives "Day 2", "Day 3" and "Day 4".
        textFields[0].text = "Day " + (days - 1);
        textFields[1].text = "Day " + days;
        textFields[2].text = "Day " + (days + 1);

        // Days 1 to 6 tease the next day; day 7 and later show the grand prize text.
        if (days < 7)
        {
            earnMoreText.text = "Earn more than day " + days;
        }
        else
        {
            earnMoreText.text = "Grand prizes every day";
        }
    }

    protected override void InitializeUI()
    {
        base.InitializeUI();

		// Fallback lookups by child path apply only when the inspector field is empty and fail if
		// the path is absent.
		if(_bannerArmatureComponent == null)
		{
        	_bannerArmatureComponent = transform.Find("Panel/Daily_Bonus1_Banner").GetComponent<UnityArmatureComponent>();
		}
        _bannerAnimator = _bannerArmatureComponent.armature.animation;

        if (rewardsFadeBg == null)
        {
            rewardsFadeBg = transform.Find("FadeBg").GetComponent<Image>();
        }

        if (rewardsTransform == null)
        {
            rewardsTransform = rewardsFadeBg.transform.Find("rewards").GetComponent<RectTransform>();
        }

        if (_briefCaseComponent == null)
        {
            _briefCaseComponent = rewardsFadeBg.transform.Find("BriefCase").GetComponent<UnityArmatureComponent>();
        }
        _briefCaseAnimator = _briefCaseComponent.armature.animation;

        // Alpha is set to zero instantly so StartRewards can fade from 0 to 0.75.
        rewardsFadeBg.DOFade(0f, 0f);
        rewardsFadeBg.gameObject.SetActive(false);

        rewardsTransform.gameObject.SetActive(false);
    }

	protected override void OnOpenStateStart()
    {
        base.OnOpenStateStart();

		_bannerAnimator.Play ("Dailybonus_Banner_Appear", -1);
	}

	protected override void OnStayStateStart()
	{
		base.OnStayStateStart ();

		_bannerAnimator.Play ("Dailybonus_Banner_Static", -1);
	}

    protected override void OnClosingStateStart()
    {
        base.OnClosingStateStart();

		// Plays once while the closing state runs.
		_bannerAnimator.Play ("Dailybonus_Banner_Disappear", 1);
    }

    /// <summary>
    /// Removes the events.
    /// </summary>
    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        // Pairs with the BonusDay subscription in InitializeEvents.
        BonusDaysData.BonusDay -= ShowBonusHandler;
    }
}
