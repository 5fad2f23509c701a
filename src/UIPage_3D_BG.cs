/*
 * Background page for 3D windows that holds the group labels and the top-menu and add-friend
 * buttons. EventDispatcher events toggle these, and Update counts down a one-second delay before
 * the group description appears. CheckIconStatus resets both buttons every frame from
 * MainController.current_window, and Hide closes the page only when the parent's name is passed.
 */
using UnityEngine;

public class UIPage_3D_BG : MonoBehaviour {

    public Caltevex.UILabel labelTitle;
    public Caltevex.UILabel labelGroupName;
    public Caltevex.UILabel labelGroupDesc;
    public GameObject add_friend_container;
    public GameObject bottom_right_line;
    public GameObject top_menu_button;
    public GameObject add_friend_button;
    Caltevex.UIWindow window;
    float timer;


    void Awake() {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        window.callHideEnd = Remove;
        // Starts hidden; from the first Update on, CheckIconStatus decides its state.
        top_menu_button.gameObject.SetActive(false);

        EventDispatcher.Add(EventName.ShowTopMenuButton, ShowTopMenuButton);
        EventDispatcher.Add(EventName.PageDescShow, PageDescShow);
        EventDispatcher.Add(EventName.PageDescHide, PageDescHide);
        // Window3DHide reuses PageDescHide, so closing a 3D window clears the group labels.
        EventDispatcher.Add(EventName.Window3DHide, PageDescHide);
        EventDispatcher.Add(EventName.ChangeFindFriendButtonVisible, ChangeFindFriendButtonVisible);

        // Both group labels start hidden, with no countdown pending.
        PageDescHide();

    }

    private void ShowTopMenuButton(object[] args) {
        // CheckIconStatus sets this button again on every Update, so this value only holds until
        // the next frame.
        top_menu_button.SetActive((bool)args[0]);
    }

    private void ChangeFindFriendButtonVisible(object[] args) {
        // The container and the bottom-right line are set to opposite states.
        add_friend_container.gameObject.SetActive((bool)args[0]);
        bottom_right_line.gameObject.SetActive(!(bool)args[0]);
    }

    public void FindFriend() {
        MainController.Show_FindFriend();
    }

    public void Show(object[] args) {
        GetComponent<RectTransform>().anchoredPosition3D    = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta             = Vector2.zero;

        window.IsOpen(true, args);
    }

    public void Hide(object[] args) {
        // Ignores null or empty args and requests for another page; args[0] must equal the parent
        // object's name, so Hide(null) does nothing.
        if (args == null
         || args.Length == 0
         || transform.parent.name != (string)args[0]) {
            return;
        }
        window.IsOpen(false, args);
    }

    private void Remove() {
        Destroy(gameObject);
    }

    private void PageDescShow(object[] args) {
        labelGroupName.gameObject.SetActive(true);
        labelGroupName.text = (string)args[0];
        // With a description, the description is hidden and timer is set to one second, after
        // which Update shows it; with a name only, the description label keeps its last state.
        if (args.Length > 1) {
            timer = 1;
            labelGroupDesc.text = (string)args[1];
            labelGroupDesc.gameObject.SetActive(false);
        }
    }

    private void PageDescHide() {
        timer = 0;
        labelGroupName.gameObject.SetActive(false);
        labelGroupDesc.gameObject.SetActive(false);
    }

    private void Update() {
        CheckIconStatus();
        // A timer of 0 means no countdown; at 60 frames per second a timer of 1 ends after about
        // 60 frames.
        if (timer == 0) {
            return;
        }

        timer -= Time.deltaTime;
        if (timer <= 0) {
            timer = 0;
            labelGroupDesc.gameObject.SetActive(true);
        }
    }

    private void CheckIconStatus() {
        if (MainController.current_window == "Page_3D_Login" ||
            MainController.current_window == "Page_RightMarket") {
            // On the login and market pages, both buttons are hidden.
            top_menu_button.gameObject.SetActive(false);
            add_friend_button.gameObject.SetActive(false);
        }
        else {
            // Set before the switch, then overwritten by each case.
            top_menu_button.gameObject.SetActive(true);
            switch (MainController.current_window) {
                case "Page_FindFriend":
                    this.add_friend_button.gameObject.SetActive(false);
                    this.top_menu_button.gameObject.SetActive(false);
                    break;
                case "Page_3D_FriendMessages":
                    this.top_menu_button.gameObject.SetActive(true);
                    this.add_friend_button.gameObject.SetActive(true);
                    break;
                case "Page_FriendInfo":
                    this.top_menu_button.gameObject.SetActive(true);
                    this.add_friend_button.gameObject.SetActive(true);
                    break;
                case "Page_3D_Face":
                    // On the face page, the add-friend button is hidden only while the dialog is
                    // in the WITH_FACE state.
                    if (MainModel.instance.dialog_model.current_state == ChatVisualState.WITH_FACE) {
                        this.add_friend_button.gameObject.SetActive(false);
                        this.top_menu_button.gameObject.SetActive(true);
                    }
                    else {
                        this.add_friend_button.gameObject.SetActive(true);
                        this.top_menu_button.gameObject.SetActive(true);
                    }
                    break;
                case "Page_Dialog":
                    this.add_friend_button.gameObject.SetActive(true);
                    this.top_menu_button.gameObject.SetActive(true);
                    break;
                // Any other page shows both buttons.
                default:
                    this.add_friend_button.gameObject.SetActive(true);
                    this.top_menu_button.gameObject.SetActive(true);
                    break;

            }
        }
    }

    #region Buttons

    public void ShowTopMenu() {
        EventDispatcher.SendEvent(EventName.ShowTopMenu);
        
    }

    public void GoToFrindFriendWindow() {
        MainController.Show_FindFriend();
    }
    #endregion

}
