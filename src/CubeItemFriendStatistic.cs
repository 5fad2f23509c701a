/*
 * Shows statistics on one cube item's button and count label, taken from root rows, target roots
 * or root 3D data. It mirrors its select flag into the button's animator. The CI screens create
 * the items and call SetInfo. Tapping raises CubeItemAim, which the friends screen ignores for
 * items without a CubeItemFriend.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using Caltevex;
using UI = UnityEngine.UI;

public class CubeItemFriendStatistic : MonoBehaviour {
	public DC_Root3DItem data;
	public UI.Text labelText;
	public UI.Text labelCount;
	public bool select;
	bool _select;
	List<UI_Component> labels;
	UIButton button;

	public DC_UserTargetRoot inner_root_info;
	public DC_RootTableShortInfo inner_short_info;
	
	void Awake () {
		button = GetComponentInChildren<UIWindow>().GetComponentInChildren<UIButton>();
	}

	public bool IsSelected {
		get { return select; }
		set {
		}
	}
	
	void Update () {
		// The animator is updated only when select changes.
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

	public void SetInfo(DC_RootTableShortInfo info) {
		inner_short_info = info;
		button.text = info.root_link_label;
		// Precision grows as the percent shrinks: 12.345 gives "12.3%", 0.0456 gives "0.046%", and
		// zero or less is rounded to a whole number.
		if (info.percent >= 1) {
			labelCount.text = info.percent.ToString ("0.0") + "%";
		} else if (info.percent > 0) {
			labelCount.text = info.percent.ToString ("0.000") + "%";
		} else {
			labelCount.text = info.percent.ToString ("0") + "%";
		}
	}

	public void SetInfo (DC_UserTargetRoot info, bool is_words) {
		if (is_words) {
			inner_root_info = info;
			if (info != null && info.rootInfo != null && info.rootInfo.Count > 0) {
				// Only the first rootInfo entry is shown, and a non-positive coefficient shows a
				// dash placeholder.
				if (info.rootInfo[0].coeff > 0) {
					button.text = info.rootInfo[0].infoLemma + " "+ info.rootInfo [0].coeff.ToString ("0.0") + "%";
				} else {
					button.text = "              -                ";
				}
				
				// weight is a string parsed with the invariant culture, so it must use a dot
				// decimal separator whatever the device locale.
				labelCount.text = info.rootInfo [0].lemma + " "+ float.Parse (info.weight, CultureInfo.InvariantCulture).ToString ("0.0") + "%";
			} else {
				button.text = "Нет данных";
				labelCount.text = "Нет данных";
			}
		} else {
			// Root view shows the raw root and weight string without parsing.
			button.text = info.root;
			labelCount.text = info.weight + "%";
		}
	}

	public void SetText(string text) {
		button.text = text;
	}

	public void SetDataFriend(DC_UserData data) {
	}
	
	public void SetCount(float count) {
		button.SetText(count.ToString(), false, 1);
	}

	/// <summary>
	/// При нажатии пункт меню.
	/// </summary>
    public void SelectItem() {
		EventDispatcher.SendEvent(EventName.CubeItemAim, GetComponent<CubeItem>());
    }
}
