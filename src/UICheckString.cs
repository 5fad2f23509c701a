/*
 * Calls Select on the assigned component each frame Tab is released.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UICheckString : MonoBehaviour {

    public UI_Component component;
    
    void Update () {
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            component.Select();
        }
    }
}
