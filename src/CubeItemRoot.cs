/*
 * Shows one root on a cube item button together with its stat count and mirrors select into the
 * button animator. On tap it either raises a per-character selection event or requests the root's
 * info by id.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Caltevex;
using UI = UnityEngine.UI;

public class CubeItemRoot : MonoBehaviour {
	public DC_Root3DItem data;
	public UI.Text labelText;
	public bool select;
	bool _select;
	List<UI_Component> labels;
	UIButton button;

	void Awake () {
		button = GetComponentInChildren<UIWindow>().GetComponentInChildren<UIButton>();
	}
	
	public bool IsSelected {
		get { return select; }
		set {
		}
	}

	void Update () {
		if(_select != select) {
			_select = select;
			button.GetComponentInChildren<Animator>().SetBool("Select", select);
		}
	}

	public void SetData(DC_Root3DItem data) {
		 SetData(data, null);
	}

	public void SetData(DC_Root3DItem data, CubeItem item, bool offset = true) {
		this.data = data;
		button.text = data.root;
		// A zero stat leaves the secondary label empty.
		if(data.stat == 0) button.SetText(string.Empty, false, 1);
		else button.SetText(data.stat.ToString(), false, 1);
	}

	public void SetCount(int count) {
		button.SetText(count.ToString(), false, 1);
	}

	/// <summary>
	/// При нажатии пункт меню.
	/// </summary>
    public void SelectItem() {
        // A one-character root is handled locally by event. Longer roots set the job type to info
        // and request getRootById; for example, id 42 sends the body {"id":"42"}.
        if (data.root.Length == 1) {
			EventDispatcher.SendEvent(EventName.CubeItemSelectByChar, data);
        } else {
			Cube.typeJob = "info";
            string text = "{\"id\":\"" + data.id + "\"}";
			EventDispatcher.SendEvent(EventName.Request, Agent.KOLUCHI_NODE_JS_AGENT, "getRootById", text);
        }
    }
}
