/*
 * The app's model, one per scene (MainModel.instance): the friends' models, the statistics, market
 * and push models, the tips, the dialog state, the user's targets and the queue of delayed server
 * requests. Purge empties what a login filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Caltevex;

public class MainModel : MonoBehaviour
{
	public enum SetupFlags
	{
		OFFLINE_NOTIFICATION,
		ONLINE_NOTIFICATION,
		TYPING_NOTIFICATION
	}

	// Отложенный запрос: уходит, когда наступит его время
	class QueueItem
	{
		public QueueServerRequestData data;
		public float time;
	}

	public static MainModel instance;

	// Папка данных приложения, с разделителем в конце
	public static string application_folder
	{
		get { return UnityEngine.Application.persistentDataPath + "/"; }
	}

	public static CustomImage current_loaded_avatar;

	// Модели друзей по полному JID
	public Dictionary<string, UserModel> friends;

	public StatisticModel stat_model;
	public MarketModel market_model;
	public PushNotificationModel push_model;
	public TipsModel tips;
	public DialogModel dialog_model;

	// Цели пользователя
	public UserDataInfo user_base_info;
	public DC_UserTarget current_selected_user_target;
	public IEnumerable<DC_UserDataQuestions> current_question;
	public string outer_target_name = string.Empty;
	public string word_from_create_target = string.Empty;

	public string current_voice_message_id = string.Empty;

	public string omonim_word = string.Empty;
	public List<string> omonim_words;
	public int omonim_word_position;

	public int selected_user_group_id;

	List<QueueItem> queue = new List<QueueItem>();
	bool market_inited;

	void Awake()
	{
		instance = this;

		stat_model = new StatisticModel();
		market_model = new MarketModel();
		push_model = gameObject.AddComponent<PushNotificationModel>();
		tips = new TipsModel();
		dialog_model = new DialogModel();

		EventDispatcher.Add(EventName.JobResult, JobResult);
	}

	void Update()
	{
		// Копия: отправка может добавить новые запросы
		foreach (QueueItem item in queue.ToArray())
		{
			if (Time.time >= item.time)
			{
				queue.Remove(item);
				EventDispatcher.SendEvent(EventName.Request, item.data.queueAgent, item.data.queueMethod, item.data.queueKey);
			}
		}
	}

	// Запрос уйдёт через data.timeout секунд
	public void AddQueueRequest(QueueServerRequestData data)
	{
		QueueItem item = new QueueItem();
		item.data = data;
		item.time = Time.time + data.timeout;
		queue.Add(item);
	}

	public void AddFriendToModel(DC_User user)
	{
		if (friends == null)
		{
			friends = new Dictionary<string, UserModel>();
		}
		UserModel model = new UserModel();
		model.Init(user);
		friends[user.id] = model;
	}

	// После входа: магазин и push-уведомления
	public void AllDataInit()
	{
		if (!market_inited)
		{
			market_inited = true;
			market_model.Init();
		}
		else
		{
			market_model.GetMarketLicensesFromServer();
		}
		push_model.Init();
	}

	public void Purge()
	{
		if (friends != null)
		{
			foreach (UserModel model in friends.Values)
			{
				model.Purge();
			}
		}
		friends = null;
		queue.Clear();

		stat_model.Purge();
		market_model.Purge();

		user_base_info = null;
		current_selected_user_target = null;
		current_question = null;
		outer_target_name = string.Empty;
		word_from_create_target = string.Empty;
		current_voice_message_id = string.Empty;
		omonim_word = string.Empty;
		omonim_words = null;
		omonim_word_position = 0;
		selected_user_group_id = 0;
	}

	public Sprite GetImageSpriteFromBytes(byte[] bytes)
	{
		Texture2D tx = new Texture2D(50, 50);
		tx.LoadImage(bytes);
		return Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0, 1));
	}

	#region Targets

	// Загрузка данных пользователя с его целями (UserDataInfo); ответ - Messenger "on_targets_list_loaded"
	public void GetUserData()
	{
		EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.GET_USER_DATA, "{}");
	}

	public void SaveNewTarget(string target)
	{
		EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.ADD_NEW_TARGET, "{\"target\":\"" + target + "\"}");
	}

	public void DeleteTarget(string target)
	{
		EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.SET_TARGET_STATUS, "{\"target\":\"" + target + "\",\"state\":-1}");
	}

	// Есть ли уже цель с таким именем (без учёта регистра)
	public bool CheckRepeatTarget(string target)
	{
		return FindTarget(target) != null;
	}

	public bool SetCurrentTarget(string target)
	{
		DC_UserTarget found = FindTarget(target);
		if (found == null)
		{
			return false;
		}
		current_selected_user_target = found;
		return true;
	}

	// Вопросы анкеты цели для страницы истории
	public void SetCurrentTargetHistory(string target)
	{
		DC_UserTarget found = FindTarget(target);
		if (found != null && found.questions != null)
		{
			current_question = found.questions;
		}
		else
		{
			current_question = new List<DC_UserDataQuestions>();
		}
	}

	DC_UserTarget FindTarget(string target)
	{
		if (user_base_info == null || user_base_info.userTargets == null)
		{
			return null;
		}
		foreach (DC_UserTarget item in user_base_info.userTargets)
		{
			if (item.target != null && item.target.ToLower() == target.ToLower())
			{
				return item;
			}
		}
		return null;
	}

	#endregion

	#region Dialog

	// Чат по текущей цели с системой
	public void SendStartChat()
	{
		string target = current_selected_user_target != null ? current_selected_user_target.target : outer_target_name;
		EventDispatcher.SendEvent(EventName.Request, Agent.DIALOG, Method.START_TARGET_QUESTIONS, "{\"target\":\"" + target + "\"}");
	}

	// Ответ на вопрос системы "feedback": картинка или её отсутствие (null)
	public void SendFeedback(CustomImage image)
	{
		string data = string.Empty;
		if (image != null && image.image_bytes != null)
		{
			data = Convert.ToBase64String(image.image_bytes);
		}
		Chat.current_system_dialog = null;
		EventDispatcher.SendEvent(EventName.Request, Agent.DIALOG, Method.SEND_FEEDBACK, "{\"image\":\"" + data + "\"}");
	}

	// Озвучить текст системой; id - ключ сообщения, одно и то же не повторяется подряд
	public void SendMessageToVoice(string text, string id, bool to_xmpp)
	{
		if (id == current_voice_message_id)
		{
			return;
		}
		current_voice_message_id = id;

		// Значение JSON внутри аргумента задания: без кавычек и переводов строк
		text = text.Replace("\"", "'").Replace("\\", "/").Replace("\r", " ").Replace("\n", " ");
		EventDispatcher.SendEvent(EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"" + text + "\",\"toXmpp\":" + (to_xmpp ? "true" : "false") + "}");
	}

	#endregion

	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_USER_DATA)
		{
			UserDataInfoParent data = DataClass.ToObject<UserDataInfoParent>(Lib.DecodeJsonString(job.result));
			user_base_info = data.response;

			// Только что созданная цель становится текущей, когда она уже в списке
			DC_UserTarget created = word_from_create_target != string.Empty ? FindTarget(word_from_create_target) : null;
			if (created != null)
			{
				current_selected_user_target = created;
				word_from_create_target = string.Empty;
				Messenger.Broadcast(GlobalEvents.ON_TARGETS_LOAD);
				EventDispatcher.SendEvent(EventName.OnTargetsLoad);
			}
			Messenger.Broadcast(GlobalEvents.ON_TARGETS_LIST_LOADED);
			return;
		}

		switch (job.method.name)
		{
			case Method.ADD_NEW_TARGET:
			case Method.SET_TARGET_STATUS:
				// Список целей изменился
				GetUserData();
				break;
		}
	}
}

// Состояние экрана диалога
public class DialogModel
{
	public ChatVisualState current_state = ChatVisualState.WITH_FACE;
}
