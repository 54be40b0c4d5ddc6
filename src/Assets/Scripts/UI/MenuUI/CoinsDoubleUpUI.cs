using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the doubled coins of a won round and tells GameWinUI to credit them.
/// </summary>
public class CoinsDoubleUpUI : PopupBase
{
    public static event GameWinUIEvent DOUBELED_UP_COINS;

    [SerializeField]
    private Text coinsText;

    protected override void InitializeEvents()
    {
        GameWinUI.DOUBELED_UP += ShowPopup;
    }

    private void ShowPopup(int coins)
    {
        coinsText.text = (coins * 2).ToString();
        Show();

        if (DOUBELED_UP_COINS != null)
        {
            DOUBELED_UP_COINS(coins);
        }
    }

    /// <summary>
    /// Close button handler.
    /// </summary>
    public void HideUI()
    {
        SFXManager.Instance.PlaySoundTap();
        Hide();
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        GameWinUI.DOUBELED_UP -= ShowPopup;
    }
}
