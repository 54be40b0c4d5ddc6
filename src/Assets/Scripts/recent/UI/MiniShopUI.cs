/*
 * Mini shop popup. ContinueUI.ShowMiniShop opens it and remembers the ContinueUI that asked.
 * InitializeUI fills the purchase slots from the InAppPurchase table. A successful
 * ContinueUI.PurchaseFinished hides it, and Closepopup tells the remembered ContinueUI to close
 * without continuing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniShopUI : PopupBase
{
    [SerializeField]
    private List<PurchaseSlot> slots;

    private ContinueUI continueUI;


    protected override void InitializeEvents()
    {
        ContinueUI.ShowMiniShop += ShowPopup;
    }

    protected override void InitializeUI()
    {
        base.InitializeUI();

        string tableName = "InAppPurchase";
        string query = "select * from " + tableName;
        DataTable dataTable = GameData.Instance.Database.ExecuteQuery(query);

        List<DataRow> rows = dataTable.Rows;

        // The slot index advances only after a potion row. With 2 slots and rows potion, coin,
        // potion: slot 0 gets the first potion, slot 1 gets the coin pack, and then the second
        // potion replaces it in slot 1. Rows past the slot count are skipped.
        int i = 0;

        foreach (DataRow row in rows)
        {
            if (slots.Count > i)
            {
                // The values are parsed from their text; a value that fails to parse throws and
                // stops the filling.
                bool isPosion = System.Convert.ToBoolean(row["isPosion"].ToString());
                double cost = System.Convert.ToDouble(row["cost"].ToString());
                int quantity = int.Parse(row["quantity"].ToString());

                PurchaseSlot slot = slots[i];

                // The product id comes from the android column.
                string productId = row["android"].ToString();

                IapPack pack = new IapPack(isPosion, cost, quantity, productId);

                slot.Initialize(pack);

                if (isPosion)
                    i++;
            }
        }
    }

    /// <summary>
    /// Subscribed only while enabled, so results that arrive while the popup is disabled are not
    /// handled here.
    /// </summary>
    private void OnEnable()
    {
        ContinueUI.PurchaseFinished += OnPurchaseFinishedHandler;
    }


    private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false)
    {
        if (success)
        {
            Hide();
        }
    }

    private void OnDisable()
    {
        ContinueUI.PurchaseFinished -= OnPurchaseFinishedHandler;

    }

    protected virtual void ShowPopup(ContinueUI continueUI)
    {
        this.continueUI = continueUI;
        Show();
    }




    public void Closepopup()
    {
        if (continueUI != null)
        {
            continueUI.CloseWithoutContinue();
        }
        Hide();
    }
}
