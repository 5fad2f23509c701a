/*
 * Tips of the statistics and of the modal pages: every setting of the getSettings replies by its
 * name (parsed_tips), and the root lookups over the groups those settings describe.
 */
using System.Collections.Generic;
using Caltevex;

public class TipsModel
{
	public Dictionary<string, SettingData> parsed_tips = new Dictionary<string, SettingData>();

	public TipsModel()
	{
		EventDispatcher.Add(EventName.JobResult, JobResult);
	}

	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		if (job.method.agentName != Agent.NODE_JS_AGENT || job.method.name != Method.GET_SETTINGS)
		{
			return;
		}
		ServerSettings settings = DataClass.ToObject<ServerSettings>(Lib.DecodeJsonString(job.result));
		if (settings == null || settings.response == null)
		{
			return;
		}
		foreach (ServerSettingsItem item in settings.response)
		{
			foreach (SettingData setting in item.settings)
			{
				parsed_tips[setting.name] = setting;
			}
		}
	}

	// Подсказка по названию показателя статистики
	public string GetStatisticTip(string label)
	{
		SettingData tip;
		if (parsed_tips.TryGetValue(label, out tip))
		{
			return tip.values;
		}
		return string.Empty;
	}

	// Название главного показателя корня
	public string GetRootMainStat(string root)
	{
		DC_Group group = GetGroupByRoot(root);
		return group != null ? group.stat : string.Empty;
	}

	// Описание главного показателя корня
	public string GetRootMainInfo(string root)
	{
		DC_Group group = GetGroupByRoot(root);
		return group != null ? group.stat_info : string.Empty;
	}

	// Номер группы по названию её показателя, 0 - не найдено
	public int GetStatisticID(string label)
	{
		foreach (DC_Group group in UserData.groups.Values)
		{
			if (group.stat == label)
			{
				return group.id;
			}
		}
		return 0;
	}

	DC_Group GetGroupByRoot(string root)
	{
		foreach (DC_Group group in UserData.groups.Values)
		{
			if (group.root == root)
			{
				return group;
			}
		}
		return null;
	}
}
