/*
 * Loads one contact's XMPP message archive in two phases and hands each conversation to a callback
 * as a DC_ChatHistory. GetArchiveFor sends a list request for all archived conversations with the
 * contact, but only while nothing is queued and history has not ended. XmppCon_OnIQ recognises the
 * reply by an iq id equal to the contact id, and the reply fills ready_history_list.
 * GetHistoryMessagesByDay then picks a batch from that list and sends one retrieve request per
 * conversation, tagged 'page:N'. ProcessIqChat decodes each retrieve reply from base64 into chat
 * items. Init must run before any request, and fields carry date-separator and system-dialog state
 * from one reply to the next.
 */
using UnityEngine;
using nsoftware.IPWorks;
using System.Collections.Generic;

using System;
using System.Xml;


/// <summary>
/// One entry of the archive list: page is its position in list order, date is parsed from its start
/// attribute for the day filter, and is_have marks it as chosen for retrieval.
/// </summary>
public class HistoryMiniNode
{
    public XmlNode xml;
    public int page;
    public bool is_have;
    public DateTime date;
}

public class ChatHistoryCore
{
    /// <summary>
    /// The connection comes from xmpp.instance and is shared. Every instance subscribes to its
    /// OnIQ, so each handler filters replies by this contact's id.
    /// </summary>
    Xmpp client;

    /// <summary>
    /// Set once the queue has been fully drained. From then on GetArchiveFor no longer asks for the
    /// list, and GetHistoryMessagesByDay reports the end of history.
    /// </summary>
    bool history_ended;

    string current_chat_jid;
    /// <summary>
    /// Counter that first numbers list entries and then, after a reset to zero, numbers the
    /// 'page:N' ids of the current retrieve batch.
    /// </summary>
    int current_chat_page;

    /// <summary>
    /// Page index parsed from the id of the retrieve reply being processed; it is compared with
    /// max_chat_lists to flag the batch's last reply.
    /// </summary>
    int current_out_chat_page;

    /// <summary>
    /// Index of the last page in the current batch (count minus one), so it is -1 when the batch is
    /// empty.
    /// </summary>
    int max_chat_lists;

    /// <summary>
    /// Last system dialog parsed from a received 'select' message. A later sent 'select' answer
    /// writes into this same object, so the earlier chat item shows the answer.
    /// </summary>
    DC_SystemMessage current_system_dialog;

    /// <summary>
    /// Conversations from the list reply that still wait to be retrieved; entries are removed once
    /// they have been requested.
    /// </summary>
    List<HistoryMiniNode>ready_history_list = new List<HistoryMiniNode>();

    /// <summary>
    /// Last archive element handled. While it is null, every message takes the first branch in
    /// ProcessIqChat; it is never reset, so it carries over between conversations.
    /// </summary>
    XmlNode check_history_node;
    DC_ChatItem check_history_chat_item;

    /// <summary>
    /// Every history built so far, summed by GetAllReadyHistoryList.
    /// </summary>
    List<DC_ChatHistory> history_nodes = new List<DC_ChatHistory>();

    /// <summary>
    /// Must run before GetArchiveFor, which uses the client. The id is compared verbatim with the
    /// 'with' attribute and the iq id of replies.
    /// </summary>
    public void Init(string id)
    {
        current_chat_jid = id;
        client = xmpp.instance.xmppCon;
        client.OnIQ += XmppCon_OnIQ;
    }

    /// <summary>
    /// Detaches the handler so that later replies on the shared connection no longer reach this
    /// object; any request made after Purge would throw, since client is null.
    /// </summary>
    public void Purge()
    {
        client.OnIQ -= XmppCon_OnIQ;
        client = null;
    }

    /// <summary>
    /// Arguments: the history (null when there is nothing), whether it is the last reply of the
    /// batch, and whether the archive is exhausted.
    /// </summary>
    System.Action<DC_ChatHistory, bool, bool> chat_history_callback;

    /// <summary>
    /// The callback replaces any previous one and is kept for all later replies.
    /// </summary>
    public void GetArchiveFor(int day_offset, System.Action<DC_ChatHistory, bool, bool> callback)
    {
        chat_history_callback = callback;
        GetArchiveFor(day_offset);
    }

    /// <summary>
    /// Local-day window that GetHistoryMessagesByDay uses to choose conversations when more than
    /// seven are queued.
    /// </summary>
    DateTime start_need_time;
    DateTime end_need_time;

