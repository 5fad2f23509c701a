/*
 * One editable row of the rules table, bound by reference to a rule item, so edits write straight
 * into the shared list. SetData copies an item into the widgets and locks the row. While the row
 * is unlocked, Changed copies the widgets back and marks the item changed. Item broadcasts
 * carrying the same id refill the row, and the save broadcast shows the fader for items being
 * sent.
 */
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

public class UIAdminListItem : MonoBehaviour {

	public Image button;

	public Text labelID;
	public InputField labelName;
	public InputField labelNodes;
	public Toggle toggleCycle;
	public Toggle toggleArrows;
	public Toggle toggleMix;
	public Toggle toggleCharL;
	public Toggle toggleCharP;
	public Toggle toggleCharOB;
	public Toggle toggleCharK;
	public Toggle toggleProc;
	public Toggle toggleRoot1;
	public Toggle toggleRoot2;
	public Toggle toggleRoot3;
	public Toggle toggleRoot4;
	public InputField labelVariant;
	public InputField labelText;
	public Toggle toggleLock;
	public GameObject faderLock;
	public GameObject fader;

	public DC_AdminDataItem data;

	void Awake(){

		EventDispatcher.Add(EventName.ReceiveAdminDataItem, ReceiveAdminDataItem);
		EventDispatcher.Add(EventName.AdminPanelSaveData, AdminPanelSaveData);
		
	}

	/// <summary>
	/// Builds a blank item that carries only the given id; the rules page gives its placeholder
	/// rows negative ids.
	/// </summary>
	public void SetData(int value){
		
		this.data = new DC_AdminDataItem ();
		data.id = value;
		
		SetData (this.data);
		
	}

	public void SetData(DC_AdminDataItem data){
	
		this.data = data;

		// Every refill relocks the row, and Changed returns while the lock is on, so values
		// written into the widgets here are not copied back.
		toggleLock.isOn = true;

		// Ids below zero belong to items not yet numbered by the server and show as "*". For
		// example, -13 shows "*" and 5 shows "5".
		if(data.id >= 0) labelID.text = data.id.ToString();
			else labelID.text = "*";		

		labelName.text = data.name;
		labelNodes.text = data.in_node;
		toggleCycle.isOn = data.in_round_direction;
		toggleArrows.isOn = data.in_forward_and_back_direction;
		toggleMix.isOn = data.in_any_direction;
		
		toggleRoot1.isOn = data.out_root1;
		toggleRoot2.isOn = data.out_root2;
		toggleRoot3.isOn = data.out_root3;
		toggleRoot4.isOn = data.out_root4;

		toggleCharL.isOn = data.leader_statistic;
		toggleCharP.isOn = data.last_statistic;
		toggleCharOB.isOn = data.backward_statistic;
		toggleCharK.isOn = data.calculator_statistic;
		
		toggleProc.isOn = data.enable;
		
		labelVariant.text = data.formula;
		labelText.text = data.info;

		LockSet ();

		fader.SetActive(data.working);
	
	}

	public void ButtonSet(bool value) {

		// The rules page passes false only for the selected id, so a disabled image marks the
		// selected row.
		button.enabled = value;
	}


	public void LockSet() {	

		faderLock.SetActive (toggleLock.isOn);
	
	}

	public void Click(){
		
		EventDispatcher.SendEvent(EventName.AdminPanelListItemSelect, this);
		
	}


	public void EditText() {

		if (toggleLock.isOn)
			return;

		EventDispatcher.SendEvent(EventName.EditTextWindowShow, string.Empty, 0f, labelText.text, new System.Action<string>(text => {
			labelText.text = text;
			Changed();
		}));

	}


	public void Changed() {

		if (toggleLock.isOn)
			return;

		data.name = labelName.text;
		data.in_node = labelNodes.text;
		data.in_round_direction = toggleCycle.isOn;
		data.in_forward_and_back_direction = toggleArrows.isOn;
		data.in_any_direction = toggleMix.isOn;

		data.out_root1 = toggleRoot1.isOn;
		data.out_root2 = toggleRoot2.isOn;
		data.out_root3 = toggleRoot3.isOn;
		data.out_root4 = toggleRoot4.isOn;
		
		data.leader_statistic = toggleCharL.isOn;
		data.last_statistic = toggleCharP.isOn;
		data.backward_statistic = toggleCharOB.isOn;
		data.calculator_statistic = toggleCharK.isOn;

		data.enable = toggleProc.isOn;

		data.formula = labelVariant.text;
		data.info = labelText.text;

		// Admin.AdminPanelSaveData includes an item in the next save only when this flag is set.
		data.changed = true;


	}

	void AdminPanelSaveData()
	{
	
		// Shows the fader when Admin has flagged this item as working for the save.
		fader.SetActive (data.working);

	}

	void ReceiveAdminDataItem(object[] args)
    {

        // Every row receives the broadcast; only the row bound to the same id refills.
        if (data.id != ((DC_AdminDataItem)args[0]).id) return;
		
        SetData((DC_AdminDataItem)args[0]);

    }

}
