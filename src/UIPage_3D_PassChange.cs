/*
 * Runs the password change page. InputUpdate checks the two fields and enables the change button
 * only when both pass. ChangePass sends the first field's text as the new password through the
 * Request event. The static showed flag is true between Show and Hide. Update gives Tab and Enter
 * navigation over tabObjs, and Enter on the last field calls ChangePass.
 */
using Caltevex;
using UnityEngine;
using UnityEngine.EventSystems;


using System.Collections.Generic;

public class UIPage_3D_PassChange : MonoBehaviour
{
	public static bool showed = false;
	public UIInputField labelPassword;
	public UIInputField labelPassword2;
	public UIButton buttonChange;
	
	private UIWindow window = null;
	private string provider;

	public List<GameObject> tabObjs;

	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;

	}

	void Start()
	{
		labelPassword.text = string.Empty;
		labelPassword2.text = string.Empty;
	}
	
	public void Show(object[] args)
	{
		showed = true;

		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

		window.IsOpen(true, args);

		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Изменение пароля");
		EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");

		// Running the check when the page opens disables the button while the fields are still
		// empty.
		InputUpdate();
	}

	public void Hide(object[] args)
	{
		window.IsOpen(false, args);

		showed = false;
	}

	private void Remove()
	{
		Destroy(gameObject);
	}


	public void Close()
	{
		EventDispatcher.SendEvent(EventName.Window3DHide, name);
	}

	public void ChangePass()
	{
		if (buttonChange.disabled)
			return;

		EventDispatcher.SendEvent(EventName.Request, Agent.OPENFIRE_PLUGIN_AGENT, Method.UPDATE_USER_PASSWORD, labelPassword.text);
	}

	public void InputUpdate()
	{
		bool valid = true;

		// Rule one is a length of at least seven characters: "abcdef" fails and "abcdefg" passes.
		// icons[0] marks a pass and icons[1] a failure.
		if (labelPassword.text.Length >= 7)
		{
			labelPassword.skin.icons[0].gameObject.SetActive(true);
			labelPassword.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			labelPassword.skin.icons[0].gameObject.SetActive(false);
			labelPassword.skin.icons[1].gameObject.SetActive(true);
			valid = false;
		}

		// Rule two requires the confirmation to equal the password and be non-empty, so two empty
		// fields still fail.
		if (labelPassword2.text == labelPassword.text && labelPassword2.text != string.Empty)
		{
			labelPassword2.skin.icons[0].gameObject.SetActive(true);
			labelPassword2.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			labelPassword2.skin.icons[0].gameObject.SetActive(false);
			labelPassword2.skin.icons[1].gameObject.SetActive(true);
			valid = false;
		}

		// Any failed rule leaves the button disabled, and ChangePass then returns without sending.
		buttonChange.disabled = !valid;
	}



	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Tab))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject go = eventSystem.currentSelectedGameObject;

			// The selection is a field's child skin object, so its parent is matched against
			// tabObjs; Tab on the last field wraps back to the first.
			if(go != null)
				go = go.transform.parent.gameObject;

			int i = 0;

			for (; i < tabObjs.Count; i++)
			{
				GameObject item = tabObjs[i];

				if (item == go)
				{
					if (i == tabObjs.Count - 1)
					{
						eventSystem.SetSelectedGameObject(tabObjs[0].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
					}
					else
					{
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
					}

					break;
				}
			}
		}

		if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject go = eventSystem.currentSelectedGameObject;

			// Unlike the login page, Enter with nothing selected is ignored here.
			if(go != null)
				go = go.transform.parent.gameObject;
			else
				return;

			int i = 0;

			for (; i < tabObjs.Count; i++)
			{
				GameObject item = tabObjs[i];

				if (item == go)
				{
					if (i == tabObjs.Count - 1)
					{
						ChangePass();
					}
					else
					{
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
					}

					break;
				}
			}


		}
	}

}
