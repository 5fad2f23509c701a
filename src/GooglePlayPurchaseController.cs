/*
 * Buys Google Play subscriptions through Unity Purchasing and reports them to the server. Init
 * subscribes to job results, deletes the UnityPurchasing folder under persistentDataPath and
 * creates a builder; products must be added before InitGoogleMarketController, and OnInitialized
 * stores the controller. Once InitBuying has armed this object, the next GET_PAYMENT_URL answer
 * from the JAVA agent starts the store purchase. ProcessPurchase takes the token from the receipt
 * and queues a SET_GOOGLE_TOKEN request.
 */
using System;
using UnityEngine;
using System.IO;
using UnityEngine.Purchasing;

using Caltevex;

public class GooglePlayPurchaseController : IStoreListener {
    /// <summary>
    /// Static, so shared by all instances; it stays null until OnInitialized runs, and
    /// ProcessPayment depends on it.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    public GooglePlayPurchaseController() {
        Init();
    }
    private string out_log = string.Empty;

    public void SaveLogToFile()
    {
    }

    private StreamWriter writer;

    private bool inited = false;

    private GooglePlayPurchaseInfo purchase_info;

    public void Init() {
        EventDispatcher.Add(EventName.JobResult, OnServerData);
        if (Directory.Exists(Path.Combine(Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing"))) {
            Directory.Delete((Path.Combine(Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing")), true);
        }
        builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        out_log = out_log + "Product Inited" + "\n";
    }
    ConfigurationBuilder builder;
    public void AddItemToMarketcontroller(string id) {
        builder.AddProduct(id, UnityEngine.Purchasing.ProductType.Subscription);
    }

    public void InitGoogleMarketController() {
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Acts only while InitBuying has armed it; the flag is cleared once the answer is handled.
    /// </summary>
    private void OnServerData(object[] args) {
        if (inited) {
            DC_Job job = (DC_Job)args[0];
            if (job.method.agentName == Agent.JAVA &&
                job.method.name == Method.GET_PAYMENT_URL) {
                ProcessPayment(job.result);
            }
        }
    }

    /// <summary>
    /// The decoded answer supplies transactionId, productId and packageName, and productId must
    /// match a product added earlier. purchase_info is kept for ProcessPurchase.
    /// </summary>
    public void ProcessPayment(string answer) {
        purchase_info = DataClass.ToObject<GooglePlayPurchaseInfo>(Lib.DecodeJsonString(answer));
        RomanStaticInfo.ErrorLog("Start Buying product id " + purchase_info.productId + " product " + m_StoreController.products.WithID(purchase_info.productId));
        out_log = out_log + "Start Buying product id " + purchase_info.productId + " product " + m_StoreController.products.WithID(purchase_info.productId) + "\n";
        m_StoreController.InitiatePurchase(m_StoreController.products.WithID(purchase_info.productId));
        inited = false;
    }

    public void InitBuying() {
        inited = true;
    }

    /// <summary>
    /// Starts 22 characters after "purchaseToken" and stops 2 characters before the next escaped
    /// quote. Example: key at 100, quote 50 characters into the rest, gives 48 characters from 122;
    /// with no quote the call throws.
    /// </summary>
    private string GetToken(string result) {
        int index = result.IndexOf("purchaseToken");
        RomanStaticInfo.ErrorLog("token_start " + index);
        out_log = out_log + "token_start " + index + "\n";
        string resulResult = result.Substring(index + 22);
        RomanStaticInfo.ErrorLog(" res string length " + resulResult.Length);
        out_log = out_log + "res string " + resulResult + "\n";
        int endIndex = resulResult.IndexOf("\\\"");
        RomanStaticInfo.ErrorLog("token end " + endIndex);
        out_log = out_log + "token_end " + endIndex + "\n";
        out_log = out_log + " old token " + result.Substring(index + 22, endIndex) + "\n";
        out_log = out_log + " new token " + result.Substring(index + 22, endIndex - 2) + "\n";

        SaveLogToFile();
        return result.Substring(index + 22, endIndex - 2);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        RomanStaticInfo.ErrorLog("OnInitialized: PASS");
        out_log = out_log + "OnInitialized: PASS \n";
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        RomanStaticInfo.ErrorLog("OnInitializeFailed InitializationFailureReason:" + error);
        out_log = out_log + "OnInitializeFailed InitializationFailureReason:" + error + " \n";
        SaveLogToFile();
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        RomanStaticInfo.ErrorLog(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        out_log = out_log + string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason) + " \n";
        SaveLogToFile();
    }

    /// <summary>
    /// Needs purchase_info from ProcessPayment. Returning Complete tells Unity Purchasing the
    /// purchase is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        RomanStaticInfo.ErrorLog("receipt received");
        purchase_info.token = GetToken(args.purchasedProduct.receipt);
        RomanStaticInfo.ErrorLog("transactionId " + purchase_info.transactionId);
        RomanStaticInfo.ErrorLog("productId " + purchase_info.productId);
        RomanStaticInfo.ErrorLog("package " + purchase_info.packageName);
        RomanStaticInfo.ErrorLog("token length " + purchase_info.token.Length);
        out_log = out_log + "receipt " + args.purchasedProduct.receipt + " \n";
        out_log = out_log + "transactionId " + purchase_info.transactionId + " \n";
        out_log = out_log + "productId " + purchase_info.productId + " \n";
        out_log = out_log + "package " + purchase_info.packageName + " \n";
        out_log = out_log + "token " + purchase_info.token + " \n";
        string json_str = DataClass.ToJson(purchase_info);
        QueueServerRequestData queue_data = new QueueServerRequestData();
        queue_data.queueAgent = Agent.JAVA;
        queue_data.queueMethod = Method.SET_GOOGLE_TOKEN;
        queue_data.queueKey = Lib.EncodeJsonString(json_str);
        queue_data.timeout = 0.1f;
        MainModel.instance.AddQueueRequest(queue_data);

        inited = false;
        SaveLogToFile();
        return PurchaseProcessingResult.Complete;
    }
}

/// <summary>
/// Read from the payment answer, then sent back as JSON once the token is set.
/// </summary>
[Serializable]
internal class GooglePlayPurchaseInfo {
    public string transactionId;
    public string productId;
    public string packageName;
    public string token;
}
