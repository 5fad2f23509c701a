/*
 * Handles PayPal payments: after InitBying sets the static flag, the next GET_PAYMENT_URL result
 * from the JAVA agent is decoded, opened with Application.OpenURL, and the flag is cleared.
 */
using UnityEngine;

using Caltevex;

public class PayPalPurchaseController {
	public PayPalPurchaseController() {
		Init();
	}

	private static bool inited = false;

	public void Init() {
		EventDispatcher.Add(EventName.JobResult, OnServerData);
	}

	private void OnServerData(object[] args) {
		if (inited) {
			DC_Job job = (DC_Job)args[0];
			if (job.method.agentName == Agent.JAVA &&
				job.method.name == Method.GET_PAYMENT_URL) {
				ProcessPayment(job.result);
			}
		}
	}

	private void ProcessPayment(string data) {
		string str = Lib.DecodeJsonString(data);
		Application.OpenURL(str);
		inited = false;
	}

	public void InitBying() {
		inited = true;
	}
}
