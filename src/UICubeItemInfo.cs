using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

/// <summary>
/// Shows one root entry of a cube item in its first label and broadcasts the entry as
/// CubeItemSelectByChar when chosen.
/// </summary>
public class UICubeItemInfo : MonoBehaviour {
	public List<UI_Component> labels;

	public DC_Root3DItem data;
	public Color colorDefault;
	public Color colorSelect;

	//====================================================================================
	public void SetData(DC_Root3DItem data) {
		this.data = data;
		// Only labels[0] is used, so the list needs at least one element. New data resets the
		// colour to default, clearing any selection.
		labels[0].text = data.root;
		labels[0].textColor = colorDefault;
	}
	//====================================================================================
	public void Select(bool value) {
		if(value) {
			// Select only switches the colour; it does not send an event.
			labels[0].textColor = colorSelect;
		} else {
			labels[0].textColor = colorDefault;
		}
	}
	//====================================================================================
	public void SelectItem() {
		EventDispatcher.SendEvent(EventName.CubeItemSelectByChar, data);
	}
	//====================================================================================
}
