/*
 * Holds a list item's component references and button object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIListItem : MonoBehaviour {
    public List<Caltevex.UIComponent> components;
    public GameObject button;
}
