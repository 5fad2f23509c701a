/*
 * Static entry point for purchases: Init creates the Google Play and PayPal controllers.
 * InitPurchase arms the one whose name matches paysystem and then queues a GET_PAYMENT_URL request
 * carrying the encoded JSON, which is sent for any paysystem.
 */
using UnityEngine;

using Caltevex;

public class PurchaseController  : MonoBehaviour{

	private enum PurchaseSystem {
		Google,
		PayPal,
		iOS
	}

	public static GooglePlayPurchaseController google_controller;
	private static PayPalPurchaseController paypal_controller;

	public static void Init() {
		google_controller = new GooglePlayPurchaseController();
		paypal_controller = new PayPalPurchaseController();
	}

	public static void InitPurchase(MarketBuyRequestObject request_object) {
		// ToString("g") yields the enum name, such as "Google".
		if (request_object.paysystem == PurchaseSystem.Google.ToString("g")) {
			google_controller.InitBuying();
		}
		else if (request_object.paysystem == PurchaseSystem.PayPal.ToString("g")) {
			paypal_controller.InitBying();
		}
		string str = DataClass.ToJson(request_object);
		QueueServerRequestData queue_data = new QueueServerRequestData();
		queue_data.queueAgent = Agent.JAVA;
		queue_data.queueMethod = Method.GET_PAYMENT_URL;
		queue_data.queueKey = Lib.EncodeJsonString(str);
		queue_data.timeout = 0.2f;
		MainModel.instance.AddQueueRequest(queue_data);
		Debug.LogError("Request " + str);
		RomanStaticInfo.InfoLog("Start Buy " + str);
	}
}