    /// <summary>
    /// Long-date text of the day of the last conversation processed; a new separator is inserted
    /// only when that day changes.
    /// </summary>
    string correct_date = string.Empty;

    /// <summary>
    /// Needs a callback already set through the other overload, because the empty-queue and
    /// empty-list paths invoke it without a null check.
    /// </summary>
    public void GetArchiveFor(int day_offset)
    {
        // Diagnostic logging runs only for contact ids containing 'devtester'; the same test
        // guards every log in this class.
        if (current_chat_jid.IndexOf("devtester") > -1)
        {
            RomanStaticInfo.ErrorLog("GetArchiveFor");
        }

        current_chat_page = 0;

        // The window runs from midnight of the offset day to 23:59:59 of the day after it. With
        // day_offset -1 it covers all of yesterday and all of today.
        start_need_time = CorrectDayTime(DateTime.Now.AddDays(day_offset), true);
        if (day_offset == 0)
        {

            end_need_time = CorrectDayTime(DateTime.Now.AddDays(day_offset + 1), false);
        }
        else
        {
            end_need_time = CorrectDayTime(DateTime.Now.AddDays(day_offset + 1), false);
        }

        string limitStart = start_need_time.ToString("u").Replace(" ", "T");
        string limitEnd = end_need_time.ToString("u").Replace(" ", "T");

        // The list is requested only when nothing is queued and the archive is not exhausted;
        // otherwise the queue is served directly.
        if (ready_history_list == null || ready_history_list.Count == 0)
        {
            if (!history_ended)
            {
                // The contact id fills both the iq id, which XmppCon_OnIQ uses to recognise the
                // reply, and the 'with' filter. The range spans a fixed early date to two days
                // ahead, so the whole archive is listed and day filtering happens locally.
                string msg = string.Format(@"<iq type='get' id='{0}'>
                                                    <list xmlns='urn:xmpp:archive' with='{0}'
                                                        start='{1}' end='{2}'>
                                                        
                                                        <set xmlns='http://jabber.org/protocol/rsm'>
                                                            <max>100000</max>
                                                        </set>
                                                    </list>
                                              </iq>", 
                                              System.Security.SecurityElement.Escape(current_chat_jid),
                                              new System.DateTime(2016, 1, 1).ToString("u").Replace(" ", "T"),
                                              System.DateTime.Now.AddDays(2).ToString("u").Replace(" ", "T"));

                if (current_chat_jid.IndexOf("devtester") > -1)
                {
                    RomanStaticInfo.ErrorLog("GetArchiveFor request " + msg + " -----");
                }

                client.SendCommand(msg);
            }
            else
            {
                // Queue empty and history ended: this path reports the end of history through the
                // callback.
                GetHistoryMessagesByDay();
            }
        }
        else
        {
            GetHistoryMessagesByDay();
        }
    }

    /// <summary>
    /// Keeps the calendar date and sets the clock to the first or the last second of that day; the
    /// result has unspecified Kind.
    /// </summary>
    DateTime CorrectDayTime(DateTime time, bool start)
    {
        if (start)
        {
            return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
        }
        else
        {
            return new DateTime(time.Year, time.Month, time.Day, 23, 59, 59);
        }
    }


    /// <summary>
    /// Handles every iq on the shared connection, so it ignores replies meant for other contacts. A
    /// 'chat' child is matched by its 'with' attribute, a 'list' child by the iq id.
    /// </summary>
    void XmppCon_OnIQ(object sender, XmppIQEventArgs e)
    {
        XmlDocument xml_doc = new XmlDocument();
        // With no resolver set, external entities in incoming XML are not fetched.
        xml_doc.XmlResolver = null;
        xml_doc.LoadXml(e.Iq);
        XmlNode iq = xml_doc.SelectSingleNode("iq");
        // Only the first child is inspected; an iq without children yields null here and is
        // ignored.
        XmlNode chat = iq.ChildNodes[0];

        if (chat != null)
        {
            if (chat.Name == "chat")
            {
                if (chat.Attributes["with"].InnerText == current_chat_jid)
                {
                    // Retrieve ids have the form 'page:N', so 'page:2' gives 2; an id without a
                    // colon makes this line throw.
                    current_out_chat_page = int.Parse(iq.Attributes["id"].Value.Split(':')[1]);
                    ProcessIqChat(chat);
                }
            }
            else if (chat.Name == "list")
            {
                if (iq.Attributes["id"].InnerText == current_chat_jid)
                {
                    ProcessIqChatList(chat);
                }
            }
        }
    }

