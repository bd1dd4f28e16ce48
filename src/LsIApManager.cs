/*
 * Sells four consumable gem packs through Unity IAP on the Apple, Google Play and Amazon stores,
 * and tells the rest of the game about store events through LsEventListener broadcasts. Start
 * calls InitializePurchasing, which registers the products, builds a receipt validator and starts
 * asynchronous initialization. Unity IAP then calls OnInitialized, which keeps the controller and
 * extensions in static fields, broadcasts readiness and restores purchases, or it calls
 * OnInitializeFailed. BuyProductID starts a purchase, whose outcome arrives later in
 * ProcessPurchase or OnPurchaseFailed. The Get methods map a shop slot index from 0 to 3 to a
 * localized price or to gem and gold amounts read from N5Config.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing.Security;

/// <summary>
/// LsIApManager
/// </summary>
public class LsIApManager : MonoBehaviour, IStoreListener
{
    /*! Product id */
    public const string productId1 = "gem_01";
    public const string productId2 = "gem_02";
    public const string productId3 = "gem_03";
    public const string productId4 = "gem_04";
    
    /// <summary>
    /// Created in InitializePurchasing and used by ProcessPurchase to check receipts on Android,
    /// iPhone and macOS.
    /// </summary>
    private CrossPlatformValidator validator;


    /// <summary>
    /// Transaction ids already granted during this session. ProcessPurchase completes a repeat of
    /// any of them without broadcasting gems again. The list lives only in memory, so it starts
    /// empty on each run.
    /// </summary>
    private List<string> listRecentTransactionId = new List<string>();
    /// <summary>
    /// These are static, so once they are set, IsInitialized is true for any instance and
    /// InitializePurchasing returns early.
    /// </summary>
    private static IStoreController storeController;          // The Unity Purchasing system.
    private static IExtensionProvider extensionProvider;      // The store-specific Purchasing subsystems.

	/// <summary>
	/// Set by Awake to the most recent instance and set back to null in OnDestroy.
	/// </summary>
	public static LsIApManager Static;
    void Awake()
    {
        Static = this;
    }
    void OnDestroy()
	{
		Static = null;
	}

    void Start ()
    {
        // Begin to configure our connection to Purchasing
        InitializePurchasing();
    }
    /// <summary>
    /// True only after OnInitialized has stored both references. Until then, purchase and restore
    /// calls just log a warning.
    /// </summary>
    private bool IsInitialized()
    {
		return storeController != null && extensionProvider != null;
    }
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell using the general form AddProduct(product Id consistent across the
        // stores, product type).

        builder.AddProduct(productId1, ProductType.Consumable,
            new IDs
            {
                { productId1, AppleAppStore.Name},
                { productId1, GooglePlay.Name},
                { productId1, AmazonApps.Name},
            }
	    );

		builder.AddProduct(productId2, ProductType.Consumable,
            new IDs
            {
                { productId2, AppleAppStore.Name},
                { productId2, GooglePlay.Name},
                { productId2, AmazonApps.Name},
            }
	    );

		builder.AddProduct(productId3, ProductType.Consumable,
            new IDs
            {
                { productId3, AppleAppStore.Name},
                { productId3, GooglePlay.Name},
                { productId3, AmazonApps.Name},
            }
	    );

        // All four packs are consumable, so the stores let them be bought again once
        // ProcessPurchase returns Complete.
        builder.AddProduct(productId4, ProductType.Consumable,
            new IDs
            {
                { productId4, AppleAppStore.Name},
                { productId4, GooglePlay.Name},
                { productId4, AmazonApps.Name},
            }
        );

        // Build 에서 제네릭 만 입력해준다.
        validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Starts an asynchronous purchase, and the result arrives later in ProcessPurchase or
    /// OnPurchaseFailed. An unknown id, an unavailable product or an uninitialized store only logs
    /// a warning.
    /// </summary>
    public void BuyProductID(string productId)
	{
		// Any exception from the store call is logged here instead of reaching the caller.
		try 
		{
            if (IsInitialized())
            {
                //로컬 가격과 이름을  얻어온다.
                Product product = storeController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.LogWarning("LsIApManager - " + string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    storeController.InitiatePurchase(product);
                }
                else {
                    Debug.LogWarning("LsIApManager - BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.LogWarning("LsIApManager - BuyProductID FAIL. Not initialized.");
            }
		}
		catch (Exception e) 
		{
            Debug.LogWarning("LsIApManager - BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases.
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchase() {
        if (!IsInitialized()) {
            Debug.LogWarning("LsIApManager - RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoration runs only on iPhone and macOS, and other platforms return without a call.
        // Restored transactions come back through ProcessPurchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.LogWarning("LsIApManager - RestorePurchases started ...");

            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs whether the restore request succeeded. Any granting happens
            // in ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.LogWarning("LsIApManager - RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
    }

    //
    // --- IStoreListener
    //
    // Unity IAP의 초기화가 성공했을 때 (Unity IAP 초기화 후 일정 시간이 지나면 호출됨)
    public void OnInitialized(IStoreController sc, IExtensionProvider ep) {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.LogWarning("LsIApManager - OnInitialized : PASS");

        // Overall Purchasing system, configured with products for this application.
        storeController = sc;
        // Store specific subsystem, for accessing device-specific store features.
        extensionProvider = ep;

        // storeController is already set at this point, so listeners can call GetPriceFromGemStore
        // as soon as they receive this event.
        LsEventListener.Broadcast("EVENT_STORE_INITIALIZED");
        // Runs on every successful initialization, so on Apple platforms past transactions are
        // requested at each launch.
        RestorePurchase();
    }


    /// <summary>
    /// Only logs. The static references stay null, so IsInitialized stays false and purchase calls
    /// keep failing until InitializePurchasing is called again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason reason) {
        Debug.LogWarning("LsIApManager - OnInitializeFailed InitializationFailureReason:" + reason);
    }

    //상품 구입이 완료 되었을 때 실행 되는 코
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args){
        // A transaction already granted this session is reported as Complete without a second gem
        // broadcast.
        if (listRecentTransactionId.Contains(args.purchasedProduct.transactionID) == true)
        {
            return PurchaseProcessingResult.Complete;
        }

        Debug.LogWarning("LsIApManager - " + string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        Debug.LogWarning("Receipt-" + args.purchasedProduct.receipt);

        // Receipts are validated only on Android, iPhone and macOS. On any other platform, such as
        // the editor, the purchase goes on without a receipt check.
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            try
            {
                // Validate throws IAPSecurityException for a receipt that fails the check. For a
                // valid receipt, the parsed receipts are only logged.
                var result = validator.Validate(args.purchasedProduct.receipt);
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);

                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (null != google)
                    {
                        Debug.Log(google.purchaseState);
                        Debug.Log(google.purchaseToken);
                    }

                    AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                    if (null != apple)
                    {
                        Debug.Log(apple.originalTransactionIdentifier);
                        Debug.Log(apple.subscriptionExpirationDate);
                        Debug.Log(apple.cancellationDate);
                        Debug.Log(apple.quantity);
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                // An invalid receipt is still reported as Complete, so the store stops
                // redelivering it. No gems are broadcast and the transaction id is not recorded.
                return PurchaseProcessingResult.Complete;
            }
        }

        // 구입한 항목의 ID (상품 ID)
        string id = args.purchasedProduct.definition.id;

        // Maps the product id to the shop slot index carried by EVENT_STORE_BUY_GEM, from gem_01
        // as 0 to gem_04 as 3. Only a matched id is added to listRecentTransactionId, and an
        // unknown id broadcasts nothing.
        switch (id)
        {
            case productId1:
            LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 0);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId2:
            LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 1);
                    listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                    break;
            case productId3:
            LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 2);
                    listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                    break;
                
            case productId4:
            LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 3);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
        }

        // Logs the store-specific id, the localized price and the ISO currency code of the bought
        // product.
        Product product = storeController.products.WithID(args.purchasedProduct.definition.id);
        if (product != null)
        {
            Dictionary<string, object> paramas = new Dictionary<string, object>();
            paramas["mygame_packagename"] = "Android - com.pelvovel.p007 : " + product.definition.storeSpecificId ;
            Debug.Log("Param - " + paramas["mygame_packagename"]);
            Debug.Log("Price - " + decimal.ToSingle(product.metadata.localizedPrice));
            Debug.Log("Currency - " + product.metadata.isoCurrencyCode);
        }

        // Sent for every purchase that gets this far, including ids that the switch did not match,
        // with platform always set to 1.
        string AMPLITUDE_EVENT_VERIFIED = "iap_verified";

        Dictionary<string, object> parameters = new Dictionary<string, object>();  //패키지 타입 - as/gg
        parameters.Add("platform", 1); 
         
        Analytics.CustomEvent(AMPLITUDE_EVENT_VERIFIED, parameters);
        // Complete tells Unity IAP the consumable is finished, so the store will not redeliver
        // this transaction.
        return PurchaseProcessingResult.Complete;
    }


    //구입 실패 처리 도
    //인앱 오류 처리.
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id and the reason. Listeners get EVENT_STORE_BUY_GEM_FAIL
        // without the reason.
        Debug.LogWarning(string.Format("LsIApManager - OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));


        LsEventListener.Broadcast("EVENT_STORE_BUY_GEM_FAIL");
    }


    /// <summary>
    /// Returns the store's localized price string for a slot, or ??$ when the product is not found.
    /// Indexes outside 0 to 3 fall back to gem_01. It reads storeController without checking it, so
    /// OnInitialized must have run first.
    /// </summary>
    public string GetPriceFromGemStore(int index)
    {
        string returnText = "??$";

        string productId = productId1;
        switch (index)
        {
            case 0:
                productId = productId1;
                break;
            case 1:
                productId = productId2;
                break;
            case 2:
                productId = productId3;
                break;
            case 3:
                productId = productId4;
                break;
        }

        //로컬 가격과 이름을  얻어온다.
        Product product = storeController.products.WithID(productId);

        if (product != null)
        {
            returnText = product.metadata.localizedPriceString;
        }

        return returnText;
    }

    /// <summary>
    /// Base gem count for a slot, without the monthly bonus. Indexes 3, 2 and 1 pick their own
    /// N5Config field, and any other index, including a negative one, gets the slot 0 amount.
    /// </summary>
    public int GetGiveGemFromGemStore(int index)
    {
        bool isEvent = N5Data.Static.GetConfig().isActiveMonthlyEvent;
        if (index == 3)
        {
            return N5Config.Static.storeGemNumberProduct3;
        }
        else if (index == 2)
        {
            return N5Config.Static.storeGemNumberProduct2;
        }
        else if (index == 1)
        {
            return N5Config.Static.storeGemNumberProduct1;
        }

        return N5Config.Static.storeGemNumberProduct0;
    }

    /// <summary>
    /// Uses the same slot mapping as GetGiveGemFromGemStore, plus that slot's monthly bonus while
    /// N5Data's config has isActiveMonthlyEvent set. For example, a base of 100 with a bonus of 20
    /// gives 120 during the event and 100 otherwise.
    /// </summary>
    public int GetGiveGemFromGemStoreTotal(int index)
    {
        bool isEvent = N5Data.Static.GetConfig().isActiveMonthlyEvent;
        if (index == 3)
        {
            return N5Config.Static.storeGemNumberProduct3 + (isEvent ? N5Config.Static.storeGemNumberProduct3_MonthlyAdd : 0);
        }
        else if (index == 2)
        {
            return N5Config.Static.storeGemNumberProduct2 + (isEvent ? N5Config.Static.storeGemNumberProduct2_MonthlyAdd : 0);
        }
        else if (index == 1)
        {
            return N5Config.Static.storeGemNumberProduct1 + (isEvent ? N5Config.Static.storeGemNumberProduct1_MonthlyAdd : 0);
        }

        return N5Config.Static.storeGemNumberProduct0 + (isEvent ? N5Config.Static.storeGemNumberProduct0_MonthlyAdd : 0);
    }

    /// <summary>
    /// Gold granted by a gold-shop slot. Indexes other than 1 to 3 return the slot 0 amount.
    /// </summary>
    public int GetGiveGoldFromGoldStore(int index)
    {
        if (index == 3)
        {
            return N5Config.Static.storeGoldGiveGoldForGold3;
        }
        else if (index == 2)
        {
            return N5Config.Static.storeGoldGiveGoldForGold2;
        }
        else if (index == 1)
        {
            return N5Config.Static.storeGoldGiveGoldForGold1;
        }

        return N5Config.Static.storeGoldGiveGoldForGold0;
    }

    /// <summary>
    /// Gem cost of a gold-shop slot, with the same fallback to slot 0 for any other index.
    /// </summary>
    public int GetUseGemFromGoldStore(int index)
    {
        if (index == 3)
        {
            return N5Config.Static.storeGoldUseGemForGold3;
        }
        else if (index == 2)
        {
            return N5Config.Static.storeGoldUseGemForGold2;
        }
        else if (index == 1)
        {
            return N5Config.Static.storeGoldUseGemForGold1;
        }

        return N5Config.Static.storeGoldUseGemForGold0;




    }
}
