/*
 * Payment terms modal: Show fills the ServicePayment tip text, replacing every "X" with args[2]
 * and every "Y" with args[3]. Ok hides and opens the MODAL_BUY modal; Close only hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIModal_Terms : MonoBehaviour {

    public Text labelText;

    Caltevex.UIWindow window;
    string real_flag = "X";
    string rzm_flag = "Y";


    void Awake() {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        window.callHideEnd = Remove;
    }

    public void Show(object[] args) {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        // The tips dictionary must contain a ServicePayment entry.
        string content  = MainModel.instance.tips.parsed_tips["ServicePayment"].values;
        // Replace is literal and hits every occurrence of each one-letter marker anywhere in the
        // tip text.
        content         = content.Replace(real_flag, (string)args[2]);
        content         = content.Replace(rzm_flag, (string)args[3]);
        labelText.text  = content;
        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
    }

    public void Hide(object[] args) {
        window.IsOpen(false, args);
    }

    private void Remove() {
        Destroy(gameObject);
    }


    #region Buttons
    public void Ok() {
        Hide(null);
        EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_BUY);
    }

    public void Close() {
        Hide(null);
    }
    #endregion
}
