/*
 * Lets the user enter a new password twice and, once both checks in InputUpdate pass, sends it as
 * an UPDATE_USER_PASSWORD request and closes. InputUpdate shows a pass or a fail icon on each
 * field and disables the change button when either check fails; ChangePass relies on that disabled
 * flag as its only guard. Update moves focus through tabObjs on Tab and Enter, and Enter on the
 * last field submits. The static showed flag is true between Show and Hide.
 */
using Caltevex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPage_PassChange : MonoBehaviour
{
  public static bool showed = false;
  public UIInputField labelPassword;
  public UIInputField labelPassword2;
  public UIButton buttonChange;
  private UIWindow window;
  private string provider;
  /// <summary>
  /// Entries are compared with the parent of the selected object, so each one must be the parent of
  /// an input field's skin and must carry a UIInputField.
  /// </summary>
  public List<GameObject> tabObjs;

  private void Awake()
  {
    this.window = this.transform.GetComponentInChildren<UIWindow>();
    this.window.callHideEnd = this.Remove;
  }

  private void Start()
  {
    this.labelPassword.text = string.Empty;
    this.labelPassword2.text = string.Empty;
  }

  public void Show(params object[] args)
  {
    UIPage_PassChange.showed = true;
    this.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    this.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
    this.window.IsOpen(true, args);
    EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
    // Runs the checks once on opening so that the icons and the button start in step with the
    // current text.
    this.InputUpdate();
  }

  public void Hide(params object[] args)
  {
    this.window.IsOpen(false, args);
    UIPage_PassChange.showed = false;
  }

  private void Remove()
  {
    UnityEngine.Object.Destroy(this.gameObject);
  }

  public void Close()
  {
    EventDispatcher.SendEvent(EventName.WindowHide, this.name);
  }

  public void ChangePass()
  {
    if (this.buttonChange.disabled)
      return;
    // The login and the new password are copied into UIPage_3D_PassRecover's static fields before
    // the request goes out.
    UIPage_3D_PassRecover.login = Login.login;
    UIPage_3D_PassRecover.pass = this.labelPassword.text;
    EventDispatcher.SendEvent(EventName.Request, Agent.OPENFIRE_PLUGIN_AGENT, Method.UPDATE_USER_PASSWORD, this.labelPassword.text);
    this.Close();
  }

  public void InputUpdate()
  {
    bool valid = true;
    // The password needs at least 7 characters: "abcdef" (6 characters) fails, shows icons[1] and
    // keeps the button disabled.
    if (this.labelPassword.text.Length >= 7)
    {
      this.labelPassword.skin.icons[0].gameObject.SetActive(true);
      this.labelPassword.skin.icons[1].gameObject.SetActive(false);
    }
    else
    {
      this.labelPassword.skin.icons[0].gameObject.SetActive(false);
      this.labelPassword.skin.icons[1].gameObject.SetActive(true);
      valid = false;
    }
    // The repeat must match and must not be empty; two empty fields fail here as well as in the
    // length check.
    if (this.labelPassword2.text == this.labelPassword.text && this.labelPassword2.text != string.Empty)
    {
      this.labelPassword2.skin.icons[0].gameObject.SetActive(true);
      this.labelPassword2.skin.icons[1].gameObject.SetActive(false);
    }
    else
    {
      this.labelPassword2.skin.icons[0].gameObject.SetActive(false);
      this.labelPassword2.skin.icons[1].gameObject.SetActive(true);
      valid = false;
    }
    this.buttonChange.disabled = !valid;
  }

  private void Update()
  {
    if (Input.GetKeyUp(KeyCode.Tab))
    {
      EventSystem current = EventSystem.current;
      GameObject selected = current.currentSelectedGameObject;
      // When nothing is selected, selected stays null and matches no entry, so Tab does nothing.
      if (selected != null)
        selected = selected.transform.parent.gameObject;
      for (int index = 0; index < this.tabObjs.Count; ++index)
      {
        GameObject tabObj = this.tabObjs[index];
        if (tabObj == selected)
        {
          // Tab from the last entry wraps to the first; with three entries, index 2 moves to index
          // 0.
          if (index == this.tabObjs.Count - 1)
            current.SetSelectedGameObject(this.tabObjs[0].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(current));
          else
            current.SetSelectedGameObject(this.tabObjs[index + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(current));
          break;
        }
      }
    }
    if (!Input.GetKeyUp(KeyCode.Return) && !Input.GetKeyUp(KeyCode.KeypadEnter))
      return;
    EventSystem eventSystem = EventSystem.current;
    GameObject focused = eventSystem.currentSelectedGameObject;
    if (focused != null)
      focused = focused.transform.parent.gameObject;
    else
      return;
    for (int index = 0; index < this.tabObjs.Count; ++index)
    {
      GameObject tabObj = this.tabObjs[index];
      if (tabObj == focused)
      {
        // Enter on the last entry submits through ChangePass, which still does nothing while the
        // button is disabled.
        if (index == this.tabObjs.Count - 1)
          this.ChangePass();
        else
          eventSystem.SetSelectedGameObject(this.tabObjs[index + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
        break;
      }
    }
  }
}
