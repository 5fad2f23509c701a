/*
 * A numbered page button that, when its toggle turns on, broadcasts its page number.
 */
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

public class UIPageButton : MonoBehaviour {
	
	public Toggle toggle;
	public Text labelNumPage;

	
	public int numPage;
	
	public void SetData(int value){
		
		numPage = value;
		labelNumPage.text = numPage.ToString ();

	}

	public void Select() {

		if (!toggle.isOn)
			return;

		EventDispatcher.SendEvent (EventName.PageListButtonSelect, numPage);
		
	}
	
}
