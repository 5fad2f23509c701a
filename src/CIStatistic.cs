/*
 * Builds one cube item per root statistics row, at wake-up from the last cached result or later
 * when a SetupRootStatisticInfo event delivers a new list. It destroys itself when the cube
 * interface hides. Items are placed without offset. After building, it raises UpdateCubeItems, so
 * CubeInterface re-resolves each item's mesh from the linkID chosen here.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Caltevex;

public class CIStatistic : MonoBehaviour {
	Dictionary<string, CubeItemFriendStatistic> listMainRoots;
	public CubeItem prefItem;
	public GameObject prefItemMesh;
	public CubeRay prefRay;
	Cube cube;

	void Awake() {
		CubeInterface.setOffset = false;
		
		cube = FindObjectOfType<Cube> ();
		listMainRoots = new Dictionary<string, CubeItemFriendStatistic>();
		Lib.RemoveObjects(transform);
		EventDispatcher.Add(EventName.SetupRootStatisticInfo, OnChangedRootInfo);

		EventDispatcher.Add(EventName.CubeInterfaceHide, Hide);

		if (MainModel.instance.stat_model.last_info != null) {
			ShowStatisticData(MainModel.instance.stat_model.last_info);
		}
	}

	void Hide() {
		Destroy (this.gameObject);
	}

	void OnChangedRootInfo(object[] args) {
		List<DC_RootTableShortInfo> list = (List<DC_RootTableShortInfo>)args [0];
		ShowStatisticData (list);
	}

	void ShowStatisticData(List<DC_RootTableShortInfo> data) {
		int count = 1;
		foreach(DC_RootTableShortInfo info in data) {
			CubeItem item = Lib.AddObject<CubeItem> (prefItem, transform, true);
			// Slot choice: a non-zero id from the tips lookup wins, then a non-zero row position,
			// then the running 1-based count. Example: a third row with lookup 0 and position 0
			// gets slot 3.
			int id = MainModel.instance.tips.GetStatisticID (info.root_link_label);
			if (id == 0) {
				if (info.position != 0) {
					item.linkID = info.position;
				} else {
					item.linkID = count;
				}
			} else {
				item.linkID = id;
			}
			
			// The initial mesh comes from count, not from linkID; the UpdateCubeItems event sent
			// below relinks each item by linkID.
			item.linkMesh = cube.cubeModel.GetModelMesh(count, false);
			
			item.Show ();
			CubeItemFriendStatistic itemStat = item.GetComponent<CubeItemFriendStatistic> ();
			itemStat.SetInfo(info);
			count++;
		}

		EventDispatcher.SendEvent (EventName.LoadingHide);
		EventDispatcher.SendEvent (EventName.UpdateCubeItems);
	}
	
	/// <summary>
	/// Returns a 1-based position in the same 22-character sequence that GetRootByID uses; a root
	/// that isn't found gives 0.
	/// </summary>
	int GetIDByRoot(string root) {
		string roots =  "абгдеузхтйКлмнсНпцкршТ";
		return roots.IndexOf(root)+1;
	}

	/// <summary>
	/// id is 1-based over 22 comma-separated entries, so ids outside 1..22 fail on indexing.
	/// </summary>
	string GetGroupByID(int id) {
		string groups = "-,мудрец,бизнес,секс,собеседник,мыслитель,активность,красота,информатор,телохранитель,инвестиции,еда,-,опасность,творчество,профессионал,начальник,раздражители,юмор,семья,-,советник";
		string[] list = Lib.ParseStr (groups, ",");
		return list [id - 1];
	}

	string GetRootByID(int id) {
		string roots = "абгдеузхтйКлмнсНпцкршТ";
		return roots.Substring(id-1, 1);
	}
}
