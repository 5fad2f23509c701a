/*
 * Forwards pointer presses on this object to the assigned parent node: pressing calls RollOver and
 * releasing calls RollOut, while hover enter and exit do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FriendMessageNodeCustomTrigger : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler,IPointerUpHandler
{
    public UIFriendMessageNode parent;

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        parent.RollOver();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        parent.RollOut();
    }
}
