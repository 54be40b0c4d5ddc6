/*
 * Result popup for BuyShopPanel purchases. Each PurchaseFinished event shows it with "Success" or
 * "Failed" and a thank-you or retry message. It then sends a Unity Analytics custom event holding
 * the player's level, potions and coins, the item, quantity, success flag and app version. Okay
 * plays the tap sound and hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PurchaseConfirmPopup : PopupBase
{
    [SerializeField]
    protected Button okay;

    [SerializeField]
    protected Text title, description;


    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        okay.onClick.AddListener(OnOkayHandler);

        BuyShopPanel.PurchaseFinished += OnPurchaseFinishedHandler;
    }



    /// <summary>
    /// A success for 5 of "Potion" reads "Thank you for purahsing 5 Potion!"; a failure shows the
    /// retry text, and the parameters are ignored.
    /// </summary>
    private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false)
    {
        Show();
        if (title != null)
        {
            title.text = success ? "Success" : "Failed";
        }

        if (description != null)
        {
            string desc = success ? "Thank you for purahsing " + quantity + " " + itemName + "!" : "Something went wrong, please try again!";
            description.text = desc;
        }

        // analytics

        string eventName = "PurchaseStart";

        // The analytics event is sent for every result, and its success field tells the two
        // outcomes apart.
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters.Add("level", GameData.Instance.UserLevel);
        eventParameters.Add("potions", GameData.Instance.Potions);
        eventParameters.Add("coins", GameData.Instance.Coins);

        eventParameters.Add("itemName", itemName);
        eventParameters.Add("quantity", quantity);
        eventParameters.Add("success", success);

        eventParameters.Add("version", Application.version);

        Analytics.CustomEvent(eventName, eventParameters);
    }

    private void OnOkayHandler()
    {
        SFXManager.Instance.PlaySoundTap();
        Hide();
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        okay.onClick.RemoveListener(OnOkayHandler);
        BuyShopPanel.PurchaseFinished -= OnPurchaseFinishedHandler;
    }
}
