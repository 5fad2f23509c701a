/*
 * Registers the device for push notifications and reports its registration id and push setting to
 * the server. The constructor hooks three events of the notification manager. When a registration
 * id arrives, SendRegistrationId stores it and queues a SET_VCARD request with the id and the
 * user's push flag. Init starts the manager and calls SendUpdate, which skips the request while no
 * id is stored. SendLogout queues the same method with an empty JSON object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using	QueryData;
using UTNotifications;

public class PushNotificationModel : MonoBehaviour {
	private Manager pun_manager;
	private string plugin_id = string.Empty;

	public PushNotificationModel()
	{
		pun_manager = UTNotifications.Manager.Instance;
		pun_manager.OnSendRegistrationId += this.SendRegistrationId;
		pun_manager.OnNotificationClicked += this.OnNotificationClicked;
		pun_manager.OnNotificationsReceived += this.OnNotificationsReceived;

	}
	
	protected void SendRegistrationId(string providerName, string registrationId)
	{
		string user_id = SystemInfo.deviceUniqueIdentifier;

		Debug.LogError ("==========SendRegistration Id [" + registrationId + "]==========");
		// Stored before SendId runs, because SendId reads this field and not its registrationId
		// parameter.
		plugin_id = registrationId;
		SendId(user_id, providerName, registrationId);
	}

	public void SendUpdate()
	{
		string strJson = string.Empty;		
		strJson = 	"{\"regId\":\"" + plugin_id + "\", " +
					"\"push\":\"" + (PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.OFFLINE_NOTIFICATION.ToString(), 1) == 1).ToString().ToLower() + "\", \"os\":\"Android\"}";
		if (plugin_id == string.Empty) {
			Debug.LogError (" Plugin_id in PushModel is empty! ");
			return;
		}

		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.JAVA_AGENT;
		data.queueMethod = Method.SET_VCARD;
		data.queueKey = strJson;
		data.timeout = 0.1f;
		MainModel.instance.AddQueueRequest(data);
	}


	public void SendLogout()
	{
		Debug.LogError (" Send Logout ");
		string strJson = string.Empty;		
		strJson = "{}";
		  
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.JAVA_AGENT;
		data.queueMethod = Method.SET_VCARD;
		data.queueKey = strJson;
		data.timeout = 0.1f;
		MainModel.instance.AddQueueRequest(data);
	}

	protected void OnNotificationClicked(ReceivedNotification notification)
    {
    }

    protected void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
    {
    }

    protected void SendId(string userId, string providerName, string registrationId)
    {
		string strJson = string.Empty;		
		strJson = "{\"regId\":\"" + plugin_id + "\", " +
			"\"push\":\"" + (PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.OFFLINE_NOTIFICATION.ToString(), 1) == 1).ToString().ToLower() + "\", \"os\":\"Android\"}";
		
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.JAVA_AGENT;
		data.queueMethod = Method.SET_VCARD;
		data.queueKey = strJson;
		data.timeout = 0.1f;
		MainModel.instance.AddQueueRequest(data);
    }

	public void Init( ) 
	{
		bool started = pun_manager.Initialize(true,0, false);
		SendUpdate ();
	}
	
}
