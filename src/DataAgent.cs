/*
 * Serializable shapes of an agent manifest: connection settings, pool bounds, callable methods and
 * their arguments. DC_AgentMethodArg converts itself into the job-side argument type used when
 * building job calls.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class DC_Agent {
	public string name;
	public string description;
	public string type;
	public string command;
	public int connectionTimeoutMsec;
	public string host;
	public int port;
	public DC_AgentPool pool;
	public List<DC_AgentMethod> methods;
	public List<DC_AgentSetupItem> settings;

	/// <summary>
	/// Linear search that returns the first method with an equal name, or null.
	/// </summary>
	public DC_AgentMethod GetMethod( string methodName ) {
		foreach( DC_AgentMethod method in methods ) {
			if( method.name == methodName ) {
				return method;
			}
		}
		return null;
	}
}

[System.Serializable]
public class DC_AgentPool {
	public int min;
	public int max;
}

[System.Serializable]
public class DC_AgentMethod {
	public string name;
	public string description;
	public string agentName;
	public string fullName;
	public string returnType;
	public List<DC_AgentMethodArg> args;
}
[System.Serializable]
public class DC_AgentMethodArg {
	public string name;
	public string type;
	public string value;
	/// <summary>
	/// Copies name, type and value into a new job argument; the unqualified value on the right also
	/// reads this instance's field.
	/// </summary>
	public DC_JobMethodArg GetJobMethodArg() {
		return new DC_JobMethodArg {
			name = this.name,
			type = this.type,
			value = value,
		};
	}
}
