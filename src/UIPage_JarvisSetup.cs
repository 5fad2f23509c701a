/*
 * Drives a visualization settings page. Text fields feed particle parameters into PS_Manager, and
 * a dropdown picks a mode that Jarvis.mode stores for later replies. Mode 0 is root input, mode 1
 * is lines, and higher modes show roots with labels. Root 3D data is requested and flattened, with
 * parent chains, into Jarvis.showRoots. Modes 3 and up then fetch root attributes to label them.
 * In lines mode, user root statistics are requested by hand or on a timer and turned into a
 * percentage string for JarvisShowLines, and user counts are shown on the 3D page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Caltevex;

public class UIPage_JarvisSetup : MonoBehaviour {
	public string title;
	public Dropdown selDrop;
	public GameObject setupJarvis;
	public GameObject setupInfo;
	public UILabel labelInfo;
	public UIButton buttonShowLines;
	public UIInputField inputPeriod;
	public UIInputField inputFreq;
	public UICheckbox checkboxAuto;
	public UIInputField inputMin;
	public UIInputField inputMax;
	public UIInputField inputDen;
	public UIInputField inputSpeed;
	public UIInputField inputSize;
	public UIInputField inputLogin;
	
	private UIWindow window;
	private string inputTextRoots;
	private float timer;
	private DC_GetUserRootStat dataRootStat;
	
	void Awake() {
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		EventDispatcher.Add(EventName.InputFieldChanged, InputFieldChanged);
		EventDispatcher.Add(EventName.JarvisShowLinesReady, JarvisShowLinesReady);
		EventDispatcher.Add(EventName.JobResult, JobResult);
	}
	
	public void Show(object[] args) {
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		window.IsOpen(true, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);
		
		UpdateSetup();
		RootInput();
		checkboxAuto.check = false;
		
		EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.GET_USERS_INFO, "{}");
	}
		
	public void Hide(object[] args) {
		window.IsOpen(false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
	}
	
	private void Remove() {
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Fields are parsed in order and one exception ends the block, so values before a bad field
	/// stay applied. If inputDen is not a number, valMin and valMax change while density, speed and
	/// size keep their old values.
	/// </summary>
	private void UpdateSetup(){
		PS_Manager ps = FindObjectOfType<PS_Manager>();
		try{
		ps.valMin = Convert.ToSingle(inputMin.text);
		ps.valMax = Convert.ToSingle(inputMax.text);
		ps.density = Convert.ToSingle(inputDen.text);
		ps.speed = Convert.ToSingle(inputSpeed.text);
		ps.size = Convert.ToSingle(inputSize.text);
		} catch (Exception){}
	}
	
	private void InputFieldChanged(object[] args){
		UpdateSetup();
		UIInputField inputField = (UIInputField)args[0];
		// Keeps only the characters in the pattern's class and joins the matches, so "аб, x1"
		// becomes "аб,1".
		if(inputField.value == "roots") {
			inputTextRoots = inputField.text;
			MatchCollection matches = Regex.Matches(inputTextRoots, "[\\,0-9абгдеузхтйКлмнсНпцкршТ]+");
			inputTextRoots = string.Empty;
			foreach(Match match in matches)
				inputTextRoots += match.Value;
			inputField.text = inputTextRoots;
		}
	}
	
	private void JarvisShowLinesReady(){
		buttonShowLines.disabled = false;
	}
	
	/// <summary>
	/// The mode is stored before the request goes out, because JobResult chooses what to do with
	/// the GET_ROOTS_3D reply by Jarvis.mode.
	/// </summary>
	public void OnValueChange(){
		Jarvis.mode = selDrop.value;
		switch(selDrop.value){
			case 0:RootInput ();break;
			case 1:JarvisShow();break;
			default:RootShow();break;
		}
	}
	
	private void RootInput(){
		Jarvis.showRay = true;
		setupJarvis.SetActive(false);
		setupInfo.SetActive(true);
		labelInfo.text = string.Empty;
		EventDispatcher.SendEvent(EventName.JarvisInputRoots, true);
	}
	
	private void JarvisShow(){
		Jarvis.showRay = false;
		setupJarvis.SetActive(true);
		setupInfo.SetActive(false);
		EventDispatcher.SendEvent(EventName.JarvisInputRoots, false);
		
		Jarvis.showRoots = null;
		EventDispatcher.SendEvent(EventName.JarvisShowRoots);
		// Stays disabled until JobResult, in mode 1, fires JarvisShowLinesReady for the newly
		// requested roots.
		buttonShowLines.disabled = true;
		string str = "{\"root_list\":\"" + Lib.GetAllRoots() + "\"}";
		EventDispatcher.SendEvent(EventName.Request, Agent.CUBE, Method.GET_ROOTS_3D, str);
	}
	
	private void RootShow(){
		Jarvis.showRay = false;
		setupJarvis.SetActive(false);
		setupInfo.SetActive(true);
		labelInfo.text = string.Empty;
		EventDispatcher.SendEvent(EventName.JarvisInputRoots, false);
		string str = "{\"root_list\":\"" + Lib.GetAllRoots() + "\"}";
		EventDispatcher.SendEvent(EventName.Request, Agent.CUBE, Method.GET_ROOTS_3D, str);
	}
	
	/// <summary>
	/// Auto mode works only when no roots were typed. The timer starts at zero, so the first
	/// request goes out on the first frame after the checkbox is set, then every inputFreq seconds;
	/// "5" means roughly every five seconds.
	/// </summary>
	private void Update(){
		if(checkboxAuto.check && string.IsNullOrEmpty(inputTextRoots)){
			timer -= Time.deltaTime;
			if(timer <= 0) {
				timer = Convert.ToInt32(inputFreq.text);
				JarvisShowSend();
			}
		}
	}

	
	/// <summary>
	/// Typed roots go straight to the line display. Otherwise it requests statistics for the last
	/// inputPeriod seconds: period 60 gives begin = now minus 60 s. Times use the "u" format with
	/// the trailing Z removed, and userName is added only when a login is entered.
	/// </summary>
	public void JarvisShowSend(){
		if(!string.IsNullOrEmpty(inputTextRoots)){
			EventDispatcher.SendEvent(EventName.JarvisShowLines, inputTextRoots);
		}
		else{
			int period = Convert.ToInt32(inputPeriod.text);
			DateTime time_begin = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(period));
			DateTime time_end = DateTime.UtcNow;
			string arg = "{\"begin\":\"" + time_begin.ToString("u").Replace("Z",string.Empty) + "\",\"end\":\"" + time_end.ToString("u").Replace("Z",string.Empty) + "\"";
			if(inputLogin.text != string.Empty)
				arg += ",\"userName\":\"" + inputLogin.text + "\"";
			arg += "}";
			DebugLog.Write(DebugLogType.Jarvis, "getUserRootStat", arg, string.Empty);
			EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.GET_USER_ROOT_STAT, arg);
		}
	}
	
	private void JobResult(object[] args){
		DC_Job job = (DC_Job)args[0];
		if(job.method.agentName == Agent.CUBE && job.method.name == Method.GET_ROOTS_3D) {
			string responseText = Lib.DecodeJsonString(job.result);
			DC_GetRoots3D data = DataClass.ToObject<DC_GetRoots3D>(responseText);
			// An empty reply leaves the previous Jarvis.showRoots in place.
			if(data.response.Count == 0) return;
			List<DC_Root3DItem> list = new List<DC_Root3DItem>();
			foreach(var item in data.response){
				DC_Root3DItem db = new DC_Root3DItem();
				db.id = item.id;
				db.root = item.root;
				db.coord = item.coord;
				db.stat = item.stat;
				list.Add(db);
				// Links each parent to the previous node through db.parent and adds it to the list
				// too, so one item with two parents adds three entries.
				for(int i = 0; i < item.parents.Count; i++){
					db.parent = item.parents[i];
					db = db.parent;
					list.Add(db);
				}
			}
			switch(Jarvis.mode){
				case 0:
					Jarvis.showRoots = list;
					EventDispatcher.SendEvent(EventName.JarvisShowRoots);
					break;
				case 1:
					Jarvis.showRoots = list;
					EventDispatcher.SendEvent(EventName.JarvisShowLinesReady);
					break;
				case 2:
					Jarvis.showRoots = list;
					EventDispatcher.SendEvent(EventName.JarvisShowRoots);
					break;
				default:
					Jarvis.showRoots = list;
					string arg = "{\"name\":" + Lib.GetNameRoots() + "}";
					EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, "getRootByName", arg);
					break;
			}
		}
		
		// Labels each shown root whose name matches a reply root. Modes 3 to 8 use the first entry
		// of one attribute list, and mode 9 uses the root's id.
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == "getRootByName") {
			string responseText = Lib.DecodeJsonString(job.result);
			DC_GetRootByName data = DataClass.ToObject<DC_GetRootByName>(responseText);
			if(Jarvis.showRoots == null) return;
			foreach(var item1 in data.response){
				foreach(var item2 in Jarvis.showRoots){
					if(item2.root == item1.root){
						switch(Jarvis.mode){
							case 3:if(item1.attr.emotion != null && item1.attr.emotion.Count > 0) item2.text = item1.attr.emotion[0]; break;
							case 4:if(item1.attr.instinct != null && item1.attr.instinct.Count > 0) item2.text = item1.attr.instinct[0]; break;
							case 5:if(item1.attr.mechanics != null && item1.attr.mechanics.Count > 0) item2.text = item1.attr.mechanics[0]; break;
							case 6:if(item1.attr.mechanics2 != null && item1.attr.mechanics2.Count > 0) item2.text = item1.attr.mechanics2[0]; break;
							case 7:if(item1.attr.phycology != null && item1.attr.phycology.Count > 0) item2.text = item1.attr.phycology[0]; break;
							case 8:if(item1.attr.body != null && item1.attr.body.Count > 0) item2.text = item1.attr.body[0]; break;
							case 9:item2.text = Lib.GetIDByRoot(item1.root).ToString(); break;
						}
					}
				}
			}
			EventDispatcher.SendEvent(EventName.JarvisShowRoots);
		}
		
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_USER_ROOT_STAT) {
			string responseText = Lib.DecodeJsonString(job.result);
			dataRootStat = DataClass.ToObject<DC_GetUserRootStat>(responseText);
			
			// Turns frequencies into rounded percentages: freqs 3 and 1 sum to 4 and give
			// "x75,y25". An empty response leaves the string empty, so no trailing comma is cut.
			float cntSum = 0;
			foreach(var item in dataRootStat.response) cntSum += item.freq;
			string str = string.Empty;
			foreach(var item in dataRootStat.response)
				str += item.root + (int)((item.freq / cntSum) * 100 + 0.5f) + ",";
			if(str.Length > 0)
				str = str.Substring(0, str.Length - 1);
			
			DebugLog.Write(DebugLogType.Jarvis, "roots", str, string.Empty);
			EventDispatcher.SendEvent(EventName.JarvisShowLines, str);
			
			// Requests the user counts again so the root total added from dataRootStat reflects
			// this reply.
			EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.GET_USERS_INFO, "{}");
		}
		
		if(job.method.agentName == Agent.KOLUCHI_NODE_JS_AGENT && job.method.name == "getRootByName") {
			string responseText = Lib.DecodeJsonString(job.result);
			DC_RootInfo data = DataClass.ToObject<DC_RootInfo>(responseText);
			labelInfo.text = "[" + data.response[0].root + "]\n" + data.response[0].info;
		}
		
		if(job.method.agentName == Agent.JAVA_AGENT && job.method.name == Method.GET_USERS_INFO){
			string responseText = Lib.DecodeJsonString(job.result);
			DC_UsersInfo data = DataClass.ToObject<DC_UsersInfo>(responseText);
			int cntOnline = 0;
			// A user counts as online when they have at least one open session.
			foreach(var item in data.usersInfo){
				if(item.openSessions > 0) cntOnline++;
			}
			FindObjectOfType<UIPage_3D_Jarvis>().labelInfo.text = "Всего юзеров: " + data.usersInfo.Count + "\nВсего онлайн: " + cntOnline + "\n";
			if(dataRootStat != null && dataRootStat.response != null) FindObjectOfType<UIPage_3D_Jarvis>().labelInfo.text += "Всего корней: " + dataRootStat.response.Count;
		}
	}
}
