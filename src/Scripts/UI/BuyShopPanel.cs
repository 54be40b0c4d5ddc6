/*
 * Sells in-app purchase packs. Initialize reads the InAppPurchase table once and splits the rows
 * into coin packs and potion packs. It hands them to the PurchaseSlot list and keeps the last coin
 * row for the double-up button. A purchase starts either from a slot's PurchaseBegine event or
 * from purchaseDoubleUpCoins; both end in OnInAppPurchaseBegineHandler, which records the product
 * id, asks the billing plugin to buy it and logs an analytics event. When the plugin reports the
 * transaction, OnDidFinishTransaction credits GameData according to that recorded id and raises
 * PurchaseFinished, but only while this component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;


using VoxelBusters.NativePlugins;
using UnityEngine.Analytics;


/// <summary>
/// On success, listeners receive the reward name and amount. When a transaction is missing,
/// unverified or not purchased, they receive an empty name, 0 and false.
/// </summary>
public delegate void BuyShopPanelEvent(string itemName,int quantity,bool success);

public class BuyShopPanel : MonoBehaviour
{
    /// <summary>
    /// Static, so every listener hears the results of any panel. It is raised only from
    /// OnDidFinishTransaction.
    /// </summary>
    public static event BuyShopPanelEvent PurchaseFinished;

    [SerializeField]
    private RectTransform baseRect;
    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private List<PurchaseSlot> slots;
    /// <summary>
    /// Filled by Initialize in the order the table rows come back. The last entry is the double-up
    /// pack and is not placed in a slot.
    /// </summary>
    private List<IapPack> coinsPack = new List<IapPack>();
    private List<IapPack> potionsPack = new List<IapPack>();
    bool initialized;
    /// <summary>
    /// OnDidFinishTransaction chooses the reward from this value, which is set when a purchase
    /// begins.
    /// </summary>
    private string currentPurchaseProductId;


    [SerializeField]
    private AudioClip purchaseSound;
    [SerializeField]
    private Button doubleUpCoins;
    [SerializeField]
    private Text costText;

    void Start()
    {
        // A zero-duration tween places the content at world y 0 at once. Activate later moves it
        // to y 10 the same way.
        content.DOMoveY(0,0);
    }

    
    /// <summary>
    /// Buys the last coins row from the table, the one Initialize kept out of the slots and whose
    /// cost fills costText. Initialize must have run first, because this reads coinsPack.
    /// </summary>
    public void purchaseDoubleUpCoins()
    {
        IapPack doubleUpPack = coinsPack[coinsPack.Count-1];
        OnInAppPurchaseBegineHandler(doubleUpPack.productId ,doubleUpPack.quantity);
    }

    /// <summary>
    /// Shared entry point for slot purchases and the double-up button. The quantity is not used
    /// here, because OnDidFinishTransaction sets the reward from the product id.
    /// </summary>
    private void OnInAppPurchaseBegineHandler(string productId ,int quantity )
    {      
        if(this.purchaseSound !=null)
        {
            SFXManager.Instance.PlaySound(purchaseSound);
        }

        // Must be stored before buying, because the finish callback reads it to decide the reward.
        currentPurchaseProductId = productId;

        ConsoleApp.Log("purchasing product with id: " + this.currentPurchaseProductId );

        // The store product can be null when the plugin does not know the id. The next log records
        // that case, and the analytics description falls back to an empty string.
        BillingProduct billingProduct = NPBinding.Billing.GetStoreProduct(productId);

        ConsoleApp.Log("purchasing product with id: " + this.currentPurchaseProductId + ", product is null: " + ( billingProduct ==null) );
        NPBinding.Billing.BuyProduct(billingProduct);


        // The analytics event records the player's level, potions and coins at the moment the
        // purchase started, together with the product id and app version.
        string eventName = "PurchaseStart";
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("level", GameData.Instance.UserLevel);
        dict.Add("potions", GameData.Instance.Potions);
        dict.Add("coins", GameData.Instance.Coins);
        dict.Add("product", currentPurchaseProductId);
        dict.Add("description", billingProduct != null ? billingProduct.Description : string.Empty);
        dict.Add("version", Application.version);

        Analytics.CustomEvent(eventName, dict);
    }
    /// <summary>
    /// The initialized flag makes this run only once per instance, and nothing is loaded if no
    /// slots are assigned.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
            return;

        initialized = true;

        if(this.slots  !=null && this.slots.Count >0)
        {
            string table = "InAppPurchase";
            string query = "select * from " +table;
            DataTable data = GameData.Instance.Database.ExecuteQuery(query) ;
            
            List<DataRow> rows = data.Rows;

            IapPack tempPack = null;
            foreach(DataRow row in rows)
            {
               
                bool isPosion = System.Convert.ToBoolean(row["isPosion"].ToString());
                double cost =System.Convert.ToDouble(row["cost"].ToString());
                int quantity = int.Parse( row["quantity"].ToString());
               
                // The product id comes from the android column on every platform.
                string productId = row["android"].ToString();

                

                tempPack = new IapPack(isPosion, cost, quantity, productId);
                if(isPosion)
                {
                    this.potionsPack.Add(tempPack);
                }else
                {
                    this.coinsPack.Add(tempPack);
                }
            }

          

            PurchaseSlot slot = null;
            int slotIndex = 0;
            // Fills slots in order, coins first and then potions, skipping the last coin pack.
            // Example: 4 coin rows and 2 potion rows put coins 0–2 in slots 0–2 and the potions in
            // slots 3–4, and coin row 3 becomes the double-up pack. The slot list needs at least
            // as many entries as the packs placed.
            for(int i = 0 ; i <coinsPack.Count-1 ; i++ )
            {
                slot = this.slots[slotIndex];
                slot.Initialize(coinsPack[i]);
                slotIndex ++;
            }

            for (int i = 0; i < potionsPack.Count; i++)
            {
                slot = this.slots[slotIndex];
                slot.Initialize(potionsPack[i]);
                slotIndex++;
            }

            // The double-up button's price label shows the last coin pack's cost as a plain
            // number.
            tempPack = coinsPack[coinsPack.Count-1];
            costText.text = tempPack.cost.ToString();
        }
    }
    /// <summary>
    /// Reading returns whether the GameObject is active. Setting scales baseRect in or out over
    /// 0.25 s but never changes the active state.
    /// </summary>
    public bool Activate
    {
        get
        {
            return this.gameObject.activeSelf;
        }
        set
        {
            if (value)
            {
              
                // Once 2x mode has been bought, the double-up button stays disabled every time the
                // panel opens.
                doubleUpCoins.interactable = !GameData.Instance.Mode2X;
               
                if (this.baseRect != null)
                {
                    this.baseRect.DOScale(1, 0.25f)
                        .SetEase(Ease.InOutExpo)
                        .SetDelay(0.1f)
                        .OnComplete(()=>
                        {
                            // After the scale-in finishes, the content is snapped to world y 10.
                            this.content.DOMoveY(10,0);
                        });
                }
                  
            }
            else
            {
                if (this.baseRect != null)
                {
                    this.baseRect.DOScale(0, 0.25f)
                        .SetEase(Ease.InOutExpo);
                }
            }
        }
    }


    

      /// <summary>
      /// OnDisable mirrors these subscriptions, so a disabled panel gets no callbacks and
      /// re-enabling does not add the handlers twice.
      /// </summary>
      void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        PurchaseSlot.PurchaseBegine += OnInAppPurchaseBegineHandler;
    }


    /// <summary>
    /// Only logs the result of a product list request and changes no state.
    /// </summary>
    private void OnDidFinishProductsRequest(BillingProduct[] _products, string _error)
    {
        print("OnDidFinishProductsRequest: " + (_products == null) + ", error: " + _error);

        if ((_products != null) && (_products.Length > 0))
        {
            foreach (BillingProduct _eachProduct in _products)
            {
                print(_eachProduct.Description);
            }
        }
    }

    /// <summary>
    /// Credits a reward only when the transaction is present, verified as SUCCESS and in the
    /// PURCHASED state; every other outcome raises PurchaseFinished with failure. Each reward
    /// accepts two ids, one with an f_ prefix, and both give the same result. Amounts are fixed
    /// here: for example, the medium coins id adds 7500 coins and reports ("Coins", 7500, true).
    /// </summary>
    private void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        if (_transaction != null)
        {
            if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
            {
                if(_transaction.TransactionState == eBillingTransactionState.PURCHASED)
                {
                       ConsoleApp.Log("product purchased success: " + currentPurchaseProductId );

                    switch(currentPurchaseProductId)
                    {
                        //small coins pack
                        case "com.mibenix.ragemo.small_coins_pack_1000":
                        case "f_com.mibenix.ragemo.small_coins_pack_1000":
                            GameData.Instance.Coins+= 2500;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 2500, true);
                            }
                            break;
                        
                        //small potions pack
                        
                        case "com.mibenix.ragemo.small.milk.pack":
                        case "f_com.mibenix.ragemo.small.milk.pack" :
                            GameData.Instance.Potions+= 10 ;

                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 10, true);
                            }
                            break;
                        
                        //medium coins pack
                        
                        case "com.mibenix.ragemo.medium_coins_5000": 
                        case "f_com.mibenix.ragemo.medium_coins_5000":
                            GameData.Instance.Coins+= 7500;

                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 7500, true);
                            }
                            break;
                        
                        //medium potions pack
                        case "com.mibenix.ragemo.large.medium.pack":
                         case "f_com.mibenix.ragemo.large.medium.pack" :

                            GameData.Instance.Potions+= 25;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 25, true);
                            }
                            break;

                        //large coins pack
                        
                        case "com.mibenix.ragemo.large.coins.pack":
                        case "f_com.mibenix.ragemo.large.coins.pack":
                            GameData.Instance.Coins+= 25000;
                            
                            if(PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins" , 25000, true);
                            }
                            break;

                        //large potions pack
                        
                        case "com.mibenix.ragemo.large.milk.pack":
                        case "f_com.mibenix.ragemo.large.milk.pack":
                            GameData.Instance.Potions+= 100;
                             
                            if(PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions",100 , true);
                            }
                            break;

                        //2x coins
                        
                        case "ultra_pack":
                        case "f_ultra_pack":
                            // Turns on GameData's 2x mode and disables the double-up button at
                            // once, then reports the purchase with quantity 1.
                            GameData.Instance.Mode2X  = true ; 
                            doubleUpCoins.interactable = false;
                            
                            if(PurchaseFinished != null)
                            {
                                PurchaseFinished("double up coins", 1 ,true);
                            }
                            break;

                        //mega_pack_combo

                        
                        case "mega_pack_combo" :
                        case "f_mega_pack_combo":
                            GameData.Instance.Coins+= 75000;
                            if(PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins" , 75000 , true);
                            }
                            break;

                           // An id not listed here credits nothing, and no PurchaseFinished event
                           // is raised.
                           default:
                            break;
                    }
                }else
                {
                        ConsoleApp.Log("product purchased Fail");
                         if(PurchaseFinished != null)
                        {
                            PurchaseFinished(string.Empty, 0 ,false);
                        }
                }
            }
            else
            {
               
                if(PurchaseFinished != null)
                {
                    PurchaseFinished(string.Empty, 0 ,false);
                }
            }
        }
        else
        {
            if(PurchaseFinished != null)
            {
                    PurchaseFinished(string.Empty, 0 ,false);
            }
        }
    }

      void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        PurchaseSlot.PurchaseBegine -= OnInAppPurchaseBegineHandler;
    }
}
