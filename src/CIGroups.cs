using UnityEngine;
using System.Collections.Generic;
using Caltevex;

/// <summary>
/// The cube face "Cube Groups": the friend groups on the roots of the cube. Group id n sits on
/// the mesh of the n-th root of "абгдеузхтйКлмнсНпцкршТ". The 12 roots on the cube's edges and
/// the 7 on its vertices (Cube.GetModelName) are shown by the UIPage_3D_BottomMenu.p12 and p7
/// switches; the three axis roots а, м, ш hold no group. Selecting a group shows its users.
/// </summary>
public class CIGroups : MonoBehaviour {
	public static CIGroupsMode mode;
	public CubeItem prefItem;
	Cube cube;
	Dictionary<CubeItem, char> items;

	const string ROOTS = "абгдеузхтйКлмнсНпцкршТ";
	const string ROOTS_EDGES = "езхтйлунсНцк";
	const string ROOTS_VERTICES = "бгдпрКТ";

	void Awake() {
		CubeInterface.setOffset = true;
		cube = FindObjectOfType<Cube> ();
		items = new Dictionary<CubeItem, char>();

		for(int id = 1; id <= ROOTS.Length; id++) {
			if(!UserData.groups.ContainsKey(id)) continue;
			CubeItem item = Lib.AddObject<CubeItem>(prefItem, transform, true);
			item.linkID = id;
			item.linkMesh = cube.cubeModel.GetModelMesh(item.linkID, false);
			item.Show();
			item.GetComponent<CubeItemGroup>().SetData(UserData.groups[id], item);
			items.Add(item, ROOTS[id - 1]);
		}
		SwitchsChanged();

		EventDispatcher.Add(EventName.StupidSwitchsChanged, SwitchsChanged);
		EventDispatcher.Add(EventName.CubeItemSelect, CubeItemSelect);
	}

	void SwitchsChanged() {
		foreach(KeyValuePair<CubeItem, char> pair in items) {
			bool visible = (UIPage_3D_BottomMenu.p12 && ROOTS_EDGES.IndexOf(pair.Value) != -1) ||
				(UIPage_3D_BottomMenu.p7 && ROOTS_VERTICES.IndexOf(pair.Value) != -1);
			pair.Key.gameObject.SetActive(visible);
			if(visible) pair.Key.Show();
		}
	}

	void CubeItemSelect(object[] args) {
		DC_Group group = (DC_Group)args[0];
		UserData.selectedGroup = group;
		mode = CIGroupsMode.View;
		MainController.Show_CubeUsers();
	}
}
