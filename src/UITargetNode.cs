/*
 * Shows one target row in the target list and handles its buttons. ShowTargetInfo selects the
 * target by the button text and opens its info at most once per second. RemoveTarget asks for
 * confirmation through a modal dialog and deletes the target on confirm. OpenDialog opens the
 * history of the target stored by SetData.
 */
using System;
using UnityEngine;
using System.Collections;
using Caltevex;
using UnityEngine.EventSystems;



public class UITargetNode : MonoBehaviour {
    public EventSystem event_system;
    public UILabel     pos_label;
    public UIButton    target_name;
    public UILabel     understand_label;
    public UILabel     readiness_label;
    
    DC_UserTarget      target_data;
    string             current_target_for_delete;
    bool               info_show_clicked;


    public void ShowTargetInfo(UIButton button) {
        // Nothing happens if the model does not accept the name.
        if (MainModel.instance.SetCurrentTarget(button.text)) {
            if (!info_show_clicked) {
                info_show_clicked = true;
                MainController.ShowTargetInfo();

                // Further clicks are ignored until this coroutine clears the flag one second
                // later.
                StartCoroutine(ResetShowClicked());
            }
        }
    }
    IEnumerator ResetShowClicked() {
        yield return new WaitForSeconds(1f);
        info_show_clicked = false;
    }

    public void ShareTarget() {
    }

    public void RemoveTarget(UIButton button) {
        current_target_for_delete = button.text;

        // CompleteRemove is passed to the dialog as the callback; it deletes the name saved in
        // current_target_for_delete.
        EventDispatcher.SendEvent(EventName.WindowModalShow, "Modal_Dialog", 0,
                            "Удалить цель " + current_target_for_delete + " ?", 
                            new Action(CompleteRemove));
    }
    void CompleteRemove() {
        MainModel.instance.DeleteTarget(current_target_for_delete);

        EventDispatcher.SendEvent(EventName.LoadingShow);
        EventDispatcher.SendEvent(EventName.Window3DHide);
    }

    public void OpenDialog() {
        MainModel.instance.SetCurrentTargetHistory(target_data.target);
        MainController.ShowTargetHistory();
    }

    public void SetData(int pos, DC_UserTarget target_info) {
        target_data          = target_info;
        // pos is 0-based and shown 1-based.
        pos_label.text       = (pos + 1).ToString();
        target_name.text     = target_info.target;

        // progress and estimate are numeric strings shown with one decimal, so "42.27" becomes
        // "42.3%".
        readiness_label.text = float.Parse(target_info.progress).ToString("0.0") + "%";
        understand_label.text = float.Parse(target_info.estimate).ToString("0.0") + "%";
    }

}
