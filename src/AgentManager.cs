/*
 * Keeps a registry of agent descriptions and per-process agent status records, filled by
 * EventDispatcher events and read through static lookups. Awake creates the collections and
 * subscribes AgentAdd and AgentInfoAdd. Each handler updates the static dictionaries first and
 * only then sends a follow-up event (AgentAdded with the name, or AgentInfoChanged), so listeners
 * always see the new data. GetAgentInfo sums status counts per agent name, and GetJobMethod copies
 * an agent method's description into a fresh DC_JobMethod. Because the dictionaries are static,
 * every lookup reads whatever the most recently awakened instance created.
 */
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

public class AgentManager : MonoBehaviour {
	/// <summary>
	/// Agent descriptions keyed by agent name, shared by all static lookups.
	/// </summary>
	public static Dictionary<string, DC_Agent> agents;
	public static Dictionary<string, DC_AgentInfo> agentsInfo;
	public List<DC_AgentInfo> infos;

	private void Awake() {
		infos = new List<DC_AgentInfo>();
		agents = new Dictionary<string, DC_Agent>();
		agentsInfo = new Dictionary<string, DC_AgentInfo>();
		
		EventDispatcher.Add( EventName.AgentAdd, AgentAdd );
		EventDispatcher.Add( EventName.AgentInfoAdd, AgentInfoAdd );
	}

	private void AgentAdd( object[] args ) {
		DC_Agent agent = (DC_Agent)args[0];
		// Dictionary.Add throws on a name already present, so adding the same agent twice without
		// LogOut stops here, before AgentAdded is sent.
		agents.Add( agent.name, agent );
#region VERY_BAD_NOTATION_CODE!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
		// The dialog-info agent additionally triggers the on_load_dialog_info broadcast.
		if( agent.name == Agent.DIALOG_INFO )
		{
			Messenger.Broadcast("on_load_dialog_info");
		}
#endregion

		// Отправляем синхронизирующий вызов
		EventDispatcher.SendEvent( EventName.AgentAdded, agent.name );
	}

	private void AgentInfoAdd( object[] args ) {
		List<DC_AgentInfo> infos = (List<DC_AgentInfo>)args[0];
		// The dictionary is rebuilt on every event, so records absent from the new list vanish.
		// Records are keyed by agentPid, and a repeated pid reuses the first copy.
		agentsInfo = new Dictionary<string, DC_AgentInfo>();
		foreach( DC_AgentInfo info in infos ) {
			DC_AgentInfo agentInfo;
			if( !agentsInfo.ContainsKey( info.agentPid ) ) {
				agentInfo = new DC_AgentInfo( info );
				agentsInfo.Add( agentInfo.agentPid, agentInfo );
			} else {
				agentInfo = agentsInfo[info.agentPid];
			}
			// Counters are reset per record, so each ends with amountFree or amountWork at 1 from
			// its status, or both at 0 for any other status.
			agentInfo.amountFree = 0;
			agentInfo.amountWork = 0;

			if( agentInfo.agentStatus == "WAITING" ) {
				agentInfo.amountFree++;
			}
			if( agentInfo.agentStatus == "WORKING" ) {
				agentInfo.amountWork++;
			}
		}
		EventDispatcher.SendEvent( EventName.AgentInfoChanged );
	}

	public static DC_Agent GetAgent( string agentName )
	{
		if( agents.ContainsKey( agentName ) ) {
			return agents[agentName];
		}
		return null;
	}

	/// <summary>
	/// Builds a new aggregate by summing over every record with this agent name. For example, two
	/// pids of one agent, one WAITING and one WORKING, give amountFree 1 and amountWork 1.
	/// </summary>
	public static DC_AgentInfo GetAgentInfo(string agentName) {
		DC_AgentInfo aggr = new DC_AgentInfo( agentName );
		foreach( DC_AgentInfo info in agentsInfo.Values ) {
			if( aggr.agentName != info.agentName ) continue;
			aggr.amountFree += info.amountFree;
			aggr.amountWork += info.amountWork;
			aggr.jobsCount += info.jobsCount;
		}
		return aggr;
	}

	/// <summary>
	/// Returns null and logs when the agent or the method is unknown.
	/// </summary>
	public static DC_JobMethod GetJobMethod( string agentName, string methodName ) {
		DC_Agent agent = GetAgent( agentName );
		if (agent == null) {
            DebugLog.Write("<b><i><color=red>ERROR: <<</color></i></b> У агента <" + agentName + "> нет манифеста" );
			return null;
		}
		DC_AgentMethod method = agent.GetMethod( methodName );
		if( method == null ) {
			DebugLog.Write( "<b><i><color=red>ERROR: <<</color></i></b> У агента <" + agentName + "> нет метода <" + methodName + ">" );
			return null;
		}
		DC_JobMethod jobMethod = new DC_JobMethod();
		jobMethod.agentName = agent.name;
		jobMethod.name = method.name;
		jobMethod.fullName = method.fullName;
		jobMethod.description = method.description;
		jobMethod.returnType = method.returnType;
		jobMethod.args = new List<DC_JobMethodArg>();
		foreach( DC_AgentMethodArg arg in method.args ) {
			// Each argument is converted to a new DC_JobMethodArg, so the job method does not
			// share argument objects with the manifest.
			DC_JobMethodArg jobArg = arg.GetJobMethodArg();
			jobMethod.args.Add( jobArg );
		}
		return jobMethod;
	}

	private void LogOut() {
		agents.Clear();
		agentsInfo.Clear();
		infos.Clear();
	}
}
