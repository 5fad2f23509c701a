/*
 * Shows the friends list as one node per contact, plus a separate node for the server's system
 * contact. CreateList builds every node from MainModel.instance.friends, and the two subscribed
 * events later reach UpdateVisuals, which refreshes existing nodes in place after a short delay
 * and reorders them to follow the sorted list. Contacts with Friend status get their last chat
 * message, unread count and group label, while the others get only their info date and a status
 * label. Each date comes from the last message, or else the info date parsed to local time, or
 * else DateTime.MinValue.
 */
using Caltevex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFriendMessageList : MonoBehaviour
{

    public Transform container;
    public UIFriendMessageNode friend_node;
    public UIFriendMessageNode system_node;

    /// <summary>
    /// Nodes created so far; UpdateVisuals finds nodes here by user id, so CreateList must have run
    /// first.
    /// </summary>
    private List<UIFriendMessageNode> have_message_nodes;
    private Coroutine update_routine;

    /// <summary>
    /// The list is built before subscribing, so have_message_nodes already exists when the first
    /// event arrives.
    /// </summary>
    void Start()
    {
        CreateList();
        EventDispatcher.Add(EventName.UpdateFriendMessagesVisual, UpdateVisuals);
        EventDispatcher.Add(EventName.FriendStatusChanged, UpdateVisuals);
    }

    public void CreateList()
    {
        RomanStaticInfo.ErrorLog("Start Parse");
        // The template is activated so its clones start active, and it is deactivated again at the
        // end.
        friend_node.gameObject.SetActive(true);
        foreach (Transform child in container)
            Destroy(child.gameObject);

        List<UserModel> fr = new List<UserModel>();
        foreach (KeyValuePair<string, UserModel> friend in MainModel.instance.friends)
        {
            // Skips contacts with nothing before the first '@' in their id, and skips the system
            // contact, which has its own node; Sort relies on UserModel's own ordering.
            if (friend.Value.user_info.id.Split('@')[0] != string.Empty && friend.Value.user_info.info.status != UserStatus.System)
            {
                fr.Add(friend.Value);
                fr.Sort();
            }
        }
        CaltevexFriendUpdate();
        have_message_nodes = new List<UIFriendMessageNode>();
        foreach (UserModel user_model in fr)
        {
            if (user_model.user_info == null)
                continue;

            UIFriendMessageNode node = null;

            // Friend and System contacts take the date of their last message and fall back to the
            // info date.
            if (user_model.user_info.info.status == UserStatus.Friend || user_model.user_info.info.status == UserStatus.System)
            {
                DC_ChatItem last_item = user_model.user_chat.GetLastChatMessage();
                DateTime last_date = DateTime.MinValue;
                if (last_item == null)
                {
                    if (user_model.user_info.info.date != null)
                    {
                        last_date = DateTime.Parse(user_model.user_info.info.date).ToLocalTime();
                    }
                }
                else
                {
                    last_date = last_item.raw_date;
                }

                node = Lib.AddObject<UIFriendMessageNode>(friend_node, container);
                // Contacts without a group, or marked removed, get a fixed label and group id -1;
                // the others show their group name and id.
                if (user_model.user_info.group == null || user_model.user_info.info.status == UserStatus.Remove)
                {
                    if (user_model.user_info.info.status == UserStatus.System)
                    {
                        node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, "System", -1);
                    }
                    else
                    {
                        node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, "User removed", -1);
                    }
                }
                else if(user_model.user_info.info.status == UserStatus.System)
                {
                    node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, "System", -1);
                }
                else
                {
                    node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, user_model.user_info.group.group, user_model.user_info.group.id);
                }
            }
            else
            {
                // Non-friend contacts have no message text; the label reads "Account deleted" for
                // NoActive, "User removed" for Remove, and is empty otherwise.
                string last_mess = string.Empty;
                DateTime last_date = DateTime.MinValue;
                if (user_model.user_info.info.date != null)
                {
                    last_date = DateTime.Parse(user_model.user_info.info.date).ToLocalTime();
                }
                node = Lib.AddObject<UIFriendMessageNode>(friend_node, container);
                if (user_model.user_info.info.status == UserStatus.NoActive)
                {
                    node.SetData(user_model, last_date, last_mess, user_model.user_info.info.status, "Account deleted");
                }
                else
                    node.SetData(user_model, last_date, last_mess, user_model.user_info.info.status, user_model.user_info.info.status == UserStatus.Remove? "User removed": string.Empty);
                
            }

            if (node != null)
                have_message_nodes.Add(node);
        }


        friend_node.gameObject.SetActive(false);
        RomanStaticInfo.ErrorLog("End Parse");
    }


    /// <summary>
    /// Restarting the coroutine collapses a burst of events into one refresh: an event that arrives
    /// 0.1 s after another cancels the first wait, so the update runs 0.3 s after the last event.
    /// </summary>
    public void UpdateVisuals()
    {
        if (update_routine != null)
            StopCoroutine(update_routine);
        update_routine = StartCoroutine(VisualsUpdateRoutine());
    }

    /// <summary>
    /// Reuses the node that matches each user id, or clones a new one and remembers it.
    /// </summary>
    System.Collections.IEnumerator VisualsUpdateRoutine()
    {
        yield return new WaitForSeconds(0.3f);
        List<UserModel> fr = new List<UserModel>();
        CaltevexFriendUpdate();
        foreach (KeyValuePair<string, UserModel> friend in MainModel.instance.friends)
        {
            if (friend.Value.user_info.id.Split('@')[0] != string.Empty && friend.Value.user_info.info.status != UserStatus.System)
            {
                fr.Add(friend.Value);
                fr.Sort();
            }
        }
        fr.Sort();
        for (int i = 0;i < fr.Count;i++)
        {
            var user_model = fr[i];
            var node = GetCurrentUserMessageNode(user_model.user_info.id);
            if (node == null)
            {
                friend_node.gameObject.SetActive(true);
                node = Lib.AddObject<UIFriendMessageNode>(friend_node, container);
                have_message_nodes.Add(node);
            }

            // The current status alone picks the data shown, so a node whose contact changed
            // status is refilled with the other kind of data.
            if (user_model.user_info.info.status == UserStatus.Friend || user_model.user_info.info.status == UserStatus.System)
            {
                CreateChatItems(user_model, node);
            }
            else
            {
                CreateUserInfoItems(user_model, node);
            }
            node.transform.parent = node.transform.parent;
            // Sibling index i places each node at its position in the sorted list.
            node.transform.SetSiblingIndex(i);
            node.transform.parent = node.transform.parent;
        }

        // Switching the container off and on again makes Unity run its children's OnDisable and
        // OnEnable after the reorder.
        container.gameObject.SetActive(false);
        container.gameObject.SetActive(true);
        friend_node.gameObject.SetActive(false);
        RomanStaticInfo.ErrorLog("Update Visual Messages");
    }

    /// <summary>
    /// Fills system_node from the contact keyed by "system@" plus the current server, with the same
    /// date fallback as the friend nodes; a null entry leaves the node as it is.
    /// </summary>
    private void CaltevexFriendUpdate()
    {
        var fr = MainModel.instance.friends["system@" + Login.server];
        if (fr == null) return;
        DC_ChatItem last_item = fr.user_chat.GetLastChatMessage();
        DateTime last_date = DateTime.MinValue;
        if (last_item == null)
        {
            if (fr.user_info.info.date != null)
            {
                last_date = DateTime.Parse(fr.user_info.info.date).ToLocalTime();
            }
        }
        else
        {
            last_date = last_item.raw_date;
        }  
        system_node.SetData(fr, last_date, last_item, fr.user_chat.unread_messages_count, "System", -1);
    }

    System.Collections.IEnumerator ParseFriends()
    {
       yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Fills a node the same way as the friend branch of CreateList, except that the group id
    /// passed is always -1; a null node gets a fresh clone.
    /// </summary>
    void CreateChatItems(UserModel user_model, UIFriendMessageNode node)
    {
        DC_ChatItem last_item = user_model.user_chat.GetLastChatMessage();
        DateTime last_date = DateTime.MinValue;
        if (last_item == null)
        {
            if (user_model.user_info.info.date != null)
            {
                last_date = DateTime.Parse(user_model.user_info.info.date).ToLocalTime();
            } 
        }
        else
        {
            last_date = last_item.raw_date;
        }  
        if (node == null)
            node = Lib.AddObject<UIFriendMessageNode>(friend_node, container);
        if (user_model.user_info.group == null || user_model.user_info.info.status == UserStatus.Remove)
        {
            if (user_model.user_info.info.status == UserStatus.System)
            {
                node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, "System", -1);
            }
            else
            {
                node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, "User removed", -1);
            }
        }
        else
        {
            node.SetData(user_model, last_date, last_item, user_model.user_chat.unread_messages_count, user_model.user_info.group.group, -1);
        }
    }

    /// <summary>
    /// Fills a node for a contact without chat data, and creates one when node is null.
    /// </summary>
    void CreateUserInfoItems(UserModel user_model, UIFriendMessageNode node)
    {
        string last_mess = string.Empty;
        DateTime last_date = DateTime.MinValue;

        if (user_model.user_info.info.date != null)
        {
            last_date = DateTime.Parse(user_model.user_info.info.date).ToLocalTime();
        }

        if (node == null)
            node = Lib.AddObject<UIFriendMessageNode>(friend_node, container);
        if (user_model.user_info.info.status == UserStatus.NoActive)
        {
            node.SetData(user_model, last_date, last_mess, user_model.user_info.info.status, "Account deleted");
        }
        else
            node.SetData(user_model, last_date, last_mess, user_model.user_info.info.status, user_model.user_info.info.status == UserStatus.Remove ? "User removed" : string.Empty);
    }


    /// <summary>
    /// Searches the list in order by user id and returns null when no node matches.
    /// </summary>
    private UIFriendMessageNode GetCurrentUserMessageNode(string user)
    {
        foreach (UIFriendMessageNode node in have_message_nodes)
        {
            if (node.user == user)
                return node;
        }

        return null;
    }

    private void ClearContainer()
    {
        foreach (Transform child in container.transform)
            Destroy(child.gameObject);
    }

    public void Purge()
    {
    }
}
