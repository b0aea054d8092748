using UnityEngine;
using UnityEngine.Purchasing;
using System;
using TMPro;
using PlayFab.ClientModels;
using PlayFab;
using System.Collections.Generic;

/// <summary>
/// Handles functionality for In App Purchasing - IAP for consumables and non consumables
/// </summary>
public class IAPManager: Singleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Static, so the controller set in OnInitialized is shared by every instance and Start skips
    /// initialization once it is set.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: "convenience" general identifiers for use with Purchasing, 
    // and their store-specific identifier counterparts 
    public static string coin_bundle = "coins";

    // UI
   
    [SerializeField]
    GameObject IAP_Coins;

    [SerializeField]
    public TMP_Text IAP_offerMessage;

    [SerializeField]
    public TMP_Text IAP_message;

    [SerializeField]
    public Shopping _shopping;

    /// <summary>
    /// Raised with the product id after the coins have been granted.
    /// </summary>
    public Action<string> OnPurchaseSuccess;


    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
            // Hidden until OnInitialized calls IsInitialized, which shows it only if the first IAP
            // config entry is enabled.
            IAP_Coins.SetActive(false);
        }
    }

    /// <summary>
    /// called from start only
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(coin_bundle, ProductType.Consumable);


        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Besides returning the state, this refreshes the coin offer UI on every call. So buying,
    /// restoring and RemoveAds all re-show the offer texts when the config allows it.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        if (m_StoreController != null)
        {
            // Only the first IAP config entry is used; the Count check guards the index when the
            // list is empty.
            if (DynamicData.Config?.IAP?.Count > 0 && DynamicData.Config?.IAP[0]?.enabled == true)
            {
                IAP_Coins.SetActive(true);
                string ProductPrice = m_StoreController.products.WithID(coin_bundle).metadata.localizedPriceString.ToString();
                // The message is a format string with {0} for the reward and {1} for the localized
                // price. For example, "Get {0} coins for {1}" with reward 500 and price "$0.99"
                // gives "Get 500 coins for $0.99".
                IAP_message.text = string.Format(DynamicData.Config.IAP[0].message, DynamicData.Config.IAP[0].reward, ProductPrice);
                IAP_offerMessage.text = DynamicData.Config.IAP[0].offer_message.ToString();
            }
        }
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyCoinBundle()
    {
        // Logged before the initialization check, so it is recorded even when no purchase is
        // started.
        AnalyticsManager.Custom("buy_coins");

        // Buy the minutes consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(coin_bundle);
    }

    public void BuyNonConsumable()
    {
    }


    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Restoring does work only on Apple platforms; everywhere else this only logs.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Called for its UI side effect; the return value is not needed here.
        IsInitialized();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// For the coin bundle this returns Pending. The transaction stays open until validation
    /// succeeds and ConfirmPendingPurchase is called. An unconfirmed purchase is delivered to
    /// ProcessPurchase again on a later initialization.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, coin_bundle, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            var product = m_StoreController.products.WithID(args.purchasedProduct.definition.id);
            var receipt = product.receipt;
            var isoCurrencyCode = product.metadata.isoCurrencyCode;
            // The price in minor units, truncated: 0.99 * 100 gives 99.
            var purchasePrice = decimal.ToInt32(product.metadata.localizedPrice * 100);
            var ReceiptObj = JsonUtility.FromJson<Receipt>(receipt);
            var PayloadCert_Signature = JsonUtility.FromJson<PayloadAndroid>(ReceiptObj.Payload);
            // The receipt is parsed in stages. The outer receipt JSON comes first, then its
            // Payload string, then the json string inside that payload.
            var googlePurchase = GooglePurchase.FromJson(args.purchasedProduct.receipt);

            // PurchasePrice uses the same times-100 conversion, cast to uint. ReceiptJson and
            // Signature are the Google payload's own json and signature strings.
            PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest
            {
                CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode,
                PurchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100),
                ReceiptJson = googlePurchase.PayloadData.json,
                Signature = googlePurchase.PayloadData.signature,
            }, result =>
            {
                Debug.Log("IAP Validation successful!");
                // Coins are granted only after server validation succeeds. Confirming afterwards
                // tells the store the consumable was delivered.
                GrantCoinBundle();
                m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
            }, error =>
            {
                // No confirmation here, so the purchase stays pending and comes back on a later
                // initialization.
                Debug.Log("IAP Validation failed: " + error.GenerateErrorReport());
            }, null, null);

            return PurchaseProcessingResult.Pending;

        }
        // Or ... an unknown product has been purchased by this user. Fill in additional products here....
        else
        {
            // Unrecognized products fall through to Complete, so the store finishes them without
            // any grant.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Requires DynamicData.Config.IAP to have at least one entry; the reward always comes from
    /// entry 0. The cloud update and the local grant run independently, and the local grant does
    /// not wait for the cloud result.
    /// </summary>
    private void GrantCoinBundle()
    {
        AnalyticsManager.Custom("buy_coins_success");
        Singleton<NotificationManager>.Instance.ShowToast(string.Format("You have received {0} coins",DynamicData.Config.IAP[0].reward));
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "UpdateCoins",
            FunctionParameter = new { coins = DynamicData.Config.IAP[0].reward },
            GeneratePlayStreamEvent = true,
        }, result =>
        {
            Debug.Log("Synced Coins");
        }, error =>
        {
        });

        _shopping?.GrantCoins(DynamicData.Config.IAP[0].reward);
        // A missing key reads as 0, so the first purchase stores 1.
        int TotalPurchaseCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("TotalPurchaseCount");
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("TotalPurchaseCount", ++TotalPurchaseCount);

        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate>
            {
                new StatisticUpdate
                {
                    // Each purchase sends 1, not the local running total.
                    StatisticName = "purchase_count",
                    Value = 1
                }
            }
        }, null, null);
        OnPurchaseSuccess?.Invoke(coin_bundle);
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    public void RemoveAds()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RemoveAds FAIL. Not initialized.");
            return;
        }
    }

    /// <summary>
    /// JsonUtility maps by field name, so these names must match the receipt keys exactly,
    /// including case.
    /// </summary>
    public class Receipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;

        public Receipt()
        {
            this.Store = this.TransactionID = this.Payload = "";
        }

        public Receipt(string store, string transactionID, string payload)
        {
            Store = store;
            TransactionID = transactionID;
            Payload = payload;
        }
    }

    /// <summary>
    /// The json and signature strings carried inside a Google receipt payload.
    /// </summary>
    public class PayloadAndroid
    {
        public string json;
        public string signature;

        public PayloadAndroid()
        {
            this.json = this.signature = "";
        }

        public PayloadAndroid(string _json, string _signature)
        {
            json = _json;
            signature = _signature;
        }
    }

    /// <summary>
    /// Google purchase data fields; names must match the JSON keys for JsonUtility.
    /// </summary>
    public class JsonData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }

    public class PayloadData
    {
        public JsonData JsonData;

        // Json Data is null if purchase was blocked.
        public string signature;
        public string json;

        public static PayloadData FromJson(string json)
        {
            var payload = JsonUtility.FromJson<PayloadData>(json);
            // In the payload, json is a string holding JSON, not a nested object, so it needs a
            // second parse.
            payload.JsonData = JsonUtility.FromJson<JsonData>(payload.json);
            return payload;
        }
    }

    /// <summary>
    /// The Payload field is itself a JSON string, so FromJson parses it in a second step.
    /// </summary>
    public class GooglePurchase
    {
        public PayloadData PayloadData;

        public string Store;
        public string TransactionID;
        public string Payload;

        public static GooglePurchase FromJson(string json)
        {
            var purchase = JsonUtility.FromJson<GooglePurchase>(json);
            // PayloadData.FromJson throws if Payload is not valid JSON, so this expects a
            // Google-style receipt.
            purchase.PayloadData = PayloadData.FromJson(purchase.Payload);
            return purchase;
        }
    }
}
