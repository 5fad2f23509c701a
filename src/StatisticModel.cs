/*
 * Client-side model for root statistics: it queues JSON requests to server agents through
 * MainModel, receives every finished job in JobResult, and turns the decoded answers into sorted
 * tables and per-day line series that it publishes through EventDispatcher. The request methods
 * read the shared parameters set by SetupStatisticRequestParams and the public flags, and the same
 * flags later tell JobResult how to parse each reply and which builder to run. Before building any
 * output, CreateSimpleData and CreateLineSimpleData check that extended info is cached for every
 * root. If any is missing they request it and stop, and the getRootByName reply re-enters them.
 * Category-type statistics (activity, strength, insularity, emotion, instinct) sum root weights
 * into persistent per-category objects that are reset before each pass, while the other types list
 * roots one by one; a separate path sends a loaded text file with a date for parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StatisticModel
{
	/// <summary>
	/// Subscribes both handlers before anything is requested, so that replies to requests queued
	/// through this model reach JobResult. It also builds the five category dictionaries, which the
	/// ACTIVITY, STRENGTH_VECTOR, INSULARITY, EMOTION and INSTINCT branches index by key without
	/// first checking that they exist.
	/// </summary>
	public StatisticModel ()
	{
		EventDispatcher.Add(EventName.JobResult, JobResult);
		EventDispatcher.Add(EventName.TxtFileLoaded, OnLoadTxtFile);

		CreateEmotions();
		CreateInstincts();
		CreateActivities();
		CreateStrength();
		CreateInsularities();
	}

	/// <summary>
	/// Queues a DIALOG request whose method name is passed in and whose key is a JSON object with
	/// begin and end, the dates placed verbatim between quotes. JobResult forwards the reply as
	/// ShowStatisticAnalysisData only when the method is GET_PROGNOSIS, GET_ADVICES or
	/// GET_CONCLUSIONS. Replies to any other DIALOG method are not handled in this class.
	/// </summary>
	public void GetAnalysisData(string analysis_method, string start_date, string end_date)
	{
		string analysis_data_key = "{\"begin\":\"" + start_date + "\",\"end\":\"" + end_date+"\"}";
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.DIALOG;
		data.queueMethod = analysis_method;
		data.queueKey = Caltevex.Lib.EncodeJsonString(analysis_data_key);
		data.timeout = 0.1f;
		MainModel.instance.AddQueueRequest(data);
	}

	public void Purge()
	{

	}

	/// <summary>
	/// Selects the branch that CreateSimpleData and CreateLineSimpleData take. It adds lemmaCnt to
	/// WORDS payloads and forms the last part of the buffer ID, so changing it changes which
	/// buffered results match.
	/// </summary>
	public ExtendsStatisticType statistic_type = ExtendsStatisticType.BASE;
	public bool is_random_statistic = false;

	/// <summary>
	/// When set, an own GET_ROOTS reply first triggers GetFriendStatsInfo. CreateSimpleData then
	/// rates each root or category by how close the own and friend weights are, instead of listing
	/// the own weights.
	/// </summary>
	public bool is_friend_compare = false;
	/// <summary>
	/// Set by GetFriendStatsInfo and cleared by GetStatsInfo. While it is true, a GET_ROOTS reply
	/// goes straight to CreateSimpleData instead of starting another friend request.
	/// </summary>
	public bool is_friend_data_loading = false;

	/// <summary>
	/// True while the line graph is the active view. After extended root info arrives, JobResult
	/// uses it to choose between CreateSimpleData and CreateLineSimpleData.
	/// </summary>
	public bool is_line_statistic_show = false;
	/// <summary>
	/// Switches the outgoing requests to GET_FRIEND_ROOTS with the friend_name wrapper. JobResult
	/// then reads only GET_FRIEND_ROOTS replies, and CreateSimpleData shows a modal message when
	/// that answer is empty.
	/// </summary>
	public bool is_full_friend_statistic = false;

	public string full_statistic_friend_id = string.Empty;
	/// <summary>
	/// Used by GetStatsInfo only when no full date range is set. The text is split into words and
	/// sent as the inputPhrase array.
	/// </summary>
	public string send_phrase = string.Empty;

	/// <summary>
	/// Placed in the friend field of every friend payload built by GetStatsInfo, GetFriendStatsInfo
	/// and GetLineGraphInfo.
	/// </summary>
	public string friend_name = string.Empty;

	/// <summary>
	/// Sent as the single rule_list element and as rootCnt. GenerateRandomChoice assigns this same
	/// pair for ACTIVITY, BASE and INSTINCT.
	/// </summary>
	public int current_category = 103;
	public int current_root_count = 22;

	/// <summary>
	/// Both must be non-empty for begin and end to be sent. If either one is empty, the request
	/// carries no date range at all.
	/// </summary>
	public string current_date_from = string.Empty;
	public string current_date_to = string.Empty;

	/// <summary>
	/// Most recent table sent by CreateSimpleData. GetStatsInfo sets it back to null at the start
	/// of every table request.
	/// </summary>
	public List<DC_RootTableShortInfo> last_info;
	//For simple statistic returns
	Dictionary<string ,List<DC_RootTableShortInfo>> buffered_simple_statistic = new Dictionary<string, List<DC_RootTableShortInfo>>();
	/// <summary>
	/// Both dictionaries are keyed by GetCurrentBufferID. GetStatsInfo returns without sending a
	/// request when the key is present, checking the friend-compare dictionary when
	/// is_friend_compare is set and the plain one otherwise.
	/// </summary>
	Dictionary<string ,List<DC_RootTableShortInfo>> friend_compare_buffered_simple_statistic = new Dictionary<string, List<DC_RootTableShortInfo>>();

	/// <summary>
	/// Last decoded own answer. Its response list feeds every CreateSimpleData branch, and in
	/// compare mode its count decides which side drives the comparison.
	/// </summary>
	public DC_RootStatisticInfoAnswer statistic_info_answer;
	/// <summary>
	/// Friend answer from GET_COMPARE_FRIEND_ROOTS. It is read only in compare mode and must be
	/// stored before CreateSimpleData runs with is_friend_compare set.
	/// </summary>
	public DC_RootStatisticInfoAnswer friend_statistic_info_answer;

	//For Line Graph
	Dictionary<string ,List<DC_RootTableShortInfo>> buffered_line_statistic_menu = new Dictionary<string, List<DC_RootTableShortInfo>>();
	/// <summary>
	/// Line series per buffer ID. GetLineGraphInfo checks it, and CheckLineStatisticBufferExist
	/// replays it together with the menu list stored at the same key in
	/// buffered_line_statistic_menu. The replay expects both dictionaries to hold that key.
	/// </summary>
	Dictionary<string ,List<List<DC_RootLineStatisticShortInfo>>> buffered_line_statistic = new Dictionary<string, List<List<DC_RootLineStatisticShortInfo>>>();

	/// <summary>
	/// Decoded per-day reply. Each element has a date and its roots, and element i supplies the
	/// date for the i-th day list in line_statistic_sorted_days.
	/// </summary>
	public DC_RootStatisticLineArrayContainer line_statistic_container;

	/// <summary>
	/// One list per day in container order. Each list holds one entry per unique root, in the order
	/// of line_statistic_all_unique_roots; both are built by SortLineStatisticData.
	/// </summary>
	List<List<DC_RootStatisticInfoItem>> line_statistic_sorted_days ;
	/// <summary>
	/// Menu entries for the line view. They are sorted by summed percent and sent as
	/// SendLineStatisticShortTable.
	/// </summary>
	List<DC_RootTableShortInfo> line_statistic_unique_roots_short_info;

	/// <summary>
	/// First occurrence of each distinct root across all days of the line reply.
	/// </summary>
	List<DC_RootStatisticInfoItem> line_statistic_all_unique_roots;

	//Short Data Stats Info
	Dictionary<DC_EmotionInfo.EmotionType , DC_EmotionInfo> emotions;
	/// <summary>
	/// Category accumulators kept for the life of the model. Their perc and root fields are
	/// overwritten on every build, so each branch resets perc to 0 before summing; friend values go
	/// into fresh local dictionaries so they never mix with these.
	/// </summary>
	Dictionary<DC_InstinctInfo.InstinctType , DC_InstinctInfo> instincts;
	Dictionary<string , DC_ActivityInfo> activities;
	Dictionary<string , DC_StrengthVector> strength;
	Dictionary<string , DC_Insularity> insularities;


	//Extends Short Info Parameters
	Dictionary<string , DC_RootStatisticExtendsInfoItem> extended_roots_info;

	/// <summary>
	/// When true, JobResult decodes GET_ROOTS and GET_FRIEND_ROOTS replies as line containers.
	/// GetLineGraphInfo sets it, and CreateLineSimpleData, GetStatsInfo and GetFriendStatsInfo
	/// clear it.
	/// </summary>
	bool is_line_statistic_call = false;
	bool is_buffer_creating = false;
	/// <summary>
	/// Copy of the GetStatsInfo argument. When it is true, an empty answer in full friend mode
	/// hides the loading indicator without showing the modal message.
	/// </summary>
	bool is_from_messages = false;

	/// <summary>
	/// Joins category, both dates and type. For example, category 103 with dates "X" and "Y" and
	/// type BASE gives "103_XY_BASE", and empty dates give "103__BASE".
	/// </summary>
	string GetCurrentBufferID()
	{
		return current_category.ToString()+"_"+current_date_from.ToString()+current_date_to.ToString()+"_"+statistic_type.ToString();
	}

	#region Create Statistic Info

	/// <summary>
	/// The two keys must match exactly the labels GetRootNameByStat returns for INSULARITY. Both
	/// builders look labels up by these strings.
	/// </summary>
	void CreateInsularities()
	{
		insularities = new Dictionary<string, DC_Insularity>();
		insularities.Add("Inside" , new DC_Insularity(DC_Insularity.InsularityType.INSIDE));
		insularities.Add("Outside" , new DC_Insularity(DC_Insularity.InsularityType.OUTSIDE));
	}

	/// <summary>
	/// Keys must match the labels GetRootNameByStat returns for STRENGTH_VECTOR. Only the label
	/// "Error" is filtered out before indexing, so any other unknown label makes the dictionary
	/// indexer throw KeyNotFoundException.
	/// </summary>
	void CreateStrength()
	{
		strength = new Dictionary<string, DC_StrengthVector>();
		strength.Add("Point", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.POINT) );
		strength.Add("Line", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.LINE) );
		strength.Add("Surface", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.SURFACE) );
		strength.Add("SpaceInOutside", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.SPACE) );
		strength.Add("Consciousness", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.CONSCIOUSNESS) );
	}

	/// <summary>
	/// Only State and Transition exist. The ACTIVITY branches index this dictionary with every
	/// returned label directly, so any other label throws KeyNotFoundException.
	/// </summary>
	void CreateActivities()
	{
		activities = new Dictionary<string, DC_ActivityInfo>();
		activities.Add("State", new DC_ActivityInfo(DC_ActivityInfo.ActivityType.STATE));
		activities.Add("Transition", new DC_ActivityInfo(DC_ActivityInfo.ActivityType.TRANSITION));
	}

	/// <summary>
	/// Creates one entry per enum value, which lets later loops over Enum.GetValues index emotions
	/// without checking that the key exists.
	/// </summary>
	void CreateEmotions()
	{
		emotions = new Dictionary<DC_EmotionInfo.EmotionType, DC_EmotionInfo>();
	
		foreach (var val in Enum.GetValues(typeof(DC_EmotionInfo.EmotionType)))
		{
			DC_EmotionInfo temp = new DC_EmotionInfo((DC_EmotionInfo.EmotionType)val);
			emotions.Add((DC_EmotionInfo.EmotionType)val , temp);
		}
	}

	/// <summary>
	/// Same pattern as CreateEmotions, with one entry for each instinct enum value.
	/// </summary>
	void CreateInstincts()
	{
		instincts = new Dictionary<DC_InstinctInfo.InstinctType, DC_InstinctInfo>();
		foreach (var val in Enum.GetValues(typeof(DC_InstinctInfo.InstinctType)))
		{
			DC_InstinctInfo temp = new DC_InstinctInfo((DC_InstinctInfo.InstinctType)val);
			instincts.Add((DC_InstinctInfo.InstinctType)val , temp);
		}
	}
	#endregion

	#region Statistic Info
	/// <summary>
	/// Handles every finished job; args[0] must be a DC_Job. Three independent checks run in order:
	/// analysis replies from DIALOG, root replies from LICENSE_AGENT, and extended root info from
	/// STATISTIC. For root replies, is_full_friend_statistic and is_line_statistic_call decide
	/// which method is accepted and which type the JSON is decoded into.
	/// </summary>
	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
	
		if (job.method.agentName == Agent.DIALOG)
		{
			if(job.method.name == Method.GET_PROGNOSIS ||
			  job.method.name == Method.GET_ADVICES ||
			  job.method.name == Method.GET_CONCLUSIONS)			
			{		
				StatisticAnalysisData data = DC_RootStatisticInfoAnswer.ToObject<StatisticAnalysisData>(Caltevex.Lib.DecodeJsonString(job.result));

				EventDispatcher.SendEvent(EventName.ShowStatisticAnalysisData, data);
			}
		}

		// In full friend mode only GET_FRIEND_ROOTS is read, so GET_ROOTS and
		// GET_COMPARE_FRIEND_ROOTS replies are ignored here.
		if (is_full_friend_statistic)
		{
			if (job.method.agentName == Agent.LICENSE_AGENT &&
			    job.method.name == Method.GET_FRIEND_ROOTS)
			{
				if (!is_line_statistic_call)
				{			
					statistic_info_answer = DC_RootStatisticInfoAnswer.ToObject<DC_RootStatisticInfoAnswer>(Caltevex.Lib.DecodeJsonString(job.result));
				
					CreateSimpleData();
				}
				else
				{
					// A parse failure is only logged. CreateLineSimpleData still runs, using
					// whatever container was stored before.
					try
					{
						line_statistic_container = DC_RootStatisticInfoAnswer.ToObject<DC_RootStatisticLineArrayContainer>(Caltevex.Lib.DecodeJsonString(job.result));
					}
					catch (Exception e)
					{
						Debug.LogError("Error parse line data " + e.Message);
					}

					CreateLineSimpleData();
				}
			}
		}
		else
		{
			// Friend side of a comparison. The own answer is already stored, because
			// GetFriendStatsInfo is sent from the GET_ROOTS branch below only after
			// statistic_info_answer has been set.
			if (job.method.agentName == Agent.LICENSE_AGENT &&
			    job.method.name == Method.GET_COMPARE_FRIEND_ROOTS)
			{

				friend_statistic_info_answer = DC_RootStatisticInfoAnswer.ToObject<DC_RootStatisticInfoAnswer>(Caltevex.Lib.DecodeJsonString(job.result));
				CreateSimpleData();
			}

			if (job.method.agentName == Agent.LICENSE_AGENT &&
			    job.method.name == Method.GET_ROOTS)
			{
				if (!is_line_statistic_call)
				{			
					statistic_info_answer = DC_RootStatisticInfoAnswer.ToObject<DC_RootStatisticInfoAnswer>(Caltevex.Lib.DecodeJsonString(job.result));

					// The first own reply in compare mode sends the friend request and defers
					// building until the friend reply arrives. GetFriendStatsInfo sets
					// is_friend_data_loading, so a later GET_ROOTS reply in the same cycle goes
					// straight to CreateSimpleData.
					if (is_friend_compare && !is_friend_data_loading	)
						GetFriendStatsInfo();
					else
						CreateSimpleData();
				}
				else
				{
					line_statistic_container = DC_RootStatisticInfoAnswer.ToObject<DC_RootStatisticLineArrayContainer>(Caltevex.Lib.DecodeJsonString(job.result));
					CreateLineSimpleData();
				}
			}


		}




		// Merges extended info, keeping the first entry seen for each root. It then reruns the
		// builder for the active view, which checks the cache again and goes on once every root is
		// present.
		if (job.method.agentName == Agent.STATISTIC &&
		    job.method.name == "getRootByName")
		{				
			DC_RootStatisticExtendsInfo answer = DC_RootStatisticInfoAnswer.ToObject<DC_RootStatisticExtendsInfo>(Caltevex.Lib.DecodeJsonString(job.result));

			// Created lazily on the first reply, which is why GetBufferedExtendRootInfo has to
			// handle a null dictionary.
			if (extended_roots_info == null)
				extended_roots_info = new Dictionary<string, DC_RootStatisticExtendsInfoItem>();

			foreach(DC_RootStatisticExtendsInfoItem info_item in answer.response)
			{
				if (!extended_roots_info.ContainsKey(info_item.root))
					extended_roots_info.Add(info_item.root , info_item);
			}

			if(!is_line_statistic_show)
				CreateSimpleData();
			else
				CreateLineSimpleData();
		}

	}

	/// <summary>
	/// Resets the per-request state, returns early when a buffered table exists for the current ID,
	/// and otherwise queues GET_ROOTS, or GET_FRIEND_ROOTS in full friend mode. The payload form is
	/// chosen in this order: a date range if both dates are set, else an input phrase if
	/// send_phrase is non-empty, else only rule_list and rootCnt. WORDS adds lemmaCnt 1 to every
	/// form.
	/// </summary>
	public void GetStatsInfo(bool is_from_messages = false)
	{
		this.is_from_messages = is_from_messages;
		last_info = null;
		is_line_statistic_call = false;
		is_line_statistic_show = false;
		// Cleared so that, in compare mode, the coming GET_ROOTS reply starts the friend request.
		is_friend_data_loading = false;

		if (!is_friend_compare)
		{
			if (buffered_simple_statistic.ContainsKey(GetCurrentBufferID()))
				return;
		}
		else
		{
			if (friend_compare_buffered_simple_statistic.ContainsKey((GetCurrentBufferID())))
				return;
		}

		string payload = string.Empty;
		QueueServerRequestData data = new QueueServerRequestData();
		// Friend payloads wrap the inner object. For example, friend "F" with category 103 and
		// count 22 gives {"friend":"F", "data":{"rule_list":[103], "rootCnt": 22}}.
		if (is_full_friend_statistic)
		{
			data.queueAgent = Agent.LICENSE_AGENT;
			data.queueMethod = Method.GET_FRIEND_ROOTS;
			
			if (current_date_from != string.Empty && current_date_to != string.Empty)
			{
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"lemmaCnt\": 1}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\"}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
			}
			else if(send_phrase != string.Empty)
			{
				// Builds a JSON string array by appending each word with a trailing comma. Words a
				// and b give ["a","b",, and the Substring call below then drops the final comma.
				string[] split_data = StringUtils.GetWords(send_phrase);
				string inputData = "[";
				foreach( string str in split_data) {
					inputData = inputData + "\"" + str + "\"" + ",";
				}
				// Removes the last character, which is the trailing comma left by the loop, before
				// the array is closed.
				inputData = inputData.Substring(0,inputData.Length - 1) + "]";
				
				
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1, "+"\"inputPhrase\":"+inputData+"}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"inputPhrase\":"+inputData+"}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
			}
			else
			{			
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+"}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
			}
		}
		else
		{
			// Same parameter forms as the friend branch, but sent as GET_ROOTS without the friend
			// wrapper.
			data.queueAgent = Agent.LICENSE_AGENT;
			data.queueMethod = Method.GET_ROOTS;
			
			if (current_date_from != string.Empty && current_date_to != string.Empty)
			{
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"lemmaCnt\": 1}";
					data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\"}";
					data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
				}
			}
			else if(send_phrase != string.Empty)
			{

				string[] split_data = StringUtils.GetWords(send_phrase);
				string inputData = "[";
				foreach( string str in split_data) {
					inputData = inputData + "\"" + str + "\"" + ",";
				}
				inputData = inputData.Substring(0,inputData.Length - 1) + "]";

				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1, "+"\"inputPhrase\":"+inputData+"}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"inputPhrase\":"+inputData+"}";
				}
			}
			else
			{			
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+"}";
				}
			}
		}

		// Sets the key for every branch, replacing the value assigned inside the date-range branch
		// above.
		data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
		data.timeout = 0.2f;
		MainModel.instance.AddQueueRequest(data);
	}

	/// <summary>
	/// Queues GET_COMPARE_FRIEND_ROOTS with the current parameters wrapped under friend_name.
	/// Unlike GetStatsInfo it has no phrase form and no buffer check. Setting
	/// is_friend_data_loading keeps JobResult from calling this again for the next own reply.
	/// </summary>
	public void GetFriendStatsInfo()
	{
		is_line_statistic_call = false;
		is_line_statistic_show = false;
		is_friend_data_loading = true;

		string payload = string.Empty;
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.LICENSE_AGENT;
		data.queueMethod = Method.GET_COMPARE_FRIEND_ROOTS;
		
		if (current_date_from != string.Empty && current_date_to != string.Empty)
		{
			if (statistic_type == ExtendsStatisticType.WORDS)
			{
				payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"lemmaCnt\": 1}";
				payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
			}
			else
			{
				payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\"}";
				payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
			}
		}
		else 
		{			
			if (statistic_type == ExtendsStatisticType.WORDS)
			{
				payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1}";
				payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
			}
			else
			{
				payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+"}";
				payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
			}
		}

		data.timeout = 0.2f;
		MainModel.instance.AddQueueRequest(data);
	}

	/// <summary>
	/// Turns statistic_info_answer, and in compare mode friend_statistic_info_answer, into one
	/// table row per root or per category. It sorts the rows by percent in descending order, stores
	/// them in last_info and sends SetupRootStatisticInfo. It runs only when extended info is
	/// cached for every own root; otherwise it requests that info and returns.
	/// </summary>
	void CreateSimpleData()
	{
		// Only own roots are checked, and the loop stops at the first root without cached info.
		bool is_all_roots_extends_info_loaded = true;

		foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
		{
			if (GetBufferedExtendRootInfo (info_item.root) == null)
			{
				is_all_roots_extends_info_loaded = false;
				break;
			}
		}

		if (!is_all_roots_extends_info_loaded)
		{
			// Lists every own root, not only the missing ones, as "a","b", with a trailing comma
			// that GetExtendsRootInfo strips.
			string roots = string.Empty;

			foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
			{
				roots += "\"" + info_item.root + "\",";
			}

			GetExtendsRootInfo(roots);
			return;
		}


		// Cleared so that a later getRootByName reply routes back here rather than to the line
		// builder.
		is_line_statistic_show = false;

		List<DC_RootTableShortInfo> new_data_table = new List<DC_RootTableShortInfo>();

		switch (statistic_type)
		{
			case ExtendsStatisticType.WISH:

				DC_RootTableShortInfo short_info;

			// In compare mode each root gets 100 minus its weight difference as a percentage of
			// the larger weight, and a root missing on the other side gets 0. The longer list
			// drives the loop, and the own list drives it when both have the same length.
			if (is_friend_compare)
			{

				if (statistic_info_answer.response.Count >= friend_statistic_info_answer.response.Count)
				{

					foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
					{
						
						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root, friend_statistic_info_answer);
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							// Example: weights 40 and 30 give a larger weight of 40 and a
							// difference of 10, so the result is 100 - 10/40*100 = 75; equal
							// weights give 100.
							compare_result = 100f - (Mathf.Abs(info_item.weight - friend_info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}
				
						// WISH rows take their label from GetWordsByRootId and their description
						// from tips.GetRootMainInfo.
						short_info = new DC_RootTableShortInfo();
						
						short_info.root_link_label = StatisticData.GetWordsByRootId(info_item.GetIDByRoot());
						short_info.percent = compare_result;
						short_info.root = info_item.root;
						short_info.description = MainModel.instance.tips.GetRootMainInfo(info_item.root);
						
						new_data_table.Add(short_info);
					}
				
				}
				else
				{
					foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
					{
						
						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item;
						friend_info_item = StatisticData.GetUserRootInfo(info_item.root, statistic_info_answer);
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(friend_info_item.weight - info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}
				
						short_info = new DC_RootTableShortInfo();
						
						short_info.root_link_label = StatisticData.GetWordsByRootId(info_item.GetIDByRoot());
						short_info.root =info_item.root;
						short_info.percent = compare_result;
						short_info.description = MainModel.instance.tips.GetRootMainInfo(info_item.root);
						new_data_table.Add(short_info);
					}
				}
			}
			else
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
				{
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = StatisticData.GetWordsByRootId(info_item.GetIDByRoot());
					short_info.root = info_item.root;
					short_info.percent = info_item.weight;
					short_info.description = MainModel.instance.tips.GetRootMainInfo(info_item.root);
					
					new_data_table.Add(short_info);
				}
			}

			break;
			// ACTION rows use GetRootNameByStat as the label and look up their description by that
			// label through GetStatisticTip.
			case ExtendsStatisticType.ACTION:
			if (is_friend_compare)
			{
				if (statistic_info_answer.response.Count >= friend_statistic_info_answer.response.Count)
				{
					
					foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
					{

						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root,friend_statistic_info_answer);

						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(info_item.weight - friend_info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}

						short_info = new DC_RootTableShortInfo();
						short_info.root_link_label = info_item.GetRootNameByStat(statistic_type);
						short_info.percent = compare_result;
						short_info.root = info_item.root;
						short_info.description = MainModel.instance.tips.GetStatisticTip(short_info.root_link_label);
						new_data_table.Add(short_info);
					}
					
				}
				else
				{
					// When the friend list is longer, rows whose label is null are skipped; the
					// own-driven loop above adds them without that check.
					foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
					{
						
						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root,statistic_info_answer);
			
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(friend_info_item.weight - info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}

						string label = info_item.GetRootNameByStat(statistic_type);
						if (label != null)
						{		
							short_info = new DC_RootTableShortInfo();
							// Keeps only the text before the first comma, so "a,b" becomes "a". A
							// comma at index 0 fails the > 0 test, and the whole label is kept.
							if (label.IndexOf(',') > 0)
								short_info.root_link_label = label.Split(',')[0];
							else
								short_info.root_link_label = label;

							short_info.root = info_item.root;
							short_info.percent = compare_result;
							short_info.description = MainModel.instance.tips.GetStatisticTip(short_info.root_link_label);
							new_data_table.Add(short_info);
						}

					}					
				}
			}
			else
			{
			
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
				{
					string label_item = info_item.GetRootNameByStat(statistic_type);
					short_info = new DC_RootTableShortInfo();
					if (label_item.IndexOf(',') > 0)
						short_info.root_link_label = label_item.Split(',')[0];
					else
						short_info.root_link_label = label_item;
					short_info.percent = info_item.weight;
					short_info.root = info_item.root;
					short_info.description = MainModel.instance.tips.GetStatisticTip(short_info.root_link_label);
					new_data_table.Add(short_info);
				}
			}
			break;
			case ExtendsStatisticType.ACTIVITY:


			// Resets the persistent sums. Each own root then adds its weight to the category named
			// by its label, and that category's root becomes the last root that contributed to it.
			activities["State"].perc = 0;
			activities["Transition"].perc = 0;
			
			foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
			{
				string instinct = info_item.GetRootNameByStat(statistic_type);
				
				// Example: State roots weighing 10 and 15 give State a perc of 25. The label must
				// be State or Transition, or the indexer throws.
				activities[info_item.GetRootNameByStat(statistic_type)].perc += info_item.weight;
				activities[info_item.GetRootNameByStat(statistic_type)].root = info_item.root;
			}
			
			if (is_friend_compare)
			{
				// A fresh dictionary keeps the friend sums separate from the shared activities.
				Dictionary<string , DC_ActivityInfo> friend_activities = new Dictionary<string, DC_ActivityInfo>();
				friend_activities.Add("State", new DC_ActivityInfo(DC_ActivityInfo.ActivityType.STATE));
				friend_activities.Add("Transition", new DC_ActivityInfo(DC_ActivityInfo.ActivityType.TRANSITION));
				
				foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
				{
					string instinct = info_item.GetRootNameByStat(statistic_type);
					
					friend_activities[info_item.GetRootNameByStat(statistic_type)].perc += info_item.weight;
					friend_activities[info_item.GetRootNameByStat(statistic_type)].root = info_item.root;
				}
				
				foreach(KeyValuePair<string , DC_ActivityInfo> kvp in activities)
				{
					short_info = new DC_RootTableShortInfo();
					// Compare mode lowercases the label; the own-only branch below uses the name
					// unchanged.
					short_info.root_link_label = kvp.Value.name.ToLower();
					
					float divider = kvp.Value.perc > friend_activities[kvp.Key].perc ? kvp.Value.perc : friend_activities[kvp.Key].perc;
					
					// Same closeness formula applied to category sums. When both sums are 0 the
					// divider is 0 and the category scores 100 instead of dividing by zero.
					float compare_result = divider > 0 ? 100f - (Mathf.Abs(kvp.Value.perc - friend_activities[kvp.Key].perc)) / divider * 100f : 100f;
					
					RomanStaticInfo.Log("Activity "+kvp.Value.root);
					short_info.root = kvp.Value.root;
					short_info.percent = compare_result;
					short_info.color = kvp.Value.color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(kvp.Value.name.ToLower());
					
					new_data_table.Add(short_info);
				}
				
			}
			else
			{
				foreach(KeyValuePair<string , DC_ActivityInfo> kvp in activities)
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = kvp.Value.name;
					short_info.percent = kvp.Value.perc;
					short_info.root = kvp.Value.root;
					short_info.color = kvp.Value.color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(kvp.Value.name.ToLower());
					
					new_data_table.Add(short_info);
				}
			}

			break;


			// Resets every vector, then adds the weight of each root to the vector named by its
			// label.
			case ExtendsStatisticType.STRENGTH_VECTOR:


			foreach(KeyValuePair<string , DC_StrengthVector> kvp in strength)
			{
				kvp.Value.perc = 0;
			}

			foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
			{
				string str_vector = info_item.GetRootNameByStat(statistic_type);
				
				// Only the label "Error" is filtered and logged. Any other label that is not a key
				// throws in the indexer before the null test is reached.
				if (str_vector != "Error" &&
				    strength[str_vector] != null)
				{
					strength[str_vector].perc += info_item.weight;
					strength[str_vector].root = info_item.root;
				}
				else
				{
					RomanStaticInfo.ErrorLog(str_vector + " does not exist in strength lib");
				}
			}
			
			if (is_friend_compare)
			{
				Dictionary<string , DC_StrengthVector> friend_strength = new Dictionary<string, DC_StrengthVector>();
				friend_strength.Add("Point", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.POINT) );
				friend_strength.Add("Line", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.LINE) );
				friend_strength.Add("Surface", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.SURFACE) );
				friend_strength.Add("SpaceInOutside", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.SPACE) );
				friend_strength.Add("Consciousness", new DC_StrengthVector(DC_StrengthVector.StrengthVectorType.CONSCIOUSNESS) );
				
				foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
				{
					string str_vector = info_item.GetRootNameByStat(statistic_type);
					
					if (str_vector != "Error" &&
					    friend_strength[str_vector] != null)
					{
						friend_strength[str_vector].perc += info_item.weight;
						friend_strength[str_vector].root = info_item.root;
					}
					else
					{
						RomanStaticInfo.ErrorLog(str_vector + " does not exist in strength lib");
					}
					
				}
				
				foreach(KeyValuePair<string , DC_StrengthVector> kvp in strength)
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = kvp.Value.name;
					
					float divider = kvp.Value.perc > friend_strength[kvp.Key].perc ? kvp.Value.perc : friend_strength[kvp.Key].perc;
					
					float compare_result = divider > 0 ? 100f - (Mathf.Abs(kvp.Value.perc - friend_strength[kvp.Key].perc)) / divider * 100f : 100f;
					
					short_info.root = kvp.Value.root;
					short_info.percent = compare_result;
					short_info.color = kvp.Value.color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(kvp.Value.name.ToLower());
					
					new_data_table.Add(short_info);
				}
			}
			else
			{
				
				foreach(KeyValuePair<string , DC_StrengthVector> kvp in strength)
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = kvp.Value.name;
					short_info.root = kvp.Value.root;
					short_info.percent = kvp.Value.perc;
					short_info.color = kvp.Value.color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(kvp.Value.name.ToLower());
					new_data_table.Add(short_info);
				}
			}

			break;


			// Same summing as STRENGTH_VECTOR. Here an "Error" label is skipped without a log
			// entry.
			case ExtendsStatisticType.INSULARITY:
			
			foreach(KeyValuePair<string , DC_Insularity> kvp in insularities)
			{
				kvp.Value.perc = 0;
			}
			
			foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
			{
				string str_vector = info_item.GetRootNameByStat(statistic_type);
				
				if (str_vector != "Error" &&
				    insularities[str_vector] != null)
				{
					insularities[str_vector].perc += info_item.weight;
					insularities[str_vector].root = info_item.root;
				}
			}
			
			if (is_friend_compare)
			{
				Dictionary<string , DC_Insularity> friend_insularities = new Dictionary<string, DC_Insularity>();
				friend_insularities.Add("Inside" , new DC_Insularity(DC_Insularity.InsularityType.INSIDE));
				friend_insularities.Add("Outside" , new DC_Insularity(DC_Insularity.InsularityType.OUTSIDE));
				
				foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
				{
					string str_vector = info_item.GetRootNameByStat(statistic_type);
					
					if (str_vector != "Error" &&
					    friend_insularities[str_vector] != null)
					{
						friend_insularities[str_vector].perc += info_item.weight;
						friend_insularities[str_vector].root = info_item.root;
					}
					
				}
				
				foreach(KeyValuePair<string , DC_Insularity> kvp in insularities)
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = kvp.Value.name;
					
					float divider = kvp.Value.perc > friend_insularities[kvp.Key].perc ? kvp.Value.perc : friend_insularities[kvp.Key].perc;
					
					float compare_result = divider > 0 ? 100f - (Mathf.Abs(kvp.Value.perc - friend_insularities[kvp.Key].perc)) / divider * 100f : 100f;
					
					short_info.root = kvp.Value.root;
					short_info.percent = compare_result;
					short_info.color = kvp.Value.color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(kvp.Value.name.ToLower());
					
					new_data_table.Add(short_info);
				}
			}
			else
			{
				
				foreach(KeyValuePair<string , DC_Insularity> kvp in insularities)
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = kvp.Value.name;
					short_info.root = kvp.Value.root;
					short_info.percent = kvp.Value.perc;
					short_info.color = kvp.Value.color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(kvp.Value.name.ToLower());
					new_data_table.Add(short_info);
				}
			}

			break;


			// Resets the persistent sums. Each root's weight is then split evenly across the
			// emotions GetEmotionByRootID returns for its ID.
			case ExtendsStatisticType.EMOTION:
			
			foreach(KeyValuePair<DC_EmotionInfo.EmotionType , DC_EmotionInfo> kvp in emotions)
			{
				kvp.Value.perc = 0;
			}
			
			foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
			{
				List<DC_EmotionInfo> emotion  = StatisticData.GetEmotionByRootID(info_item.GetIDByRoot(),emotions);
				
				foreach(DC_EmotionInfo currentEmotion in emotion)
				{
					// Example: weight 30 linked to three emotions adds 10 to each. An empty list
					// runs no iteration, so no division by zero happens.
					currentEmotion.perc += info_item.weight / emotion.Count;
					// outer_name and root end up holding the values of the last root that touched
					// the emotion.
					currentEmotion.outer_name = info_item.GetRootNameByStat(statistic_type);
					currentEmotion.root = info_item.root;
				}
			}
			
			if (is_friend_compare)
			{
				Dictionary<DC_EmotionInfo.EmotionType , DC_EmotionInfo> friend_emotions = new Dictionary<DC_EmotionInfo.EmotionType, DC_EmotionInfo>();
	
				foreach (var val in Enum.GetValues(typeof(DC_EmotionInfo.EmotionType)))
				{
					DC_EmotionInfo temp = new DC_EmotionInfo((DC_EmotionInfo.EmotionType)val);
					friend_emotions.Add((DC_EmotionInfo.EmotionType)val , temp);
				}
				
				foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
				{
					List<DC_EmotionInfo> emotion  = StatisticData.GetEmotionByRootID(info_item.GetIDByRoot(),friend_emotions);
					
					foreach(DC_EmotionInfo currentEmotion in emotion)
					{
						currentEmotion.perc += info_item.weight / emotion.Count;
						currentEmotion.outer_name = info_item.GetRootNameByStat(statistic_type);
						currentEmotion.root = info_item.root;
					}
				}
				
				// Rows follow enum order, and position carries the emotion ID for the view.
				foreach (var val in Enum.GetValues(typeof(DC_EmotionInfo.EmotionType)))
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = emotions[(DC_EmotionInfo.EmotionType)val].name;
					
					float divider = emotions[(DC_EmotionInfo.EmotionType)val].perc > friend_emotions[(DC_EmotionInfo.EmotionType)val].perc ? emotions[(DC_EmotionInfo.EmotionType)val].perc : friend_emotions[(DC_EmotionInfo.EmotionType)val].perc;
					
					float compare_result = divider > 0 ? 100f - (Mathf.Abs(emotions[(DC_EmotionInfo.EmotionType)val].perc - friend_emotions[(DC_EmotionInfo.EmotionType)val].perc)) / divider * 100f : 100f;
					
					short_info.root = emotions[(DC_EmotionInfo.EmotionType)val].root;
					short_info.percent = compare_result;
					short_info.color = emotions[(DC_EmotionInfo.EmotionType)val].color;
					short_info.position = emotions[(DC_EmotionInfo.EmotionType)val].ID;
					short_info.description = MainModel.instance.tips.GetStatisticTip(emotions[(DC_EmotionInfo.EmotionType)val].name.ToLower());
					new_data_table.Add(short_info);
				}
			}
			else
			{
				
				foreach (var val in Enum.GetValues(typeof(DC_EmotionInfo.EmotionType)))
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = emotions[(DC_EmotionInfo.EmotionType)val].name;
					short_info.percent = emotions[(DC_EmotionInfo.EmotionType)val].perc;
					short_info.root = emotions[(DC_EmotionInfo.EmotionType)val].root;
					short_info.color = emotions[(DC_EmotionInfo.EmotionType)val].color;
					short_info.position = emotions[(DC_EmotionInfo.EmotionType)val].ID;
					short_info.description = MainModel.instance.tips.GetStatisticTip(emotions[(DC_EmotionInfo.EmotionType)val].name.ToLower());
					new_data_table.Add(short_info);
				}
			}

			break;


			case ExtendsStatisticType.INSTINCT:

			foreach(KeyValuePair<DC_InstinctInfo.InstinctType, DC_InstinctInfo> kvp in instincts)
			{
				kvp.Value.perc = 0;
			}

			// Same even split as EMOTION, using GetInstinctByRootID and the persistent instincts
			// dictionary.
			foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
			{
				List<DC_InstinctInfo> instinct = StatisticData.GetInstinctByRootID(info_item.GetIDByRoot(),instincts);

				foreach(DC_InstinctInfo currentInstinct in instinct)
				{
					currentInstinct.perc += info_item.weight / instinct.Count;
					currentInstinct.outer_name = info_item.GetRootNameByStat(statistic_type);
					currentInstinct.root = info_item.root;
				}
			}
			
			if (is_friend_compare)
			{
				Dictionary<DC_InstinctInfo.InstinctType , DC_InstinctInfo> friend_instincts = new Dictionary<DC_InstinctInfo.InstinctType, DC_InstinctInfo>();

				foreach (var val in Enum.GetValues(typeof(DC_InstinctInfo.InstinctType)))
				{
					DC_InstinctInfo temp = new DC_InstinctInfo((DC_InstinctInfo.InstinctType)val);
					friend_instincts.Add((DC_InstinctInfo.InstinctType)val , temp);
				}

				foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
				{
					List<DC_InstinctInfo> instinct = StatisticData.GetInstinctByRootID(info_item.GetIDByRoot(),friend_instincts);
					
					foreach(DC_InstinctInfo currentInstinct in instinct)
					{
						currentInstinct.perc += info_item.weight / instinct.Count;
						currentInstinct.outer_name = info_item.GetRootNameByStat(statistic_type);
						currentInstinct.root = info_item.root;
					}
				}
				foreach (var val in Enum.GetValues(typeof(DC_InstinctInfo.InstinctType)))
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = instincts[(DC_InstinctInfo.InstinctType)val].name;

					float divider = instincts[(DC_InstinctInfo.InstinctType)val].perc > friend_instincts[(DC_InstinctInfo.InstinctType)val].perc ? instincts[(DC_InstinctInfo.InstinctType)val].perc : friend_instincts[(DC_InstinctInfo.InstinctType)val].perc;
						                                
					RomanStaticInfo.Log(" divider "+ divider);
					RomanStaticInfo.Log(" (Mathf.Abs(instincts[(DC_InstinctInfo.InstinctType)value].perc = " + Mathf.Abs(instincts[(DC_InstinctInfo.InstinctType)val].perc));
					RomanStaticInfo.Log(" friend_instincts[(DC_InstinctInfo.InstinctType)value].perc) = "+friend_instincts[(DC_InstinctInfo.InstinctType)val].perc);

					float compare_result = 0;
					if (divider > 0)
						compare_result = 100f - (Mathf.Abs(instincts[(DC_InstinctInfo.InstinctType)val].perc - friend_instincts[(DC_InstinctInfo.InstinctType)val].perc)) / divider * 100f;
					else 
						compare_result = 100;

					RomanStaticInfo.Log("compare_result = "+compare_result);
					short_info.root = instincts[(DC_InstinctInfo.InstinctType)val].root;
					short_info.percent = compare_result;
					short_info.color = instincts[(DC_InstinctInfo.InstinctType)val].color;
					short_info.description = MainModel.instance.tips.GetStatisticTip(instincts[(DC_InstinctInfo.InstinctType)val].name.ToLower());
					short_info.position = instincts[(DC_InstinctInfo.InstinctType)val].ID;
					new_data_table.Add(short_info);
				}
			}
			else
			{

				foreach (var val in Enum.GetValues(typeof(DC_InstinctInfo.InstinctType)))
				{
					short_info = new DC_RootTableShortInfo();
					short_info.root_link_label = instincts[(DC_InstinctInfo.InstinctType)val].name;
					short_info.percent = instincts[(DC_InstinctInfo.InstinctType)val].perc;
					short_info.root = instincts[(DC_InstinctInfo.InstinctType)val].root;
					short_info.color = instincts[(DC_InstinctInfo.InstinctType)val].color;
					short_info.position = instincts[(DC_InstinctInfo.InstinctType)val].ID;
					short_info.description = MainModel.instance.tips.GetStatisticTip(instincts[(DC_InstinctInfo.InstinctType)val].name.ToLower());
					new_data_table.Add(short_info);
				}
			}

			break;

			// WORDS rows skip empty labels and carry no description.
			case ExtendsStatisticType.WORDS:
			
			
			if (is_friend_compare)
			{
				if (statistic_info_answer.response.Count >= friend_statistic_info_answer.response.Count)
				{
					
					foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
					{
					
						float compare_result = 0;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root,friend_statistic_info_answer);
						
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(info_item.weight - friend_info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}
						
						string label = info_item.GetRootNameByStat(statistic_type);
						if (label != string.Empty)
						{		
							short_info = new DC_RootTableShortInfo();
							
							short_info.root_link_label = info_item.GetRootNameByStat(statistic_type);
							short_info.root = info_item.root;
							short_info.percent = compare_result;
							new_data_table.Add(short_info);
						}

					}
				}
				else
				{
					foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
					{
						
						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root,statistic_info_answer);
						
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(friend_info_item.weight - info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}
						
						string label = info_item.GetRootNameByStat(statistic_type);
						if (label != string.Empty)
						{		
							short_info = new DC_RootTableShortInfo();
							short_info.root_link_label = info_item.GetRootNameByStat(statistic_type);
							short_info.percent = compare_result;
							short_info.root = info_item.root;
							new_data_table.Add(short_info);
						}
					}
				}
					

			}
			else
			{

				
				RomanStaticInfo.Log("start parse words statistic length "+statistic_info_answer.response.Count);

				foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
				{
					string label = info_item.GetRootNameByStat(statistic_type);
					if (label != string.Empty)
					{

						short_info = new DC_RootTableShortInfo();
					
						short_info.root_link_label = info_item.GetRootNameByStat(statistic_type);
						short_info.percent = info_item.weight;
						short_info.root = info_item.root;
						new_data_table.Add(short_info);
					}
				}
				RomanStaticInfo.Log(" End Parse words statistic ");

			}
			break;

			// BEHAVIOR rows use the raw root string as their label and carry no description.
			case ExtendsStatisticType.BEHAVIOR:
			
			if (is_friend_compare)
			{
				if (statistic_info_answer.response.Count >= friend_statistic_info_answer.response.Count)
				{
					
					foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
					{

						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root, friend_statistic_info_answer);
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(info_item.weight - friend_info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}
						
						short_info = new DC_RootTableShortInfo();
						
						short_info.root_link_label = info_item.root;
						short_info.root = info_item.root;
						short_info.percent = compare_result;
						new_data_table.Add(short_info);
					}
					
				}
				else
				{
					foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
					{
						
						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root, statistic_info_answer);
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(friend_info_item.weight - info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}
						
						short_info = new DC_RootTableShortInfo();
						
						short_info.root_link_label = info_item.root;
						short_info.percent = compare_result;
						short_info.root = info_item.root;
						new_data_table.Add(short_info);
					}
				}
				
			}
			else
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
				{
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = info_item.root;
					short_info.percent = info_item.weight;
					short_info.root = info_item.root;
					new_data_table.Add(short_info);
				}
			}

			break;


			// BASE rows take their label from tips.GetRootMainStat and their description from
			// tips.GetRootMainInfo.
			case ExtendsStatisticType.BASE:

			if (is_friend_compare)
			{
				if (statistic_info_answer.response.Count >= friend_statistic_info_answer.response.Count)
				{

					foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
					{

						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root, friend_statistic_info_answer);
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(info_item.weight - friend_info_item.weight)) / max_value * 100f;
						}
						else
						{
							compare_result = 0f;
						}

						short_info = new DC_RootTableShortInfo();

						short_info.root_link_label = MainModel.instance.tips.GetRootMainStat(info_item.root);
						short_info.percent = compare_result;
						short_info.root = info_item.root;
						short_info.description = MainModel.instance.tips.GetRootMainInfo(info_item.root);
						new_data_table.Add(short_info);
					}

				}
				else
				{
					foreach(DC_RootStatisticInfoItem info_item in friend_statistic_info_answer.response)
					{

						float compare_result = 0f;
						DC_RootStatisticInfoItem friend_info_item = StatisticData.GetUserRootInfo(info_item.root, statistic_info_answer);
						if (friend_info_item != null)
						{
							float max_value = info_item.weight > friend_info_item.weight ? info_item.weight : friend_info_item.weight;
							compare_result = 100f - (Mathf.Abs(friend_info_item.weight - info_item.weight)) / max_value * 100f;

						}
						else
						{
							compare_result = 0f;
						}

						short_info = new DC_RootTableShortInfo();

						short_info.root_link_label = MainModel.instance.tips.GetRootMainStat(info_item.root);
						short_info.percent = compare_result;
						short_info.root = info_item.root;
						short_info.description = MainModel.instance.tips.GetRootMainInfo(info_item.root);

						new_data_table.Add(short_info);
					}

				}

			
			}
			else
			{
				foreach(DC_RootStatisticInfoItem info_item in statistic_info_answer.response)
				{
					short_info = new DC_RootTableShortInfo();
				
					short_info.root_link_label = MainModel.instance.tips.GetRootMainStat(info_item.root);
					short_info.percent = info_item.weight;
					short_info.description = MainModel.instance.tips.GetRootMainInfo(info_item.root);
					short_info.root = info_item.root;
					new_data_table.Add(short_info);
				}
			}

			break;

			
		}
		
		
		
		// Sorts by percent in descending order, so rows at 20, 75 and 50 end up as 75, 50, 20.
		new_data_table.Sort(delegate(DC_RootTableShortInfo a, DC_RootTableShortInfo b) {         
			float comp_a = a.percent;
			float comp_b = b.percent;
			return comp_b.CompareTo(comp_a);  
		});   

		// For an empty own answer the loading indicator is hidden here, and a modal message is
		// shown only in full friend mode when the request did not come from messages. The table is
		// still sent, with no rows for per-root types and zero-valued rows for category types.
		if(statistic_info_answer.response.Count == 0)
		{
			if(!is_from_messages && is_full_friend_statistic)
				EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_MESSAGE , 0, "Пусть твой друг больше общается со мной и копит статистику!"});
			
			EventDispatcher.SendEvent(EventName.LoadingHide);
		}
		
		last_info = new_data_table;
		EventDispatcher.SendEvent(EventName.SetupRootStatisticInfo , new_data_table);
	}

	/// <summary>
	/// Builds the line graph from line_statistic_container. Per-root types get one series per root
	/// with one point per day, and category types get one series per category. It sends the sorted
	/// menu list first and then the series, and clears is_line_statistic_call between the two
	/// events. Like CreateSimpleData, it returns after requesting extended info when any root lacks
	/// it.
	/// </summary>
	void CreateLineSimpleData()
	{
		// Runs first because the extended-info check below walks line_statistic_all_unique_roots,
		// which this call rebuilds.
		SortLineStatisticData();
		
		bool is_extends_for_roots_loaded = true;

		foreach(DC_RootStatisticInfoItem info_item in line_statistic_all_unique_roots)
		{
			if (GetBufferedExtendRootInfo(info_item.root) == null)
			{
				is_extends_for_roots_loaded = false;
				break;
			}
		}

		if (!is_extends_for_roots_loaded)
		{
			string roots = string.Empty;
			
			foreach(DC_RootStatisticInfoItem info_item in line_statistic_all_unique_roots)
			{
				roots += "\"" + info_item.root + "\",";
			}
			
			GetExtendsRootInfo(roots);
			return;
		}

		DC_RootTableShortInfo short_info;
		List<List<DC_RootLineStatisticShortInfo>> line_data_table = new  List<List<DC_RootLineStatisticShortInfo>>();
		
		// Index into line_statistic_container.response that matches the current day list. It holds
		// because SortLineStatisticData creates exactly one day list per response element, in the
		// same order.
		int cur_date_index = 0;


		switch (statistic_type)
		{
			case ExtendsStatisticType.WISH:
			
			// Menu entries start at percent 0 and get their totals from sort_info later. Roots
			// whose label equals the fixed sentinel text are left out of the menu and, below, out
			// of the series.
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (DC_RootStatisticInfoItem unique_root_item in line_statistic_all_unique_roots)
			{
				short_info = new DC_RootTableShortInfo();
				
				short_info.root_link_label = StatisticData.GetWordsByRootId(unique_root_item.GetIDByRoot());						
				short_info.percent = 0;
				short_info.root = unique_root_item.root;
				if(short_info.root_link_label != "Данные отсутствуют")
					line_statistic_unique_roots_short_info.Add(short_info);
			}
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					info_line_item.date = line_statistic_container.response[cur_date_index].date;
						
					short_info = new DC_RootTableShortInfo();
									
					short_info.root_link_label = StatisticData.GetWordsByRootId(info_item.GetIDByRoot());
					short_info.percent = info_item.weight;
					short_info.root = info_item.root;
					
					if(short_info.root_link_label != "Данные отсутствуют")
					{
						// Points are grouped into one list per root. The first point of a root
						// creates its series in line_data_table, and later days append to it, so
						// each series holds one point per day in date order.
						if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
						{
							List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
							line_data_table.Add(temp);
							temp.Add(info_line_item);
						}
						else
						{
							StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
						}
						
						info_line_item.short_info = short_info;
					}
				}
				
				cur_date_index++;
			}
			break;
			case ExtendsStatisticType.ACTION:
			
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			
			foreach (DC_RootStatisticInfoItem unique_root_item in line_statistic_all_unique_roots)
			{
				
				// Same first-comma trimming as the ACTION table, so the menu label and the point
				// labels match.
				string label_item = unique_root_item.GetRootNameByStat(statistic_type);
				
				short_info = new DC_RootTableShortInfo();

				if (label_item.IndexOf(',') > 0)
					short_info.root_link_label = label_item.Split(',')[0];
				else
					short_info.root_link_label = label_item;
				short_info.percent =  0;
				short_info.root = unique_root_item.root;
				
				if(short_info.root_link_label != "Данные отсутствуют")
					line_statistic_unique_roots_short_info.Add(short_info);
			}
			
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					string label_item = info_item.GetRootNameByStat(statistic_type);
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					info_line_item.date = line_statistic_container.response[cur_date_index].date;
					
					short_info = new DC_RootTableShortInfo();
					
					if (label_item.IndexOf(',') > 0)
					    short_info.root_link_label = label_item.Split(',')[0];
					else
					    short_info.root_link_label = label_item;
					short_info.percent = info_item.weight;
					short_info.root = info_item.root;
					if(short_info.root_link_label != "Данные отсутствуют")
					{
						if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
						{
							List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
							line_data_table.Add(temp);
							temp.Add(info_line_item);
						}
						else
						{
							StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
						}
						
						info_line_item.short_info = short_info;
					}
					
				}
				
				cur_date_index++;
			}
			break;
			case ExtendsStatisticType.ACTIVITY:
			
			
			cur_date_index = 0;
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				// Per-day reset, so each point holds only that day's sum instead of a running
				// total.
				activities["State"].perc = 0;
				activities["Transition"].perc = 0;

				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					string instinct = info_item.GetRootNameByStat(statistic_type);

					activities[info_item.GetRootNameByStat(statistic_type)].perc += info_item.weight;
					activities[info_item.GetRootNameByStat(statistic_type)].root = info_item.root;
				}

				
				foreach(KeyValuePair<string , DC_ActivityInfo> kvp in activities)
				{
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					
					// Falls back to the day index as a string when the response element is null.
					info_line_item.date = line_statistic_container.response[cur_date_index] != null ? line_statistic_container.response[cur_date_index].date : cur_date_index.ToString();
					
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = kvp.Value.name;
					short_info.percent = kvp.Value.perc;
					short_info.root = kvp.Value.root;
					
					if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
					{
						List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
						line_data_table.Add(temp);
						temp.Add(info_line_item);
					}
					else
					{
						StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
					}
					
					info_line_item.short_info = short_info;
					
					// Menu entries are taken only on day 0, so each category appears once in the
					// menu.
					if (cur_date_index == 0)
						line_statistic_unique_roots_short_info.Add(short_info);
				}
				
				cur_date_index++;
			}
			
			break;
			
			
			case ExtendsStatisticType.STRENGTH_VECTOR:
			
			cur_date_index = 0;
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{

				

				foreach(KeyValuePair<string , DC_StrengthVector> kvp in strength)
				{
					kvp.Value.perc = 0;
				}
				
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					string str_vector = info_item.GetRootNameByStat(statistic_type);
					
					if (str_vector != "Error" &&
					    strength[str_vector] != null)
					{
						strength[str_vector].perc += info_item.weight;
						strength[str_vector].root = info_item.root;
					}
					else
					{
						RomanStaticInfo.ErrorLog(str_vector + " does not exist in strength lib");
					}
				}
				
				
				foreach(KeyValuePair<string , DC_StrengthVector> kvp in strength)
				{
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					
					info_line_item.date = line_statistic_container.response[cur_date_index] != null ? line_statistic_container.response[cur_date_index].date : cur_date_index.ToString();
				
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = kvp.Value.name;
					short_info.root = kvp.Value.root;
					short_info.percent = kvp.Value.perc;
					
					if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
					{
						List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
						line_data_table.Add(temp);
						temp.Add(info_line_item);
					}
					else
					{
						StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
					}
					
					info_line_item.short_info = short_info;
					
					if (cur_date_index == 0)
						line_statistic_unique_roots_short_info.Add(short_info);
				}
	
				cur_date_index++;
			}
			
			break;
			
			
			case ExtendsStatisticType.INSULARITY:
			
			cur_date_index = 0;
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				foreach(KeyValuePair<string , DC_Insularity> kvp in insularities)
				{
					kvp.Value.perc = 0;
				}
				
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					string str_vector = info_item.GetRootNameByStat(statistic_type);
					
					if (str_vector != "Error" &&
					    insularities[str_vector] != null)
					{
						insularities[str_vector].perc += info_item.weight;
						insularities[str_vector].root = info_item.root;
					}
				}
				
				
				foreach(KeyValuePair<string , DC_Insularity> kvp in insularities)
				{
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					
					info_line_item.date = line_statistic_container.response[cur_date_index] != null ? line_statistic_container.response[cur_date_index].date : cur_date_index.ToString();
					
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = kvp.Value.name;
					short_info.root = kvp.Value.root;
					short_info.percent = kvp.Value.perc;
					
					if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
					{
						List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
						line_data_table.Add(temp);
						temp.Add(info_line_item);
					}
					else
					{
						StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
					}
					
					info_line_item.short_info = short_info;
					
					if (cur_date_index == 0)
						line_statistic_unique_roots_short_info.Add(short_info);
				}
				
				cur_date_index++;
			}
			
			break;
			
			case ExtendsStatisticType.EMOTION:
			
			cur_date_index = 0;
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(KeyValuePair<DC_EmotionInfo.EmotionType , DC_EmotionInfo> kvp in emotions)
				{
					kvp.Value.perc = 0;
				}
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					List<DC_EmotionInfo> emotion  = StatisticData.GetEmotionByRootID(info_item.GetIDByRoot(),emotions);
					
					foreach(DC_EmotionInfo currentEmotion in emotion)
					{
						currentEmotion.perc += info_item.weight / emotion.Count;
						// Unlike the table build, outer_name here is the emotion's own name
						// instead of the root label.
						currentEmotion.outer_name = currentEmotion.name;
						currentEmotion.root = info_item.root;
					}
				}
				
				foreach (var val in Enum.GetValues(typeof(DC_EmotionInfo.EmotionType)))
				{
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					
					info_line_item.date = line_statistic_container.response[cur_date_index] != null ? line_statistic_container.response[cur_date_index].date : cur_date_index.ToString();
					
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = emotions[(DC_EmotionInfo.EmotionType)val].name;
					short_info.percent = emotions[(DC_EmotionInfo.EmotionType)val].perc;
					// The series key is the root plus the emotion name, which keeps emotions that
					// share a root apart; root "r" with name "N" gives "rN".
					short_info.root = emotions[(DC_EmotionInfo.EmotionType)val].root + emotions[(DC_EmotionInfo.EmotionType)val].name;
					if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
					{
						List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
						line_data_table.Add(temp);
						temp.Add(info_line_item);
					}
					else
					{
						StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
					}
					
					info_line_item.short_info = short_info;
					
					if (cur_date_index == 0)
						line_statistic_unique_roots_short_info.Add(short_info);
				}
				
				cur_date_index++;
			}
			
			break;
			
			case ExtendsStatisticType.INSTINCT:
			
			cur_date_index = 0;
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(KeyValuePair<DC_InstinctInfo.InstinctType, DC_InstinctInfo> kvp in instincts)
				{
					kvp.Value.perc = 0;
				}
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					List<DC_InstinctInfo> instinct = StatisticData.GetInstinctByRootID(info_item.GetIDByRoot(),instincts);
					
					foreach(DC_InstinctInfo currentInstinct in instinct)
					{
						currentInstinct.perc += info_item.weight / instinct.Count;
						currentInstinct.outer_name = currentInstinct.name;
						currentInstinct.root = info_item.root;
					}
				}
				
				foreach (var val in Enum.GetValues(typeof(DC_InstinctInfo.InstinctType)))
				{
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					
					info_line_item.date = line_statistic_container.response[cur_date_index] != null ? line_statistic_container.response[cur_date_index].date : cur_date_index.ToString();
					
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = instincts[(DC_InstinctInfo.InstinctType)val].name;
					short_info.percent = instincts[(DC_InstinctInfo.InstinctType)val].perc;
					// Same root-plus-name key as EMOTION, so instincts sharing a root still get
					// separate series.
					short_info.root = instincts[(DC_InstinctInfo.InstinctType)val].root + instincts[(DC_InstinctInfo.InstinctType)val].name;
					if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
					{
						List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
						line_data_table.Add(temp);
						temp.Add(info_line_item);
					}
					else
					{
						StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
					}
					
					info_line_item.short_info = short_info;
					
					if (cur_date_index == 0)
						line_statistic_unique_roots_short_info.Add(short_info);
				}
				
				cur_date_index++;
			}
			break;
			
			// WORDS uses GetRootNameByStat labels and filters out the same sentinel text.
			case ExtendsStatisticType.WORDS:
			
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (DC_RootStatisticInfoItem unique_root_item in line_statistic_all_unique_roots)
			{
				short_info = new DC_RootTableShortInfo();
				short_info.root_link_label = unique_root_item.GetRootNameByStat(statistic_type);					
				short_info.percent = 0;
				short_info.root = unique_root_item.root;
				if(short_info.root_link_label != "Данные отсутствуют")
					line_statistic_unique_roots_short_info.Add(short_info);
			}
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					info_line_item.date = line_statistic_container.response[cur_date_index].date;
					
					short_info = new DC_RootTableShortInfo();
				
					
					short_info.root_link_label = info_item.GetRootNameByStat(statistic_type);
					short_info.percent = info_item.weight;
					
					short_info.root = info_item.root;
					if(short_info.root_link_label != "Данные отсутствуют")
					{
						if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
						{
							List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
							line_data_table.Add(temp);
							temp.Add(info_line_item);
						}
						else
						{
							StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
						}
						
						info_line_item.short_info = short_info;
					}
					
				}
				
				cur_date_index++;
			}
			
			break;
			
			
			// BEHAVIOR labels are the raw root strings.
			case ExtendsStatisticType.BEHAVIOR:
			
			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (DC_RootStatisticInfoItem unique_root_item in line_statistic_all_unique_roots)
			{
				short_info = new DC_RootTableShortInfo();
				short_info.root_link_label = unique_root_item.root;						
				short_info.percent = 0;
				short_info.root = unique_root_item.root;
				if(short_info.root_link_label != "Данные отсутствуют")
					line_statistic_unique_roots_short_info.Add(short_info);
			}
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					info_line_item.date = line_statistic_container.response[cur_date_index].date;
					
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = info_item.root;
					short_info.percent = info_item.weight;
					short_info.root = info_item.root;
					if(short_info.root_link_label != "Данные отсутствуют")
					{
						if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
						{
							List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
							line_data_table.Add(temp);
							temp.Add(info_line_item);
						}
						else
						{
							StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
						}
						
						info_line_item.short_info = short_info;
					}
					
				}
				
				cur_date_index++;
			}
			
			break;
			
			
			// BASE labels come from tips.GetRootMainStat for both the menu entries and the points.
			case ExtendsStatisticType.BASE:
			RomanStaticInfo.Log("Base Lien ");

			line_statistic_unique_roots_short_info = new List<DC_RootTableShortInfo>();
			
			foreach (DC_RootStatisticInfoItem unique_root_item in line_statistic_all_unique_roots)
			{
				short_info = new DC_RootTableShortInfo();
				short_info.root_link_label = MainModel.instance.tips.GetRootMainStat(unique_root_item.root);				
				short_info.percent = 0;
				short_info.root = unique_root_item.root;
				if(short_info.root_link_label != "Данные отсутствуют")
					line_statistic_unique_roots_short_info.Add(short_info);
			}
			
			foreach (List<DC_RootStatisticInfoItem> statistic_array_by_date in line_statistic_sorted_days)
			{
				
				foreach(DC_RootStatisticInfoItem info_item in statistic_array_by_date)
				{
					
					DC_RootLineStatisticShortInfo info_line_item = new DC_RootLineStatisticShortInfo();
					info_line_item.date = line_statistic_container.response[cur_date_index].date;
					
					short_info = new DC_RootTableShortInfo();
					
					short_info.root_link_label = MainModel.instance.tips.GetRootMainStat(info_item.root);
					short_info.percent = info_item.weight;
					short_info.root = info_item.root;
					if(short_info.root_link_label != "Данные отсутствуют")
					{
						if (StatisticData.GetUniqueListRootsInList(short_info.root ,line_data_table) == null)
						{
							List<DC_RootLineStatisticShortInfo> temp = new List<DC_RootLineStatisticShortInfo>();
							line_data_table.Add(temp);
							temp.Add(info_line_item);
						}
						else
						{
							StatisticData.GetUniqueListRootsInList(short_info.root, line_data_table).Add(info_line_item);
						}
						
						info_line_item.short_info = short_info;
					}
					
				}
				
				cur_date_index++;
			}
			
			break;
			
		}
		
		// Sums every point of each menu entry's series into sort_info. For example, points at 10,
		// 0 and 30 give 40, and that total sets the menu order.
		foreach(DC_RootTableShortInfo info_item in line_statistic_unique_roots_short_info)
		{
			List<DC_RootLineStatisticShortInfo> line_statistic_unique_info_pair = StatisticData.GetUniqueListRootsInList(info_item.root, line_data_table);
			
			foreach(DC_RootLineStatisticShortInfo info_line_item in line_statistic_unique_info_pair)
			{
				info_item.sort_info += info_line_item.short_info.percent;
			}
		}
		
		
		line_statistic_unique_roots_short_info.Sort(delegate(DC_RootTableShortInfo a, DC_RootTableShortInfo b) {         
			float comp_a = a.sort_info;
			float comp_b = b.sort_info;
			return comp_b.CompareTo(comp_a);  
		});   
		
		// The menu is sent before the series. Clearing the flag here lets the next GET_ROOTS reply
		// be read as a simple table again.
		EventDispatcher.SendEvent(EventName.SendLineStatisticShortTable , line_statistic_unique_roots_short_info);
		
		is_line_statistic_call = false;
		
		EventDispatcher.SendEvent(EventName.ShowLineStatistic , line_data_table);
	}

	/// <summary>
	/// Requests per-day data by adding "byDay":true to the same parameter forms GetStatsInfo uses,
	/// with no phrase form. It returns early when line data for the current buffer ID is already
	/// buffered.
	/// </summary>
	public void GetLineGraphInfo()
	{
		// Set before the buffer check, so a later extended-info reply routes to the line builder
		// even when no new request is sent.
		is_line_statistic_show = true;	

		if (buffered_line_statistic.ContainsKey(GetCurrentBufferID()))
			return;

		// Tells JobResult to decode the coming root reply as a DC_RootStatisticLineArrayContainer.
		is_line_statistic_call = true;
	   
		string payload = string.Empty;
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.LICENSE_AGENT;
		
		if (is_full_friend_statistic)
		{

			data.queueMethod = Method.GET_FRIEND_ROOTS;
			
			payload		=	"{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
			
			if (current_date_from != string.Empty && current_date_to != string.Empty)
			{
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					// Same wrapper and date handling as the table request, with byDay appended
					// inside the inner object.
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"lemmaCnt\": 1, \"byDay\":true}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"byDay\":true}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
			}
			else 
			{			 
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1" +", \"byDay\":true}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"byDay\":true}";
					payload = "{\"friend\":\"" + friend_name + "\", \"data\":"+payload+"}";
				}
			}
		}
		else
		{	
			
			data.queueMethod = Method.GET_ROOTS;
			
			if (current_date_from != string.Empty && current_date_to != string.Empty)
			{
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"lemmaCnt\": 1, \"byDay\":true}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", "+"\"begin\":\""+current_date_from+"\", "+"\"end\":\""+current_date_to+"\", "+"\"byDay\":true}";
				}
			}
			else
			{			
				if (statistic_type == ExtendsStatisticType.WORDS)
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"lemmaCnt\": 1" +", \"byDay\":true}";
				}
				else
				{
					payload = "{\"rule_list\":["+current_category+"], "+"\"rootCnt\": "+current_root_count+", \"byDay\":true}";
				}
			}
			
		}
		
		RomanStaticInfo.Log(" Key "+payload);
		
		data.queueKey = Caltevex.Lib.EncodeJsonString(payload);
		// A longer timeout than the 0.2 used for table requests.
		data.timeout = 0.5f;
		MainModel.instance.AddQueueRequest(data);
	}

	/// <summary>
	/// Normalises the line reply so that every day holds the same roots in the same order. For
	/// example, day 1 {a:5, b:3} and day 2 {b:4} give unique roots [a, b] and day lists [[a 5, b
	/// 3], [a 0, b 4]].
	/// </summary>
	void SortLineStatisticData()
	{
		RomanStaticInfo.Log("Sort ");
		line_statistic_all_unique_roots = new List<DC_RootStatisticInfoItem>();
		
		line_statistic_sorted_days = new List<List<DC_RootStatisticInfoItem>>();
		
		//Create all unique day's roots
		foreach (DC_RootStatisticLineArray line_statistic_array_by_date in line_statistic_container.response)
		{
			
			// The first occurrence of a root is kept, so its root_id, freq, extend_info and lemmas
			// come from the earliest day that has it.
			foreach (DC_RootStatisticInfoItem info_item in line_statistic_array_by_date.roots)
			{
				if (!StatisticData.CheckUniqueRootInList(info_item.root, line_statistic_all_unique_roots))
				{
					line_statistic_all_unique_roots.Add(info_item);
				}
			}
		}
		
		//Create all days array with all roots
		foreach (DC_RootStatisticLineArray line_statistic_array_by_date in line_statistic_container.response)
		{
			List<DC_RootStatisticInfoItem> temp_list = new List<DC_RootStatisticInfoItem>();
			
			foreach (DC_RootStatisticInfoItem unique_root in line_statistic_all_unique_roots)
			{
				DC_RootStatisticInfoItem temp = StatisticData.CheckLineGraphRootPresence(line_statistic_array_by_date, unique_root.root);
				
				if (temp != null)
				{
					temp_list.Add(temp);
				}
				else
				{
					
					// A day without the root gets a zero-weight copy of its identifying fields, so
					// every series has a point for every date.
					DC_RootStatisticInfoItem null_info = new DC_RootStatisticInfoItem();
					
					null_info.root = unique_root.root;
					null_info.root_id = unique_root.root_id;
					null_info.freq = unique_root.freq;
					null_info.weight = 0;
					
					null_info.extend_info = unique_root.extend_info;
					null_info.lemmas = unique_root.lemmas;
					
					temp_list.Add(null_info);
				}
			}
			
			line_statistic_sorted_days.Add(temp_list);
		}
	}

	/// <summary>
	/// Wraps a list of quoted roots with a trailing comma into the getRootByName key. For example,
	/// "a","b", becomes {"name":["a","b"]} after the last character is cut. JobResult matches the
	/// reply by agent STATISTIC and this method name.
	/// </summary>
	void GetExtendsRootInfo(string roots)
	{
		string extendInf = "{\"name\":[" + roots;

		extendInf = extendInf.Substring(0 , extendInf.Length - 1);
		extendInf += "]}";
		
		QueueServerRequestData request_data = new QueueServerRequestData();
		request_data.queueAgent = Agent.STATISTIC;
		request_data.queueMethod = "getRootByName";
		request_data.queueKey = Caltevex.Lib.EncodeJsonString(extendInf);
		request_data.timeout = 1;
			
		MainModel.instance.AddQueueRequest(request_data);
	}

	/// <summary>
	/// Returns null both before the first getRootByName reply has created the cache and for any
	/// root not stored yet. The builders read null as a reason to request info.
	/// </summary>
	public DC_RootStatisticExtendsInfoItem GetBufferedExtendRootInfo(string id)
	{
		if (extended_roots_info == null)
			return null;

		if (extended_roots_info.ContainsKey(id))
			return extended_roots_info[id];
		else
			return null;
	}

	#endregion

	/// <summary>
	/// Stores the parameters that every request payload and GetCurrentBufferID read. Call it before
	/// GetStatsInfo or GetLineGraphInfo, because any change here changes which buffered results
	/// match.
	/// </summary>
	public void SetupStatisticRequestParams(int category , int rootCount, string fromData , string toData , ExtendsStatisticType stat_type)
	{
		current_category = category;
		current_root_count = rootCount;
		current_date_from = fromData;
		current_date_to = toData;
		statistic_type = stat_type;
	}

	public void CheckSimpleStatisticBufferExist()
	{

	}

	/// <summary>
	/// Replays buffered line data by sending the menu list before the series, the same order
	/// CreateLineSimpleData uses.
	/// </summary>
	public void CheckLineStatisticBufferExist()
	{
		if (buffered_line_statistic.ContainsKey(GetCurrentBufferID()))
		{
			EventDispatcher.SendEvent(EventName.SendLineStatisticShortTable , buffered_line_statistic_menu[GetCurrentBufferID()]);
			EventDispatcher.SendEvent(EventName.ShowLineStatistic, buffered_line_statistic[GetCurrentBufferID()]);
		}
	}

	#region SendTxtForParse

	/// <summary>
	/// Queues an ADMIN_CORE delUserWords request with an empty JSON object as its key; no reply
	/// handling for it appears in this class.
	/// </summary>
	public void ClearWords()
	{
		QueueServerRequestData dataClear = new QueueServerRequestData();
		dataClear.queueAgent = Agent.ADMIN_CORE;
		dataClear.queueMethod = "delUserWords";
		dataClear.queueKey = Caltevex.Lib.EncodeJsonString("{}");
		dataClear.timeout = 0.1f;
	 	MainModel.instance.AddQueueRequest(dataClear);
	}

	/// <summary>
	/// Set by LoadTextForParse and read when OnLoadTxtFile runs, so it must be set before the file
	/// load completes.
	/// </summary>
	string statistic_date;

	/// <summary>
	/// Stores the date, asks FileSaver to load a text file and shows the loading indicator. The
	/// result arrives later as the TxtFileLoaded event handled by OnLoadTxtFile.
	/// </summary>
	public void LoadTextForParse(string date)
	{
		statistic_date = date;
		FileSaver.LoadTxtForStatistic();
		EventDispatcher.SendEvent(EventName.LoadingShow);
	}

	/// <summary>
	/// Sends the loaded text with the login and the stored date as SEND_ADD_USER_WORDS to the JAVA
	/// agent. The loading indicator is hidden and the sent message is shown even when the answer is
	/// null and nothing was sent.
	/// </summary>
	void OnLoadTxtFile(object[] args)
	{
		RomanStaticInfo.Log(" OnLoadTxt File ");
		TxtForParse answer = (TxtForParse)args[0];

		if (answer != null)
		{
			// The login is the part of user_id before the first '@', so "name@host" gives "name",
			// and an id without '@' is used whole. The text is inserted between quotes exactly as
			// loaded.
			string sendData = "{\"login\": \"" + Login.user_id.Split('@')[0] + "\", \"date\":\""+statistic_date+"\", \"textutf8\":\"" + answer.text + "\" }";

			RomanStaticInfo.Log("Send text for parse " + sendData);

			QueueServerRequestData dataSend = new QueueServerRequestData();
			dataSend.queueAgent = Agent.JAVA;
			dataSend.queueMethod = Method.SEND_ADD_USER_WORDS;
			dataSend.queueKey = Caltevex.Lib.EncodeJsonString(sendData);
			dataSend.timeout = 0.1f;
			MainModel.instance.AddQueueRequest(dataSend);
		}
		else
		{
			RomanStaticInfo.ErrorLog(" Words For Parse is NULL");
		}

		EventDispatcher.SendEvent(EventName.LoadingHide);
		EventDispatcher.SendEvent(EventName.WindowModalShow, new object[]{WindowName.MODAL_MESSAGE, 0, "\nФайл отправлен"});

	}

	#endregion

	#region RandomStatistic

	/// <summary>
	/// Picks a random statistic type and then sets the matching category and root count, which the
	/// next request sends as rule_list and rootCnt.
	/// </summary>
	public void GenerateRandomChoice()
	{
		int minCategory = 0;
		int maxCategory = Enum.GetNames(typeof(ExtendsStatisticType)).Length - 1;
		System.Random random = new System.Random();
		int randomNumber = random.Next(minCategory, maxCategory);
		// Only a number that names a defined enum value replaces statistic_type. Otherwise the
		// previous type is kept, and the switch below applies that type's pair.
		if (Enum.IsDefined(typeof(ExtendsStatisticType), randomNumber))
		{
			statistic_type = (ExtendsStatisticType)randomNumber;
		}

		switch (statistic_type)
		{
			case ExtendsStatisticType.ACTION:
			
				current_category = 1;
				current_root_count = 12;
			break;

			case ExtendsStatisticType.ACTIVITY:
			
				current_category = 103;
				current_root_count = 22;
			break;
	
			case ExtendsStatisticType.BASE:
			
				current_category = 103;
				current_root_count = 22;
			break;
	
			case ExtendsStatisticType.BEHAVIOR:
			
				current_category = 87;
				current_root_count = 12;
			break;
			
			case ExtendsStatisticType.EMOTION:
			
				current_category = 102;
				current_root_count = 22;
			break;
			
			case ExtendsStatisticType.INSTINCT:
			
				current_category = 103;
				current_root_count = 22;
			break;
			
			case ExtendsStatisticType.INSULARITY:
			
				current_category = 102;
				current_root_count = 22;
				break;
			
			case ExtendsStatisticType.STRENGTH_VECTOR:
			
				current_category = 102;
				current_root_count = 22;
			break;

	
			case ExtendsStatisticType.WISH:
			
				current_category = 0;
				current_root_count = 7;
			break;
	
			case ExtendsStatisticType.WORDS:
			
				current_category = 87;
				current_root_count = 12;
			break;
		}
	}
	#endregion
}
