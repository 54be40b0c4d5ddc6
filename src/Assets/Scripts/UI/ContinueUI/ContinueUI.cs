/*
 * Shows a continue offer when MainChar.GamePotion fires, prices it in potions and starts a
 * five-second meter; if the meter empties, the character gets a declined response and the popup
 * hides. The player can spend potions, watch a rewarded ad once per character, or, when short of
 * potions, pause the meter while ShowMiniShop is raised. Store purchases started by PurchaseSlot
 * go through the native billing binding, and OnDidFinishTransaction credits the item by the stored
 * product id, then raises PurchaseFinished. This class also listens to PurchaseFinished, so a
 * successful purchase spends the continue cost at once. ShowPopup must set mainChar and the cost
 * label before Shown starts the meter.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// Manages the Continue UI.
/// </summary>
public class ContinueUI : PopupBase
{
    /// <summary>
    /// The meter fill amount UI component.
    /// </summary>
    [SerializeField]
    private Image meter;

    /// <summary>
    /// The buy button.
    /// </summary>
    [SerializeField]
    private Button buyButton;

    /// <summary>
    /// The watch button.
    /// </summary>
    [SerializeField]
    private Button watchButton;

    /// <summary>
    /// The cost.
    /// </summary>
    [SerializeField]
    private Text buyCost;

    /// <summary>
    /// The main char controller.
    /// </summary>
    [SerializeField]
    private MainChar mainChar;

    /// <summary>
    /// The potions required to make a purchase.
    /// </summary>
    private int requiredPotion;

    /// <summary>
    /// The purchase sound.
    /// </summary>
    [SerializeField]
    private AudioClip purchaseSound;

    /// <summary>
    /// The product id for the in app purchase item.
    /// </summary>
    private string currentPurchaseProductId;

    /// <summary>
    /// Occurs when show mini shop requested.
    /// </summary>
    public static event ContinueUIEvent ShowMiniShop;

    /// <summary>
    /// Occurs when purchase finished.
    /// </summary>
    public static event ContinueUIEvents PurchaseFinished;

    /// <summary>
    /// Initializes the events.
    /// </summary>
    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        // Static event, so ShowPopup runs for whichever MainChar raises it and replaces the stored
        // mainChar.
        MainChar.GamePotion += ShowPopup;
        buyButton.onClick.AddListener(OnContinueHandler);
        watchButton.onClick.AddListener(OnWatchHandler);
    }

    /// <summary>
    /// Raises the in app purchase begine handler event.
    /// </summary>
    /// <param name="productId">In app product id.</param>
    /// <param name="quantity">Quantity.</param>
    private void OnInAppPurchaseBegineHandler(string productId, int quantity)
    {
        if (purchaseSound != null)
        {
            SFXManager.Instance.PlaySound(purchaseSound);
        }

        // The switch in OnDidFinishTransaction reads this field, not the transaction, to decide
        // what to credit, so a second purchase started before the first finishes replaces it.
        currentPurchaseProductId = productId;
        var bp = NPBinding.Billing.GetStoreProduct(productId);
        // The outcome arrives in OnDidFinishTransaction through
        // Billing.DidFinishProductPurchaseEvent, subscribed in OnEnable.
        NPBinding.Billing.BuyProduct(bp);
    }

    /// <summary>
    /// Shows the popup.
    /// </summary>
    /// <param name="mainChar">Main char controller.</param>
    protected virtual void ShowPopup(MainChar mainChar)
    {
        this.mainChar = mainChar;
        // Cost rises by two per continue already taken: AttemptCount 0 gives 1, 1 gives 3, 2 gives
        // 5.
        requiredPotion = (this.mainChar.AttemptCount * 2) + 1;
        // The label is parsed back as the amount deducted in OnContinueHandler and
        // OnPurchaseFinishedHandler, so it must hold a plain integer.
        buyCost.text = requiredPotion.ToString();
        // Refill before Show so the countdown started in Shown always runs from full to empty.
        meter.fillAmount = 1f;
        Show();

        // The ad option appears only while ads are available and this character has not used its
        // ad.
        watchButton.gameObject.SetActive(GameData.Instance.IsAdsAvailable && !mainChar.AdsUsed);
    }

    /// <summary>
    /// Raises the watch handler event.
    /// </summary>
    private void OnWatchHandler()
    {
        // Marked before the ad plays, so the option stays hidden on later popups whatever the ad
        // result.
        mainChar.AdsUsed = true;

        ShowOptions options = new ShowOptions();
        options.resultCallback = OnWatchContinueHandler;
        Advertisement.Show("replay", options);
        // Killing the meter stops its OnComplete from reporting a declined continue while the ad
        // plays; OnWatchContinueHandler decides instead.
        meter.DOKill();
    }

    /// <summary>
    /// Resumes the paused meter countdown.
    /// </summary>
    public void CloseWithoutContinue()
    {
        // Undoes the DOPause in OnContinueHandler, letting the countdown go on from where it
        // stopped.
        meter.DOPlay();
    }

    /// <summary>
    /// Raises the continue handler event.
    /// </summary>
    private void OnContinueHandler()
    {
        // For example, a cost of 3 with 2 potions owned pauses the meter and asks for the mini
        // shop instead of continuing.
        if (requiredPotion > GameData.Instance.Potions)
        {
            // Paused rather than killed so CloseWithoutContinue can resume it, or a later purchase
            // can end it.
            meter.DOPause();

            // no more potions available show mini shop to purchase more potions
            if (ShowMiniShop != null)
            {
                ShowMiniShop(this);
            }

            return;
        }
        else
        {
            // Deducts the label value, which equals requiredPotion as set in ShowPopup.
            GameData.Instance.Potions -= int.Parse(buyCost.text);
            // Raising the count makes the next offer cost two more potions.
            mainChar.AttemptCount += 1;
            Analytics.CustomEvent("potionUsed", new Dictionary<string, object>
                {
                    { "from", "continueUI" },
                    { "level", RootUI.selectedLevel },
                    { "potions", GameData.Instance.Potions },
                    { "potionsUsed", int.Parse(buyCost.text) },
                    { "coins", GameData.Instance.Coins },
                    { "coinsEarned", 0 },
                    { "version", Application.version},
                });
        }

        // The tween is killed before answering so its OnComplete cannot also send a declined
        // response and hide a second time.
        meter.DOKill();
        mainChar.HandlePosionResponse(true);
        Hide();
    }

    /// <summary>
    /// Raises the watch continue handler event.
    /// </summary>
    private void OnWatchContinueHandler(ShowResult result)
    {
        meter.DOKill();

        // Only a finished ad grants the continue; any other result sends a declined response.
        if (result == ShowResult.Finished)
        {
            mainChar.HandlePosionResponse(true);

            Analytics.CustomEvent("AdWateched", new Dictionary<string, object>
            {
                { "from", "continueUI" },
                { "level", RootUI.selectedLevel },
                { "potions", GameData.Instance.Potions },
                { "coins", GameData.Instance.Coins },
                { "coinsEarned", 0 },
                { "version", Application.version}
            });
        }
        else
        {
            mainChar.HandlePosionResponse(false);
        }

        Hide();
    }

    /// <summary>
    /// Starts the meter countdown once the popup is shown.
    /// </summary>
    protected override void Shown()
    {
        base.Shown();

        // animate fill amount of meter
        meter.DOFillAmount(0f, 5f).OnComplete(() => 
            {
                // Reached only if the meter empties; every path that answers the character kills
                // the tween first.
                mainChar.HandlePosionResponse(false);
                Hide();
            });
    }

    /// <summary>
    /// Raises the did finish transaction event.
    /// </summary>
    /// <param name="_transaction">Transaction item</param>
    private void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        // Each failure path raises PurchaseFinished with an empty name and the default success of
        // false, so OnPurchaseFinishedHandler leaves the popup as it is.
        if (_transaction != null)
        {
            if (_transaction.VerificationState != eBillingTransactionVerificationState.SUCCESS)
            {
                if (PurchaseFinished != null)
                {
                    PurchaseFinished(string.Empty);
                }

                return;
            }

            if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
            {
                ConsoleApp.Log("product purchased success: " + currentPurchaseProductId);
                // Each id is paired with an "f_"-prefixed twin that gets the same credit; the
                // amounts credited are the constants in each case, not figures read from the id.
                switch (currentPurchaseProductId)
                {
                    case "com.mibenix.ragemo.small_coins_pack_1000":
                    case "f_com.mibenix.ragemo.small_coins_pack_1000":
                        {
                            GameData.Instance.Coins += 2000;
                            if (PurchaseFinished != null)
                            {
                                // Success true here makes OnPurchaseFinishedHandler spend the
                                // continue cost right away.
                                PurchaseFinished("Coins", 2000, true);
                            }
                        }

                        break;
                    case "com.mibenix.ragemo.small.milk.pack":
                    case "f_com.mibenix.ragemo.small.milk.pack":
                        {
                            GameData.Instance.Potions += 10;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 10, true);
                            }
                        }

                        break;
                    case "com.mibenix.ragemo.medium_coins_5000":
                    case "f_com.mibenix.ragemo.medium_coins_5000":
                        {
                            GameData.Instance.Coins += 5000;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 5000, true);
                            }  
                        }

                        break;
                    case "com.mibenix.ragemo.large.medium.pack":
                    case "f_com.mibenix.ragemo.large.medium.pack":
                        {
                            GameData.Instance.Potions += 25;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 25, true);
                            }
                        }

                        break;
                    case "com.mibenix.ragemo.large.coins.pack":
                    case "f_com.mibenix.ragemo.large.coins.pack":
                        {
                            GameData.Instance.Coins += 20000;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 20000, true);
                            }
                        }

                        break;
                    case "com.mibenix.ragemo.large.milk.pack":
                    case "f_com.mibenix.ragemo.large.milk.pack":
                        {
                            GameData.Instance.Potions += 100;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 100, true);
                            }
                        }

                        break;
                    case "ultra_pack":
                    case "f_ultra_pack":
                        {
                            // double the coins
                            GameData.Instance.Mode2X = true;

                            // Sets a flag instead of a balance, so the quantity reported is 1.
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("double up coins", 1, true);
                            }
                        }

                        break;
                    case "mega_pack_combo":
                    case "f_mega_pack_combo":
                        {
                            GameData.Instance.Coins += 75000;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 75000, true);
                            }
                        }

                        break;
                    // An unlisted id credits nothing and raises no PurchaseFinished, so the popup
                    // stays as it was.
                    default:
                        break;
                }
            }
            else
            {
                // Any transaction state other than PURCHASED counts as a failure.
                ConsoleApp.Log("product purchased Fail");
                if (PurchaseFinished != null)
                {
                    PurchaseFinished(string.Empty);
                }
            }
        }
        else
        {
            if (PurchaseFinished != null)
            {
                PurchaseFinished(string.Empty);
            }
        }
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        // These are static events, so they are bound while this object is enabled and unbound in
        // OnDisable to avoid duplicate handlers.
        PurchaseSlot.PurchaseBegine += OnInAppPurchaseBegineHandler;

        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        // Every PurchaseFinished raise, including ones from other code, reaches the success
        // handler below.
        PurchaseFinished += OnPurchaseFinishedHandler;
    }

    /// <summary>
    /// Raises the purchase finished handler event.
    /// </summary>
    /// <param name="itemName">Item name.</param>
    /// <param name="quantity">Quantity.</param>
    /// <param name="success">If set to <c>true</c> success.</param>
    private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false)
    {
        // Only success closes the popup; on failure the meter keeps the state it had, paused if
        // the mini shop was opened.
        if (success)
        {
            // Runs after the purchase credit, so buying 10 potions against a cost of 3 leaves a
            // net gain of 7.
            GameData.Instance.Potions -= int.Parse(buyCost.text);
            mainChar.AttemptCount += 1;
            Analytics.CustomEvent("potionUsed", new Dictionary<string, object>
                {
                    { "from", "continueUI" },
                    { "level", RootUI.selectedLevel },
                    { "potions", GameData.Instance.Potions },
                    { "potionsUsed", int.Parse(buyCost.text) },
                    { "coins", GameData.Instance.Coins },
                    { "coinsEarned", 0 },
                    { "version", Application.version},
                });

            meter.DOKill();
            mainChar.HandlePosionResponse(true);
            Hide();
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        PurchaseSlot.PurchaseBegine -= OnInAppPurchaseBegineHandler;

        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        PurchaseFinished -= OnPurchaseFinishedHandler;
    }

    /// <summary>
    /// Removes the events.
    /// </summary>
    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        // Pairs with the subscriptions made in InitializeEvents.
        MainChar.GamePotion -= ShowPopup;
        buyButton.onClick.RemoveListener(OnContinueHandler);
    }
}
