/*
 * Handles the bottom-bar buttons, each switching screens by broadcasting EventDispatcher events
 * instead of calling the windows directly. The friend-request button starts hidden and appears
 * only when a roster update brings at least one user.
 */
using System.Collections.Generic;
using UnityEngine;
using Caltevex;

public class UIBottomPanel : MonoBehaviour {
	public UIButton buttonFriendRequest;
	public UIButton buttonFriendConfirm;

	List<DC_User> listNewUsers;
	List<DC_User> listConfirmUsers;
	//======================================================================================
	void Awake()
	{
		// Without an assigned button there is nothing to hide, and the return avoids a null
		// reference.
		if(buttonFriendRequest == null)
			return;
		buttonFriendRequest.gameObject.SetActive(false);
	}
	//======================================================================================
	void RosterListAddUser(object[] args)
	{
		List<DC_User> listUsers = (List<DC_User>)args[0];
		// The first argument must be a List of DC_User; an empty list hides the button again.
		buttonFriendRequest.gameObject.SetActive(listUsers.Count > 0);
	}
	//======================================================================================
	public void MainCube()
	{
		MainController.Show_MainCube();
	}
	//======================================================================================
	public void MainFace()
	{
		// Every other layer is hidden before the face page and dialog are shown, so the screens
		// left open do not matter.
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.FaceShow);
		EventDispatcher.SendEvent(EventName.ButtonBackHide);
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Face", 0.5f);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Dialog", 0.5f);
		Debug.LogError("Show FAce");
	}
	//======================================================================================
	public void RosterPage()
	{
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Roster", 0.5f);
   	}
}
