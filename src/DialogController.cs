/*
 * Screen sequences of the dialog: the face with the assistant's dialog, the chat with a friend,
 * and the way back from the full-screen dialog to the face. Like MainController, it only sends
 * hide and show events.
 */
using UnityEngine;

public class DialogController
{
	// Лицо и диалог с системой (ассистентом): главный экран
	public void GotoFaceDialog()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackHide);
		MainController.current_action = GotoFaceDialog;
		EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, true);
		MainController.ClearStatisticModel();
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, 0);
		EventDispatcher.SendEvent(EventName.SplitterOff);
		EventDispatcher.SendEvent(EventName.FaceShow);
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Face", 0.5f);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Dialog", 0.5f);
		EventDispatcher.SendEvent(EventName.ChatUserSet, UserData.GetFriendByName("system"));
		MainModel.instance.dialog_model.current_state = ChatVisualState.WITH_FACE;
		MainController.current_window = "Page_3D_Face";
	}

	// Чат с другом jid; with_back - кнопка "назад" вернёт на текущий экран
	public void GotoChatWithUser(string jid, bool with_back)
	{
		DC_User user = UserData.GetFriendByID(jid);
		Chat.currentUser = user;

		if (with_back)
		{
			EventDispatcher.SendEvent(EventName.ButtonBackShow, MainController.current_action);
		}
		else
		{
			EventDispatcher.SendEvent(EventName.ButtonBackHide);
		}
		EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, true);
		MainController.ClearStatisticModel();
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.FaceHide);
		EventDispatcher.SendEvent(EventName.CubeHide);
		// Page_3D_Chat сам открывает Page_Dialog
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Chat", 0.5f);
		EventDispatcher.SendEvent(EventName.ChatUserSet, user);
		MainController.current_window = "Page_Dialog";
	}

	// Из полноэкранного диалога обратно к лицу
	public void BackToFaceDialog()
	{
		EventDispatcher.SendEvent(EventName.FaceShow);
		MainModel.instance.dialog_model.current_state = ChatVisualState.WITH_FACE;
	}
}
