/*
 * Shows the shared rule list through a fixed pool of countRows row widgets and a strip of page
 * buttons. Opening the window requests all rules, and each reply rebuilds the page buttons and
 * refills the current page. Adding or copying appends an item with a fresh negative id to the same
 * list and moves to the last page. Saving broadcasts the event that Admin handles.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;

public class UIPage_AdminRules : MonoBehaviour {
	
	Caltevex.UIWindow window;
    		
	public UIAdminListItem listItem;
	public Transform rootItems;
	public UIPageButtonsList pageButtonsList;
	List<UIAdminListItem> items;
	
	public DC_AdminData data;

	UIAdminListItem itemSelected;
	/// <summary>
	/// Id of the selected row's item; rows showing this id get their button image disabled.
	/// </summary>
	int selectItemID = -2;

	int curPage = 1;
	public int countRows = 12;
	
	/// <summary>
	/// Counts down from 0. Every pooled row and every added item takes the next negative id, so
	/// items added here never share an id.
	/// </summary>
	int lastID = 0;


	bool dataLoaded = false;
	
	void Awake () {
		
		window = GetComponentInChildren<UIWindow> ();
		window.callShowEnd = GetData;
		// Once hidden, the page destroys itself.
		window.callHideEnd = Remove;
		
		listItem.gameObject.SetActive (false);

		pageButtonsList.pageSelect = PageSelect;

		items = new List<UIAdminListItem> ();

		// One widget per visible row, reused for every page; with countRows 12 they start bound to
		// ids -1 to -12.
		for (int i = 0; i < countRows; i++) {
			
			UIAdminListItem item = Lib.AddObject<UIAdminListItem>(listItem, rootItems, true);
			item.SetData(--lastID);

			items.Add(item);
			
		}

		EventDispatcher.Add(EventName.AdminPanelShow, Show);
		EventDispatcher.Add(EventName.AdminPanelHide, Hide);

		EventDispatcher.Add(EventName.AdminPanelListItemSelect, AdminPanelListItemSelect);
		
		EventDispatcher.Add(EventName.ReceiveAdminData, ReceiveAdminData);

		EventDispatcher.SendEvent (EventName.SplitterSetIndex, 1);

        EventDispatcher.SendEvent(EventName.SplitterOn);

	}
	
	void Show(object[] args)
    {

		gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.zero;


		window.IsOpen(true, args);
		
	}
	
	void Hide(object[] args){
		
		window.IsOpen (false, args);
		
	}
	
	void Remove(){
        Destroy(gameObject);
	}


	public void MainMenu()
	{

		EventDispatcher.SendEvent(EventName.AdminPanelHide);

		//отправляем куб в главное меню (старое)
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.5f);
		
		EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
		
	}

	void GetData(){

		if (dataLoaded)
			return;

		EventDispatcher.SendEvent (EventName.LoadingShow);
		EventDispatcher.SendEvent(EventName.RequestGetRules);		

	}

	void ReceiveAdminData(object[] args){

		// This is Admin's static list, so items added below land in Admin's data too.
		data = (DC_AdminData)args [0];

		// Pages needed, rounded up. With 25 items and 12 rows this gives 24/12+1 = 3; an empty
		// list gives 1.
		pageButtonsList.Init( (data.response.Count - 1) / countRows + 1 );

		PageSelect (curPage);

		EventDispatcher.SendEvent (EventName.LoadingHide);

	}

	public void AddNewItem(){

		DC_AdminDataItem newItem = new DC_AdminDataItem ();
		// A new item starts blank and is shown as "*" until saved.
		newItem.id = --lastID;

		data.response.Add (newItem);

		int countAllPage = (data.response.Count - 1) / countRows + 1;
		pageButtonsList.Init (countAllPage);

		pageButtonsList.SetButtonPage (countAllPage);

	}

	public void CopyItem(){

		if (itemSelected == null)
			return;

		DC_AdminDataItem newItem = itemSelected.data.Clone();
		newItem.id = --lastID;
		
		data.response.Add (newItem);
		
		int countAllPage = (data.response.Count - 1) / countRows + 1;
		pageButtonsList.Init (countAllPage);
		
		pageButtonsList.SetButtonPage (countAllPage);

	}

	public void Save(){

		EventDispatcher.SendEvent (EventName.AdminPanelSaveData);
	
	}


	void AdminPanelListItemSelect(object[] args){
	
		itemSelected = (UIAdminListItem)args [0];
		selectItemID = itemSelected.data.id;

		foreach (UIAdminListItem item in items) {
		
			item.ButtonSet(item.data.id != selectItemID);

		}
	
	}

    void PageSelect(int value)
    {

		curPage = value;
		
		// Rows come from an inclusive range, from..to, clamped to the last index. For page 3 of 25
		// items, from is 24 and to is 36, clamped to 24, so one row shows and eleven hide.
		int from = (curPage - 1) * countRows;
		int to = from + countRows;
		
		if (to >= data.response.Count)
			to = data.response.Count-1;
		
		for (int i = 0; i < countRows; i++) {
		
			if (from <= to){
				
				items[i].SetData(data.response[from]);
				items[i].gameObject.SetActive (true);

				items[i].ButtonSet(data.response[from].id != selectItemID);


			}else
			
			items[i].gameObject.SetActive (false);
			
			
			from++;
		}

    }


}
