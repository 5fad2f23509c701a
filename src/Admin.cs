/*
 * Holds the admin rule list in static fields and keeps it in step with the server over the event
 * bus. A rules request does one of two things: it clears the list and asks the admin agent for
 * every rule, or it asks for a single id. JobResult turns getRules and setRules replies into
 * items. SetItemData merges those items by id, then each row is told to refresh and the page
 * receives the whole list. Saving gathers the rows marked changed, flags them as working and sends
 * them in one setRules request.
 */
using UnityEngine;
using Caltevex;
using System.Collections.Generic;

public class Admin : MonoBehaviour {


	/// <summary>
	/// The rules page receives this same instance and appends new items to its response list, so
	/// both sides edit one list.
	/// </summary>
	public static DC_AdminData adminData;
	public static DC_AdminDataSave adminDataSave;

	void Awake(){
	
		adminData = new DC_AdminData ();
		adminData.response = new List<DC_AdminDataItem> ();

		EventDispatcher.Add (EventName.RequestGetRules, RequestGetRules);
        EventDispatcher.Add(EventName.ReceiveGetRules, ReceiveGetRules);
		EventDispatcher.Add (EventName.AdminPanelSaveData, AdminPanelSaveData);

		EventDispatcher.Add(EventName.JobResult, JobResult);

	}

	/// <summary>
	/// Linear search by id; returns null when no item has that id.
	/// </summary>
	public static DC_AdminDataItem GetItem(int id){

		foreach (DC_AdminDataItem item in adminData.response) {

			if(item.id == id)
				return item;
		
		}

		return null;

	}

	/// <summary>
	/// Merges by id. An existing item takes the new values through its SetData and stays the same
	/// object, so any row bound to it sees the change. An unknown id is copied into a new item that
	/// is appended.
	/// </summary>
	public static DC_AdminDataItem SetItemData(DC_AdminDataItem data){

		foreach (DC_AdminDataItem item in adminData.response)
		{
			
			if (item.id == data.id)
			{
				
				item.SetData(data);
				
				return item;
				
			}
			
		}
		
		DC_AdminDataItem itemNew = new DC_AdminDataItem();
		itemNew.SetData(data);
		
		adminData.response.Add(itemNew);
		
		return itemNew;

	}

    void RequestGetRules(object[] args)
    {

        string data = "{}";
        // With an id argument only that rule is requested and the list is kept. Without one the
        // list is replaced first, so the reply rebuilds it from scratch.
        if (args.Length > 0)
        {
            data = "{\"id\":" + (int)args[0] + "}";
        }
        else
        {
            adminData = new DC_AdminData();
            adminData.response = new List<DC_AdminDataItem>();

        }

        EventDispatcher.SendEvent(EventName.Request, Agent.ADMIN_CORE, Method.GET_RULES, data);

    }

	void JobResult(object[] args){

		DC_Job job = (DC_Job)args [0];
		
		if(job.method.agentName != Agent.ADMIN_CORE) return;

		
		string strJson = Lib.DecodeJsonString(job.result);
		
		try {
			
			if(job.method.name == Method.GET_RULES){
				
				// Local variable, separate from the static field; ReceiveGetRules merges its items
				// into the static list.
				DC_AdminData adminData = DataClass.ToObject<DC_AdminData> (strJson);
				
				EventDispatcher.SendEvent(EventName.ReceiveGetRules, adminData);
				
			}else
				
				if(job.method.name == Method.SET_RULES){
				
				// For setRules the rules are read back from the request's own first argument, the
				// JSON built by AdminPanelSaveData, not from the job result.
				strJson = Lib.DecodeJsonString(job.method.args[0].value);
				
				DC_AdminDataSave receiveAdminData = DataClass.ToObject<DC_AdminDataSave> (strJson);
				
				ReceiveGetRulesClient(receiveAdminData);
				
			}

		} catch(System.Exception ex) {
			// A reply that fails to parse shows a server data error and closes the admin panel.
			DebugLog.Write(DebugLogType.Error, "JOB fail: "+ex.Message);			
			EventDispatcher.SendEvent(EventName.LoadingErrorShow, "Ошибка серверных данных");			

			EventDispatcher.SendEvent(EventName.AdminPanelHide);
		}

	}
	
	void ReceiveGetRules(object[] args)
	{

        DC_AdminData adminData = (DC_AdminData)args[0];

        foreach (DC_AdminDataItem item in adminData.response)
        {

            DC_AdminDataItem itemData = SetItemData(item);

			// Clearing working hides the row's fader now that the server has answered.
			itemData.working = false;

            EventDispatcher.SendEvent(EventName.ReceiveAdminDataItem, itemData);


        }

        // Sends the merged static list rather than the reply, so the page always pages over every
        // known rule.
        EventDispatcher.SendEvent(EventName.ReceiveAdminData, Admin.adminData);

		EventDispatcher.SendEvent(EventName.SoundPlay, "Receive");

    }

	void ReceiveGetRulesClient(DC_AdminDataSave receiveAdminData)
	{
		
		foreach (DC_AdminDataItem item in receiveAdminData.rules)
		{
			
			DC_AdminDataItem itemData = SetItemData(item);
			
			itemData.working = false;
			
			EventDispatcher.SendEvent(EventName.ReceiveAdminDataItem, itemData);
			
			
		}
		
		EventDispatcher.SendEvent(EventName.ReceiveAdminData, adminData);

		EventDispatcher.SendEvent(EventName.SoundPlay, "Receive");

	}


	void AdminPanelSaveData(){
		
		adminDataSave = new DC_AdminDataSave ();
		adminDataSave.rules = new List<DC_AdminDataItem> ();

		foreach (DC_AdminDataItem item in adminData.response) {

			// Only items edited through UIAdminListItem.Changed are sent.
			if(!item.changed) continue;
			
			item.working = true;

			// The clone is what gets serialized; the list keeps the original with working set.
			DC_AdminDataItem sendItem = item.Clone();

			adminDataSave.rules.Add(sendItem);

		}

		// When nothing has changed, no request is sent.
		if (adminDataSave.rules.Count == 0) return;


		string data = DataClass.ToJson (adminDataSave);
		
		EventDispatcher.SendEvent(EventName.Request, Agent.ADMIN_CORE, Method.SET_RULES, data);
	
	}
}
