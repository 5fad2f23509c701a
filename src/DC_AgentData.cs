/*
 * Plain data holder for an agent's command, name, description, pool, provided items and protocol.
 */
using System.Collections.Generic;

	public class DC_AgentData
	{
		public string command;
		public string name;
		public string description;
		public string pool;
		public List<string> provide;
		public string protocol;
	}
