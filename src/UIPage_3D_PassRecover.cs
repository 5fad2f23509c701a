/*
 * Drives a password-recovery panel. GetCode sends the lowercased login to a registration endpoint
 * on Login.server at port 9090. If the reply has no error, it hides the send button and shows the
 * success object. Recover then closes the panel and passes the login and the entered code to the
 * scene's UIPage_3D_Login, which submits them. InputUpdate enables the recover button only when
 * the field lengths and the password match pass, and Update adds Tab and Enter navigation over
 * tabObjs; the static login, code and pass fields keep their values after the page object is gone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Caltevex;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPage_3D_PassRecover : MonoBehaviour
{
	/// <summary>
	/// Set true in Show and false in Hide; static, so it is shared by every instance of this page.
	/// </summary>
	public static bool showed = false;
	
	/// <summary>
	/// Static copies of the last submitted values: login is filled by GetCode and Recover, code and
	/// pass only by Recover.
	/// </summary>
	public static string code;
	public static string login;
	public static string pass;

	public UIInputField labelLogin;
	public UIInputField labelEmail;
	public UIInputField labelCode;
	public UIInputField labelPassword;
	public UIInputField labelPassword2;
	
	public UIButton buttonSend;
	public UIButton buttonRecover;
	
	public GameObject success;

	private UIWindow window;
	private string provider;

	/// <summary>
	/// Blocks a second GetCode request while one is pending; cleared when the reply arrives and
	/// again in Show.
	/// </summary>
	private bool wait = false;

	/// <summary>
	/// Field roots in focus order. Update compares them with the parent of the selected object, so
	/// each entry must be the parent of its input's skin object. Enter treats entry 0 as the
	/// code-request field and the last entry as the submit field.
	/// </summary>
	public List<GameObject> tabObjs;

	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		// The window gets Remove as its callHideEnd callback, so the object is destroyed from the
		// window rather than in Hide.
		window.callHideEnd = Remove;
		// The success object stays hidden until a code request succeeds.
		success.SetActive(false);
	}

	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void Start()
	{
		labelLogin.text = string.Empty;
		labelEmail.text = string.Empty;
		labelCode.text = string.Empty;
		labelPassword.text = string.Empty;
		labelPassword2.text = string.Empty;
	}

	//--------------------------------------------------------------
	// Открытие окна
	//--------------------------------------------------------------
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		
		window.IsOpen(true, args);
		
		EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");

		// Refreshes the validity icons and the recover button for the current field contents on
		// each show.
		InputUpdate();
		
		wait = false;
		showed = true;
	}
	//--------------------------------------------------------------
	// Скрытие окна
	//--------------------------------------------------------------
	public void Hide(object[] args)
	{
		showed = false;
		window.IsOpen(false, args);
	}
	//--------------------------------------------------------------
	// Удаление объекта
	//--------------------------------------------------------------
	private void Remove()
	{
		//Удаление объекта
		Destroy(gameObject);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Close()
	{
		// Does not hide directly; it asks through Window3DHide, keyed by this GameObject's name.
		EventDispatcher.SendEvent(EventName.Window3DHide, name);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void GetCode()
	{
		if (wait)
			return;

		// An empty login sends nothing; no length check applies here, unlike InputUpdate.
		if (labelLogin.text == string.Empty)
			return;
		
		// Set before the coroutine starts, so repeated clicks or Enter presses are ignored until
		// the reply.
		wait = true;
		
		login = labelLogin.text;
		login = login.ToLower();

		StartCoroutine(_GetCode());
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private IEnumerator _GetCode()
	{
		// Builds the JSON by hand, escaping backslashes first and then quotes, so a login of a"b
		// becomes {"userId":"a\"b"}. The whole JSON is then percent-encoded into the query string.
		string query = "{\"userId\":\"" + login.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
		var www = new WWW("http://"+Login.server+":9090/plugins/caltevexRegistration/registration?getActivationCode=" + System.Uri.EscapeDataString(query));
		// Suspends the coroutine until the WWW request finishes.
		yield return www;
        
		string msgText = "";
		// Either the reply body or the error text becomes the message, with '+' turned into spaces
		// as in form encoding.
		if (www.error == null)
			msgText = www.text.Replace("+", " ");
		else
			msgText = www.error.Replace("+", " ");
        
		// Percent-decoded copy, used only for the success test below; the modal receives msgText.
		string unescaped = System.Uri.UnescapeDataString(msgText);
		
		EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, msgText);

		// Cleared before the outcome test, so a failed request allows another try.
		wait = false;
		
		// Success needs both no transport error and no "Ошибка" (error) in the decoded reply. Only
		// then is the send button hidden and the success object shown; otherwise the panel stays
		// as it was.
		if(www.error == null && !unescaped.Contains("Ошибка"))
		{
			buttonSend.gameObject.SetActive(false);
			success.SetActive(true);
		}
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Recover()
	{
		// InputUpdate keeps the button disabled until every field passes, so this also blocks
		// Enter on the last field.
		if (buttonRecover.disabled)
			return;
		
		Close();
		
		login = labelLogin.text;
		login = login.ToLower();
		code = labelCode.text;
		pass = labelPassword.text;

		// Needs a UIPage_3D_Login in the scene. Its login field gets the lowercased login and its
		// password field gets the recovery code, not the new password, before LoginSend submits.
		UIPage_3D_Login login_page = FindObjectOfType<UIPage_3D_Login>();
		login_page.labelLogin.text = login;
		login_page.labelPass.text = code;
		login_page.LoginSend();
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void InputUpdate()
	{
		// Each field shows icons[0] when it passes and icons[1] when it fails, and any failure
		// disables the recover button. Limits are login 3+ characters, code 10+, password 7+, and
		// a confirmation equal to the password and not empty. For example, password "abc1234"
		// passes and "abc123" fails.
		bool valid = true;

		//labelLogin
		if (labelLogin.text.Length >= 3)
		{
			labelLogin.skin.icons[0].gameObject.SetActive(true);
			labelLogin.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			labelLogin.skin.icons[0].gameObject.SetActive(false);
			labelLogin.skin.icons[1].gameObject.SetActive(true);
			valid = false;
		}
		
		//labelCode
		if (labelCode.text.Length >= 10)
		{
			labelCode.skin.icons[0].gameObject.SetActive(true);
			labelCode.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			labelCode.skin.icons[0].gameObject.SetActive(false);
			labelCode.skin.icons[1].gameObject.SetActive(true);
			valid = false;
		}

		//labelPassword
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

		//labelPassword2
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

		buttonRecover.disabled = !valid;
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	void Update()
	{
		// Tab moves focus to the next entry in tabObjs, wrapping from the last to the first: with
		// five entries, Tab on entry 4 selects entry 0. If the focused object is not a listed
		// field, nothing changes.
		if (Input.GetKeyUp(KeyCode.Tab))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject curObj = eventSystem.currentSelectedGameObject;

			// The focused object is the input's skin, so its parent is what tabObjs holds.
			if (curObj != null)
				curObj = curObj.transform.parent.gameObject;

			for (var i = 0; i < tabObjs.Count; i++)
			{
				GameObject obj = tabObjs[i];

				if (obj == curObj)
				{
					if (i == tabObjs.Count - 1)
						eventSystem.SetSelectedGameObject(tabObjs[0].GetComponent<UIInputField>().skin.gameObject,
							new BaseEventData(eventSystem));
					else
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject,
							new BaseEventData(eventSystem));

					break;
				}
			}
		}

		// Enter on entry 0 requests a code, on the last entry tries Recover, and elsewhere moves
		// focus one entry forward without wrapping. With nothing selected it returns at once.
		if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject curObj = eventSystem.currentSelectedGameObject;

			if (curObj != null)
				curObj = curObj.transform.parent.gameObject;
			else
				return;

			for (var i = 0; i < tabObjs.Count; i++)
			{
				GameObject obj = tabObjs[i];

				if (obj == curObj)
				{
					if (i == 0)
					{
						GetCode();
						break;
					}
					
					if (i == tabObjs.Count - 1)
						Recover();
					else
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));

					break;
				}
			}
		}
	}
}
