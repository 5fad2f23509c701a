/*
 * Bridges the app's event bus and the server bus. Request turns an agent name, a method name and a
 * JSON string into a job message with a new job id and sends it. ReceiveData parses each incoming
 * envelope and, by its type, handles handshake and role messages, agent manifests, job replies and
 * subscriptions, raising app events for each. Successful job replies go out as JobResult for
 * listeners such as Admin. Failed jobs instead open error windows, raise synthesis errors or, for
 * the license agent, start a payment flow.
 */
using UnityEngine;
using System.Collections;
using Caltevex;
using Stores;
using System;

public class ApiManager : MonoBehaviour {
	void Awake () {
		
		EventDispatcher.Add(EventName.Request, Request);

        EventDispatcher.Add(EventName.ReceiveData, ReceiveData);
		
	}

	#region - Client ------------
	
	void Request(object[] args){
		

		string agentName = (string)args [0]; 
		string methodName = (string)args [1]; 
		// With no third argument an empty JSON object is sent.
		string data = "{}";
		
		if (args.Length > 2) {
			data = (string)args [2];
		}


		// The payload travels as the string value of the job's single argument, so its backslashes
		// and double quotes are escaped to keep the outer JSON intact.
		data = data.Replace ("\\", "\\\\").Replace ("\"", "\\\"");


		string nameArg = "inputData";
		if (agentName == Agent.DIALOG) {
			nameArg = "txt";
		}
			

		// Each request takes the next job number, and uid joins the agent uid with that number.
		// For example, "a1" and 7 give "a1.7"; the reply's jobID is read back from the part after
		// the last dot.
		Server.sourceJobUid++;

		string strJson = "{\"jsonType\":\"job\",\"jsonBody\":{\"jobID\":"+Server.sourceJobUid+",\"clientUid\":\"" + Server.sourceAgentUid + "\",\"uid\":\"" + Server.sourceAgentUid + "." + Server.sourceJobUid + "\",\"callMethod\":\"ANISOCHRONOUS\",\"method\":{\"agentName\":\"" + agentName + "\",\"name\":\"" + methodName + "\",\"args\":[{\"name\":\""+nameArg+"\",\"type\":\"STRING\",\"value\":\""+data+"\"}]},\"status\":\"SET\"}}";
		
		// The second argument labels the send as agent.method.
		Server.Send(strJson, agentName+"."+methodName);

		// Cleared when any job reply arrives.
		Server.waitJob = true;
	}

	#endregion

	#region - Server -------

