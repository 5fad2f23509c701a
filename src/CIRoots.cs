using UnityEngine;
using System.Collections.Generic;
using Caltevex;

/// <summary>
/// The cube face "Cube Roots" of the 3D statistic page. It shows the 22 one-letter roots, each on
/// its own mesh; tapping them builds the current root (Statistic). The roots of the getRoots3D
/// answer (CubeItemAdd with a DC_Root3DItem) are added near the mesh of their first letter, the
/// longer the root the further out, until the next root is chosen or the page closes.
/// </summary>
public class CIRoots : MonoBehaviour {
	public CubeItem prefItem;
	Cube cube;
	List<CubeItem> added;

	const string ROOTS = "абгдеузхтйКлмнсНпцкршТ";

	void Awake() {
		CubeInterface.setOffset = false;
		cube = FindObjectOfType<Cube> ();
		added = new List<CubeItem>();

		for(int id = 1; id <= ROOTS.Length; id++) {
			DC_Root3DItem data = new DC_Root3DItem();
			data.id = id;
			data.root = ROOTS.Substring(id - 1, 1);
			AddItem(data, id, 0);
		}

		EventDispatcher.Add(EventName.CubeItemAdd, CubeItemAdd);
		EventDispatcher.Add(EventName.CubeRootChanged, Clear);
		EventDispatcher.Add(EventName.CubeItemsClear, Clear);
	}

	void CubeItemAdd(object[] args) {
		DC_Root3DItem data = (DC_Root3DItem)args[0];
		int id = ROOTS.IndexOf(data.root.Substring(0, 1)) + 1;
		added.Add(AddItem(data, id, 3 * data.root.Length));
	}

	CubeItem AddItem(DC_Root3DItem data, int id, float offset) {
		CubeItem item = Lib.AddObject<CubeItem>(prefItem, transform, true);
		item.linkID = id;
		item.linkMesh = cube.cubeModel.GetModelMesh(item.linkID, false);
		item.offset = offset;
		item.Show();
		item.GetComponent<CubeItemRoot>().SetData(data);
		return item;
	}

	void Clear() {
		foreach(CubeItem item in added) {
			item.showed = false;
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
		added.Clear();
	}
}
