/*
 * Runs a town picker page. Show focuses and activates the text field, and each Redraw clears the
 * list and, once three or more characters are typed, asks for city autocomplete. Each suggestion
 * becomes an active copy of a hidden template item.
 */
using System.Linq;
using Caltevex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPage_FindTown : MonoBehaviour
{
    public InputField field_core;
    public UIInputField inputField;
    public UIPage_FindTownItem nodeTown;
    public Transform contents;
    UIWindow window;

    void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        window.callHideEnd = Remove;
        // The template stays hidden and is only cloned.
        nodeTown.gameObject.SetActive(false);

        EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Поиск друзей");
    }
    public void Show(object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);
        EventSystem.current.SetSelectedGameObject(field_core.gameObject, null);
        field_core.OnPointerClick(new PointerEventData(EventSystem.current));
    }
    public void Hide(object[] args)
    {
        EventDispatcher.SendEvent(EventName.LoadingHide);
        window.IsOpen(false, args);
    }
    private void Remove()
    {
        Destroy(gameObject);
    }

    void Start()
    {

    }
    public void Redraw()
    {
        // The list is cleared on every call, so fewer than three characters leaves it empty
        // without sending a request.
        Lib.RemoveObjects(contents);
        //начинается поиск от трех букв
        if ((inputField.text.Length < 3))
        {
            return;
        }
        GoogleMapAutocomplete.GetCityAutocomplete(inputField.text, SetList);
    }

    private void SetList(string[] array)
    {
        // Suggestions are added in reverse order of the array; null entries are skipped.
        var list = array.ToList();
        list.Reverse();
        foreach (string key in list)
        {
            if (key == null)
            {
                continue;
            }
            UIPage_FindTownItem node = Instantiate(nodeTown);
            node.gameObject.SetActive(true);
            node.transform.SetParent(contents);
            // Copies the container's scale so each item keeps its size when it is parented under
            // the container.
            node.transform.localScale = contents.transform.localScale;
            node.label.text = key;
        }
    }
}
