/*
 * Exposes the Text that UIScrollList fills with one value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollListCell : MonoBehaviour {
    public Text labelText;
}