    /// <summary>
    /// Queues every conversation listed in the reply, numbering them in document order, then starts
    /// retrieval.
    /// </summary>
    private void ProcessIqChatList(XmlNode node)
    {
        if (current_chat_jid.IndexOf("devtester") > -1)
        {
            RomanStaticInfo.InfoLog(current_chat_jid + " ProcessIqChatList " + node.OuterXml);
        }
        XmlNamespaceManager nsm = new XmlNamespaceManager(node.OwnerDocument.NameTable);
        nsm.AddNamespace("ns", "urn:xmpp:archive");
        // The prefix is needed because the chat elements sit in the archive namespace; the search
        // covers all descendants.
        XmlNodeList chat_nodes = node.SelectNodes(".//ns:chat", nsm);

        max_chat_lists = chat_nodes.Count - 1;

        current_chat_page = 0;

        int current_node_index = 0;
        // An empty list reports both last and ended. history_ended stays false, so the next
        // GetArchiveFor asks for the list again.
        if (chat_nodes.Count == 0)
        {
            chat_history_callback(null, true, true);
            return;
        }
        if (current_chat_jid.IndexOf("devtester") > -1)
        {
            DebugLog.Write(DebugLogType.ChatHistory, "ProcessIqChatList ", " node.InnerXml ", node.InnerXml);
        }
        foreach (XmlNode item in chat_nodes)
        {
            HistoryMiniNode mini = new HistoryMiniNode();
            mini.xml = item;
            mini.page = current_chat_page;
            // The start stamp, with 'T' replaced by a space, is parsed by Convert.ToDateTime under
            // the current culture; the value is used only for the day filter.
            mini.date = Convert.ToDateTime(item.Attributes["start"].Value.Replace('T',' '));
            ready_history_list.Add(mini);
            current_chat_page++;
        }

        GetHistoryMessagesByDay();

    }

