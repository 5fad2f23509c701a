// Agent framework of the backend stand-in: an agent is a class named as the app names it, each public method "string name(Job job)" one job method answering the result JSON text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	// A job as the bus hands it to an agent: the sender's login, the payload (the job's first argument) and the whole request.
	public class Job
	{
		public string Login;
		public string Input;
		public JObject Body;
		public BusSession Session;

		// The payload parsed as a JSON object.
		public JObject Data
		{
			get
			{
				try
				{
					return JObject.Parse(Input);
				}
				catch (Newtonsoft.Json.JsonException)
				{
					throw new JobError("Bad request data");
				}
			}
		}
	}

	// Thrown by a handler to answer the job with status ERROR and this text.
	public class JobError : Exception
	{
		public JobError(string message) : base(message) { }
	}

	public abstract class Agent
	{
		public Store Store;
		public BusServer Bus;
		public int JobsCount;

		public string Name { get { return GetType().Name; } }

		// The usual result text: {"response": value}.
		protected static string Response(object value)
		{
			return new JObject { ["response"] = value == null ? null : JToken.FromObject(value) }.ToString(Newtonsoft.Json.Formatting.None);
		}

		public IEnumerable<MethodInfo> Methods
		{
			get
			{
				return GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(m => m.ReturnType == typeof(string) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(Job));
			}
		}

		public virtual string Run(string method, Job job)
		{
			MethodInfo handler = Methods.FirstOrDefault(m => m.Name == method);
			if (handler == null)
				throw new JobError("Agent " + Name + " has no method " + method);
			try
			{
				return (string)handler.Invoke(this, new object[] { job });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		// The agent's manifest, as AgentManager reads it into DC_Agent.
		public JObject Manifest()
		{
			JArray methods = new JArray();
			foreach (MethodInfo m in Methods)
			{
				methods.Add(new JObject
				{
					["name"] = m.Name,
					["description"] = "",
					["agentName"] = Name,
					["fullName"] = Name + "." + m.Name,
					["returnType"] = "STRING",
					["args"] = new JArray(new JObject { ["name"] = Name == "Dialog" ? "txt" : "inputData", ["type"] = "STRING", ["value"] = "" })
				});
			}
			return new JObject
			{
				["name"] = Name,
				["description"] = "",
				["type"] = "JAVA",
				["command"] = "",
				["connectionTimeoutMsec"] = 30000,
				["host"] = "localhost",
				["port"] = 0,
				["pool"] = new JObject { ["min"] = 1, ["max"] = 1 },
				["methods"] = methods,
				["settings"] = new JArray()
			};
		}

		public static List<Agent> CreateAll(Store store, BusServer bus)
		{
			List<Agent> agents = new List<Agent>();
			foreach (Type t in typeof(Agent).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Agent)) && !t.IsAbstract).OrderBy(t => t.Name))
			{
				Agent a = (Agent)Activator.CreateInstance(t);
				a.Store = store;
				a.Bus = bus;
				agents.Add(a);
			}
			return agents;
		}
	}
}
