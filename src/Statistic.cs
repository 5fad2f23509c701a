/*
 * Builds statistic GET_ROOTS requests and publishes their decoded results as ReceiveGetRoots.
 * JobResult handles only the statistic agent and the GET_ROOTS method. Separately, each cube
 * selection adds its root to currentRoot and broadcasts the new value.
 */
using UnityEngine;
using Caltevex;

public class Statistic : MonoBehaviour
{
    public static string currentRoot = string.Empty;

	void Awake()
	{
		EventDispatcher.Add(EventName.CubeItemSelectByChar, CubeItemSelectByChar);
		EventDispatcher.Add(EventName.RequestGetRoots, RequestGetRoots);

		EventDispatcher.Add(EventName.JobResult, JobResult);
	}

	void RequestGetRoots(object[] args)
	{
		DC_Request_GetRoots req = new DC_Request_GetRoots();
		// Argument order is begin, end, user code, root. user_id is always 0, and the rule list
		// holds the user code only when it is non-empty; a non-numeric code throws.
		req.begin = (string)args[0];
		req.end = (string)args[1];
	    req.root = (string) args[3];
		string userCode = (string)args[2];
		req.user_id = 0;

		req.rule_list = new System.Collections.Generic.List<int>();
		if (userCode != string.Empty) req.rule_list.Add(System.Convert.ToInt32(userCode));
		
		string s = DataClass.ToJson(req);
		EventDispatcher.SendEvent(EventName.Request, new object[] { Agent.STATISTIC, Method.GET_ROOTS, s });
	}

	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		if (job.method.agentName != Agent.STATISTIC) return;

		if (job.method.name == Method.GET_ROOTS)
		{
            string jsonStr = Lib.DecodeJsonString(job.result);
		    
            DC_Receive_GetRootsData res = DataClass.ToObject<DC_Receive_GetRootsData>(jsonStr);
			EventDispatcher.SendEvent(EventName.ReceiveGetRoots, new object[] { res });
		}		
	}

	void CubeItemSelectByChar(object[] args)
	{
        // The length is checked before appending, so the root can pass four characters once: "abc"
        // plus "de" gives "abcde", and later selections are ignored.
        if (currentRoot.Length >= 4) return;
        
        DC_Root3DItem item = (DC_Root3DItem)args[0];
		string itemText = item.root;

		currentRoot += itemText;

	    EventDispatcher.SendEvent(EventName.CubeRootChanged, new object[] {currentRoot});
	}
}
