using System;
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

/// <summary>
/// A row of the friend-messages list: avatar, name, caption (group or state of the account),
/// the last message with its date and the unread count. A tap opens the chat with the friend.
/// </summary>
public class UIFriendMessageNode : MonoBehaviour
{
	public UILabel name_label;
	public UILabel caption_label;
	public UILabel message_label;
	public UILabel date_label;
	public UILabel unread_label;
	public GameObject unread_badge;
	public Image avatar_image;
	public Image group_icon;
	public GameObject highlight;

	/// <summary>
	/// Full JID of the friend the row shows.
	/// </summary>
	[HideInInspector]
	public string user;

	/// <summary>
	/// A friend or the system user: the last chat row and the unread count.
	/// </summary>
	public void SetData(UserModel user, DateTime lastDate, DC_ChatItem lastItem, int unreadCount, string caption, int groupId)
	{
		SetUser(user, lastDate, lastItem != null ? lastItem.text : string.Empty, caption);
		unread_badge.SetActive(unreadCount > 0);
		unread_label.text = unreadCount.ToString();
		group_icon.gameObject.SetActive(groupId > 0);
		if (groupId > 0)
		{
			group_icon.sprite = Resources.Load<Sprite>("New UI/Icons/Icon Group " + groupId);
		}
	}

	/// <summary>
	/// A user who is not (or no longer) a friend: no chat, no unread count.
	/// </summary>
	public void SetData(UserModel user, DateTime lastDate, string lastMessage, UserStatus status, string caption)
	{
		SetUser(user, lastDate, lastMessage, caption);
		unread_badge.SetActive(false);
		group_icon.gameObject.SetActive(false);
	}

	void SetUser(UserModel user_model, DateTime lastDate, string lastMessage, string caption)
	{
		user = user_model.user_info.id;
		name_label.text = user_model.user_info.name;
		caption_label.text = caption;
		message_label.text = lastMessage;
		if (lastDate == DateTime.MinValue)
		{
			date_label.text = string.Empty;
		}
		else if (lastDate.Date == DateTime.Now.Date)
		{
			date_label.text = lastDate.ToString("HH:mm");
		}
		else
		{
			date_label.text = lastDate.ToString("dd.MM.yyyy");
		}
		if (user_model.user_info.avatar != null && user_model.user_info.avatar.sprite != null)
		{
			avatar_image.sprite = user_model.user_info.avatar.sprite;
		}
	}

	/// <summary>
	/// Opens the chat with this friend.
	/// </summary>
	public void OpenChat()
	{
		MainController.dialog_controller.GotoChatWithUser(user, false);
	}

	/// <summary>
	/// Highlight while the row is pressed.
	/// </summary>
	public void RollOver()
	{
		highlight.SetActive(true);
	}

	public void RollOut()
	{
		highlight.SetActive(false);
	}
}
