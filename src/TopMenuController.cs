/*
 * Drives the top menu, which hides itself at start and reappears on the ShowTopMenu event. When
 * shown, it turns on bg_blocker and sets which of the share and find-friend buttons are visible
 * from MainController.current_window. Its button handlers start the screenshot editor through an
 * event, open friend search, or toggle and hide parts of the menu.
 */
using Caltevex;
using Caltevex.XMLElementParser;
using System.CodeDom.Compiler;
using UnityEngine;
using UnityEngine.UI;

public class TopMenuController : MonoBehaviour
{

    public GameObject share_btn;
    public GameObject find_friend_btn;
    public GameObject bg_blocker;

    // Use this for initialization
    void Start()
    {
        // The listener is registered before the object deactivates itself, so the event can switch
        // it back on later.
        EventDispatcher.Add(EventName.ShowTopMenu, ShowTopMenu);
        this.gameObject.SetActive(false);
    }

    private void ShowTopMenu()
    {
        this.gameObject.SetActive(true);
        bg_blocker.SetActive(true);
        // For Page_RightMarket and Page_FindFriend only the share button is changed;
        // find_friend_btn keeps whatever state it had before.
        switch (MainController.current_window)
        {
            case "Page_RightMarket":
                share_btn.gameObject.SetActive(false);
                break;
            case "Page_FindFriend":
                share_btn.gameObject.SetActive(false);
                break;
            case "Page_3D_FriendMessages":
                find_friend_btn.SetActive(false);
                share_btn.gameObject.SetActive(true);
                break;
            case "Page_FriendInfo":
                find_friend_btn.SetActive(false);
                share_btn.gameObject.SetActive(true);
                break;
            case "Page_3D_Face":
                // On the face page, find-friend appears only while the dialog state is WITH_FACE;
                // share is shown either way.
                if (MainModel.instance.dialog_model.current_state == ChatVisualState.WITH_FACE)
                {
                    find_friend_btn.SetActive(true);
                    share_btn.gameObject.SetActive(true);
                }
                else
                {
                    find_friend_btn.SetActive(false);
                    share_btn.gameObject.SetActive(true);
                }
                break;
            default:
                find_friend_btn.SetActive(false);
                share_btn.gameObject.SetActive(true);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Fires the event that ScreenShotController listens for, then hides the menu in the same call.
    /// </summary>
    public void OpenScreenForm()
    {
        EventDispatcher.SendEvent(EventName.ShowScreenShotController);
        this.gameObject.SetActive(false);
    }

    public void FindFriend()
    {
        MainController.Show_FindFriend();
        this.gameObject.SetActive(false);
    }

    public void OpenMenu()
    {
        share_btn.gameObject.SetActive(!share_btn.gameObject.activeSelf);
    }

    public void DeselectGroup()
    {
        share_btn.gameObject.SetActive(false);
    }


    public void HideMenu()
    {
        this.gameObject.SetActive(false);
        bg_blocker.SetActive(false);
    }

    private void HideIfClickedOutside(GameObject panel)
    {
        // Hides the panel on a left-button press that is not over any UI element of the current
        // EventSystem.
        if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            panel.SetActive(false);
        }
    }

}
