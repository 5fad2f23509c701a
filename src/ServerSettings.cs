/*
 * Reply of getSettings: the settings of an agent (Client, Dialog), each a name and its values.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ServerSettings
{
	public List<ServerSettingsItem> response;
}

[Serializable]
public class ServerSettingsItem
{
	public string agent;
	public List<SettingData> settings;
}
