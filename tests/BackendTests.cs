// The backend through the app (issue 6): login with SET_UID, SET_ROLE and XMPP, the microphone waiting; a wrong password; the licence server's refusal; XMPP messages, offline too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class BackendTests : IDisposable
{
	public BackendTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	static ConnectManager Connect
	{
		get { return UnityEngine.Object.FindObjectOfType<ConnectManager>(); }
	}

	static void LogIn(string login, string password)
	{
		App.Login(login, password);
		Assert.True(Player.RunUntil(() => Connect.statusXMPP == ConnectStatus.Success, 20), "XMPP did not connect");
	}

	[Fact]
	public void LoginGetsUidRoleAndXmpp()
	{
		Server.sourceAgentUid = string.Empty;
		// The recorder waits for MicOn, so nothing goes out for recognition.
		Probe requests = Probe.Listen(EventName.Request);
		LogIn("alice", "secret");
		Assert.NotEqual(string.Empty, Server.sourceAgentUid);
		Assert.Contains("USER", UserData.accessLevel);
		Assert.Equal(1, PlayerPrefs.GetInt("login_autoConnect", 0));
		Assert.Equal(SpeechSaveStatus.Wait, SpeechSave.status);
		Assert.DoesNotContain(requests.Heard, r => (string)r[0] == Agent.JAVA_ARS_AGENT);
	}

	[Fact]
	public void WrongPasswordIsRefused()
	{
		App.Login("alice", "wrong");
		Assert.True(App.WaitFor(() => App.IsOpen("Modal_Message"), 10));
		Assert.Contains("Неверный пароль", App.Shown("Modal_Message"));
		Assert.NotEqual(ConnectStatus.Success, Connect.statusLogin);
	}

	[Fact]
	public void LicenceJobIsRefusedAndThePaymentFlowStarts()
	{
		LogIn("alice", "secret");
		// The refusal goes back to the face dialog, which needs the friend list of the main screen.
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu") && UserData.friends != null, 20), App.Screen());
		Probe results = Probe.Listen(EventName.JobResult);
		Probe requests = Probe.Listen(EventName.Request);
		EventDispatcher.SendEvent(EventName.Request, "LicenseAgent", "getTargets", "{}");
		// ApiManager's licence branch asks the Dialog agent for payment a second after the refusal.
		Assert.True(Player.RunUntil(() => requests.Heard.Any(r => (string)r[1] == "payProcess"), 10));
		Assert.Equal(new object[] { "Dialog", "payProcess", "getTargets" }, requests.Heard.Single(r => (string)r[1] == "payProcess"));
		Assert.DoesNotContain(results.Heard, r => ((DC_Job)r[0]).method.agentName == "LicenseAgent");
	}

	[Fact]
	public void UsersExchangeMessagesAlsoOffline()
	{
		var bob = new nsoftware.IPWorks.Xmpp();
		var toBob = new List<string>();
		bob.OnMessageIn += (s, e) =>
		{
			lock (toBob)
			{
				toBob.Add(e.MessageText);
			}
		};
		bob.IMServer = "localhost";
		bob.Connect("bob", "secret2");
		try
		{
			// Alice is offline: the server keeps the message until she logs in through the app.
			bob.MessageText = "hello alice";
			bob.MessageType = nsoftware.IPWorks.XmppMessageTypes.mtChat;
			bob.SendMessage("alice@localhost");
			Probe received = Probe.Listen(EventName.RosterReceiveMessage);
			LogIn("alice", "secret");
			Assert.True(Player.RunUntil(() => received.Heard.Any(a => ((string)a[0]).StartsWith("bob") && (string)a[1] == "hello alice"), 20), "the offline message did not arrive");

			xmpp.instance.Send("bob@localhost", "hello bob");
			Assert.True(SpinWait.SpinUntil(() => { lock (toBob) { return toBob.Contains("hello bob"); } }, 5000));
		}
		finally
		{
			bob.Disconnect();
		}
	}
}
