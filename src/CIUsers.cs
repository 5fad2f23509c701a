/*
 * Lays out the selected group's friends on cube slots starting at slot 2, followed by up to two
 * free placeholder slots, and routes taps on them. A tap on a real friend opens the friend info
 * page with that user. A tap on a placeholder opens friend search, and Awake has already stored
 * the group id for it. Menu buttons reach Select through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Caltevex;

public class CIUsers : MonoBehaviour {
	public CubeItem prefItem;
	public CubeItem prefItemFree;
	public List<DC_User> users;
	DC_Group selectedGroup;
	Cube cube;

	void Awake() {
		CubeInterface.setOffset = true;
		selectedGroup = UserData.selectedGroup;
		cube = FindObjectOfType<Cube> ();

		List<DC_User> friendsGroup = UserData.GetFriendsByGroup (selectedGroup.id);
		// At most 20 slots (2..21) are filled, friends first and then placeholders. Example: 3
		// friends fill slots 2–4 and placeholders take 5 and 6; 19 friends leave one placeholder
		// at 21; 20 or more friends show only the first 20.
		for(int i = 0; i < friendsGroup.Count+2; i++) {
			if(i > 19) break;
			DC_User user = new DC_User();
			if(i < friendsGroup.Count) {
				CubeItem item = Lib.AddObject<CubeItem>(prefItem, transform, true);
				item.linkID = i+2;
				item.linkMesh = cube.cubeModel.GetModelMesh(item.linkID, false);
				item.Show();
				user = friendsGroup[i];

				CubeItemUser citem = item.GetComponent<CubeItemUser>();
				citem.SetData(user);
			} else {
				CubeItem item = Lib.AddObject<CubeItem>(prefItemFree, transform, true);
				item.linkID = i+2;
				item.linkMesh = cube.cubeModel.GetModelMesh(item.linkID, false);
				item.Show();
				// Placeholder users carry a blank name and the selected group.
				user.name = "                        ";
				user.group = selectedGroup;
				CubeItemUser citem = item.GetComponent<CubeItemUser>();
				citem.SetData(user);
			}
		}
		EventDispatcher.Add (EventName.CubeItemSelect, CubeItemSelect);
		EventDispatcher.Add (EventName.JobResult, JobResult);

		UIPage_FindFriends.groupID = selectedGroup.id.ToString();
	}

	void CubeItemSelect(object[] args) {
		DC_User user = (DC_User)args[0];
		CubeItemUser citem = (CubeItemUser)args[1];
		
		// A user with a non-empty id is a real friend, and anything else is treated as the plus
		// slot.
		if(user.id != string.Empty) {
			MainController.Show_Cube();
			MainController.Show_FriendInfo();
			// show info friend
			
			List<DC_User> users = new List<DC_User>();
			users.Add(user);
			// The info page receives its user list by event after it is shown.
			EventDispatcher.SendEvent(EventName.FriendInfoListUsers, users);
		} else {
			// CLICK PLUS ICON
			
			MainController.Show_FindFriend();
		}
		

	}

	public void MainMenu() {
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.5f);
	}

	void Select(object[] args) {
		UIButton b = (UIButton)args[0];
		if(b.value == "Back") {
			EventDispatcher.SendEvent(EventName.ButtonBackSelect);
		}
	}

	void JobResult(object[] args) {
		DC_Job job = (DC_Job)args[0];
	}
}
