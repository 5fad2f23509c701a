/*
 * Runs the statistics page. Awake subscribes to dispatcher events and lays out the page in one of
 * several modes read from MainModel.instance.stat_model: a send phrase, a friend comparison, or
 * the user's own statistics, with a full-friend-statistic title on top. Dropdown and toggle
 * handlers write the category, root count, statistic type and dates into stat_model, show the
 * loading indicator and request data through GoToStatisticInfo or GetAnalysisData. Results come
 * back as events. SetupRootStatisticInfo and ShowLineStatShortTable rebuild the rows under
 * rootItems, and ShowStatisticAnalysisData fills the analysis text and voices it; each of them
 * hides the loading indicator. Hide closes the window and resets the request parameters to their
 * defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Caltevex;

public class UIPage_Statistic : MonoBehaviour
{
	/// <summary>
	/// Period choices held by the time_type field.
	/// </summary>
	public enum TimeType
	{
		ALL,
		DAY,
		WEEK,
		MONTH,
		YEAR,
		CHOOSE
	}
    /// <summary>
    /// Anchored Y positions and extra resizer heights for the default and friend-compare layouts.
    /// Awake picks one set, and ShowAnalysis and ShowMainStatistic later overwrite the resizer
    /// height.
    /// </summary>
    private const float DEFAULT_GRAPH_BUTTONS_Y = -180f;
    private const float COMPARE_GRAPH_BUTTONS_Y = -115f;

	private const float DEFAULT_LIST_Y = -590f;
	private const float COMPARE_LIST_Y = -197f;

	private const float RESIZER_COMPARE_ADD_SIZE = 270f;
	private const float RESIZER_DEFAULT_ADD_SIZE = 655f;


	private int stat_category = 103;
	private int roots_count = 22;

    public string title;

    public GameObject main_stat_button;
    public GameObject analysis_stat_button;

    public GameObject main_statistic_container;
    public GameObject analysis_statistic_container;

    public Text analysis_text;
    public GameObject analysis_type_list; 
    public GameObject analysis_date_list; 
    /// <summary>
    /// ChangeTime assigns these together with stat_model's dates. They stay empty until a period is
    /// chosen, so an analysis request made earlier sends empty dates. They are also part of the
    /// voice message id.
    /// </summary>
    private string start_analysis_date = String.Empty; 
    private string end_analysis_date = String.Empty;
    /// <summary>
    /// The dropdown list that ShowStatInfo toggles and that HideStatInfo and GetStatInfo close.
    /// ShowAnalysis points it at analysis_type_list.
    /// </summary>
    public GameObject current_list;

    public Dropdown analysis_drop_type_button;
    public Dropdown analysis_drop_date_button;

    public GameObject selfDropList;
    public GameObject friendCompareDropList;

    public GameObject dateDropList;

    public UIPage_StatisticItem listItem;
    public UIPage_StatisticItem shortListItem;
    public UIPage_StatisticItem miniListItem;

    public Transform rootItems;

    public ExtendsStatisticType statistic_type = ExtendsStatisticType.BASE;

    public UIButton user_button;

    public InputField test_date_txt;

    public UIGraphController graph_controller;

    public CustomToggleButton pie_graph_button;
    public CustomToggleButton line_graph_button;

    public CustomToggleButton ddd_button;

    public RectTransform main_container;

    public GameObject statistic_resize_container_listener;
    public GameObject analysis_resize_container_listener;
    public CustomAutoReSizeLayout resizer;

    public RectTransform graph_buttons_container;
    public RectTransform compare_title_container;
    public RectTransform statistic_elements_container;
    

	public Text compare_friend_title_txt;
	public Text compare_friend_name_txt;





    /// <summary>
    /// These are static, so the calendar range is shared by every page instance. It starts at the
    /// date on which the class is first used, and CalendarSelectDate keeps it ordered.
    /// </summary>
    static int dayFrom = DateTime.Now.Day, monthFrom = DateTime.Now.Month, yearFrom = DateTime.Now.Year,
	dayTo = DateTime.Now.Day, monthTo = DateTime.Now.Month, yearTo = DateTime.Now.Year;

	UIWindow window;
	private Dictionary<int, DC_GetRootsItem> roots;
	DC_Receive_GetRootsData data;
	bool showed = false;
	bool selectTimeFrom = false;
	bool showRules = false;
	TimeType time_type;

    bool is_stat_info_mode = false;

    /// <summary>
    /// Holds one of the Method analysis names chosen by dropdown index. It is passed to
    /// GetAnalysisData and starts the voice message id.
    /// </summary>
    string current_analysis_type = string.Empty;

    /// <summary>
    /// Objects made visible in Show only for users with ROOT or DEVELOPER access.
    /// </summary>
    public List<GameObject> hideObjs;

    

	/// <summary>
	/// Registers the dispatcher handlers and applies the default layout first; the mode branches
	/// below then override parts of it, so the defaults must stay ahead of them.
	/// </summary>
	void Awake()
	{
        EventDispatcher.SendEvent(EventName.LoadingShow);

		roots = new Dictionary<int, DC_GetRootsItem>();
		window = gameObject.transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		listItem.gameObject.SetActive(false);
		ViewList(false);
		EventDispatcher.Add(EventName.CalendarSelectDate, CalendarSelectDate);
		EventDispatcher.Add(EventName.StatisticSelectRule, StatisticSelectRule);
        EventDispatcher.Add(EventName.SendLineStatisticShortTable, ShowLineStatShortTable);
        EventDispatcher.Add(EventName.ShowStatisticAnalysisData, ShowStatisticAnalysisData);
        EventDispatcher.Add(EventName.SetupRootStatisticInfo, SetupRootStatisticInfo);

        this.friendCompareDropList.SetActive(false);

        this.compare_title_container.gameObject.SetActive(false);

        main_stat_button.gameObject.SetActive( true );
		analysis_stat_button.gameObject.SetActive( true );

        this.compare_title_container.gameObject.SetActive(false);

        this.statistic_elements_container.anchoredPosition = new Vector2 (this.statistic_elements_container.anchoredPosition.x, DEFAULT_LIST_Y);
        this.graph_buttons_container.anchoredPosition = new Vector2 (graph_buttons_container.anchoredPosition.x, DEFAULT_GRAPH_BUTTONS_Y);
        
        this.graph_controller.gameObject.SetActive(true);

        this.resizer.additional_size = new Vector2(this.resizer.additional_size.x,RESIZER_DEFAULT_ADD_SIZE);

		// With a send phrase set, the default layout stays and stat_model is not touched.
		if (MainModel.instance.stat_model.send_phrase != string.Empty) 
		{


			
		}
		else if ( MainModel.instance.stat_model.is_friend_compare ) 
		{

			// Friend comparison hides the page switch buttons, the date list, the line graph
			// button and the graph controller. It widens the pie and 3D buttons to 200, swaps the
			// self drop list for the compare one, and moves the list and buttons to the compare
			// positions.
			main_stat_button.gameObject.SetActive( false );
			analysis_stat_button.gameObject.SetActive( false );

			this.dateDropList.SetActive(false);

            this.compare_title_container.gameObject.SetActive(true);

            this.resizer.additional_size = new Vector2(this.resizer.additional_size.x,RESIZER_COMPARE_ADD_SIZE);

            this.compare_friend_title_txt.text = "Сравнение статистики с пользователем";

            this.line_graph_button.gameObject.SetActive(false);
            this.pie_graph_button.GetComponent<RectTransform>().sizeDelta = new Vector2(200,this.pie_graph_button.GetComponent<RectTransform>().sizeDelta.y);
            this.ddd_button.GetComponent<RectTransform>().sizeDelta = new Vector2(200,this.ddd_button.GetComponent<RectTransform>().sizeDelta.y);
            graph_controller.gameObject.SetActive(false);

            this.selfDropList.SetActive(false);
			this.friendCompareDropList.SetActive(true);

			this.compare_friend_name_txt.text = MainModel.instance.stat_model.friend_name;

            this.statistic_elements_container.anchoredPosition = new Vector2 (this.statistic_elements_container.anchoredPosition.x, COMPARE_LIST_Y);

            this.graph_buttons_container.anchoredPosition = new Vector2 (graph_buttons_container.anchoredPosition.x, COMPARE_GRAPH_BUTTONS_Y);

		} 
		else 
		{

			// Own statistics resets the model to the defaults that Hide also restores: category
			// 103, 22 roots, BASE.
			MainModel.instance.stat_model.current_category = 103;
			MainModel.instance.stat_model.current_root_count = 22;
			MainModel.instance.stat_model.statistic_type = ExtendsStatisticType.BASE;

		}

		// Checked after the branch above, so it can combine with any of those modes. It adds the
		// user title and hides the page switch buttons.
		if (MainModel.instance.stat_model.is_full_friend_statistic) 
		{

            this.compare_title_container.gameObject.SetActive(true);

			this.compare_friend_title_txt.text = "Статистика пользователя";
			this.compare_friend_name_txt.text = MainModel.instance.stat_model.friend_name;

			this.main_stat_button.gameObject.SetActive( false );
			this.analysis_stat_button.gameObject.SetActive( false );
		}
        

        // Format "u" gives "yyyy-MM-dd HH:mm:ssZ", and splitting at the space keeps only the date
        // part.
        test_date_txt.text = System.DateTime.Now.ToString("u").Split(new char[]{' '})[0];



    }

    /// <summary>
    /// Wires the three graph toggles after Awake has set up the layout, then makes the pie toggle
    /// the selected one.
    /// </summary>
    private void Start()
    {
        
        graph_controller.Init();
        pie_graph_button.on_select_callback = OpenPieGraph;
        line_graph_button.on_select_callback = OpenLineGraph;

		ddd_button.on_select_callback = Open3D;
 
        pie_graph_button.ToggleOn();
    }

    /// <summary>
    /// Clears the line flag before requesting, so later calls to GoToStatisticInfo also take the
    /// pie path. The other two toggles are switched off so that one graph mode stays selected.
    /// </summary>
    public void OpenPieGraph()
    {
        EventDispatcher.SendEvent(EventName.LoadingShow);

        MainModel.instance.stat_model.is_line_statistic_show = false;
        graph_controller.Init();
        MainModel.instance.stat_model.GetStatsInfo(false);

        this.line_graph_button.ToggleOff();
        this.ddd_button.ToggleOff();

    }

    /// <summary>
    /// Sets the line flag so that GoToStatisticInfo fetches line data from now on, then deselects
    /// the pie and 3D toggles.
    /// </summary>
    public void OpenLineGraph()
    {

        EventDispatcher.SendEvent(EventName.LoadingShow);

        MainModel.instance.stat_model.is_line_statistic_show = true;
        graph_controller.Init();
        MainModel.instance.stat_model.GetLineGraphInfo();
 
        this.pie_graph_button.ToggleOff();
        this.ddd_button.ToggleOff();

    }


	/// <summary>
	/// Hides the 3D window and this window and puts stat_controller into 3D mode. If the controller
	/// holds a current_callback, it shows the back button with that callback.
	/// </summary>
	public void Open3D()
	{

		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.WindowHide);

		MainController.stat_controller.SetWindow3DMode();


        if( MainController.stat_controller.current_callback != null )
        {
            EventDispatcher.SendEvent(EventName.ButtonBackShow, MainController.stat_controller.current_callback );
        }

	}

    /// <summary>
    /// args[0] must be a StatisticAnalysisData. The visible text gets each non-empty header part,
    /// then every result part, each followed by a blank line.
    /// </summary>
    private void ShowStatisticAnalysisData( object[] args )
    {

        StatisticAnalysisData data = (StatisticAnalysisData)args[0];

        string voice_message = string.Empty;

        analysis_text.text = string.Empty;

        RomanStaticInfo.ErrorLog(" hex " + data.hex_statInfo);

        RomanStaticInfo.ErrorLog(" hex name " + data.hex_name);

        RomanStaticInfo.ErrorLog(" data.hex_info " + data.hex_info);

        if ( !string.IsNullOrEmpty( data.hex_statInfo ) )
        {

            analysis_text.text = data.hex_statInfo + "\n\n";

        }

        if ( !string.IsNullOrEmpty( data.hex_name ) )
        {
            
            analysis_text.text += data.hex_name + "\n\n";

        }

        if ( !string.IsNullOrEmpty( data.hex_info ) )
        {

            analysis_text.text += data.hex_info + "\n\n";

        }

        // Unlike the display text, the voice message takes all three header parts with their ". "
        // separators even when they are empty.
        voice_message += data.hex_statInfo + ". " + data.hex_name + ". " + data.hex_info + ". ";

        foreach( string part in data.result )
        {

            analysis_text.text += part + "\n\n";

            voice_message += part + ".";

        }


        Debug.LogError("message to voice " + voice_message);
        
        EventDispatcher.SendEvent(EventName.LoadingHide);

        // The id joins the type and both dates, so each type and period combination has its own
        // id.
        MainModel.instance.SendMessageToVoice( voice_message, current_analysis_type + start_analysis_date + end_analysis_date, true );

    }

    /// <summary>
    /// Points the resizer at the analysis container with an extra height of 200. It syncs the
    /// analysis type from the dropdown, and requests conclusions with empty dates only while no
    /// analysis text is shown, so a previous result is kept when returning.
    /// </summary>
    public void ShowAnalysis()
    {

        this.resizer.resize_target = analysis_resize_container_listener;
        this.resizer.additional_size = new Vector2(0,200);
        this.resizer.CheckChildrenListeners();

        current_list = analysis_type_list;
        
        this.main_statistic_container.gameObject.SetActive(false);

        this.analysis_statistic_container.gameObject.SetActive(true);

        this.ChoiseDefaultAnalysisType();

        if ( this.analysis_text.text == string.Empty )
        {

             MainModel.instance.stat_model.GetAnalysisData( Method.GET_CONCLUSIONS, string.Empty, string.Empty );

        }
        
        

    }

    /// <summary>
    /// Points the resizer back at the statistics container, stops any speech and sets the voice id
    /// to "stat" before swapping the containers.
    /// </summary>
    public void ShowMainStatistic()
    {

        

        this.resizer.resize_target = statistic_resize_container_listener;
        this.resizer.additional_size = new Vector2(0,RESIZER_DEFAULT_ADD_SIZE);
        this.resizer.CheckChildrenListeners();
        
        EventDispatcher.SendEvent(EventName.SpeechBreak);

        MainModel.instance.current_voice_message_id = "stat";

        this.main_statistic_container.gameObject.SetActive(true);

        this.analysis_statistic_container.gameObject.SetActive(false);

    }

    /// <summary>
    /// Maps dropdown index 0, 1 and 2 to conclusions, advices and prognosis. Any other index leaves
    /// current_analysis_type unchanged, and no request is sent.
    /// </summary>
    private void ChoiseDefaultAnalysisType(  )
    {

        Debug.LogError("Current Analysis value [" + this.analysis_drop_type_button + "]");

        switch ( this.analysis_drop_type_button.value )
        {

            case 0:

                this.current_analysis_type = Method.GET_CONCLUSIONS;
            
            break;
            
            case 1:

                this.current_analysis_type = Method.GET_ADVICES;

            break;

            case 2:

                this.current_analysis_type = Method.GET_PROGNOSIS;

            break;




        }

    }

    /// <summary>
    /// Uses the same index mapping as ChoiseDefaultAnalysisType, then requests the analysis at
    /// once.
    /// </summary>
    public void ChoiseAnalysisType( Dropdown dd )
    {

        switch ( dd.value )
        {

            case 0:

                this.current_analysis_type = Method.GET_CONCLUSIONS;
            
            break;
            
            case 1:

                this.current_analysis_type = Method.GET_ADVICES;

            break;

            case 2:

                this.current_analysis_type = Method.GET_PROGNOSIS;

            break;


        }

        this.SendAnalysisData();

    }

    /// <summary>
    /// Stops current speech first so that the previous analysis stops being voiced. The request
    /// uses the dates last stored by ChangeTime.
    /// </summary>
    private void SendAnalysisData()
    {
        EventDispatcher.SendEvent(EventName.SpeechBreak);

        MainModel.instance.stat_model.GetAnalysisData( this.current_analysis_type, start_analysis_date, end_analysis_date );

        EventDispatcher.SendEvent(EventName.LoadingShow);

    }

    public void GotoUserGroup()
    {

		Main.GoToStackPages ();

	}

	/// <summary>
	/// Zeroes the page's anchored position and size delta, sets the splitter to index 1 and opens
	/// the window. It shows the title and requests pie statistics. The bottom statistic line menu
	/// is shown only outside friend comparison.
	/// </summary>
	private void Show(params object[] args)
    {

		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		EventDispatcher.SendEvent(EventName.SplitterSetIndex, 1);
		EventDispatcher.SendEvent(EventName.SplitterOn);

		window.IsOpen(true, args);
        
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);

        MainModel.instance.stat_model.GetStatsInfo(false);

        test_date_txt.text = System.DateTime.Now.ToString("u").Split(new char[]{' '})[0];

        if( !MainModel.instance.stat_model.is_friend_compare )
        {

            EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, true);

        }

        foreach( GameObject _gameobject in this.hideObjs )
        {

            _gameobject.SetActive( UserData.GetAccess(LevelAccess.ROOT) || UserData.GetAccess(LevelAccess.DEVELOPER) );

        }

    }
	
	/// <summary>
	/// Stops speech with the voice id set to "empty", hides the bottom line menu and the title,
	/// clears the custom bottom buttons and purges the graph. It then closes the window and resets
	/// the request to category 103, 22 roots, empty dates and BASE.
	/// </summary>
	private void Hide(params object[] args)
    {
        MainModel.instance.current_voice_message_id = "empty";

        EventDispatcher.SendEvent(EventName.SpeechBreak);

        EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, false);

		EventDispatcher.SendEvent(EventName.Page3DTitleHide);

		MainController.ClearAllBottomCustomButtons();

        graph_controller.Purge();

		window.IsOpen(false, args);

		MainModel.instance.stat_model.SetupStatisticRequestParams( 103, 22, string.Empty, string.Empty, ExtendsStatisticType.BASE );

	}
	
	/// <summary>
	/// Registered in Awake as window.callHideEnd; it destroys this page object.
	/// </summary>
	private void Remove()
    {
		
		Destroy(gameObject);
	}
	
	public void ShowRuleList()
    {
		showRules = !showRules;
		ViewList(showRules);
	}

	/// <summary>
	/// The single request path for the main page. Line mode fetches line graph data and otherwise
	/// pie statistics is fetched, both using the category, root count, type and dates currently in
	/// stat_model.
	/// </summary>
	public void GoToStatisticInfo()
    {

		if (MainModel.instance.stat_model.is_line_statistic_show)
        {

			MainModel.instance.stat_model.GetLineGraphInfo();

		} else {

			MainModel.instance.stat_model.GetStatsInfo(false);

		}

	}

	private void GetLineStatisticInfo()
    {

		this.is_stat_info_mode = true;

	}

	/// <summary>
	/// args[0] must be a List&lt;DC_RootTableShortInfo&gt;. Clears rootItems and adds one
	/// shortListItem per entry, numbered from 1. Each row is registered with the parent's resize
	/// layout and sort group, stretched horizontally by zeroing its left and right offsets, then
	/// filled. An empty list leaves no rows but still hides the loading indicator.
	/// </summary>
	private void SetupRootStatisticInfo( params object[] args )
    {

		List<DC_RootTableShortInfo> short_info = (List<DC_RootTableShortInfo>)args[0];

        Lib.RemoveObjects(rootItems);

		int index = 1;

		foreach( DC_RootTableShortInfo info in short_info )
        {

			UIPage_StatisticItem item = Lib.AddObject<UIPage_StatisticItem>(shortListItem, rootItems, true);

			this.rootItems.GetComponent<CustomAutoReSizeLayout>().InitChild( item.GetComponent<CustomLayoutSizeListener>() );

			this.rootItems.GetComponent<CustomSortGroup>().InitChild( item.GetComponent<CustomLayoutSizeListener>() );

			item.GetComponent<RectTransform>().offsetMax = new Vector2( 0, item.GetComponent<RectTransform>().offsetMax.y );

			item.GetComponent<RectTransform>().offsetMin = new Vector2( 0, item.GetComponent<RectTransform>().offsetMin.y );

			item.SetData( index, info );

            this.rootItems.GetComponent<CustomAutoReSizeLayout>().InitChild( item.GetComponent<CustomLayoutSizeListener>() );

			index ++;

		}


		EventDispatcher.SendEvent(EventName.LoadingHide);
	}

    /// <summary>
    /// Does the same rebuild with miniListItem rows, which carry a toggle state instead of a
    /// description.
    /// </summary>
    private void ShowLineStatShortTable( params object[] args )
    {

        Lib.RemoveObjects(rootItems);

        List<DC_RootTableShortInfo> short_info = (List<DC_RootTableShortInfo>)args[0];

        int index = 1;

        foreach( DC_RootTableShortInfo info in short_info )
        {

            UIPage_StatisticItem item = Lib.AddObject<UIPage_StatisticItem>(miniListItem, rootItems, true);

            this.rootItems.GetComponent<CustomAutoReSizeLayout>().InitChild( item.GetComponent<CustomLayoutSizeListener>() );

            this.rootItems.GetComponent<CustomSortGroup>().InitChild( item.GetComponent<CustomLayoutSizeListener>() );

            item.GetComponent<RectTransform>().offsetMax = new Vector2( 0, item.GetComponent<RectTransform>().offsetMax.y );

            item.GetComponent<RectTransform>().offsetMin = new Vector2( 0, item.GetComponent<RectTransform>().offsetMin.y );

            // The first seven rows start toggled on. With ten entries, rows 8, 9 and 10 start
            // toggled off.
            if( index <= 7 )
            {

                item.SetData( index, info, true );

            }
            else
            {

                item.SetData( index, info, false );

            }

            

            index ++;

        }


        EventDispatcher.SendEvent(EventName.LoadingHide);

    }
    
	/// <summary>
	/// Only stores the flag; nothing is shown or hidden here.
	/// </summary>
	private void ViewList(bool value)
    {
		showRules = value;
	}

	/// <summary>
	/// args[0] is cast to UIButton; selecting a rule closes the rule list.
	/// </summary>
	private void StatisticSelectRule(params object[] args)
    {
		UIButton button = (UIButton)args[0];
		showRules = false;
	}


    public void ShowStatInfo()
    {

        current_list.SetActive(!current_list.activeSelf);

    }

    public void HideStatInfo()
    {

        StartCoroutine(HideStatMenu());

    }

    /// <summary>
    /// Waits 0.15 s of scaled time, since WaitForSeconds follows Time.timeScale, before closing
    /// current_list.
    /// </summary>
    private IEnumerator HideStatMenu()
    {

        yield return new WaitForSeconds( 0.15f );

        this.current_list.SetActive( false );

    }



    /// <summary>
    /// Copies the category id, root count and type from the chosen category into stat_model and
    /// into this page's statistic_type, closes the list and requests.
    /// </summary>
    public void GetStatInfo( UIStatCategory statCategory )
    {
        this.current_list.SetActive(false);
        
        EventDispatcher.SendEvent(EventName.LoadingShow);

        MainModel.instance.stat_model.current_category = statCategory.category_id;
        MainModel.instance.stat_model.current_root_count = statCategory.roots_count;
        MainModel.instance.stat_model.statistic_type = statCategory.statistic_type ;
        this.statistic_type = statCategory.statistic_type ;
        this.GoToStatisticInfo();
    }

	/// <summary>
	/// Maps the dropdown index to a type, root count and category. Index 0 and any index outside
	/// 1–9 fall back to BASE, 22 and 103. For example, index 8 gives WORDS, 12 roots and category
	/// 87.
	/// </summary>
	public void ChangeStatisticType( Dropdown dd )
    {
		int index = dd.value;

		EventDispatcher.SendEvent(EventName.LoadingShow);

		ExtendsStatisticType new_statistic_type = ExtendsStatisticType.BASE;

		int root_count = 22;

		int category = 103;

		switch( index )
		{
		case 0:
		default: 
				
				new_statistic_type = ExtendsStatisticType.BASE;
				root_count = 22;
				category = 103;
				
			break;
			
			case 1:
				
				new_statistic_type = ExtendsStatisticType.WISH;
				root_count = 7;
				category = 0;

			break;

			case 2:

				new_statistic_type = ExtendsStatisticType.ACTION;
				root_count = 12;
				category = 1;

			break;

			case 3:
				
				new_statistic_type = ExtendsStatisticType.EMOTION;
				root_count = 22;
				category = 102;

			break;

			case 4:
				
				new_statistic_type = ExtendsStatisticType.STRENGTH_VECTOR;
				root_count = 22;
				category = 102;

			break;

			case 5:
				
				new_statistic_type = ExtendsStatisticType.ACTIVITY;
				root_count = 22;
				category = 103;

			break;

			case 6:
				
				new_statistic_type = ExtendsStatisticType.INSULARITY;
				root_count = 22;
				category = 102;

			break;

			case 7:
				
				new_statistic_type = ExtendsStatisticType.INSTINCT;
				root_count = 22;
				category = 103;

			break;

			case 8:
				
				new_statistic_type = ExtendsStatisticType.WORDS;
				root_count = 12;
				category = 87;

			break;

			case 9:
				
				new_statistic_type = ExtendsStatisticType.BEHAVIOR;
				root_count = 12;
				category = 87;

			break;
		}

		MainModel.instance.stat_model.current_category = category;
		MainModel.instance.stat_model.current_root_count = root_count;
		MainModel.instance.stat_model.statistic_type = new_statistic_type;
        this.GoToStatisticInfo();

	}

    /// <summary>
    /// Indexes 1, 2 and 3 cover the last 7, 30 and 365 days up to now, and index 0 uses now for
    /// both ends. Any other index leaves both dates empty. Dates use format "s"
    /// (yyyy-MM-ddTHH:mm:ss) with a literal "Z" appended.
    /// </summary>
    public void ChangeTime( Dropdown dd )
    {
        EventDispatcher.SendEvent(EventName.LoadingShow);

        DateTime now = System.DateTime.Now;

        DateTime before7days = System.DateTime.Now.AddDays(-7);

        DateTime before30days = System.DateTime.Now.AddDays(-30);

        DateTime before365days = System.DateTime.Now.AddDays(-365);

        string date_from = string.Empty;

        string date_to = string.Empty;

        if( dd.value != 0 )
        {

            if(dd.value == 1)
            {

                date_from = before7days.ToString("s") + "Z";
                date_to = now.ToString("s") + "Z";

            }

            if(dd.value == 2)
            {

                date_from = before30days.ToString("s") + "Z";
                date_to = now.ToString("s") + "Z";

            }

            if(dd.value == 3)
            {

                date_from = before365days.ToString("s") + "Z";
                date_to = now.ToString("s") + "Z";

            }

        }

        if( dd.value == 0 )
        {

            date_from = now.ToString("s") + "Z";
            date_to = now.ToString("s") + "Z";

        }

        MainModel.instance.stat_model.current_date_from = start_analysis_date = date_from;

        MainModel.instance.stat_model.current_date_to = end_analysis_date = date_to;

        // The active container decides which kind of request is sent for the new period.
        if( this.analysis_statistic_container.gameObject.activeSelf )
        {

            this.SendAnalysisData();

        }
        else
        {

            this.GoToStatisticInfo();

        }

    }

	public void Send()
    {
	}

	

	/// <summary>
	/// Removes the rows and sends a DEL_USER_WORDS request to STATISTIC_DB with user_id 0 in the
	/// JSON body.
	/// </summary>
	public void Clear()
    {
        Lib.RemoveObjects(rootItems);
        EventDispatcher.SendEvent(EventName.Request, Agent.STATISTIC_DB, Method.DEL_USER_WORDS, "{\"user_id\":0}");
    }

	/// <summary>
	/// Marks the next calendar pick as the start date and opens the Calendar window preset to the
	/// stored start.
	/// </summary>
	public void CalendarFrom()
    {
		selectTimeFrom = true;
		DC_Date date = new DC_Date();
		date.day = dayFrom;
		date.month = monthFrom;
		date.year = yearFrom;
		EventDispatcher.SendEvent(EventName.WindowShow, "Calendar", 0, date);
	}

	/// <summary>
	/// Marks the next calendar pick as the end date and presets the calendar to the stored end.
	/// </summary>
	public void CalendarTo()
    {
		selectTimeFrom = false;
		DC_Date date = new DC_Date();
		date.day = dayTo;
		date.month = monthTo;
		date.year = yearTo;
		EventDispatcher.SendEvent(EventName.WindowShow, "Calendar", 0, date);
	}

	public void ClearStatisticWords()
    {

		MainModel.instance.stat_model.ClearWords();

	}

	public void LoadTextForParse()
    {

		MainModel.instance.stat_model.LoadTextForParse(test_date_txt.text);

	}

	/// <summary>
	/// args[0] must be a DC_Date. Dates compare as year*10000+month*100+day. For example, a start
	/// of day 15 of month 3 gives 10000*year+315, and an end of day 2 of month 4 in the same year
	/// gives 10000*year+402, so the range is kept. A start later than the end moves the end onto
	/// it.
	/// </summary>
	private void CalendarSelectDate(params object[] args)
    {
		DC_Date date = (DC_Date)args[0];
		if (selectTimeFrom) {

			dayFrom = date.day;
			monthFrom = date.month;
			yearFrom = date.year;

			if (yearTo * 10000 + monthTo * 100 + dayTo < yearFrom * 10000 + monthFrom * 100 + dayFrom) {
				dayTo = dayFrom;
				monthTo = monthFrom;
				yearTo = yearFrom;
			}

		} else {
			dayTo = date.day;
			monthTo = date.month;
			yearTo = date.year;

			// Picking an end earlier than the start moves the start onto the end, so the range is
			// never reversed.
			if (yearFrom * 10000 + monthFrom * 100 + dayFrom > yearTo * 10000 + monthTo * 100 + dayTo) {
				dayFrom = dayTo;
				monthFrom = monthTo;
				yearFrom = yearTo;
			}

		}
	}
}
