/*
 * Builds a strip of numbered page buttons from a hidden template and keeps exactly one toggled on.
 * A page button's broadcast switches the toggles and passes the number to the owner's pageSelect
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;

public class UIPageButtonsList : MonoBehaviour {

	UIPageButton button;

	List<UIPageButton> buttons;

	public System.Action<int> pageSelect;

	void Awake () {

		button = transform.GetChild (0).GetComponent<UIPageButton> ();
		// Moving the template to the parent keeps it out of the removal of this transform's
		// children below.
		button.transform.parent = transform.parent;
		button.gameObject.SetActive (false);

		buttons = new List<UIPageButton> ();

		Lib.RemoveObjects (transform);
	
		EventDispatcher.Add (EventName.PageListButtonSelect, PageListButtonSelect);
		
	}

	public void Init(int countButtons){
	
		Lib.RemoveObjects (transform);
		buttons.Clear ();

		// Numbers start at 1; Init(3) makes buttons 1, 2 and 3.
		for (int i=0; i<countButtons; i++) {

			UIPageButton but = Lib.AddObject<UIPageButton>(button, transform, true);
			but.SetData(i+1);
			buttons.Add(but);

		}

	}


	/// <summary>
	/// Only switches the matching toggle on; nothing here calls pageSelect.
	/// </summary>
	public void SetButtonPage(int numPage){

		foreach (UIPageButton but in buttons) {
			if(but.numPage == numPage){
				but.toggle.isOn = true;
				break;
			}
		}

	}

	void PageListButtonSelect(object[] args){

		int numPage = (int)args [0];

		foreach (UIPageButton but in buttons) {
			but.toggle.isOn = (but.numPage == numPage);
		}

		if (pageSelect != null)
			pageSelect.Invoke (numPage);
		
	}

}
