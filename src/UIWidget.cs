/*
 * CButton and CLabel copy their text field into the first child Text on every frame, finding that
 * component once and then reusing it. CPanel holds only a component name.
 */
using UnityEngine;
using UnityEngine.UI;

public class CButton : MonoBehaviour {
	public string componentName;
	public string text;

	private Text label;

	private void Update() {
		if( label == null ) label = GetComponentInChildren<Text>();
		label.text = text;
	}
}

public class CLabel : MonoBehaviour {
	public string componentName;
	public string text;

	private Text label;

	private void Update() {
		if( label == null ) label = GetComponentInChildren<Text>();
		label.text = text;
	}
}

public class CPanel : MonoBehaviour {
	public string componentName;
}
