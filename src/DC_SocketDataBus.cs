/*
 * Envelope classes; an untyped jsonBody lets a first parse read only jsonType before a typed
 * re-parse.
 */
using System;

public class DC_SocketDataBus
{
	
	public string jsonType;
	
	public object jsonBody;
	
}

[Serializable]
public class DC_SocketDataBusMessage
{
	
	public string jsonType;

	public DC_Message jsonBody;

}

[Serializable]
public class DC_Message
{

	public string type;

	public string value;

}
