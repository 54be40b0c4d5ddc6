/*
 * Popup shown when ShopInfoPanel raises NotEnoghCoins; its string argument goes to Show. Okay just
 * closes it. Buy first opens the shop's purchase tab when a ShopUI is assigned. Both buttons play
 * the tap sound, and RemoveEvents undoes every subscription InitializeEvents makes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughCoinsPopup : PopupBase
{

    [SerializeField]
    private Button okay, buy;

    [SerializeField]
    private ShopUI shopUI;

    protected override void InitializeEvents()
    {
        base.InitializeEvents();
        okay.onClick.AddListener(OnOkayHandler);
        buy.onClick.AddListener(OnBuyHandler);
        ShopInfoPanel.NotEnoghCoins += OnNotEnoughCoinsHandler;
    }

    private void OnNotEnoughCoinsHandler(string from)
    {
        Show(from);

    }

    private void OnOkayHandler()
    {
        SFXManager.Instance.PlaySoundTap();
        Hide();
    }

    private void OnBuyHandler()
    {
        if (shopUI != null)
        {
            shopUI.ShowPurchaseTab();
        }

        SFXManager.Instance.PlaySoundTap();
        Hide();
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        okay.onClick.RemoveListener(OnOkayHandler);
        buy.onClick.RemoveListener(OnBuyHandler);
        ShopInfoPanel.NotEnoghCoins -= OnNotEnoughCoinsHandler;
    }
}
