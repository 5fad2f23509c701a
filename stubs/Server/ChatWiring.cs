// Joins the chat parts of the backend stand-in: the assistant speaks through the XMPP server, the history reads its archive, the TTS word files are served over HTTP.
using System.IO;

namespace ServerStub
{
	public static class ChatWiring
	{
		public static void Join(BusServer bus, HttpServer http, XmppServer xmpp, Options options)
		{
			((Dialog)bus.FindAgent("Dialog")).Xmpp = xmpp;
			OpenfireCaltevexPluginAgent.ArchiveFile = Path.Combine(options.DataDir, "xmpp_archive.json");
			SpeechFiles.Instance = new SpeechFiles(http, bus.Store, options);
		}
	}
}
