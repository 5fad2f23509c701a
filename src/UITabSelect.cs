/*
 * A component with empty Start and Update; UITab is an alias for Caltevex.UIButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UITab = Caltevex.UIButton;

public class UITabSelect : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