	void ReceiveData(object[] args){
		
		string json = (string)args [0];
		
		DC_SocketDataBus dataBus = null;
		
		// The first parse reads only jsonType; each branch below re-parses the whole string into
		// its typed class. A message that cannot be parsed is logged and dropped.
		try{
			
			dataBus = DataClass.ToObject<DC_SocketDataBus> (json);
			
		} catch (Exception e) {
			
			DebugLog.Write (DebugLogType.Error, e.Message + " << " + dataBus);
			return;
			
		}
		
		
		if (dataBus.jsonType == "message") {
			
			DC_SocketDataBusMessage mess = DataClass.ToObject<DC_SocketDataBusMessage> (json);
			
			DebugLog.Write (DebugLogType.Server_Receive, dataBus.jsonType + "." + mess.jsonBody.type, json);
			
			if (mess.jsonBody.type == "ERROR") {

				// Server error messages hide the loading screen and are reported as login errors.
				EventDispatcher.SendEvent (EventName.LoadingHide);
				EventDispatcher.SendEvent (EventName.LoginError, mess.jsonBody.value);
					
				return;
				
			} else if (mess.jsonBody.type == "SET_UID") {
				// The server assigns this client's uid, which Request writes into every job. The
				// same message goes back with type GOT_UID as acknowledgment.
				Server.sourceAgentUid = mess.jsonBody.value;
				
				mess.jsonBody.type = "GOT_UID";
				json = DataClass.ToJson<DC_SocketDataBusMessage> (mess);
				
				Server.Send(json, "Авторизация");
				
				return;
				
			}else if (mess.jsonBody.type == "COMMAND") {


                string com = mess.jsonBody.value;

                // Commands arrive as NAME=VALUE; only SET_ROLE with exactly two parts is applied.
                string[] strArr = Lib.ParseStr(com, "=");

                if(strArr.Length == 2 && strArr[0] == "SET_ROLE") {

                    UserData.accessLevel = strArr[1];

                    DebugLog.Write("ROLE: " + UserData.accessLevel);

                    EventDispatcher.SendEvent(EventName.UserAccessLevel);
                }

                return;

			}
		}
		
		// Message types not handled above fall through to these checks.
		if (dataBus.jsonType == "manifest") {

			DC_SocketDataBusManifest manifest = DataClass.ToObject<DC_SocketDataBusManifest> (json);
			
			DebugLog.Write("<b><color=teal><i>receive</i>: "+ dataBus.jsonType + "." + manifest.jsonBody.name + " <<</color></b> " + json + "\n\n");
			
			
			EventDispatcher.SendEvent (EventName.AgentAdd, manifest.jsonBody);

			return;
			
		} else if (dataBus.jsonType == "job") {


			DC_SocketDataBusJob job = DataClass.ToObject<DC_SocketDataBusJob> (json);

			// Rebuilds the job number from the digits after the last dot of uid.
			string str = job.jsonBody.uid.Substring(job.jsonBody.uid.LastIndexOf(".")+1);
			job.jsonBody.jobID = Convert.ToInt32(str);

			Server.waitJob = false;

			if (job.jsonBody.status == "ERROR") {

				DebugLog.Write(DebugLogType.Error, "json " + json + " JOB_ERROR", "\n " + job.jsonBody.errorString);


                if (job.jsonBody.method.name == Method.SEARCH_FOR_FRIENDS) {

                    if (!string.IsNullOrEmpty(job.jsonBody.errorString))
                    {

                        EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, job.jsonBody.errorString);

                    }

                }

				if(job.jsonBody.method.agentName == Agent.LICENSE_AGENT){

					// The error result is decoded before parsing, because results arrive as
					// JSON-escaped strings.
					LicenseErrorClass error = DataClass.ToObject<LicenseErrorClass>(Lib.DecodeJsonString(job.jsonBody.result));
					
					EventDispatcher.SendEvent (EventName.LoadingHide);


					if(job.jsonBody.method.name == Method.GET_LECTURE_TEXT){

						MainController.dialog_controller.GotoFaceDialog ();
						
						EventDispatcher.SendEvent (EventName.LicenseNo, job.jsonBody.method.name);

					}else{

						EventDispatcher.SendEvent (EventName.LoadingShow);

						MainController.dialog_controller.GotoFaceDialog ();

						if(job.jsonBody.method.name == Method.GET_TARGETS){
		                    EventDispatcher.SendEvent(EventName.WindowRemove, WindowName.PAGE_TARGET_LIST);
						}

				        if (job.jsonBody.method.name == Method.GET_ROOTS || job.jsonBody.method.name == Method.GET_FRIEND_ROOTS) {

	                    	EventDispatcher.SendEvent(EventName.WindowRemove, WindowName.PAGE_STATISTIC);

				        }

						// The payment request is delayed through a coroutine run on Main.instance.
						Main.instance.StartCoroutine(CallPayProcess(job.jsonBody.method.name));
					}
					
				}


				if(job.jsonBody.method.agentName == Agent.JAVA_TTS){
				
					EventDispatcher.SendEvent(EventName.SynthesisError);

				}
				

			} else {


				string str_arg = string.Empty;

				// Only the first argument, usually the request payload, is decoded for the log.
				if(job.jsonBody.method.args.Count > 0) {
					str_arg = Lib.DecodeJsonString(job.jsonBody.method.args[0].value);
				}

				string log = "<b>"+ Lib.DecodeJsonString(job.jsonBody.result) +"</b>\n" + str_arg + "\n\n";
				
				// Log text is cut to 10000 characters.
				if (log.Length > 10000) {
					log = log.Substring (0, 10000);
				}
				
				DebugLog.Write(DebugLogType.Server_Receive, job.jsonBody.method.fullName, log);

				// Exceptions thrown by JobResult listeners are logged here, so one failing handler
				// does not abort the receive.
				try{
				
				EventDispatcher.SendEvent (EventName.JobResult, job.jsonBody);
				}catch(Exception ex){
					
					DebugLog.Write(DebugLogType.Error, "===========Error " + ex.Message, " stack " + ex.StackTrace);
					
					
				}


				
			}


			
			return;
			
		} else if (dataBus.jsonType == "subscription") {

            DC_SocketDataBusSubscription subscription = DataClass.ToObject<DC_SocketDataBusSubscription>(json);

            if (subscription.jsonBody != null)
            {

				// AUTH and BUS subscriptions go to the log view. Others are re-parsed, and
				// agentsInfo ones are forwarded as agent info.
				if(subscription.jsonBody.pid =="AUTH" || subscription.jsonBody.pid == "BUS"){

					EventDispatcher.SendEvent (EventName.LogAdd, subscription.jsonBody);	
					
					return;
				}
				
            }

            DC_SocketDataBusSubscriptionInfo subscriptionInfo = DataClass.ToObject<DC_SocketDataBusSubscriptionInfo>(json);
			
            if (subscriptionInfo.jsonBody != null)
            {
				
                if (subscription.jsonBody.pid == "agentsInfo")
                {

                    EventDispatcher.SendEvent(EventName.AgentInfoAdd, subscriptionInfo.jsonBody.agentsInfo);	

					return;
				}
			}
			
		}
		
		
		// Anything not returned above is parsed as DC_SocketData and passed to DataBus when it has
		// no methodName.
		DC_SocketData socketData = DataClass.ToObject<DC_SocketData> (json);
		
