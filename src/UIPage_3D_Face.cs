/*
 * Drives the face page: it opens its window, shows replies from the "system" friend in labelText
 * as they stream in, and forwards typed text as a chat message. Awake subscribes to chat and face
 * events once. Show clears the label and makes the system friend the chat user. When the static
 * goDialog flag was set beforehand, Show jumps straight to the dialog view. DialogShow hides the
 * dialog button and the FaceShow event brings it back, while developer-only hotkeys in Update
 * toggle the synthesis window and the pauses modal.
 */
using Caltevex;
using UnityEngine;
using System.Collections;

public class UIPage_3D_Face : MonoBehaviour
{
	/// <summary>
	/// One-shot request set from outside before Show; Show clears it, so each request opens the
	/// dialog only once.
	/// </summary>
	public static bool goDialog = false;

	public string title;
	public UILabel labelText;
	public UIInputField labelInput;
	public UIDropDown dropDown;
	public GameObject buttonDialog;

	private UIWindow window = null;

	private bool viewSynthShow = false;


	void Awake()
	{
		buttonDialog.SetActive(false);

		FindObjectOfType<UIPage_3D_BG>().labelTitle.gameObject.SetActive(true);

		window = transform.GetComponentInChildren<UIWindow>();
		// Remove is the window's hide-end callback, so the page object is destroyed after the
		// window closes rather than kept.
		window.callHideEnd = Remove;

		EventDispatcher.Add(EventName.ChatAddMessage, ChatAddMessage);
		EventDispatcher.Add(EventName.ChatMessageAddChar, ChatMessageAddChar);

		// With stretched anchors, a zero sizeDelta makes the page match its parent; Show zeroes
		// both again on every open.
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		EventDispatcher.Add(EventName.FaceShow, FaceShow);
	}
	
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		window.IsOpen(true, args);

		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);

		labelText.text = string.Empty;
		Chat.currentUser = UserData.GetFriendByName("system");


		buttonDialog.SetActive(true);

		if (goDialog)
		{
			goDialog = false;
			DialogShow();
			// After the dialog opens, a one-second delay passes before the back button is pointed
			// at the friend messages screen.
			StartCoroutine(SetBack());
		}

	}

	private IEnumerator SetBack()
	{
		yield return new WaitForSeconds(1.0f);
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new System.Action(MainController.Show_FriendMessages));
	}

	
	public void Hide(object[] args)
	{
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
		window.IsOpen(false, args);
	}

	private void Remove()
	{
		Destroy(gameObject);
	}

	private void ChatAddMessage(object[] args)
	{
		DC_ChatItem item = (DC_ChatItem)args[0];

		// Only items whose info is "system" replace the text; messages from other senders are
		// ignored here.
		if (item.info != "system")
			return;

		labelText.text = item.text;
	}

	private void ChatMessageAddChar(object[] args)
	{
		string data = (string)args[0];

		// Appends each incoming chunk, so a reply builds up piece by piece after Show or
		// ChatAddMessage has set the label.
		labelText.text += data;
	}

	public void SendMessage()
	{
		// Empty input sends nothing, and the field is cleared only after a send.
		if (labelInput.text == string.Empty)
			return;

		EventDispatcher.SendEvent(EventName.ChatSendMessage, labelInput.text);

		labelInput.text = string.Empty;
	}

	void Update()
	{

		if (UserData.GetAccess(LevelAccess.ROOT) || UserData.GetAccess(LevelAccess.DEVELOPER))
		{
			// Ctrl must be held while F5 is released; GetKeyUp fires once per release, so holding
			// the key toggles only once.
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp(KeyCode.F5))
			{
				ViewSynth();
			}

			if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp(KeyCode.F6))
			{
				OpenPauseViewer();
			}
		}
	}

	public void ViewSynth()
	{
		// Local toggle: the first call shows the synthesis window and the next one hides it.
		viewSynthShow = !viewSynthShow;
		if (viewSynthShow)
			EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Synthesis");
		else
			EventDispatcher.SendEvent(EventName.Window3DHide, "Page_3D_Synthesis");
	}

	public void OpenPauseViewer()
	{
		if (UIModal_Pauses.showed)
		{
			// Закрываем если открыто
			EventDispatcher.SendEvent(EventName.WindowModalHide);
		}
		else
		{
			// Открываем если закрыто
			EventDispatcher.SendEvent(EventName.WindowModalShow, "Modal_Pauses", 0, FindObjectOfType<Synthesis>().synthData);
		}
	}

	public void DropDownSelect(string mode)
	{
		// The mode is applied, saved under face_mode_id so it persists between runs, and then
		// broadcast to listeners.
		Chat.synthesMode = mode;

		RomanStaticInfo.ErrorLog("Synthes mode change " + Chat.synthesMode);

		PlayerPrefs.SetString("face_mode_id", mode);
		PlayerPrefs.Save();

		EventDispatcher.SendEvent(EventName.FaceSetMode, mode);

	}

	public void DialogShow()
	{
		buttonDialog.SetActive(false);
		EventDispatcher.SendEvent(EventName.FaceHide);
		MainModel.instance.dialog_model.current_state = ChatVisualState.FULL;
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new System.Action(MainController.dialog_controller.BackToFaceDialog));
	}

	private void FaceShow()
	{
		buttonDialog.SetActive(true);
	}

}
