/*
 * Places friend candidates from the static data on cube slots and shows a description for the one
 * being aimed at. Each candidate gets the direct or the mirror prefab, chosen by its side. Awake
 * turns on item offset, registers the CubeItemAim handler and then calls Init, so data must be set
 * before this component wakes. A first tap on a CubeItemFriend raises CubeItemAim, which is
 * handled here. A second tap reaches Select through SendMessage, and Select also receives the
 * buttons of CubeItemMenu items.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections.Generic;
using Caltevex;

public class CISixFriends : MonoBehaviour {
	/// <summary>
	/// Init reads allFriends directly, so this must be assigned before Awake runs.
	/// </summary>
	public static DC_SearchForFriends data;
	public CubeItem prefItemDirect;
	public CubeItem prefItemMirror;
	public CubeItem prefExit;
	Cube cube;
	/// <summary>
	/// Maps friend index to slot id, so friend i goes to slot i+1; friends past the 22nd are
	/// skipped.
	/// </summary>
	int[] points = {1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22};

	void Awake() {
		CubeInterface.setOffset = true;
		cube = FindObjectOfType<Cube> ();

		CIGroups.mode = CIGroupsMode.Six;
		EventDispatcher.SendEvent(EventName.PageDescHide);
		EventDispatcher.Add(EventName.CubeItemAim, CubeItemAim);
		Init();
	}

	void Init() {
		// With no candidates, a modal message is shown and no items are created.
		if(data.allFriends.Count == 0) {
			EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Не найдено ни одного кандидата");
			return;
		}

		for(int i = 0; i < data.allFriends.Count; i++) {
			if(i >= points.Length) continue;
			CubeItem item = null;
			if(data.allFriends[i].side == 1) {
				item = Lib.AddObject<CubeItem>(prefItemDirect, this.transform, true);
			} else {
				item = Lib.AddObject<CubeItem>(prefItemMirror, this.transform, true);
			}

			item.linkID = points[i];
			item.linkMesh = cube.cubeModel.GetModelMesh(points[i]);
			item.Show();
			CubeItemFriend cifriend = item.GetComponent<CubeItemFriend>();
			cifriend.SetData(data.allFriends[i]);
		}
	}
	void CubeItemAim(object[] args) {
		CubeItem curCubeItem = (CubeItem)args[0];
		CubeItemFriend cuif = curCubeItem.GetComponent<CubeItemFriend>();
		if(cuif == null) return;
		int side = cuif.GetData().side;
		string[] info = {};
		// Side 1 selects the green description setting, and any other side selects the red one.
		if(side == 1) {
			info = UserData.GetSetting("desc_friend_green").value.Split(';');

		} else {
			info = UserData.GetSetting("desc_friend_red").value.Split(';');
		}
		// The setting value must hold at least two ';'-separated parts, and the first two are
		// passed to the description page.
		EventDispatcher.SendEvent(EventName.PageDescShow, info[0], info[1]);

	}

	void Select(object[] args) {
		// Arguments arrive either as a UIButton from a menu item or as DC_UserData from a friend
		// item. For friend data the cast throws, and the empty catch lets control fall through to
		// the friend path. Every button returns here, but only "Back" navigates to the groups
		// view.
		try {
		UIButton b = (UIButton)args[0];
		if(b.value == "Back") {
			EventDispatcher.SendEvent(EventName.PageDescHide);
			EventDispatcher.SendEvent(EventName.Page3DTitleHide);
			EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Группа друзей");
			EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
			EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube Users", 0.5f);
			EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Groups", 0.5f);
		}
			return;
		}
		catch(Exception) {}
		DC_UserData userData = (DC_UserData)args[0];
		DC_User dc_user = UserData.GetFriendByName(userData.username);
		// The friend info page is given a fresh one-user list before it is shown.
		UIPage_FriendInfo.listUsers = new List<DC_User>();
		UIPage_FriendInfo.listUsers.Add(dc_user);
		MainController.Show_Cube();
		MainController.Show_FriendInfo();

	}

	public void MainMenu() {
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.5f);

	}

}
