/*
 * Keeps the interface items under this object attached to cube meshes and fades them by camera
 * distance. Items are gathered when shown at Start and when UpdateCubeItems or CubeItemAdd events
 * arrive, and released on CubeInterfaceHide. Each gathering resolves linkMesh from the item's
 * linkID through the cube model. Every LateUpdate rescales the shown items and sets their alpha
 * and click blocking from where their distance falls in the range measured on the previous frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Интерфейс куба.
/// </summary>
public class CubeInterface : MonoBehaviour {
	/// <summary>
	/// Куб.
	/// </summary>
	CubeModel cubeModel;

	/// <summary>
	/// Предметы интерфейса.
	/// </summary>
	List<CubeItem> items;

	/// <summary>
	/// Камера.
	/// </summary>
	Camera cam;

	/// <summary>
	/// Середина куба.
	/// </summary>
	Transform cubeCenter;

	/// <summary>
	/// Дистанция куба.
	/// </summary>
	public float dist = 75;

	/// <summary>
	/// The minimum distance.
	/// </summary>
	float minDistance = 30;

	/// <summary>
	/// The max distance.
	/// </summary>
	float maxDistance = 70;

	/// <summary>
	/// Static and shared by all screens: the Awake of each CI screen sets it, and it is read
	/// whenever items are gathered to give each item an offset of 3.
	/// </summary>
	public static bool setOffset;
	public static CubeItem curCubeItem;

	void Awake() {
		items = new List<CubeItem>();
		cam = FindObjectOfType<Cube>().camCube;
		cubeModel = FindObjectOfType<Cube>().cubeModel.GetComponent<CubeModel>();

		EventDispatcher.Add(EventName.CubeItemAdd, CubeItemAdd);
		EventDispatcher.Add(EventName.CubeItemUpdate, CubeItemUpdate);
		EventDispatcher.Add(EventName.CubeItemRemove, CubeItemRemove);
		EventDispatcher.Add(EventName.UpdateCubeItems, UpdateCubeItems);
		EventDispatcher.Add(EventName.CubeInterfaceHide, Hide);
	}

	void Start(){
		Show ();
	}

	/// <summary>
	/// Updates the cube items.
	/// </summary>
	void UpdateCubeItems() {
		// Only active children that carry a CubeItem are gathered, and the Contains check keeps
		// each item once.
		foreach (Transform t in transform) {
			CubeItem item = t.GetComponent<CubeItem> ();
			if (item == null || !item.gameObject.activeSelf) continue;
			
			item.linkMesh = cubeModel.GetModelMesh (item.linkID, false);
			
			if (setOffset) {
				item.offset = 3f;
			}
			
			item.Show ();
			if (!items.Contains (item)) items.Add (item);
		}
	}
	
	/// <summary>
	/// Показать интерфейс.
	/// </summary>
	public void Show() {
		// The mesh of slot 11 is kept as the cube centre.
		EventDispatcher.SendEvent(EventName.CubeSetCentr);
		cubeCenter = cubeModel.GetModelMesh (11, false);

		foreach(Transform t in transform) {
			CubeItem item = t.GetComponent<CubeItem>();
			if(item == null || !item.gameObject.activeSelf) continue;
			
			// Unlike the event paths, this call omits the false argument.
			item.linkMesh = cubeModel.GetModelMesh(item.linkID);
			
			if(setOffset) {
				item.offset = 3;
			}
			
			item.Show();
			if(!items.Contains(item)) items.Add(item);
		}
	}

	/// <summary>
	/// Обавление предметов интерфейса.
	/// </summary>
	void CubeItemAdd(object[] args) {
		CubeItem item = (CubeItem)args[0];
		item.linkMesh = cubeModel.GetModelMesh(item.linkID, false);
		
		item.Show();
		// The item is added without the duplicate check that Show uses.
		items.Add(item);
	}
	
	/// <summary>
	/// Обновление предметов интерфейса.
	/// </summary>
	void CubeItemUpdate(object[] args) {
		CubeItem item = (CubeItem)args[0];
	}

	/// <summary>
	/// Удаление предметов интерфейса.
	/// </summary>
	void CubeItemRemove(object[] args) {
		CubeItem item = (CubeItem)args[0];
	}

	/// <summary>
	/// Скрываем интерфейс.
	/// </summary>
	public void Hide () {
		foreach(Transform t in transform) {
			CubeItem item = t.GetComponent<CubeItem>();
			if(item == null || !item.gameObject.activeSelf) continue;

			item.Hide();
		}
		
		// Hidden items stay as children; clearing the list stops LateUpdate from fading them.
		items.Clear();
	}
	
	/// <summary>
	/// При нажатии предмет куба.
	/// </summary>
	public void OnDown() {
		CameraManager.cubeItemOver = true;
	}

	/// <summary>
	/// Обновление состояния предметов.
	/// </summary>
	void LateUpdate() {
		// The start values lie outside any real distance, so the first measured item sets both
		// bounds.
		float curMinDistance = 10000;
		float curMaxDistance = -1000;
		foreach(CubeItem item in items) {
			if(!item.showed) continue;
			
			// Shown items at a positive distance are scaled to 0.7 every frame.
			if(item.camDistance > 0) {
				float s = 0.7f;
				item.transform.localScale = new Vector3(s, s, s);
			}

			if(item.cg == null) continue;
			float alpha = 0;
			// A single item is always fully opaque.
			if(items.Count < 2) {
				alpha = 1;
			} else {
				// Alpha measures how far the item sits from the far bound, relative to the range,
				// and is clamped to 0.1..1. Example with range 30..70: distance 50 gives 20/40 =
				// 0.5, and distance 68 gives 0.05, which is raised to 0.1.
				alpha = maxDistance - item.camDistance;
				if(alpha < 0) alpha = 0;
				alpha /=maxDistance - minDistance;
				if(alpha > 1) alpha = 1;
				if(alpha < 0.1f) alpha = 0.1f;
			}

			item.cg.alpha = alpha;
			// Items at alpha 0.2 or less ignore clicks, so only nearer items can be clicked.
			item.cg.blocksRaycasts = alpha > 0.2f;
			if(curMinDistance > item.camDistance) curMinDistance = item.camDistance;
			if(curMaxDistance < item.camDistance) curMaxDistance = item.camDistance;
		}

		// The range used on the next frame is the one measured now, and it covers only shown items
		// that have a CanvasGroup.
		minDistance = curMinDistance;
		maxDistance = curMaxDistance;
	}
}