		if (socketData.methodName == null) {
			
			DataBus (json);
			
		}
		
		
	}

	/// <summary>
	/// Waits one second, then asks the DIALOG agent to start payment, passing the name of the
	/// method that hit the license failure.
	/// </summary>
	IEnumerator CallPayProcess(string method){

		yield return new WaitForSeconds (1f);

		EventDispatcher.SendEvent(EventName.Request, Agent.DIALOG, Method.PAY_PROCESS, method);
		
	}
	
	/// <summary>
	/// Each Receive_ helper parses a typed wrapper and forwards its outputData, or its response,
	/// under a matching event.
	/// </summary>
	void Receive_askPerfectQuestion(string json){
		
		DC_ParsingData data = DataClass.ToObject<DC_ParsingData> (json);
		
		EventDispatcher.SendEvent (EventName.ReceiveParsing, data.outputData);
	}
	
	void Receive_getRules(string json){

		DC_GetRulesData data = DataClass.ToObject<DC_GetRulesData> (json);
		
		EventDispatcher.SendEvent (EventName.ReceiveGetRules, data.outputData);
	}

	void Receive_setRules(string json){
		
		Receive_SetRules data = DataClass.ToObject<Receive_SetRules> (json);
		
		EventDispatcher.SendEvent (EventName.ReceiveSetRules, data.outputData);
	}

	void Receive_getRoots(string json){
		
		Receive_GetRoots data = DataClass.ToObject<Receive_GetRoots> (json);
		
		EventDispatcher.SendEvent (EventName.ReceiveGetRoots, data.outputData);
	}

	void Receive_Answer(string json){
		
		Receive_Answer data = DataClass.ToObject<Receive_Answer> (json);
		
		EventDispatcher.SendEvent (EventName.ReceiveAnswer, data.outputData.response);
	}

	void Receive_GetManifest(string json){


		EventDispatcher.SendEvent (EventName.ReceiveGetManifest, json);

	}

	
	/// <summary>
	/// Forwards the body of manifest messages as ReceiveGetManifest; other types are ignored.
	/// </summary>
	void DataBus(string json){
		
		DC_SocketBusData data = DataClass.ToObject<DC_SocketBusData> (json);
		
		if (data.jsonType == "manifest") {
			
			
			DataBusManifest(DataClass.ToObject<DC_ReceiveManifest> (json));
			
			return;
		} 
		
		
	}
	
	void DataBusManifest(DC_ReceiveManifest data){
		
		EventDispatcher.SendEvent (EventName.ReceiveGetManifest, data.jsonBody);
		
	}
	
	
	#endregion
}
