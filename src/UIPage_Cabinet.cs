/*
 * Shows and edits the owner's profile. Show requests the user's info and draws a cached avatar.
 * JobResult, which receives every job result, fills both the read-only view and the edit form from
 * the info reply and also handles the save, geoposition and deletion replies. EditProfile switches
 * from contentView to contentEdit, and Save writes the form back into UserData, sends it and
 * switches back to the view. Update adds Tab and Enter navigation across the fields in tabObjs.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;
using Caltevex.Com.Agent;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPage_Cabinet : MonoBehaviour 
{
	public GameObject contentView;
	public GameObject contentEdit;
	
	public UILabel labelWords;
	public UILabel labelFullName;
	public UILabel labelAdress;
	public UILabel labelAge;
	public UILabel labelCoords;

	public UIInputField labelInputFullName;
	public UICheckbox  checkMale;
	public UICheckbox  checkFemale;
	public UIInputField labelInputDate;
	public UIInputField labelInputMoth;
	public UIInputField labelInputYear;
	public UIInputField labelInputRegion;
	public UIInputField labelInputCity;
	public UIInputField labelInputPassword;

	public Image avatar_image;

	UIWindow window;
	DC_User user;
	CustomImage user_avatar_data;

	float avatar_changer_offset_x = 60;
	float avatar_changer_offset_y = 35;
	/// <summary>
	/// tabObjs lists the input-field containers in navigation order. Each entry needs a
	/// UIInputField whose skin object is what actually gets selected.
	/// </summary>
	public List<GameObject> tabObjs;
	
	void Awake() 
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;

		EventDispatcher.Add(EventName.JobResult, JobResult);
		EventDispatcher.Add(EventName.UserAvatarChanged, UserAvatarChanged);
	}

	void UserAvatarChanged(object[] args)
	{
		user_avatar_data = (CustomImage)args[0];

		if(user_avatar_data!= null)
		{
			CreateAvatar();
		}
	}
	
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta   = Vector2.zero;		
		window.IsOpen(true, args);

		// The cube camera is turned off while the profile is open and turned back on in
		// ButtonBackSelect.
		Object.FindObjectOfType<CameraManager>().camCube.enabled = false;
		
		// назначаем заголовок
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[]{UserData.ownerUser.name});
		
		// получаем данные о пользователе
		EventDispatcher.SendEvent( EventName.LoadingShow );
		
		string str = "{\"login\":\"" + UserData.ownerUser.name + "\"}";
		EventDispatcher.SendEvent( EventName.Request, Agent.NODE_JS_AGENT, Method.GET_SIMPLE_USER_INFO, str );


		user_avatar_data = UserData.avatar_data;

		if(user_avatar_data != null)
		{
			CreateAvatar();
		}

		contentView.SetActive( true );
		contentEdit.SetActive( false );
	}

	void CreateAvatar()
	{
		// The initial 50x50 size does not last, because LoadImage resizes the texture to the
		// decoded image. That is why the sprite rectangle uses the texture's real width and
		// height. The (0, 1) pivot anchors the sprite at its top-left corner.
		Texture2D sampleTexture = new Texture2D(50, 50);
		sampleTexture.LoadImage(user_avatar_data.image_bytes);
		user_avatar_data.texture = sampleTexture;

		Sprite sprite = Sprite.Create (sampleTexture, new Rect (0, 0, user_avatar_data.texture.width, user_avatar_data.texture.height), new Vector2 (0, 1));
		avatar_image.sprite = sprite;
	}

	public void AvatarChangerOver()
	{
	}

	public void AvatarChangerOut()
	{
	}

	public void Hide(object[] args)
	{
		window.IsOpen(false, args);
	}	
	void Remove()
	{
		Destroy(gameObject);
	}
	
	//============================================================
	//
	//============================================================
	void ButtonBackSelect()
	{	
		Object.FindObjectOfType<CameraManager>().camCube.enabled = true;
		
		// Закрываем панель
		EventDispatcher.SendEvent(EventName.Page3DTitleRestore);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[]{name});
		
	}
	
	//============================================================
	//
	//============================================================	
	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_SIMPLE_USER_INFO)
		{				
			EventDispatcher.SendEvent( EventName.LoadingHide );
			
			string result = Lib.DecodeJsonString(job.result);			
			// The reply replaces UserData.ownerUser.data, and Save later edits this same object.
			UserData.ownerUser.data = DataClass.ToObject<UserDataWrapper>(result).response;
			
			labelFullName.text = UserData.ownerUser.data.fullName;
			labelInputFullName.text = UserData.ownerUser.data.fullName;
			
			if(UserData.ownerUser.data.sex == 0)
			{
				checkMale.check = true;
				checkFemale.check  = false;
			}
			else
			{
				checkMale.check = false;
				checkFemale.check  = true;
			}
			
			labelAdress.text = UserData.ownerUser.data.country + ", " + UserData.ownerUser.data.city;
			
			// The birthday is read as a date and a time separated by a space, and the date part as
			// year-month-day. For example, "1990-05-12 12:00:01" shows as "12.05.1990" and fills
			// day 12, month 05 and year 1990.
			string[] s_str = Lib.ParseStr(UserData.ownerUser.data.birthday, " ");
			string[] s_d   = Lib.ParseStr(s_str [0],"-");
			
			labelAge.text = s_d [2] + "." + s_d[1] + "." + s_d [0];
			
			labelInputDate.text = s_d[2];
			labelInputMoth.text = s_d[1];
			labelInputYear.text = s_d[0];
			
			labelInputRegion.text = UserData.ownerUser.data.country;
			labelInputCity.text = UserData.ownerUser.data.city;			
			
			// A count of 500 roots or fewer gives the Новичок rank, and 501 or more gives
			// Резидент.
			if(UserData.ownerUser.data.cntRoots <= 500)
			{
				labelWords.text = "Новичок (" + UserData.GetRatingString(UserData.ownerUser.data.cntRoots) + ")";
			}
			else
			{
				labelWords.text = "Резидент (" + UserData.GetRatingString(UserData.ownerUser.data.cntRoots) + ")";
			}
			
			// Only root or developer access requests the geoposition. The coordinates label stays
			// empty until that reply arrives.
			if(UserData.GetAccess(LevelAccess.ROOT) || UserData.GetAccess(LevelAccess.DEVELOPER))
			{
				EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.GET_USER_GEOPOSITION, "{}");
				labelCoords.text = string.Empty;
			}
		}
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.SET_SIMPLE_USER_INFO)
		{
			EventDispatcher.SendEvent(EventName.WindowModalShow, new object[]{WindowName.MODAL_MESSAGE, 0, "Профиль сохранён"});
		}
		
		
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_USER_DATA)
		{
			string result = Lib.DecodeJsonString(job.result);	
		}
		
		if(job.method.agentName == Agent.JAVA_AGENT && job.method.name == Method.GET_USER_GEOPOSITION)
		{
			string result = Lib.DecodeJsonString(job.result);	
			
			DC_Geoposition pos = DataClass.ToObject<DC_Geoposition>(result);
			
			labelCoords.text = pos.latitude + " - " + pos.longitude;
		}
		
		if(job.method.agentName == Agent.JAVA_AGENT && job.method.name == Method.DELETE_ME)
		{
			EventDispatcher.SendEvent(EventName.LogOut);
		}			
	}
	
	public void ShowAvatarEditor()
	{
		Debug.LogError("ShowAvatarEditor");
		MainController.ShowAvatarEditor();
	}
	
	public void SexMaleChanged()
	{
		checkFemale.check  = !checkMale.check;
	}
	public void SexFemaleChanged()
	{
		checkMale.check = !checkFemale.check;
	}
	
	/// <summary>
	/// Normalizes the date fields: the year is clamped to 1900..2010, the month to 0..12 and the
	/// day capped at 31, then lowered for short months. For example, 31 in month 4 becomes 30, and
	/// 30 in February becomes 28 in 2001 or 29 in 2000, since a year divisible by four counts as
	/// leap. Month and day are zero-padded, so 5 becomes 05. A non-numeric field throws before
	/// anything is written, and the swallowed exception leaves every field as typed.
	/// </summary>
	public void EndEdit(UIInputField label)
	{
		Debug.LogError("end edit");
	
		try
		{
			int y = System.Convert.ToInt32(labelInputYear.text);
			int m = System.Convert.ToInt32(labelInputMoth.text);
			int d = System.Convert.ToInt32(labelInputDate.text);
			
			if(y < 1900) y = 1900;			
			if(y > 2010) y = 2010;
			
			if(m < 0 ) m = 0;
			if(m > 12) m = 12;
			
			if(d>31) d = 31;
			
			if(d == 31)
			{
				if(m == 4 || m == 6 || m == 9 || m == 11) d = 30;
			}
			
			if(d > 28 && m == 2)
			{
				if(y % 4 == 0)
				{
					d = 29;
				}
				else
				{
					d = 28;
				}
			}
			
			
			
			labelInputYear.text = y.ToString();
			labelInputMoth.text = m.ToString();
			labelInputDate.text = d.ToString();
			
			if(labelInputMoth.text.Length == 1)
			{
				labelInputMoth.text = "0" + labelInputMoth.text;
			}
			
			if(labelInputDate.text.Length == 1)
			{
				labelInputDate.text = "0" + labelInputDate.text;
			}
		}
		catch(System.Exception)
		{
		}		
	}
	
	/// <summary>
	/// Clamps the day to 1..31, the month to 1..12 and the year to 1900..2100, with no month-length
	/// checks or padding. It writes the values back through SetText.
	/// </summary>
	public void CheckDate()
	{
		int d = System.Convert.ToInt32(labelInputDate.text);
		int m = System.Convert.ToInt32(labelInputMoth.text);
		int y = System.Convert.ToInt32(labelInputYear.text);
		
		if(d < 1)  d = 1;
		if(d > 31) d = 31;
		
		if(m < 1)  m = 1;
		if(m > 12) m = 12;		
		
		if(y < 1900) y = 1900;			
		if(y > 2100) y = 2100;		
		
		labelInputDate.SetText(d.ToString());
		labelInputMoth.SetText(m.ToString());
		labelInputYear.SetText(y.ToString());
		
	}
	
	//============================================================
	//
	//============================================================
	public void Save() 
	{
		// The shared UserData object is edited in place, so the in-memory profile changes before
		// the server answers.
		DC_UserData data = UserData.ownerUser.data;
		
		data.fullName = labelInputFullName.text;
		// The birthday is rebuilt in the "year-month-day time" shape that JobResult parses, with a
		// fixed time of day. Sex is stored as 0 for male and 1 otherwise.
		data.birthday = labelInputYear.text + "-" + labelInputMoth.text + "-" + labelInputDate.text + " 12:00:01";
		if(checkMale.check)
		{
			data.sex = 0;
		}
		else
		{
			data.sex = 1;
		}
		data.country  = labelInputRegion.text;
		data.city     = labelInputCity.text;
		
		// The JSON is built by hand, with each string value passed through EscapeJson and sex
		// written as a bare number.
		string str = "{\"username\" : \"" + EscapeJson(UserData.ownerUser.name) +
		"\",\"birthday\" : \"" + EscapeJson(data.birthday) +
		"\", \"country\" : \"" +    EscapeJson(data.country) +
		"\", \"city\" : \"" +       EscapeJson(data.city) +
		"\", \"sex\" : " +          data.sex +
		", \"fullName\" : \""+      EscapeJson(data.fullName) +
		"\"}";

		
		EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.SET_SIMPLE_USER_INFO, str);
		
		// The view labels are updated locally. The SET_SIMPLE_USER_INFO reply only brings up a
		// confirmation message.
		labelFullName.text = data.fullName;
		labelAdress.text = data.country + ", " + data.city;
		labelAge.text = labelInputDate.text + "." + labelInputMoth.text + "." + labelInputYear.text;
		
		contentView.SetActive(true);
		contentEdit.SetActive(false);
	}
	
	static string EscapeJson(string value)
	{
		if(value == null) return value;
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}
	
	//============================================================
	//
	//============================================================
	public void UserRemoveDialog()
	{
		string str = "{\"login\" : \"" + UserData.ownerUser.name + "\"}";
		// The modal receives UserRemove as its callback, so sending the deletion request is left
		// to the modal.
		EventDispatcher.SendEvent(EventName.WindowModalShow, new object[]{"Modal_Dialog", 0, "Удалить аккаунт " + UserData.ownerUser.name + " ?", (System.Action)UserRemove});
	}
	
	public void PasswordChange()
	{
		// A second password-change page does not open while the static showed flag says one is
		// already visible.
		if(UIPage_3D_PassChange.showed) return;
		
		EventDispatcher.SendEvent(EventName.WindowShow, new object[]{"Page_PassChange", 0});
	}
	
	void UserRemove()
	{
		EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.DELETE_ME, "{}");
	}
	
	public void EditProfile()
	{
		contentView.SetActive(false);
		contentEdit.SetActive(true);
	}
	
	void Update()
	{
		// Tab moves focus to the next field in tabObjs and wraps from the last field to the first.
		// The selected object is a field's skin, so its parent is the object compared against the
		// list.
		if(Input.GetKeyUp(KeyCode.Tab))
		{
			EventSystem system = EventSystem.current;
			
			GameObject g = system.currentSelectedGameObject;
			if(g != null)
			{
				g = g.transform.parent.gameObject;
			}			
			
			for(int i=0; i<tabObjs.Count; i++)
			{
				GameObject gc = tabObjs[i];
				
				if(gc == g)
				{
					if(i == tabObjs.Count - 1)
					{
						system.SetSelectedGameObject(tabObjs [0].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(system));
					}
					else
					{
						system.SetSelectedGameObject(tabObjs [i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(system));
					}
					break;
				}
			}
		}
		
		// Enter also moves to the next field but stops at the last one instead of wrapping. It
		// does nothing when no object is selected.
		if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			EventSystem system = EventSystem.current;
			GameObject g = system.currentSelectedGameObject;
			if(g != null)
			{
				g = g.transform.parent.gameObject;
			}
			else return;
			
			
			for(int i=0; i<tabObjs.Count; i++)
			{
				GameObject gc = tabObjs[i];
				
				if(gc == g)
				{
					if(i == tabObjs.Count - 1)
					{
					}
					else
					{
						system.SetSelectedGameObject(tabObjs [i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(system));
					}
					break;
				}
			}
		}
	}
}

/// <summary>
/// Shape of the geoposition reply that JobResult deserializes and shows as "latitude - longitude".
/// </summary>
public class DC_Geoposition
{
	public float	latitude;
	public float	longitude;
}
