// Stand-in of IP*Works!' XMPP event arguments, buddy list and message types: only the members the app reads or sets.
using System;
using System.Collections.Generic;

namespace nsoftware.IPWorks
{
	public enum XmppMessageTypes
	{
		mtNormal,
		mtChat
	}

	public class XMPPBuddy
	{
		public string Id;
		public string RealName;
		public string Subscription;
	}

	public class XMPPBuddyList : List<XMPPBuddy>
	{
	}

	public class XmppConnectedEventArgs : EventArgs
	{
	}

	public class XmppConnectionStatusEventArgs : EventArgs
	{
	}

	public class XmppReadyToSendEventArgs : EventArgs
	{
	}

	public class XmppSyncEventArgs : EventArgs
	{
	}

	public class XmppDisconnectedEventArgs : EventArgs
	{
		public int StatusCode { get; set; }
		public string Description { get; set; }
	}

	public class XmppPITrailEventArgs : EventArgs
	{
		/// <summary>A protocol line: an incoming stanza as received, or a status line such as "Login complete.".</summary>
		public string Pi { get; set; }
	}

	public class XmppBuddyUpdateEventArgs : EventArgs
	{
		public int BuddyIdx { get; set; }
	}

	public class XmppSubscriptionRequestEventArgs : EventArgs
	{
		/// <summary>User part of the requesting JID.</summary>
		public string From { get; set; }
		public string Domain { get; set; }
		/// <summary>Set by a handler to accept; otherwise the request is refused.</summary>
		public bool Accept { get; set; }
	}

	public class XmppPresenceEventArgs : EventArgs
	{
		/// <summary>User part of the sender's JID.</summary>
		public string User { get; set; }
		/// <summary>0 offline, 1 online, 2 away, 3 extended away, 4 do not disturb, 5 free for chat.</summary>
		public int Availability { get; set; }
		public string Status { get; set; }
	}

	public class XmppMessageInEventArgs : EventArgs
	{
		/// <summary>User part of the sender's JID.</summary>
		public string From { get; set; }
		/// <summary>The body text ("" when the message has none).</summary>
		public string MessageText { get; set; }
		/// <summary>The other child elements of the message as XML, null when there are none.</summary>
		public string Other { get; set; }
	}

	public class XmppIQEventArgs : EventArgs
	{
		/// <summary>The whole iq stanza as received.</summary>
		public string Iq { get; set; }
	}
}
