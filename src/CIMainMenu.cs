using System.Collections;
using UnityEngine;
using Caltevex;

/// <summary>
/// The cube face "Cube MainMenu". Its CubeItemMenu items send Select with their button; the
/// button's value names the screen to open.
/// </summary>
public class CIMainMenu : MonoBehaviour {
	void Awake() {
		CubeInterface.setOffset = true;
	}

	void Select(object[] args) {
		UIButton b = (UIButton)args[0];
		switch(b.value) {
			case "Friends":
				CIGroups.mode = CIGroupsMode.Find;
				MainController.Show_CubeGroups();
				break;
			case "Messages":
				MainController.Show_FriendMessages();
				break;
			case "Statistic":
				MainController.stat_controller.ShowStatisticList();
				break;
			case "Targets":
				StartCoroutine(ShowAfterHide(MainController.ShowTargetsList));
				break;
			case "Setup":
				StartCoroutine(ShowAfterHide(MainController.Show_Setup));
				break;
			case "Cabinet":
				StartCoroutine(ShowAfterHide(MainController.Show_Cabinet));
				break;
			case "Admin":
				StartCoroutine(ShowAfterHide(() => EventDispatcher.SendEvent(EventName.WindowShow, "Page_AdminRules", 0.5f)));
				break;
			case "Log":
				EventDispatcher.SendEvent(EventName.LogWindowShow);
				break;
			case "Back":
				EventDispatcher.SendEvent(EventName.ButtonBackSelect);
				break;
		}
	}

	// The item's Select hides the 2D windows after this handler returns, so its page opens a frame later.
	IEnumerator ShowAfterHide(System.Action show) {
		yield return null;
		show();
	}
}
