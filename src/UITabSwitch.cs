using UnityEngine;

public class UITabSwitch : MonoBehaviour {
	
	public UI_Component component;

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyUp(KeyCode.Tab))
		{
			component.Select();
		}
	}
}
