/*
 * Choosing a suggestion saves its text as the town name and goes back.
 */
using Caltevex;
using UnityEngine;
using UnityEngine.UI;
public class UIPage_FindTownItem : MonoBehaviour
{
    public UILabel label;

    public void Select()
    {
        UIPage_FindFriends.gTownName = label.text;
        EventDispatcher.SendEvent(EventName.ButtonBackSelect);
    }

}
