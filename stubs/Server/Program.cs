// Stand-in of the app's backend (agent bus, XMPP server, HTTP endpoints): filled in by its own issue.
public static class ServerProgram
{
	public static int Main(string[] args) { return 0; }
}
