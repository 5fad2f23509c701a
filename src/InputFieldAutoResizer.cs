 /*
  * Sets the dialog's input area to 35 plus this RectTransform's height at start and on each size
  * change, stores that value in the static INPUT_FIELD_DEFAULT_HEIGHT and asks the chat list to
  * reposition.
  */
 using UnityEngine;

public class InputFieldAutoResizer : MonoBehaviour {

  public UIPage_Dialog parent_container;
  private RectTransform rect;
  // Use this for initialization
  void Start () {
    rect = this.GetComponent <RectTransform> ();
    OnResizeComplete ();
  }

  void OnRectTransformDimensionsChange()
  {
    OnResizeComplete ();
  }

  void OnResizeComplete()
  {
    // rect stays null until Start, so earlier size changes are ignored. A height of 40 gives 75.
    if (rect != null) {
      UIPage_Dialog.INPUT_FIELD_DEFAULT_HEIGHT  = (int)(35 + rect.rect.height);
      parent_container.SetHeight (35 + rect.rect.height);
      EventDispatcher.SendEvent (EventName.UpdateChatListPosition);
    }
  }
}
