/*
 * Displays one chat entry. SetData fills text, time and avatar for user, system and date-separator
 * entries, and SetSystemDialog does the same for system dialog messages. System messages can be
 * sent to speech synthesis, which hides the item and advances Chat's shared message position; Show
 * makes it visible again. Spoiler entries get a pooled toggle button, and Purge returns pooled
 * buttons to DynamicElementPool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Caltevex;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIDialogListItem : MonoBehaviour 
{
	public GameObject system_bg;
	public GameObject user_bg;
	public UIElementID element_id;
	public Caltevex.UILabel labelText;
	public UIButton system_dialog_button_instance;
	public Image avatar_image;
	public RectTransform text_background;
	public DC_SystemMessage system_dialog;
	public Text time_text;
	private GameObject label_go;
	/// <summary>
	/// Extra height reserved when a button is attached; both button builders set it to 45.
	/// </summary>
	public float additional_height;
	UIButton current_button;
	public GameObject dialog_button;
	private DC_ChatItem chat_data;
	/// <summary>
	/// This item's index in Chat's synthesis queue, assigned by the list when it queues the item.
	/// </summary>
	public int chat_queue_pos;
	List<UIButton>  buttons;
	List<UserChatMessageAtom> check_words;
	DC_SystemAnswer omonims_data;
	private int queue_pos;
	private string label;
	private string chat_message;
	string omonim_word;
	int omonims_counter;
	private bool on_synthes = false;
	private bool from_history = false;
	/// <summary>
	/// Text entries show data.text, replaced by systemMessage.text when that exists. A live system
	/// message from the system user, outside synthesMode "1", is voiced if the synthesizer is idle
	/// and hidden otherwise. Spoiler system entries show their label with a toggle button, and when
	/// live they raise the shared message position by one.
	/// </summary>
	public void SetData(DC_ChatItem data, bool from_history = false)
	{
		chat_data = data;

		if (labelText != null)
		{
			labelText.text = data.text;
		}
		chat_message = data.text;
		if (!data.is_date_separator)
		{
			time_text.text = data.raw_date.ToString("HH:mm");
			if (!(data.is_spoiler && data.label != "" && data.system))
			{
				if (data.system && !from_history && Chat.currentUser.id.IndexOf("system") > -1 && Chat.synthesMode != "1")
				{
					if((!Synthesis.talk && !Synthesis.wait && !Synthesis.busy))
					{
						if(data.systemMessage == null)
						{
							// Ensures SendToSynthesis gets a message object even when none came
							// with the data.
							data.systemMessage = new DC_SystemMessage();
						}
						on_synthes = true;
						SendToSynthesis(data.systemMessage);
					}
					else
					{
						// The synthesizer is busy, so the item stays hidden; GoToSynth can voice
						// it later from the queue.
						gameObject.SetActive(false);
					}
				}
				if (data.systemMessage != null)
				{
					chat_message = data.systemMessage.text;
				}
				else
				{
					chat_message = data.text;
				}
				
				labelText.text = chat_message;
			}
			else
			{
				label = data.label;
				labelText.text = label;
				chat_message = data.text;
				if (data.label != null)
				{
					CreateSpoilerButton();
					if (!from_history)
					{
						Chat.instance.current_chat_message_pos += 1;
					}
				}
			}
			
			// An avatar appears only for the logged-in user or a known friend. If that image is
			// not loaded yet, the item waits for UserAvatarLoadedFromServer.
			if (avatar_image != null)
			{
				avatar_image.gameObject.SetActive(false);
				if (data.from != null)
				{
					if (data.from == Login.user_id)
					{
						if (UserData.avatar_data != null)
						{
							CreateAvatar(UserData.avatar_data);
						}
						else
						{
							EventDispatcher.Add(EventName.UserAvatarLoadedFromServer, UserAvatarLoadedFromServer);
						}
					}
					else if (MainModel.instance.friends.ContainsKey(data.from))
					{
						if (MainModel.instance.friends[data.from].user_info.avatar != null)
						{
							CreateAvatar(MainModel.instance.friends[data.from].user_info.avatar);
						}
						else
						{
							EventDispatcher.Add(EventName.UserAvatarLoadedFromServer, UserAvatarLoadedFromServer);
						}
					}
				}
			}
		}
		else
		{
			// Date separators show weekday, day and month name formatted with the ru-RU culture.
			var cultureInfo = new System.Globalization.CultureInfo("ru-RU");
			time_text.text = data.raw_date.ToString("dddd dd MMMM", cultureInfo);
		}
	}
	/// <summary>
	/// Run by the list's speech-end handling for a queued item. Empty text is skipped, and then the
	/// shared position does not advance.
	/// </summary>
	public void GoToSynth()
	{
		if(chat_data.text != "")
		{
			if(chat_data.systemMessage == null)
			{
				chat_data.systemMessage = new DC_SystemMessage();
			}
			on_synthes = true;
			SendToSynthesis(chat_data.systemMessage);
		}
	}
	/// <summary>
	/// Hides the item, passes the message and this item to the synthesis listener, and moves Chat's
	/// shared position one step forward.
	/// </summary>
	private void SendToSynthesis(DC_SystemMessage message)
	{
		gameObject.SetActive(false);
		EventDispatcher.SendEvent(EventName.ChatMessageSynthesis, message, this);
		Chat.instance.current_chat_message_pos += 1;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void GoToFriendInfo()
	{

		if(Chat.currentUser.id.IndexOf("system") < 0)
			MainController.GoToFriendInfo (Chat.currentUser);
	}

	/// <summary>
	/// Clears the synthesis flag, then raises the dialog-buttons event for the system dialog and
	/// for omonims_data; both can fire.
	/// </summary>
	public void CheckDialogAvailable()
	{
		on_synthes = false;
		if(system_dialog != null)
		{
			EventDispatcher.SendEvent(EventName.ShowChatDialogButtons, system_dialog);
		}
		if(omonims_data != null)
		{
			EventDispatcher.SendEvent(EventName.ShowChatDialogButtons, omonims_data);
		}
	}
	/// <summary>
	/// Own messages match the loaded id against Login.login, and system messages match it against
	/// the current chat partner's id.
	/// </summary>
	private void UserAvatarLoadedFromServer(object[] args)
	{
		string friend_id = (string)args[0];
		if(friend_id == Login.login && !chat_data.system)
		{
			if (UserData.avatar_data != null)
			{
				CreateAvatar(UserData.avatar_data);
			}
		}
		else if(chat_data.system && friend_id == Chat.currentUser.id)
		{
			CreateAvatar(MainModel.instance.friends[Chat.currentUser.id].user_info.avatar);
		}
	}
	/// <summary>
	/// On first use this builds the texture and sprite and caches them on the shared avatar object.
	/// Images up to 50×50 keep their size; larger ones scale so the shorter side is 50, so 100×200
	/// gives aspect 2 and 50×100. With a top-left pivot, the position centres the image on (26,
	/// -26).
	/// </summary>
	private void CreateAvatar(CustomImage avatar_data)
	{
		avatar_image.gameObject.SetActive(true);
		if (avatar_data.sprite == null)
		{
			Texture2D tex;
			if(avatar_data.texture == null)
			{
				tex = new Texture2D(50, 50);
				tex.LoadImage(avatar_data.image_bytes);
				avatar_data.texture = tex;
			}
			else
			{
				tex = avatar_data.texture;
			}
			Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 1f));
			avatar_data.sprite = sprite;
		}
		
		avatar_image.sprite = avatar_data.sprite;
		if (avatar_data.sprite.texture.width <= 50 && avatar_data.sprite.texture.height <= 50)
		{
			avatar_image.GetComponent<RectTransform>().sizeDelta = new Vector2(avatar_data.sprite.texture.width, avatar_data.sprite.texture.height);
		}
		else
		{
			float aspect = avatar_data.sprite.texture.width / (float)avatar_data.sprite.texture.height;
			if (aspect < 1)
			{
				aspect = avatar_data.sprite.texture.height / (float)avatar_data.sprite.texture.width;
				avatar_image.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50 * aspect);
			}
			else
			{
				avatar_image.GetComponent<RectTransform>().sizeDelta = new Vector2(50 * aspect, 50);
			}
		}
		avatar_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(26 - avatar_image.GetComponent<RectTransform>().sizeDelta.x / 2, -(26 - avatar_image.GetComponent<RectTransform>().sizeDelta.y / 2));
	}
	/// <summary>
	/// Feedback commands show quest rather than text. History entries take their stored time, and
	/// live ones use the current time.
	/// </summary>
	public void SetSystemDialog(DC_SystemMessage message, bool from_history = false)
	{
		this.from_history = from_history;
		
		system_dialog = message;
		if (system_dialog.command == "feedback")
		{
			labelText.text = system_dialog.quest;
		}
		else
		{
			labelText.text = system_dialog.text;
		}
		if (from_history)
		{
			time_text.text = system_dialog.message_time.ToString("HH:mm");
		}
		else
		{
			time_text.text = DateTime.Now.ToString("HH:mm");
		}
			
		avatar_image.gameObject.SetActive(false);
		if (MainModel.instance.friends.ContainsKey(Chat.currentUser.id) && MainModel.instance.friends[Chat.currentUser.id].user_info.avatar != null)
		{
			CreateAvatar(MainModel.instance.friends[Chat.currentUser.id].user_info.avatar);
		}
	}
	
	/// <summary>
	/// A question entry has no time and gets one answer pseudo-button when an answer exists.
	/// </summary>
	public void SetSystemDialog(DC_UserDataQuestions question)
	{
		from_history = false;
		labelText.text = question.text;
		time_text.text = "";
		if (question.answer != "")
		{
			CreateAnswerPseudoButtons(question.answer);
		}
		avatar_image.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Parents a pooled button under the label skin, and a click toggles between label and full
	/// message. Purge hands it back through current_button.
	/// </summary>
	void CreateSpoilerButton()
	{
		additional_height = 45;
		GameObject go = DynamicElementPool.instance.getFreeBufferElement(UIElementID.SYSTEM_DIALOG_BUTTON.ToString());


		go.transform.SetParent(labelText.skin.transform);
		go.transform.localScale = labelText.skin.transform.localScale;
		go.transform.position = labelText.skin.transform.localPosition;


		RectTransform rt = go.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0, 10);
			
		UIButton button_info = go.GetComponent<UIButton>();
		button_info.text = "Развернуть";
		current_button = button_info;
		EventTrigger trigger = go.GetComponent<EventTrigger>();
		UnityEngine.UI.Button button = button_info.skin_button;
		if(button != null)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => { SpoilerButtonClickHandler(button_info); });
		}
		else
		{
			Debug.LogError("Spoiler button is NULL buffer "+ go + " skin " + button_info.skin_button);
		}
	}
	/// <summary>
	/// Adds one pooled button carrying the answer as text and value. ind is 0, so it sits at y 25.
	/// Its click listeners are removed, so the button only displays.
	/// </summary>
	void CreateAnswerPseudoButtons(string label)
	{
		int ind = 0;
		additional_height = 45;
		buttons = new List<UIButton>();
		GameObject go = DynamicElementPool.instance.getFreeBufferElement(UIElementID.SYSTEM_DIALOG_BUTTON.ToString());



		go.transform.SetParent(transform);
		


		RectTransform rt = go.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0, ind*45+25);
			
		UIButton button_info = go.GetComponent<UIButton>();
		button_info.text = label;
		button_info.value = label;
		buttons.Add(button_info);
		EventTrigger trigger = go.GetComponent<EventTrigger>();
		UnityEngine.UI.Button button = button_info.skin_button;
		button.onClick.RemoveAllListeners();

	}
	/// <summary>
	/// The button text holds the state: one caption shows the full message, and the other restores
	/// the label.
	/// </summary>
	public void SpoilerButtonClickHandler(UIButton button)
	{
		if (button.text == "Развернуть")
		{
			labelText.text = chat_message;
			button.text = "Свернуть";
		}
		else if (button.text == "Свернуть")
		{
			labelText.text = label;
			button.text = "Развернуть";
		}
	}
	/// <summary>
	/// An empty omonim_word restores plain text and drops the cache. Otherwise this caches each
	/// space-split word, reduced to letters, with its index. The first cached match is removed and
	/// its original word is wrapped in red rich-text; with no match, index 0 is coloured. For "a
	/// cat, cat" and "cat", the first call colours "cat," and the next colours "cat".
	/// </summary>
	public void ShowOmonimWordInText()
	{
		if (MainModel.instance.omonim_word == "")
		{
			labelText.text = chat_message;
			if(check_words != null)
			{
				check_words = null;
			}
			return;
		}
		string omonimString = chat_message;
		string[] words = omonimString.Split(' ');
		int omonimPos = 0;
		if(check_words == null)
		{
			int ind = 0;
			check_words = new List<UserChatMessageAtom>();
			foreach(string word in words)
			{
				string cleared_string = "";
				foreach(char c in word)
				{
					if(Char.IsLetter(c))
					{
						cleared_string += c;
					}
				}
				UserChatMessageAtom current = new UserChatMessageAtom();
				current.word = cleared_string;
				current.position = ind;
				check_words.Add(current);
				ind++;
			}
		}
		string resultString = "";
		foreach(UserChatMessageAtom word in check_words)
		{
			if (word.word == MainModel.instance.omonim_word)
			{
				omonimPos = word.position;
				check_words.Remove(word);
				break;
			}
		}

		words[omonimPos] = "<color=red>" + words[omonimPos] + "</color>" ;
		foreach(string word in words)
		{
			resultString += (word + ' ');
		}
		labelText.text = resultString;
	}
	private class UserChatMessageAtom
	{
		public string word;
		public int position;
	}
	/// <summary>
	/// Returns the spoiler button and any answer buttons to the pool so other items can reuse them.
	/// </summary>
	public void Purge()
	{
		from_history = false;
		if (current_button != null)
		{
			DynamicElementPool.instance.setFreeBufferElement(UIElementID.SYSTEM_DIALOG_BUTTON.ToString(), current_button.gameObject);
			current_button = null;
		}

		if (buttons != null && buttons.Count > 0)
		{
			foreach(UIButton button in buttons)
			{
				DynamicElementPool.instance.setFreeBufferElement(UIElementID.SYSTEM_DIALOG_BUTTON.ToString(), button.gameObject);
			}
		}
	}
}
