/*
 * A request waiting in MainModel's queue: sent as agent.method with queueKey as its JSON once
 * timeout seconds have passed.
 */
public class QueueServerRequestData
{
	public string queueAgent;
	public string queueMethod;
	public string queueKey;
	public float timeout;
}
