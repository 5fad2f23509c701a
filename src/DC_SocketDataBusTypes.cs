/*
 * Typed envelopes of the server bus lines, parsed again after DC_SocketDataBus has told the
 * jsonType: agent manifests, job replies, subscriptions (log lines and agents info) and the
 * untyped bus data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DC_SocketDataBusManifest
{
	public string jsonType;

	public DC_Agent jsonBody;
}

[Serializable]
public class DC_SocketDataBusJob
{
	public string jsonType;

	public DC_Job jsonBody;
}

[Serializable]
public class DC_SocketDataBusSubscription
{
	public string jsonType;

	public DC_Log jsonBody;
}

[Serializable]
public class DC_SocketDataBusSubscriptionInfo
{
	public string jsonType;

	public DC_AgentsInfo jsonBody;
}

// Подписка agentsInfo: состояние экземпляров агентов
[Serializable]
public class DC_AgentsInfo
{
	public string pid;

	public List<DC_AgentInfo> agentsInfo;
}

[Serializable]
public class DC_SocketBusData
{
	public string jsonType;
}

[Serializable]
public class DC_ReceiveManifest
{
	public string jsonType;

	public object jsonBody;
}
