/*
 * Collects registration data, checks it as the user types and submits it as a DC_RegisterLocal
 * through the RegisterLocal event. Start refills the fields from the values the previous Send
 * saved to PlayerPrefs, and the SetRegisterLogin event can overwrite the login field from
 * elsewhere. Show takes the provider from args[2] and keeps it for Send. InputUpdate enables the
 * register button only when every field passes and the policy checkbox is ticked, and Update moves
 * focus with Tab and Enter and submits from the last field; after Send, Close hides this page and
 * reopens the login page.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Caltevex;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPage_3D_Register : MonoBehaviour
{
	public UIInputField labelLogin;
	public UIInputField labelPassword;
	public UIInputField labelPassword2;
	public UIInputField labelName;
	public UIInputField labelEmail;
	
	public UIButton buttonRegister;
	
	public UICheckbox checkboxPolicy;

	private UIWindow window;
	/// <summary>
	/// Set from args[2] in Show and copied into the request by Send; it is null if Send runs before
	/// Show.
	/// </summary>
	private string provider;

	/// <summary>
	/// Field roots in focus order, matched against the parent of the selected skin object in
	/// Update.
	/// </summary>
	public List<GameObject> tabObjs;

	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		
		// Registered in Awake, so the login can be set as soon as the object exists, before Show.
		EventDispatcher.Add(EventName.SetRegisterLogin, SetRegisterLogin);
	}

	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	void Start()
	{
		// Restores the values saved by the last Send, lowercasing login and email again. The
		// confirmation field is not restored, so it must be typed again.
		string login = PlayerPrefs.GetString("reg_login", string.Empty);
		login = login.ToLower();
		labelLogin.text = login;
		
		labelPassword.text = PlayerPrefs.GetString("reg_password", string.Empty);

		string fullName = PlayerPrefs.GetString("reg_name", string.Empty);
		labelName.text = fullName;

		string email = PlayerPrefs.GetString("reg_email", string.Empty);
		email = email.ToLower();
		labelEmail.text = email;
	}

	//--------------------------------------------------------------
	// Открытие окна
	//--------------------------------------------------------------
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		
		window.IsOpen(true, args);

		// args must hold at least three elements, and element 2 must be a string or null.
		provider = (string)args[2];
		
		//выводим заголовок страницы
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Регистрация");
		
		EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
	}
	//--------------------------------------------------------------
	// Скрытие окна
	//--------------------------------------------------------------
	public void Hide(object[] args)
	{
		window.IsOpen(false, args);
		
		//выводим заголовок страницы
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Логин");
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
		// Hides this page by name and asks for Page_3D_Login to be shown, passing 0.5f with it.
		EventDispatcher.SendEvent(EventName.Window3DHide, name);
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Login", 0.5f);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void SetRegisterLogin(object[] args)
	{
		// Takes the first event argument as the login as is, with no lowercasing or check here.
		labelLogin.text = (string)args[0];
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Send()
	{
		// Disabled until InputUpdate passes every check, which also covers Enter on the last
		// field.
		if (buttonRegister.disabled)
			return;
		
		DC_RegisterLocal dc = new DC_RegisterLocal();

		dc.provider = provider;
		dc.userId = labelLogin.text;
		dc.password = labelPassword.text;
		dc.fullName = labelName.text;
		dc.email = labelEmail.text;

		// userId, email and full name are lowercased before saving and sending; the password keeps
		// its case.
		dc.userId = dc.userId.ToLower();
		dc.email = dc.email.ToLower();
		dc.fullName = dc.fullName.ToLower();

		// Saved before the request, so Start prefills a reopened form whatever the result.
		PlayerPrefs.SetString("reg_login", dc.userId);
		PlayerPrefs.SetString("reg_password", labelPassword.text);
		PlayerPrefs.SetString("reg_name", dc.fullName);
		PlayerPrefs.SetString("reg_email", dc.email);
		
		// The loading indicator is shown before RegisterLocal is sent, and the page closes right
		// after without waiting for a reply.
		EventDispatcher.SendEvent(EventName.LoadingShow);
		EventDispatcher.SendEvent(EventName.RegisterLocal, dc);

		Close();
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void OnValueChange()
	{
		// Input callback that only rechecks the whole form.
		InputUpdate();
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void InputUpdate()
	{
		// Each field shows icons[0] when it passes, icons[1] when it has text that fails, and
		// neither icon when empty. Every field that does not pass, empty or not, disables the
		// register button.
		bool valid = true;

		//labelLogin
		Regex regex = new Regex(@"^[a-z0-9]+$");
		bool isMatch = regex.IsMatch(labelLogin.text);
		// The field is rewritten in lowercase on every check.
		labelLogin.text = labelLogin.text.ToLower();

		// Login needs 3+ characters, no space and the pattern match: "ab" fails on length and
		// "abc" passes.
		if (labelLogin.text.Length >= 3 && labelLogin.text.IndexOf(" ") < 0 && isMatch)
		{
			labelLogin.skin.icons[0].gameObject.SetActive(true);
			labelLogin.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			if (labelLogin.text != string.Empty)
			{
				labelLogin.skin.icons[0].gameObject.SetActive(false);
				labelLogin.skin.icons[1].gameObject.SetActive(true);
			}
			else
			{
				labelLogin.skin.icons[0].gameObject.SetActive(false);
				labelLogin.skin.icons[1].gameObject.SetActive(false);
			}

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
			if (labelPassword.text != string.Empty)
			{
				labelPassword.skin.icons[0].gameObject.SetActive(false);
				labelPassword.skin.icons[1].gameObject.SetActive(true);
			}
			else
			{
				labelPassword.skin.icons[0].gameObject.SetActive(false);
				labelPassword.skin.icons[1].gameObject.SetActive(false);
			}

			valid = false;
		}
		
		//labelPassword2
		if (labelPassword2.text.Length >= 7 && labelPassword2.text == labelPassword.text)
		{
			labelPassword2.skin.icons[0].gameObject.SetActive(true);
			labelPassword2.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			if (labelPassword2.text != string.Empty)
			{
				labelPassword2.skin.icons[0].gameObject.SetActive(false);
				labelPassword2.skin.icons[1].gameObject.SetActive(true);
			}
			else
			{
				labelPassword2.skin.icons[0].gameObject.SetActive(false);
				labelPassword2.skin.icons[1].gameObject.SetActive(false);
			}

			valid = false;
		}
		
		//labelName
		if (labelName.text.Length >= 3)
		{
			labelName.skin.icons[0].gameObject.SetActive(true);
			labelName.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			if (labelName.text != string.Empty)
			{
				labelName.skin.icons[0].gameObject.SetActive(false);
				labelName.skin.icons[1].gameObject.SetActive(true);
			}
			else
			{
				labelName.skin.icons[0].gameObject.SetActive(false);
				labelName.skin.icons[1].gameObject.SetActive(false);
			}

			valid = false;
		}
		
		//labelEmail
		bool isEmail = Regex.IsMatch(labelEmail.text, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
		if (isEmail)
		{
			labelEmail.skin.icons[0].gameObject.SetActive(true);
			labelEmail.skin.icons[1].gameObject.SetActive(false);
		}
		else
		{
			if (labelEmail.text != string.Empty)
			{
				labelEmail.skin.icons[0].gameObject.SetActive(false);
				labelEmail.skin.icons[1].gameObject.SetActive(true);
			}
			else
			{
				labelEmail.skin.icons[0].gameObject.SetActive(false);
				labelEmail.skin.icons[1].gameObject.SetActive(false);
			}

			valid = false;
		}

		// The policy checkbox must be ticked even when every field passes.
		if (!checkboxPolicy.check)
			valid = false;

		buttonRegister.disabled = !valid;
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void ViewPolicy()
	{
		// Opens the privacy policy as a separate 3D window, passing 0; this page sends no hide for
		// itself.
		EventDispatcher.SendEvent(EventName.Window3DShow, WindowName.PAGE_3D_PRIVACY_POLICY, 0);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	void Update()
	{
		// Tab moves focus to the next tabObjs entry, wrapping from the last back to the first.
		if (Input.GetKeyUp(KeyCode.Tab))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject curObj = eventSystem.currentSelectedGameObject;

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

		// Enter on the last entry calls Send, which still returns while the button is disabled; on
		// any other entry focus moves forward without wrapping. With nothing selected it returns
		// at once.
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
					if (i == tabObjs.Count - 1)
						Send();
					else
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));

					break;
				}
			}
		}
	}
}
