/*
 * Drop-down list built from the UIButtons under list. Toggle and Close show and hide the list.
 * Select, called directly or through SetItem by value, copies the item's text onto the main
 * button, closes the list and sends DropDownSelect with the item's value to target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDropDown : MonoBehaviour
{
	public Caltevex.UIButton button;

	public GameObject list;

	public GameObject target;

	public List<Caltevex.UIButton> items;

	void Awake ()
	{
		// The list is activated for a moment because GetComponentsInChildren skips inactive
		// objects.
		list.SetActive (true);
		items = list.GetComponentsInChildren<Caltevex.UIButton> ().ToList ();
		list.SetActive (false);
	}

	public void Toggle ()
	{
		list.SetActive (!list.activeSelf);
	}

	public void Close ()
	{
		list.SetActive (false);
	}

	public void SetText (string text)
	{
		button.text = text;
	}

	public void SetItem (string value)
	{
		foreach (Caltevex.UIButton item in items)
		{
			// The first match wins; if nothing matches, the selection stays unchanged.
			if (item.value == value)
			{
				Select (item);
				break;
			}
		}
	}

	public void Select (Caltevex.UIButton item)
	{
		button.text = item.text;
		Close ();
		if (target == null)
			return;
		target.SendMessage ("DropDownSelect", item.value, SendMessageOptions.DontRequireReceiver);
	}
}
