/*
 * IapPack is a read-only holder for one shop row: potion flag, cost, quantity and product id. A
 * PurchaseSlot is filled through Initialize, which shows the cost with a dollar sign and the
 * quantity. A click while the slot is enabled raises the static PurchaseBegine with the pack's
 * product id and quantity.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void PurchaseSlotEvent(string productId, int quantity);

public class IapPack
{
    public bool isPosion { get; private set; }
    public double cost { get; private set; }
    public int quantity { get; private set; }
    public string productId { get; private set; }

    public IapPack(bool isPosion, double cost, int quantity, string productId)
    {
        this.isPosion = isPosion;
        this.cost = cost;
        this.quantity = quantity;
        this.productId = productId;
    }

    public override string ToString()
    {
        return string.Format("[IapPack: isPosion={0}, cost={1}, quantity={2}, productId={3}]", isPosion, cost, quantity, productId);
    }
}

public class PurchaseSlot : MonoBehaviour
{
    /// <summary>
    /// Static, so one subscriber receives clicks from every slot.
    /// </summary>
    public static event PurchaseSlotEvent PurchaseBegine;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Text costText, quantityText;

    private IapPack pack;


    /// <summary>
    /// Initialize the slot with the specified pack.
    /// </summary>
    /// <param name="pack">Pack.</param>
    public void Initialize(IapPack pack)
    {
        this.pack = pack;

        if (costText != null)
        {
            // The cost uses default double formatting in the current culture: 4.99 shows $4.99,
            // and 5.0 shows $5.
            costText.text = "$" + pack.cost.ToString();
        }
        if (quantityText != null)
        {
            quantityText.text = pack.quantity.ToString();
        }
    }

    /// <summary>
    /// The listener is added on enable and removed on disable, so repeated toggling never stacks
    /// listeners.
    /// </summary>
    void OnEnable()
    {
        button.onClick.AddListener(BuyItem);
    }

    private void BuyItem()
    {
        if (PurchaseBegine != null)
        {
            PurchaseBegine(pack.productId, pack.quantity);
        }

    }

    void OnDisable()
    {
        button.onClick.RemoveListener(BuyItem);
    }



}
