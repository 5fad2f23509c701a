/*
 * Shows the selected user's target roots on cube slots and switches their labels between word view
 * and root view. CreateWordInfo creates the items once, either at wake-up if a target is already
 * selected or when OnTargetsLoad fires. The SetTargetsWordsMode and SetTargetsRootsMode events
 * then relabel the same items through UpdateWordInfo. UpdateWordInfo depends on the items list and
 * the root order that CreateWordInfo built.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Caltevex;

public class CITargets : MonoBehaviour {
	Dictionary<string, CubeItemFriendStatistic> listMainRoots;
	public CubeItem prefItem;
	public GameObject prefItemMesh;
	public CubeRay prefRay;
	Cube cube;
	List<CubeItemFriendStatistic> items;

	void Awake() {
		CubeInterface.setOffset = false;
		
		cube = FindObjectOfType<Cube> ();
		listMainRoots = new Dictionary<string, CubeItemFriendStatistic>();
		Lib.RemoveObjects(transform);
		EventDispatcher.Add(EventName.SetTargetsWordsMode, ShowWords);
		EventDispatcher.Add(EventName.SetTargetsRootsMode, ShowRoots);

		// If the target isn't loaded yet, building waits for the load event.
		if (MainModel.instance.current_selected_user_target != null) {
			OnChangedRootInfo ();
		} else {
			EventDispatcher.Add(EventName.OnTargetsLoad, OnChangedRootInfo);
		}
	}

	/// <summary>
	/// Both mode handlers need a selected target and items already created.
	/// </summary>
	void ShowWords() {
		UpdateWordInfo(MainModel.instance.current_selected_user_target.roots, true);
	}
	
	void ShowRoots() {
		UpdateWordInfo(MainModel.instance.current_selected_user_target.roots, false);
	}

	void OnChangedRootInfo() {
		if (MainModel.instance.current_selected_user_target != null) {
			CreateWordInfo (MainModel.instance.current_selected_user_target.roots);
			
			EventDispatcher.SendEvent (EventName.LoadingHide);
			EventDispatcher.SendEvent (EventName.UpdateCubeItems);
		}
	}

	public void CreateWordInfo (List<DC_UserTargetRoot> roots) {
		// Deduplicates by root string, so only the first occurrence gets an item. Example: roots
		// a, b, a, c produce slots 1, 2, 3 for a, b, c.
		Dictionary<string, bool> checker = new Dictionary<string, bool> ();
		int count = 1;
		
		items = new List<CubeItemFriendStatistic> ();
		
		for (int i = 0; i < roots.Count; i++) {
			if (checker.ContainsKey (roots [i].root)) {
				continue;
			}

			checker.Add (roots [i].root, true);
			
			CubeItem item = Lib.AddObject<CubeItem> (prefItem, transform, true);
			
			// Slots are consecutive from 1, no matter how many duplicates were skipped.
			item.linkID = count;
			item.linkMesh = cube.cubeModel.GetModelMesh (count, false);
			
			item.Show ();
			CubeItemFriendStatistic itemStat = item.GetComponent<CubeItemFriendStatistic> ();
			// New items start in word view.
			itemStat.SetInfo (roots [i], true);

			items.Add (itemStat);

			count++;
		}
	}

	public void UpdateWordInfo(List<DC_UserTargetRoot> roots, bool is_words) {
		// Repeats the first-occurrence order of CreateWordInfo and maps each distinct root back to
		// its item by checker.Count - 1. The roots list must therefore match the one the items
		// were built from.
		Dictionary<string, bool> checker = new Dictionary<string, bool> ();
		int count = 0;
		if (is_words) {
			for (int i = 0; i < roots.Count; i++) {
				if (checker.ContainsKey (roots [i].root)) {
					continue;
				}

				// The root is recorded before the empty-info check, so a skipped root still
				// advances the index and later roots keep their own items.
				checker.Add (roots [i].root, true);

				// In word view, a root without info keeps its current label.
				if (roots [i] == null || roots [i].rootInfo == null || roots [i].rootInfo.Count == 0) {
					continue;
				}
				
				CubeItemFriendStatistic itemStat = items [checker.Count - 1];

				itemStat.SetInfo (roots [i], is_words);
				items.Add (itemStat);
				
				count++;
			}
		} else {
			for (int i = 0; i < roots.Count; i++) {
				if (checker.ContainsKey (roots [i].root)) {
					continue;
				}

				checker.Add (roots [i].root, true);
				
				CubeItemFriendStatistic itemStat = items [checker.Count - 1];
				
				itemStat.SetInfo (roots [i], is_words);
				items.Add (itemStat);
				
				count++;
			}
		}
	}
	
	/// <summary>
	/// Returns a 1-based position in the root sequence; a missing root gives 0.
	/// </summary>
	int GetIDByRoot(string root) {
		string roots =  "абгдеузхтйКлмнсНпцкршТ";
		return roots.IndexOf(root)+1;
	}

	/// <summary>
	/// Maps a 1-based id to one of 22 comma-separated entries.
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
