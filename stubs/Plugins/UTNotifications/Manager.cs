// Stand-in of UTNotifications' Manager (push and local notifications): keeps what it is given; once initialised it hands the app this device's id as its registration id; Receive hands notifications to the listeners.
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public string title;
		public string text;
		public int id;

		public ReceivedNotification(string title, string text, int id)
		{
			this.title = title;
			this.text = text;
			this.id = id;
		}
	}

	public class Manager
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
		public delegate void OnNotificationClickedHandler(ReceivedNotification notification);
		public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

		static readonly Manager instance = new Manager();

		public static Manager Instance
		{
			get { return instance; }
		}

		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		public event OnNotificationClickedHandler OnNotificationClicked;
		public event OnNotificationsReceivedHandler OnNotificationsReceived;

		/// <summary>True once Initialize has run.</summary>
		public bool Initialized;
		/// <summary>The notifications received so far, in order.</summary>
		public List<ReceivedNotification> Received = new List<ReceivedNotification>();

		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			Initialized = true;
			if (OnSendRegistrationId != null)
			{
				OnSendRegistrationId("FCM", UnityEngine.SystemInfo.deviceUniqueIdentifier);
			}
			return true;
		}

		/// <summary>What the push service does when notifications arrive: keeps them and tells the listeners.</summary>
		public void Receive(IList<ReceivedNotification> notifications)
		{
			Received.AddRange(notifications);
			if (OnNotificationsReceived != null)
			{
				OnNotificationsReceived(notifications);
			}
		}
	}
}
