/*
 * Result popup for purchases made through ContinueUI: it shows the same success or failure text as
 * its base but sends no analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class PotionPurchaseConfirmPopup : PurchaseConfirmPopup
{
    /// <summary>
    /// The base InitializeEvents is not called, so only these two subscriptions exist; RemoveEvents
    /// likewise skips the base and removes just these.
    /// </summary>
    protected override void InitializeEvents()
    {
        okay.onClick.AddListener(OnOkayHandler);
        ContinueUI.PurchaseFinished += OnPurchaseFinishedHandler;
    }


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
    }

    private void OnOkayHandler()
    {
        SFXManager.Instance.PlaySoundTap();
        Hide();
    }

    protected override void RemoveEvents()
    {
        okay.onClick.RemoveListener(OnOkayHandler);
        ContinueUI.PurchaseFinished -= OnPurchaseFinishedHandler;
    }
}
