/*
 * Bridges one IPWorks XMPP connection to the app's EventDispatcher. Awake creates the connection,
 * wires its callbacks and registers Connect and Disconnect as listeners, and Connect then logs in
 * with the Login credentials. Each callback only appends its arguments to a static list and raises
 * a static flag. Update runs every frame, drains those lists in a fixed order and sends the
 * matching app events. Subscription requests are accepted inside their callback, Send writes
 * outgoing chat text through the same connection, and Close runs from OnDestroy so the connection
 * goes down with the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

public class xmpp : MonoBehaviour
{
    /// <summary>
    /// Gate for incoming messages. While it is false, Update clears onMsg but leaves the queued
    /// messages in place. Disconnect, Close and the disconnect callback all reset it.
    /// </summary>
    public static bool ready;
    public static bool onSync;
    /// <summary>
    /// Snapshot of the connection's buddy collection, rebuilt in full on every sync callback.
    /// </summary>
    private static List<nsoftware.IPWorks.XMPPBuddy> items;

    /// <summary>
    /// Each flag below pairs with the list after it. A callback appends to the list and sets the
    /// flag, and Update clears the flag and empties the list.
    /// </summary>
    public static bool onMsg;
    private static List<nsoftware.IPWorks.XmppMessageInEventArgs> messages;

    private static bool onSubscript;
    private static List<nsoftware.IPWorks.XmppSubscriptionRequestEventArgs> subscripts;

    private static bool onPresence;
    private static List<nsoftware.IPWorks.XmppPresenceEventArgs> presences;

    private static bool onBuddy;
    private static List<nsoftware.IPWorks.XmppBuddyUpdateEventArgs> buddies;


    private static bool onCommand;
    private static List<string> commands;

    private static bool onConnected;
    private static bool onDisconnected;
    /// <summary>
    /// Holds only the most recent disconnect arguments. Update reads their Description and
    /// StatusCode for the error log.
    /// </summary>
    private static nsoftware.IPWorks.XmppDisconnectedEventArgs onDisconnectedArgs;

    public nsoftware.IPWorks.Xmpp xmppCon;
    /// <summary>
    /// Points at the component whose Awake ran last.
    /// </summary>
    public static xmpp instance;

    public ChatHistoryCore history_core;

    private XmlDocument xmlDoc;
    private XmlNode iqNode;
    private XmlNode childNode;
    private XmlAttributeCollection attribute_list;

    void Awake()
    {
        // The queues are created before the connection exists and before any callback is wired,
        // because the handlers and Update use them without null checks.
        items = new List<nsoftware.IPWorks.XMPPBuddy>();
        messages = new List<nsoftware.IPWorks.XmppMessageInEventArgs>();
        presences = new List<nsoftware.IPWorks.XmppPresenceEventArgs>();
        subscripts = new List<nsoftware.IPWorks.XmppSubscriptionRequestEventArgs>();
        buddies = new List<nsoftware.IPWorks.XmppBuddyUpdateEventArgs>();
        commands = new List<string>();

        // Connect and Disconnect run whenever another part of the app sends XMPPConnect or
        // XMPPDisconnect.
        EventDispatcher.Add(EventName.XMPPConnect, Connect);
        EventDispatcher.Add(EventName.XMPPDisconnect, Disconnect);
        instance = this;

        // If the connection cannot be created, the error is only logged and xmppCon stays null.
        // Disconnect and Close then return quietly, and Connect's resulting NullReferenceException
        // is caught and ends in XMPPConnectError.
        try
        {
            xmppCon = new nsoftware.IPWorks.Xmpp();
            xmppCon.OnConnected += OnConnected;
            xmppCon.OnConnectionStatus += OnConnectionStatus;
            xmppCon.OnDisconnected += OnDisconnected;
            xmppCon.OnReadyToSend += OnReadyToSend;
            xmppCon.OnBuddyUpdate += OnBuddyUpdate;
            xmppCon.OnSubscriptionRequest += OnSubscriptionRequest;
            xmppCon.OnSync += OnSync;
            xmppCon.OnMessageIn += OnMessageIn;
            xmppCon.OnPresence += OnPresence;
            xmppCon.OnPITrail += XmppConnector_OnPITrail;
            xmppCon.OnIQ += XmppCon_OnIQ;
        }
        catch (Exception e)
        {
            DebugLog.Write(e.Message);
        }
    }

    public void Connect()
    {
        try
        {
            xmppCon.IMServer = Login.server;
            // The suffix comes from the seconds elapsed since the start of 2015, so each session
            // gets a different resource name. Only the last six characters of the double's text
            // are kept, so "221234567.891" yields "67.891", and the suffix may contain the decimal
            // separator.
            string postfix = (DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds.ToString();
            postfix = postfix.Substring(postfix.Length - 6, 6);
            xmppCon.Resource = "Windows client " + postfix;
            xmppCon.Resource = "Android client " + postfix;
            // Chat.jidUser is set to login@server before the login call, whether or not the login
            // later succeeds.
            Chat.jidUser = $"{Login.login}@{Login.server}";
            DebugLog.Write("XMPP Connect: " + Chat.jidUser);
            // Any exception thrown while configuring or connecting is logged and reported as
            // XMPPConnectError. A drop after login comes through OnDisconnected instead.
            xmppCon.Connect(Login.login, Login.pass);
        }
        catch (Exception e)
        {
            DebugLog.Write(e.Message);
            EventDispatcher.SendEvent(EventName.XMPPConnectError);
        }
    }

    private IEnumerator PauseUserConnect()
    {
        yield return new WaitForSeconds(5f);
    }

    public void Disconnect()
    {
        // ready is cleared first, so Update stops dispatching messages even when xmppCon is null.
        ready = false;
        if (xmppCon == null) return;
        xmppCon.Disconnect();
    }

    private void XmppCon_OnIQ(System.Object sender, nsoftware.IPWorks.XmppIQEventArgs e)
    {
    }

    public void GetUserProfile(string id)
    {
    }

    public void SaveImage(string hash, string jpg, int width, int height)
    {
    }

    void OnConnected(System.Object obj, nsoftware.IPWorks.XmppConnectedEventArgs args)
    {
        onConnected = true;
    }
    void OnDisconnected(System.Object obj, nsoftware.IPWorks.XmppDisconnectedEventArgs args)
    {
        ready = false;
        onDisconnected = true;
        onDisconnectedArgs = args;
    }
    void XmppConnector_OnPITrail(object sender, nsoftware.IPWorks.XmppPITrailEventArgs e)
    {
        // Only the trail entry exactly equal to "Login complete." records the owner's user and
        // domain. Every other entry is queued for Update, which keeps only IQ results with id
        // "v3".
        if (e.Pi == "Login complete.")
        {
            UserData.SetOwnerUserName(xmppCon.User, xmppCon.UserDomain);
        }
        else
        {
            commands.Add(e.Pi);
            onCommand = true;
        }
    }
    void OnConnectionStatus(System.Object obj, nsoftware.IPWorks.XmppConnectionStatusEventArgs args)
    {
    }
    void OnReadyToSend(System.Object obj, nsoftware.IPWorks.XmppReadyToSendEventArgs args)
    {
    }
    void OnBuddyUpdate(System.Object obj, nsoftware.IPWorks.XmppBuddyUpdateEventArgs args)
    {
        onBuddy = true;
        buddies.Add(args);
    }
    void OnSubscriptionRequest(System.Object obj, nsoftware.IPWorks.XmppSubscriptionRequestEventArgs args)
    {
        onSubscript = true;
        // Setting Accept inside the callback is what accepts the request. Update only logs the
        // queued requests afterwards.
        args.Accept = true;
        subscripts.Add(args);
    }
    void OnPresence(System.Object obj, nsoftware.IPWorks.XmppPresenceEventArgs args)
    {
        presences.Add(args);
        onPresence = true;
    }
    void OnSync(System.Object obj, nsoftware.IPWorks.XmppSyncEventArgs args)
    {
        // The list is cleared and refilled from the connection's whole collection rather than
        // merged, so a contact missing from the connection is gone after the next sync.
        items.Clear();
        foreach (nsoftware.IPWorks.XMPPBuddy buddy in xmppCon.Buddies)
        {
            items.Add(buddy);
        }
        onSync = true;
    }
    void OnMessageIn(System.Object obj, nsoftware.IPWorks.XmppMessageInEventArgs args)
    {
        // Empty bodies are dropped here, so they never set onMsg.
        if (args.MessageText == string.Empty)
        {
            return;
        }
        messages.Add(args);
        onMsg = true;
    }

    public void Send(string jid, string msg)
    {
        // Text and type are set on the shared connection object, and then the message is sent to
        // jid. An exception is logged and not rethrown, so callers receive no failure signal.
        xmppCon.MessageText = msg;
        xmppCon.MessageType = nsoftware.IPWorks.XmppMessageTypes.mtChat;
        try
        {
            xmppCon.SendMessage(jid);
        }
        catch (Exception e)
        {
            RomanStaticInfo.ErrorLog(" Ошибка отправки сообщения в XMPP " + e);
        }
    }

    void Update()
    {
        // The blocks run in this fixed order each frame. Connection changes come first, so
        // listeners see XMPPConnected before that frame's roster and message events.
        if (onConnected)
        {
            onConnected = false;
            // While Main.isDisconnect is set, the connected flag is consumed without sending
            // XMPPConnected.
            if (Main.isDisconnect){
                return;
            }
            DebugLog.Write(DebugLogType.XMPP, "Connected");
            EventDispatcher.SendEvent(EventName.XMPPConnected);
        }
        if (onDisconnected)
        {
            onDisconnected = false;
            RomanStaticInfo.ErrorLog("XMPP is Disconnected description " + onDisconnectedArgs.Description + " status code " + onDisconnectedArgs.StatusCode);
            DebugLog.Write(DebugLogType.XMPP, "Disconnected");
            EventDispatcher.SendEvent(EventName.XMPPDisconnected);
            // Returning here leaves every other queue for the next frame, so nothing else is
            // dispatched in the same frame as XMPPDisconnected.
            return;
        }

        if (onCommand)
        {
            onCommand = false;
            // Each queue is copied to an array and cleared before dispatch, so listeners iterate
            // over a snapshot while callbacks refill the list for the next frame.
            string[] cms = new string[commands.Count];
            commands.CopyTo(cms);
            commands.Clear();

            foreach (string cm in cms)
            {
                // Only entries containing both type="result" and id="v3" are parsed. A null entry
                // or any other entry is discarded.
                if (cm != null && cm.Contains("type=\"result\"") && cm.Contains("id=\"v3\""))
                {
                    GetUserInfo(cm);
                }
            }
        }

        if (onBuddy)
        {
            onBuddy = false;

            nsoftware.IPWorks.XmppBuddyUpdateEventArgs[] buds =
                                        new nsoftware.IPWorks.XmppBuddyUpdateEventArgs[buddies.Count];
            buddies.CopyTo(buds);
            buddies.Clear();

            foreach (nsoftware.IPWorks.XmppBuddyUpdateEventArgs args in buds)
            {
                int index = args.BuddyIdx;
            }
        }

        if (onSubscript)
        {
            onSubscript = false;
            nsoftware.IPWorks.XmppSubscriptionRequestEventArgs[] subs =
                                        new nsoftware.IPWorks.XmppSubscriptionRequestEventArgs[subscripts.Count];
            subscripts.CopyTo(subs);
            subscripts.Clear();

            foreach (nsoftware.IPWorks.XmppSubscriptionRequestEventArgs args in subs)
            {
                DebugLog.Write(DebugLogType.Error, "Subscript: " + args.From + " " + args.Domain + " " + args.Accept);
            }
        }

        if (onPresence)
        {
            onPresence = false;
            nsoftware.IPWorks.XmppPresenceEventArgs[] precenses =
                                        new nsoftware.IPWorks.XmppPresenceEventArgs[presences.Count];
            presences.CopyTo(precenses);
            presences.Clear();

            foreach (nsoftware.IPWorks.XmppPresenceEventArgs args in precenses)
            {
                // Each presence is sent twice: as user, availability and status for the chat, and
                // as the raw arguments for the roster.
                EventDispatcher.SendEvent(EventName.ChatPresence, args.User, args.Availability, args.Status);
                EventDispatcher.SendEvent(EventName.RosterPresence, args);
            }
        }

        if (onSync)
        {
            onSync = false;

            EventDispatcher.SendEvent(EventName.RosterChanged);


            Messenger.Broadcast("xmpp_on_sync");
        }

        if (onMsg)
        {
            onMsg = false;

            // This returns with onMsg already cleared, so the messages stay queued. They are
            // dispatched only when a later message sets the flag again while ready is true.
            if (!ready) return;

            nsoftware.IPWorks.XmppMessageInEventArgs[] msgs = new nsoftware.IPWorks.XmppMessageInEventArgs[messages.Count];
            messages.CopyTo(msgs);
            messages.Clear();

            foreach (nsoftware.IPWorks.XmppMessageInEventArgs args in msgs)
            {
                string message = string.Empty;
                try
                {
                    // Bodies are first tried as base64-encoded UTF-8, so "aGk=" becomes "hi". Text
                    // that is not valid base64 is used as received.
                    byte[] bytes = Convert.FromBase64String(args.MessageText);
                    message = Encoding.UTF8.GetString(bytes);
                }
                catch (System.Exception e)
                {
                    message = args.MessageText;
                }

                // Messages from "system" are copied to the log file and then still go through the
                // filtering below.
                if (args.From == "system")
                {
                    EventDispatcher.SendEvent(EventName.LogFileAdd, "< From system: " + message);
                }

                // Messages containing this fragment are skipped entirely: they are neither logged
                // nor dispatched.
                if (message.Contains("ession will be"))
                {
                    continue;
                }

                DebugLog.Write(DebugLogType.XMPP, "Message: " + message);
                
                // A body starting with "{" is routed as a command, and any other non-empty body as
                // a chat message. Other is passed as a third argument only when it is not null.
                if (message.Length > 0 && message.Substring(0, 1) == "{")
                {
                    if (args.Other != null)
                    {
                        EventDispatcher.SendEvent(EventName.RosterReceiveCommand, args.From, message, args.Other);
                    }
                    else
                    {
                        EventDispatcher.SendEvent(EventName.RosterReceiveCommand, args.From, message);
                    }
                }else if (message != string.Empty)
                {
                    if (args.Other != null)
                    {
                        EventDispatcher.SendEvent(EventName.RosterReceiveMessage, args.From, message, args.Other);
                    }
                    else
                    {
                        EventDispatcher.SendEvent(EventName.RosterReceiveMessage, args.From, message);
                    }
                }
            }
        }
    }

    IEnumerator ShowDisconnect()
    {
        yield return new WaitForSeconds(1);

        Main.isDisconnect = false;
    }

    void GetUserInfo(string value)
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
        // stanza. It still throws on text that is not well-formed XML.
        doc.XmlResolver = null;
        doc.LoadXml(value);
        // Only the first iq element is read. Its from attribute and its whole inner text are sent
        // as an XMPPCommand named "GetUserInfo".
        XmlNodeList nodes = doc.GetElementsByTagName("iq");
        XmlAttributeCollection attr = nodes[0].Attributes;
        foreach (XmlAttribute attribute in attr)
        {
            if (attribute.Name == "from")
            {
                EventDispatcher.SendEvent(EventName.XMPPCommand, "GetUserInfo", attribute.Value, nodes[0].InnerText);
            }
        }
    }

    /// <summary>
    /// Close does the same work as Disconnect and is called from OnDestroy, so destroying the
    /// component drops the connection.
    /// </summary>
    public void Close()
    {
        ready = false;
        if (xmppCon != null)
        {
            xmppCon.Disconnect();
        }
    }
    private void OnDestroy()
    {
        Close();
    }
}