    /// <summary>
    /// Chooses the next batch from the queue, sends its retrieve requests, then removes that batch
    /// from the queue.
    /// </summary>
    private void GetHistoryMessagesByDay()
    {
        // An empty queue means the archive is exhausted, so the callback gets no history, last and
        // ended.
        if (ready_history_list.Count == 0)
        {
            chat_history_callback(null, true, true);
            return;
        }
        List<HistoryMiniNode> readyToRequest = new List<HistoryMiniNode>();
        // Up to seven queued conversations are all sent at once. Beyond that, only those whose
        // start falls inside the window, with both ends inclusive, are sent. Example: ten queued
        // with two inside the window gives two requests.
        if (ready_history_list.Count > 7)
        {
            foreach (var item in ready_history_list)
            {
                if (DateTime.Compare(item.date, start_need_time) >= 0 && DateTime.Compare(item.date, end_need_time) <= 0)
                {
                    item.is_have = true;
                    readyToRequest.Add(item);
                }
            }
        }
        else
        {
            foreach (var item in ready_history_list)
            {
                item.is_have = true;
                readyToRequest.Add(item);
            }
        }

        // Batch pages run from 0 to max_chat_lists. With two requests max_chat_lists is 1, and the
        // reply with id 'page:1' is reported as last.
        max_chat_lists = readyToRequest.Count - 1;

        current_chat_page = 0;

        if (readyToRequest.Count > 0)
        {
            foreach (var item in readyToRequest)
            {
                string to_jid_string = item.xml.Attributes["with"].Value;
                string start_time = item.xml.Attributes["start"].Value;

                if (current_chat_jid.IndexOf("devtester") > -1)
                {
                    DebugLog.Write(DebugLogType.ChatHistory, "==== GetHistoryMessagesByDay ", " On Time " + start_time, "====");
                }

                // Ids are numbered within the batch, not by the list position stored in page.
                client.SendCommand(string.Format(@"<iq type='get' id='page:{2}'>
                                                <retrieve xmlns='urn:xmpp:archive' with='{0}' start='{1}'>
                                                    <set xmlns='http://jabber.org/protocol/rsm'>
                                                        <max>10000</max>
                                                    </set>
                                                </retrieve>
                                            </iq>", System.Security.SecurityElement.Escape(to_jid_string), System.Security.SecurityElement.Escape(start_time), current_chat_page));

                current_chat_page++;
            }
        }
        else
        {
            // Nothing falls in the window but more remains queued: report no history, last and not
            // ended, so the caller can try another day.
            chat_history_callback(null, true, false);
        }

        // Runs in both cases; it can set history_ended when the batch took the whole queue.
        ClearReadyListNodes(readyToRequest);
        
    }

    /// <summary>
    /// Drops the sent entries from the queue; reaching an empty queue marks the history as ended.
    /// </summary>
    void ClearReadyListNodes(List<HistoryMiniNode>compare)
    {
        foreach (var item in compare)
        {
            if (ready_history_list.Count > 0)
            {
                ready_history_list.Remove(item);
            }
        }

        if (ready_history_list.Count == 0)
        {
            history_ended = true;
        }
    }

    /// <summary>
    /// Sends one retrieve request that uses the entry's list position as its page id, rather than
    /// the batch numbering.
    /// </summary>
    void GetHistoryPage(HistoryMiniNode node)
    {
        node.is_have = true;
        string to_jid_string = node.xml.Attributes["with"].Value;
        string start_time = node.xml.Attributes["start"].Value;

        client.SendCommand(string.Format(@"<iq type='get' id='page:{2}'>
                                                <retrieve xmlns='urn:xmpp:archive' with='{0}' start='{1}'>
                                                    <set xmlns='http://jabber.org/protocol/rsm'>
                                                        <max>10000</max>
                                                    </set>
                                                </retrieve>
                                            </iq>", System.Security.SecurityElement.Escape(to_jid_string), System.Security.SecurityElement.Escape(start_time), node.page));
    }

    /// <summary>
    /// Set as a side effect of ParseMessage and read right after it in ProcessIqChat. A 'hideBlock'
    /// value marks that item as a spoiler and is then cleared.
    /// </summary>
    DC_SystemMessage currentHistorySystemMessage;
    /// <summary>
    /// Turns one retrieved conversation into a DC_ChatHistory. Each message time is the
    /// conversation start plus the element's 'secs' offset, converted to local time, and the result
    /// goes to the callback.
    /// </summary>
    private void ProcessIqChat(XmlNode node)
    {
        TimeZone time_zone = TimeZone.CurrentTimeZone;
        string to_jid_string = node.Attributes["with"].Value;

        string gmt_time_start = node.Attributes["start"].Value;

        // Normalises the stamp for the 'u' pattern: fractional seconds are cut and 'Z' appended,
        // so 'T10:20:30.123Z' becomes ' 10:20:30Z'.
        gmt_time_start = gmt_time_start.Replace('T', ' ');
        if (gmt_time_start.LastIndexOf('.') > -1)
        {
            gmt_time_start = gmt_time_start.Substring(0, gmt_time_start.LastIndexOf('.')) + "Z";
        }

        // Parsed with no style flags, the value keeps the UTC clock reading with unspecified Kind;
        // TimeZone.ToLocalTime then treats it as UTC.
        DateTime local_date_start = DateTime.ParseExact(gmt_time_start, new string[]{ "s", "u" },
                                           System.Globalization.CultureInfo.InvariantCulture,
                                           System.Globalization.DateTimeStyles.None);

        DC_ChatHistory history = new DC_ChatHistory();

        history.items = new List<DC_ChatItem>();

        if (current_chat_jid.IndexOf("devtester") > -1)
        {
            DebugLog.Write(DebugLogType.ChatHistory, "==== ", ".", " ==== ");
        }

        // Local days are compared by long-date text. correct_date persists between replies, so
        // consecutive conversations on the same day share a single separator.
        if (time_zone.ToLocalTime(local_date_start).ToString("D") != correct_date)
        {
            correct_date = time_zone.ToLocalTime(local_date_start).ToString("D");

            // A separator is added only to a conversation that has child elements.
            if (node.ChildNodes.Count > 0)
            {
                DC_ChatItem dateSeparator = new DC_ChatItem();
                dateSeparator.raw_date = time_zone.ToLocalTime(local_date_start);
                dateSeparator.is_date_separator = true;

                history.items.Add(dateSeparator);
            }
        }

        for (int i = 0; i < node.ChildNodes.Count; i++)
        {
            XmlNode item = node.ChildNodes[i];
            // Debug only: logs each element with its decoded text and time, falling back to the
            // raw text or an error marker when decoding or parsing fails.
            if (current_chat_jid.IndexOf("devtester") > -1)
            {
                string decoded_text = string.Empty;
                try
                {
                    byte[] byteArrayFromBase64 = System.Convert.FromBase64String(item.InnerText);
                    decoded_text = System.Text.Encoding.UTF8.GetString(byteArrayFromBase64);
                }
                catch
                {
                    decoded_text = item.InnerText;
                }
                string dateText = string.Empty;
                if (item != null)
                {
                    try
                    {
                        dateText = time_zone.ToLocalTime(local_date_start + TimeSpan.FromSeconds(int.Parse(item.Attributes["secs"].Value))).ToString("u");
                        DebugLog.Write(DebugLogType.ChatHistory, "==== Chat Message ", " [" + dateText + "] - " + decoded_text, " ==== ");
                    }
                    catch
                    {
                        dateText = "Error " + item.InnerXml;
                    }
                }
            }
            
            if (item.Name == "from" || item.Name == "to")
            {
                string historyMessageText = string.Empty;

                // Status commands recognised by Chat are dropped, and so are empty bodies.
                if (Chat.instance.CheckStatusCommand(item.InnerText) == false && item.InnerText != string.Empty && item.InnerText != null)
                {
                    try
                    {
                        // Bodies are base64-encoded UTF-8; anything that is not valid base64 is
                        // used as it stands.
                        byte[] byteArrayFromBase64 = System.Convert.FromBase64String(item.InnerText);
                        historyMessageText = System.Text.Encoding.UTF8.GetString(byteArrayFromBase64);
                        if (historyMessageText == string.Empty)
                        {
                            RomanStaticInfo.ErrorLog(" Xmpp text is empty! base64 = " + item.InnerText);
                        }
                    }
                    catch (Exception e)
                    {
                        historyMessageText = item.InnerText;
                    }

                    // Kept are plain text (no brace) and JSON carrying a select, text or hideBlock
                    // command; any other JSON is dropped.
                    if (historyMessageText != string.Empty && (historyMessageText.IndexOf("{") == -1 || 
                        historyMessageText.IndexOf("\"command\":\"select\"") != -1 || 
                        historyMessageText.IndexOf("\"command\":\"text\"") != -1 ||
                        historyMessageText.IndexOf("\"command\":\"hideBlock\"") != -1))
                    {

                        // Offset in seconds from the conversation start; an element without it
                        // throws here.
                        int secs = int.Parse(item.Attributes["secs"].Value);

                        // The first element, any message when no previous node is recorded, or any
                        // select command takes this branch. Every other message goes to the
                        // spoiler-aware branch below.
                        if (
                            i == 0 
                            || check_history_node == null 
                            || historyMessageText.IndexOf("\"command\":\"select\"") != -1
                        )
                        {
                            DC_ChatItem chat_item = new DC_ChatItem();
                            chat_item.raw_date = time_zone.ToLocalTime(local_date_start + TimeSpan.FromSeconds(secs));

                            if (historyMessageText.IndexOf("\"command\":\"select\"") != -1)
                            {
                                if (item.Name == "from")
                                {
                                    // A received select becomes a system dialog item; JSON that
                                    // fails to parse yields null, and the item is dropped.
                                    chat_item.system_dialog_data = ParseSystemMessage(historyMessageText);
                                    if (chat_item.system_dialog_data == null)
                                    {
                                        chat_item = null;
                                    }
                                    else
                                    {
                                        chat_item.system_dialog_data.message_time = time_zone.ToLocalTime(local_date_start + TimeSpan.FromSeconds(secs));

                                        // Remembered so that the user's later answer can be stored
                                        // on it.
                                        current_system_dialog = chat_item.system_dialog_data;
                                        chat_item.from = current_chat_jid;
                                    }

                                }
                                else if (item.Name == "to")
                                {
                                    // A sent select is read as the answer; with no earlier dialog,
                                    // the item gets no text.
                                    if (current_system_dialog != null)
                                    {
                                        SystemDialogAnswer sda = DataClass.ToObject<SystemDialogAnswer>(historyMessageText);
                                        // The answer's label is preferred, and its name is used
                                        // when the label is null.
                                        if (sda.value.label != null)
                                        {
                                            current_system_dialog.answer = sda.value.label;
                                            chat_item.text = sda.value.label;
                                        }
                                        else
                                        {
                                            current_system_dialog.answer = sda.value.name;
                                            chat_item.text = sda.value.name;
                                        }
                                        chat_item.from = Login.user_id;
                                    }
                                }
                            }
                            else
                            {
                                chat_item.text = ParseMessage(historyMessageText);
                            }

                            // Received messages are marked as system and tagged with the sender's
                            // local part, the text before '@'.
                            if (item.Name == "from")
                            {
                                if (chat_item != null)
                                {
                                    chat_item.system = true;
                                    chat_item.info = item.Attributes["jid"].Value.Split('@')[0];
                                    chat_item.from = current_chat_jid;
                                }
                            }
                            else if (item.Name == "to")
                            {
                                // chat_item cannot be null here, because only the received-select
                                // path clears it.
                                chat_item.system = false;
                                chat_item.from = Login.user_id;
                            }
                            if (chat_item != null)
                            {
                                // Items are added only when they have some text or label, and
                                // dialog items only when the dialog itself has text.
                                if(chat_item.text != string.Empty || chat_item.label != string.Empty)
                                {
                                    if (chat_item.system_dialog_data == null || (chat_item.system_dialog_data != null && chat_item.system_dialog_data.text != string.Empty))
                                    {
                                        history.items.Add(chat_item);
                                    }
                                }
                            }
                            check_history_node = item;
                            check_history_chat_item = chat_item;
                        }
                        else
                        {
                            ParseMessage(historyMessageText);
                            bool is_spoiler = false;
                            if (currentHistorySystemMessage != null && currentHistorySystemMessage.command == "hideBlock")
                            {
                                is_spoiler = true;
                            }
                            DC_ChatItem chat_item = new DC_ChatItem();
                            chat_item.raw_date = time_zone.ToLocalTime(local_date_start + TimeSpan.FromSeconds(secs));
                            chat_item.text = ParseMessage(historyMessageText);
                            if (currentHistorySystemMessage != null && currentHistorySystemMessage.command == "hideBlock")
                            {
                                chat_item.is_spoiler = true;
                                chat_item.label = currentHistorySystemMessage.label;
                                currentHistorySystemMessage = null;
                            }
                            if (item.Name == "from")
                            {
                                chat_item.system = true;
                                chat_item.info = item.Attributes["jid"].Value.Split('@')[0];
                                chat_item.from = current_chat_jid;
                            }
                            else if (item.Name == "to")
                            {
                                chat_item.system = false;
                                chat_item.from = Login.user_id;
                            }
                            if (chat_item.text != string.Empty || chat_item.label != string.Empty)
                            {
                                history.items.Add(chat_item);
                            }
                            check_history_chat_item = chat_item;
                        }

                        // Recorded in both branches, so that later elements take the second
                        // branch.
                        check_history_node = item;
                    }
                }
            }
        }
        // Every reply is stored. The callback reports it as last only when its page index equals
        // max_chat_lists, whatever order replies arrive in.
        history_nodes.Add(history);
        if (chat_history_callback != null)
        {
            if (current_out_chat_page == max_chat_lists)
            {
                chat_history_callback(history, true,false);
            }
            else
            {
                chat_history_callback(history, false,false);
            }
        }
    }

    /// <summary>
    /// Total count of items, separators included, across all histories received.
    /// </summary>
    private int GetAllReadyHistoryList()
    {
        int result = 0;
        foreach (var item in history_nodes)
        {
            result += item.items.Count;
        }
        return result;
    }

    /// <summary>
    /// Returns the command text for 'text' and 'hideBlock' JSON and the message unchanged
    /// otherwise. It also stores the parsed object in currentHistorySystemMessage, which the caller
    /// reads.
    /// </summary>
    private string ParseMessage(string message)
    {
        string result = string.Empty;


        if (message.IndexOf("{") >= 0)
        {
            try
            {
                // If deserialisation fails, the raw message is returned and the previous
                // currentHistorySystemMessage stays in place.
                currentHistorySystemMessage = DataClass.ToObject<DC_SystemMessage>(message);
                if (currentHistorySystemMessage.command == "text" || currentHistorySystemMessage.command == "hideBlock")
                {
                    result = currentHistorySystemMessage.text;
                    return result;
                }
            }
            catch
            {
                return message;
            }
        }
        return message;
    }

    /// <summary>
    /// Returns the parsed system message, or null when the text has no brace or fails to parse;
    /// parse failures are logged together with the JSON.
    /// </summary>
    private DC_SystemMessage ParseSystemMessage(string message)
    {
        string result = string.Empty;


        if (message.IndexOf("{") >= 0)
        {
            DC_SystemMessage sm = null;
            try
            {
                sm = DataClass.ToObject<DC_SystemMessage>(message);
            }
            catch(Exception e)
            {
                RomanStaticInfo.ErrorLog("Ошибка парсинга json в истории чата " + e + " json " + message);
            }
            return sm;
        }
        return null;
    }
}
