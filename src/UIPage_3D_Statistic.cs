/*
 * Runs the 3D root-statistics page. A root typed or chosen here goes to the cube agent as a
 * GET_ROOTS_3D request, and JobResult turns the reply into CubeItemAdd events for each root and
 * its parent chain, then requests info for that root by name. Info replies update the root
 * description and, for word lookups, the current root. Cube.typeJob is shared state set before
 * each request and read in JobResult to decide what a reply means. Statistic.currentRoot holds the
 * current root, and changes to it go out as CubeRootChanged, which this page also handles by
 * reloading the cube.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_Statistic : MonoBehaviour
{
	public UIInputField labelRoot;
	public UIInputField labelWord;

	public UIButton button2D;
	public UIButton buttonInfo;
	
	private UIWindow window;
	
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		// The window gets Remove as its callHideEnd callback, so the object is destroyed from
		// there, not in Hide.
		window.callHideEnd = Remove;

		EventDispatcher.Add(EventName.CubeRootChanged, CubeRootChanged);
		EventDispatcher.Add(EventName.CubeShowRoots3D, CubeShowRoots3D);
		
		// InputFieldChanged fires for any input field, so the handler filters on labelRoot.
		EventDispatcher.Add(EventName.InputFieldChanged, InputFieldChanged);
		
		EventDispatcher.Add(EventName.JobResult, JobResult);

		// Reset on creation so the page starts with an empty root.
		Statistic.currentRoot = string.Empty;
	}
	//--------------------------------------------------------------
	// Открытие окна
	//--------------------------------------------------------------
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		window.IsOpen(true, args);
		
		// Sets the splitter to index 1 and turns it on, then shows the cube interface named "Cube
		// Roots" with 0.5f.
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, 1);
		EventDispatcher.SendEvent(EventName.SplitterOn);
		
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube Roots", 0.5f);
		
		// Opens the root info 2D page first, leaving the 2D statistics button visible.
		Info();
	}
	//--------------------------------------------------------------
	// Скрытие окна
	//--------------------------------------------------------------
	public void Hide(object[] args)
	{
		// Cube items are cleared before the window hides.
		EventDispatcher.SendEvent(EventName.CubeItemsClear);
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
	private void CubeRootChanged(object[] args)
	{
		string root = (string)args[0];
		
		// Sets the label and reloads the cube for the new root; this also runs for the
		// CubeRootChanged events this page sends itself.
		labelRoot.SetText(root);
		
		Get3DByRoot();
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void InputFieldChanged(object[] args)
	{
		// Changes from any other input field are ignored.
		if (labelRoot != (UIInputField)args[0])
			return;

		// Typing in the root field updates the shared root and broadcasts it. The broadcast comes
		// back through CubeRootChanged and reloads the cube.
		Statistic.currentRoot = labelRoot.text;
		EventDispatcher.SendEvent(EventName.CubeRootChanged, Statistic.currentRoot);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void CubeShowRoots3D(object[] args)
	{
		EventDispatcher.SendEvent(EventName.CubeItemsClear);
		string word = (string)args[0];
		GetRoots(word);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void BackSpace()
	{
		// An empty root has nothing to remove.
		if (Statistic.currentRoot.Length == 0)
			return;

		// Drops the last character, so "abc" becomes "ab"; when that leaves the root empty, the
		// root info is cleared too.
		Statistic.currentRoot = Statistic.currentRoot.Substring(0, Statistic.currentRoot.Length-1);
		EventDispatcher.SendEvent(EventName.CubeRootChanged, Statistic.currentRoot);
		
		if(Statistic.currentRoot.Length == 0)
			EventDispatcher.SendEvent(EventName.CubeSetRootInfo, string.Empty);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Clear()
	{
		Statistic.currentRoot = string.Empty;
		EventDispatcher.SendEvent(EventName.CubeRootChanged, Statistic.currentRoot);
		EventDispatcher.SendEvent(EventName.CubeSetRootInfo, string.Empty);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Get3DByRoot()
	{
		// Clears the existing cube items before requesting, so the reply fills an empty cube.
		EventDispatcher.SendEvent(EventName.CubeItemsClear);
		GetRoots(labelRoot.text);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void GetRoots(string root)
	{
		// The root goes into the JSON text unchanged: "abc" gives {"root_list":"abc"}.
		string param = "{\"root_list\":\"" + root + "\"}";

		// Marks the pending job as a root load for JobResult; any later request overwrites it.
		Cube.typeJob = "root";
		EventDispatcher.SendEvent(EventName.Request, Agent.CUBE, Method.GET_ROOTS_3D, param);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void GetRootByWord()
	{
		// Word lookup: the reply makes its root current, which in turn reloads the cube through
		// CubeRootChanged.
		Cube.typeJob = "word";
		string param = "{\"word\":\"" + labelWord.text + "\"}";
		EventDispatcher.SendEvent(EventName.Request, Agent.KOLUCHI_NODE_JS_AGENT, "getWordsInfo", param);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void JobResult(object[] args)
	{
		// dc.result is decoded and parsed per agent and method; replies from other agents or
		// methods are ignored.
		DC_Job dc = (DC_Job)args[0];		
		
		if (dc.method.agentName == Agent.KOLUCHI_NODE_JS_AGENT)
		{
			// Root info by id or name. A null or empty response clears the info only when the
			// pending job is "info". Otherwise the first response item is used: "info" shows its
			// text, and "word" also makes its root current. Any other typeJob, such as "root",
			// leaves the page unchanged.
			if (dc.method.name == "getRootById" ||dc.method.name == "getRootByName")
			{
				string str = Lib.DecodeJsonString(dc.result);
				DC_RootInfo result = DataClass.ToObject<DC_RootInfo>(str);

				if (result == null || result.response.Count == 0)
				{
					if (Cube.typeJob == "info")
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, string.Empty);

					return;
				}
				
				DC_RootInfoItem data = result.response[0];

				switch (Cube.typeJob)
				{
					case "info":
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, data.info);
						break;
					
					case "word":
						Statistic.currentRoot = data.root;
						EventDispatcher.SendEvent(EventName.CubeRootChanged, Statistic.currentRoot);
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, data.info);
						break;
				}

				return;
			}
		}

		if (dc.method.agentName == Agent.KOLUCHI_NODE_JS_AGENT)
		{
			// Same handling for the getWordsInfo replies requested by GetRootByWord.
			if (dc.method.name == "getWordsInfo")
			{
				string str = Lib.DecodeJsonString(dc.result);
				DC_RootInfo result = DataClass.ToObject<DC_RootInfo>(str);

				if (result == null || result.response.Count == 0)
				{
					if(Cube.typeJob == "info")
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, string.Empty);
					
					return;
				}
				
				DC_RootInfoItem data = result.response[0];

				switch (Cube.typeJob)
				{
					case "info":
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, data.info);
						break;
					
					case "word":
						Statistic.currentRoot = data.root;
						EventDispatcher.SendEvent(EventName.CubeRootChanged, Statistic.currentRoot);
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, data.info);
						break;
				}

				return;
			}
		}

		if (dc.method.agentName == Agent.ROOT_INFO)
		{
			// Same handling for ROOT_INFO table data.
			if (dc.method.name == Method.GET_TABLE_DATA)
			{
				string str = Lib.DecodeJsonString(dc.result);
				DC_RootInfo result = DataClass.ToObject<DC_RootInfo>(str);

				if (result == null || result.response.Count == 0)
				{
					if(Cube.typeJob == "info")
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, string.Empty);
					
					return;
				}
				
				DC_RootInfoItem data = result.response[0];

				switch (Cube.typeJob)
				{
					case "info":
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, data.info);
						break;
					
					case "word":
						Statistic.currentRoot = data.root;
						EventDispatcher.SendEvent(EventName.CubeRootChanged, Statistic.currentRoot);
						EventDispatcher.SendEvent(EventName.CubeSetRootInfo, data.info);
						break;
				}
			}
		}

		if (dc.method.agentName == Agent.CUBE)
		{
			if (dc.method.name == Method.GET_ROOTS_3D)
			{
				string str = Lib.DecodeJsonString(dc.result);
				DC_GetRoots3D result = DataClass.ToObject<DC_GetRoots3D>(str);

				// An empty list adds nothing and also skips the ray update and the follow-up info
				// request.
				if (result.response.Count == 0)
					return;

				// Each root is added first, then its parents in order. Each dispatched item gets
				// its parent link right after its event, and that parent becomes the next item.
				// For parents [P1, P2], the events carry the root, P1 and P2, linked root to P1 to
				// P2. The parent objects from the reply are changed in place.
				foreach (var rootItem in result.response)
				{
					DC_Root3DItem data = new DC_Root3DItem();
					data.id = rootItem.id;
					data.root = rootItem.root;
					data.coord = rootItem.coord;
					data.stat = rootItem.stat;

					EventDispatcher.SendEvent(EventName.CubeItemAdd, data);
					for (int d = 0; d < rootItem.parents.Count; d++)
					{
						data.parent = rootItem.parents[d];
						data = data.parent;
						EventDispatcher.SendEvent(EventName.CubeItemAdd, data);
					}
				}

				// Sent once, after every item has been added.
				EventDispatcher.SendEvent(EventName.CubeItemsRayUpdate);

				//данные о корневом слове
				Cube.typeJob = "info";
				// Asks for the root by the label text as an "info" job, so the root description
				// follows each 3D load.
				string param = "{\"name\":\"" + labelRoot.text + "\"}";
				EventDispatcher.SendEvent(EventName.Request, Agent.KOLUCHI_NODE_JS_AGENT, "getRootByName", param);
			}
		}
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Statistic2D()
	{
		// Swaps which button is visible and replaces the 2D window with the statistics page for
		// the current root; Info does the reverse with the root info page.
		button2D.gameObject.SetActive(false);
		buttonInfo.gameObject.SetActive(true);
		
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Statistic", 0f, labelRoot.text);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Info()
	{
		buttonInfo.gameObject.SetActive(false);
		button2D.gameObject.SetActive(true);
		
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_RootInfo", 0f, labelRoot.text);
	}
}
