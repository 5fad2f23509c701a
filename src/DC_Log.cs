/*
 * A server log line from an AUTH or BUS subscription.
 */
using System;

[Serializable]
public class DC_Log
{
	public string pid;
	public string log;
}
