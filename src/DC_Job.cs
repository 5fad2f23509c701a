/*
 * A job of the server bus: the request the client sends and the reply it receives (status,
 * result as JSON text, errorString), with the called method and its arguments.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DC_Job
{
	public int jobID;
	public string clientUid;
	public string uid;
	public string callMethod;
	public DC_JobMethod method;
	// "SET" у запроса; в ответе "ERROR" - ошибка
	public string status;
	public string errorString;
	// Результат: текст JSON
	public string result;
}

[Serializable]
public class DC_JobMethod
{
	public string agentName;
	public string name;
	public string fullName;
	public string description;
	public string returnType;
	public List<DC_JobMethodArg> args;
}

[Serializable]
public class DC_JobMethodArg
{
	public string name;
	public string type;
	public string value;
}
