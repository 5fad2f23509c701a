/*
 * Sends XMPP IQ queries through an IPWorks Xmpp connector and watches the IQ stanzas that come
 * back. Init must run before any request, because it stores the connector that the send methods
 * use and subscribes the IQ handler. Each request method records its command once in
 * commands_pool, stores the given callback under that command, logs, and then sends a fixed
 * stanza. The stanza is a disco#info query to Login.server, a disco#items query on the offline
 * node, or an offline fetch tagged with the id REQUEST_AOM. Incoming IQs are logged, and those
 * that contain that id text are parsed as XML.
 */
using UnityEngine;
using nsoftware.IPWorks;
using System.Collections.Generic;
using System.Xml;

public class XEPController : MonoBehaviour
{
    enum Commands
    {
        CHECK_SERVER_SUPPORT, REQUEST_NoM, REQUEST_MH, REQUEST_AOM
    }

    /// <summary>
    /// Each command appears here at most once, because every request method checks Exists before
    /// adding it.
    /// </summary>
    static List<Commands> commands_pool = new List<Commands>();
    /// <summary>
    /// Holds one callback per command, so a repeated request replaces the earlier callback instead
    /// of queueing it.
    /// </summary>
    static Dictionary<Commands, System.Action<string>> callback_pool = new Dictionary<Commands, System.Action<string>>();

    static Xmpp _xmppConnector;

    public static void Init(Xmpp connector)
    {
        _xmppConnector = connector;
        _xmppConnector.OnIQ += _xmppConnector_OnIQ;
    }

    static void _xmppConnector_OnIQ(object sender, XmppIQEventArgs e)
    {
        RomanStaticInfo.Log("IQ " + e.Iq);
        
        // Looks for the id that requestAllOfflineMessages sends; the test is greater than zero, so
        // a match at the very first character does not count.
        if (e.Iq.IndexOf(Commands.REQUEST_AOM.ToString()) > 0)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the incoming
            // text refers to.
            doc.XmlResolver = null;
            RomanStaticInfo.Log("I see Offline Message " + e.Iq);
            doc.LoadXml(e.Iq);
        }
    }

    /// <summary>
    /// Checks the server support.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public static void checkServerSupport(System.Action<string> callback)
    {
        if (!commands_pool.Exists(e => e == Commands.CHECK_SERVER_SUPPORT))
        {
            commands_pool.Add(Commands.CHECK_SERVER_SUPPORT);
        }

        callback_pool[Commands.CHECK_SERVER_SUPPORT] = callback;

        RomanStaticInfo.Log("check Server support");
        // Escape turns quotes, ampersands and angle brackets in the server name into entities, so
        // the name cannot end the to attribute early.
        _xmppConnector.SendCommand(@"<iq type='get' to='" + System.Security.SecurityElement.Escape(Login.server) + @"'>
                                                        <query xmlns='http://jabber.org/protocol/disco#info'/> 
                                                    </iq>"); 
        
    }

    /// <summary>
    /// Requests the number of offline messages.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public static void requestNumberOfOfflineMessages(System.Action<string> callback)
    {
        if (!commands_pool.Exists(e => e == Commands.REQUEST_NoM))
        {
            commands_pool.Add(Commands.REQUEST_NoM);
        }

        callback_pool[Commands.REQUEST_NoM] = callback;

        RomanStaticInfo.Log("Request number of messages");
        _xmppConnector.SendCommand(@"<iq type='get'>
                                                        <query xmlns='http://jabber.org/protocol/disco#items' 
                                                               node='http://jabber.org/protocol/offline'/>
                                                   </iq>"); 
    }

    /// <summary>
    /// Requests all offline messages with response
    /// Normally you should request some offline messages and get die all.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public static void requestAllOfflineMessages(System.Action<string> callback)
    {
        if (!commands_pool.Exists(e => e == Commands.REQUEST_AOM))
        {
            commands_pool.Add(Commands.REQUEST_AOM);
        }

        callback_pool[Commands.REQUEST_AOM] = callback;

        RomanStaticInfo.Log("Request All offline messages");
        // The id is the enum name, which is the text the IQ handler searches replies for.
        _xmppConnector.SendCommand(@"<iq type='get' id='" + Commands.REQUEST_AOM.ToString() + @"'>
                                                    <offline xmlns='http://jabber.org/protocol/offline'>
                                                        <fetch/>
                                                    </offline>
                                                 </iq>");
    }
}
