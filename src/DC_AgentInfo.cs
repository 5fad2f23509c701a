/*
 * State of one agent process from the agentsInfo subscription, and an item of an agent's
 * settings in its manifest.
 */
using System;

[Serializable]
public class DC_AgentInfo
{
	public string agentPid;
	public string agentName;
	// "WAITING" или "WORKING"
	public string agentStatus;
	public int amountFree;
	public int amountWork;
	public int jobsCount;

	public DC_AgentInfo()
	{
	}

	// Пустая сводка по агенту
	public DC_AgentInfo(string agentName)
	{
		this.agentName = agentName;
	}

	public DC_AgentInfo(DC_AgentInfo info)
	{
		agentPid = info.agentPid;
		agentName = info.agentName;
		agentStatus = info.agentStatus;
		amountFree = info.amountFree;
		amountWork = info.amountWork;
		jobsCount = info.jobsCount;
	}
}

[Serializable]
public class DC_AgentSetupItem
{
	public string name;
	public string value;
}
