/*
 * Presents one friend group on a cube item. SetData shows its member count, icon and name, and
 * Select records the group as selected and raises CubeItemSelect with it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Caltevex;

public class CubeItemGroup : MonoBehaviour {
	public DC_Group data;
	UIButton button;

	void Awake () {
		button = GetComponentInChildren<UIWindow>().GetComponentInChildren<UIButton>();
	}
	
	void Update () {
		
	}

	public void SetData(DC_Group data, CubeItem item) {
		this.data = data;
		List<DC_User> list = UserData.GetFriendsByGroup (data.id);
		button.text = list.Count.ToString();
		// The icon is looked up by group id under a fixed Resources path.
		button.icon = Resources.Load<Sprite>("New UI/Icons/Icon Group "+data.id);
		button.SetText(data.group, false, 1);
	}

	/// <summary>
	/// При нажатии пункт меню.
	/// </summary>
	public void Select() {
		MainModel.instance.selected_user_group_id = data.id;
		EventDispatcher.SendEvent(EventName.CubeItemSelect, data, GetComponent<CubeItem>());
	}
}
