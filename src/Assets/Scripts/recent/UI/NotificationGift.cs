using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

using DG.Tweening;
using DragonBones;
using UnityEngine.Advertisements;

/// <summary>
/// Reward popup opened from EquipmentHandler.Claim. Card 0 gives coins, and card 1, dealt after it,
/// offers an item for watching an ad.
/// </summary>
public class NotificationGift : MonoBehaviour
{

    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private Image image;

    [SerializeField]
    public List<GameObject> cardFlipObjects;

    private int cardIndex = 0;

    private EquipmentHandler equipmentHandler;

    private Dictionary<string, int> rewardData;

    private Text currentTextField;

    [SerializeField]
    private Button closeButton;

    // Use this for initialization
    void Start()
    {
        if (_armatureComponent == null)
        {
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        }

        // Activate repeats this lookup because it can run before Start once SetActive(true)
        // enables the object.
        animator = _armatureComponent.armature.animation;

        cardIndex = 0;
    }

    /// <summary>
    /// Hands control back to the handler remembered from Activate. Passing null to Activate keeps
    /// that reference.
    /// </summary>
    public void Close()
    {
        equipmentHandler.EnableBriefcase();
        Activate(null, false);
    }

    public void Activate(EquipmentHandler equipmentHandler, bool value)
    {
        gameObject.SetActive(value);

        if (equipmentHandler != null)
        {
            this.equipmentHandler = equipmentHandler;
        }


        if (value)
        {
            rewardData = BonusDaysData.Instance.GetNotificationRewards();

            if (_armatureComponent == null)
            {
                _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
            }

            animator = _armatureComponent.armature.animation;

            // Every open starts from card 0 with all cards hidden.
            cardIndex = 0;
            foreach (GameObject go in cardFlipObjects)
            {
                go.SetActive(false);
            }

            image.DOFade(0.8f, 0.25f);
            animator.Play("3 Hourly_Open", 1);

            GenerateAndMoveCard();

        }
    }

    /// <summary>
    /// Shows the current card at the briefcase position, grows it from zero scale and moves it over
    /// 0.75 s. Card 0 goes to (0,150); card 1 goes to (300,150) with the Ads face. Clicks are
    /// enabled only when the move ends, and listeners are replaced so one click reaches one
    /// handler.
    /// </summary>
    private void GenerateAndMoveCard()
    {
        GameObject go = cardFlipObjects[cardIndex];
        go.SetActive(true);

        RectTransform rt = go.GetComponent<RectTransform>();
        rt.position = _armatureComponent.transform.position;

        Button button = go.GetComponent<Button>();

        button.interactable = false;

        UnityArmatureComponent armatureComponent = go.GetComponentInChildren<UnityArmatureComponent>();
        DragonBones.Animation cardAnimator = armatureComponent.animation;



        currentTextField = rt.GetComponentInChildren<Text>();
        currentTextField.text = string.Empty;

        rt.DOScale(0, 0);
        float moveTime = 0.75f;
        rt.DOScale(1, moveTime);

        Vector2 target = new Vector2(0, 150);

        if (cardIndex == 1)
        {
            target = new Vector2(300, 150);
            cardAnimator.Play("Ads", 1);
        }
        else
        {
            cardAnimator.Play("Back", 1);
        }

        rt.DOAnchorPos(target, moveTime).OnComplete(() =>
        {
            button.interactable = true;
            closeButton.interactable = true;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClickHandler);
        });
    }

    /// <summary>
    /// Disabling and clearing listeners first makes further clicks on this card do nothing.
    /// </summary>
    private void OnButtonClickHandler()
    {
        Button button = cardFlipObjects[cardIndex].GetComponent<Button>();

        button.interactable = false;

        button.onClick.RemoveAllListeners();

        UnityArmatureComponent armatureComponent = cardFlipObjects[cardIndex].GetComponentInChildren<UnityArmatureComponent>();
        DragonBones.Animation cardAnimator = armatureComponent.animation;

        if (cardIndex == 0)
        {
            if (rewardData != null)
            {
                if (rewardData.ContainsKey("Coins"))
                {
                    string result = rewardData["Coins"].ToString();

                    currentTextField.text = result;
                    cardAnimator.Play("Coins", 1);
                    closeButton.interactable = false;

                    // SaveRewards re-enables the close button, so the branch below disables it
                    // again while card 1 is dealt.
                    SaveRewards("Coins", int.Parse(result));

                    // Card 1 is dealt only when ads are available and there is more than one
                    // reward key. Card 0 slides to x -300 after 0.75 s, and then cardIndex becomes
                    // 1. Otherwise the popup closes after 2 seconds.
                    if (GameData.Instance.IsAdsAvailable && rewardData.Keys.Count > 1)
                    {
                        closeButton.interactable = false;
                        RectTransform rt = button.GetComponent<RectTransform>();

                        rt.DOAnchorPosX(-300, 0.25f).SetDelay(0.75f).OnComplete(() =>
                        {
                            cardIndex++;
                            GenerateAndMoveCard();
                        });
                    }
                    else
                    {
                        Invoke("Close", 2f);
                    }



                }
            }
        }
        else
        {
            closeButton.interactable = false;
            ShowOptions options = new ShowOptions();
            options.resultCallback = OnWatchContinueHandler;

            Advertisement.Show("replay", options);
        }



    }

    /// <summary>
    /// The reward is given only when the ad finished. The popup closes after 2 seconds either way.
    /// </summary>
    private void OnWatchContinueHandler(ShowResult result)
    {
        closeButton.interactable = true;
        if (result == ShowResult.Finished)
        {
            UnityArmatureComponent armatureComponent = cardFlipObjects[cardIndex].GetComponentInChildren<UnityArmatureComponent>();
            DragonBones.Animation cardAnimator = armatureComponent.animation;

            // The int overload of Random.Range excludes the upper bound, so the index runs from 1
            // to Count-1 and key 0 is never drawn. With 3 keys the index is 1 or 2.
            int itemIndex = UnityEngine.Random.Range(1, rewardData.Keys.Count);

            string giveAwayName = rewardData.Keys.ElementAt(itemIndex);
            string value = rewardData.Values.ElementAt(itemIndex).ToString();

            print(giveAwayName + ", value: " + value);

            // The reward key contains a space that the animation name does not.
            if (giveAwayName == "Kamikaze Bee")
            {
                cardAnimator.Play("KamikazeBee", 1);
            }
            else
            {
                cardAnimator.Play(giveAwayName, 1);
            }

            string rewardText = rewardData[giveAwayName].ToString();
            currentTextField.text = rewardText;

            SaveRewards(giveAwayName, int.Parse(value));

            string eventName = "AdWateched";

            Dictionary<string, object> eventParameters = new Dictionary<string, object>();
            eventParameters.Add("from", "LocalNotification");
            eventParameters.Add("level", RootUI.selectedLevel);

            eventParameters.Add(giveAwayName, value);
            eventParameters.Add("version", Application.version);

            Analytics.CustomEvent(eventName, eventParameters);


        }
        else
        {
            print("something went wrong");
        }
        Invoke("Close", 2f);
    }

    /// <summary>
    /// Adds quantity to potions, coins or the listed weapon's count. Other names, and weapons the
    /// manager cannot find, are ignored.
    /// </summary>
    private void SaveRewards(string giveAwayName, int quantity = 0)
    {
        closeButton.interactable = true;


        Weapon weapon = null;

        switch (giveAwayName)
        {
            case "Potions":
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

                weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
                if (weapon != null)
                {
                    weapon.Count += quantity;
                }

                break;
        }



        print("saving reward: " + giveAwayName + ", count: " + quantity);
    }

}
