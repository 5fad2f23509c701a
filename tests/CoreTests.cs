// Core (issue 3): the app's event bus calls listeners at once in the order they were added; MainModel's queue sends a request only after its timeout; the user's log file keeps each entry once.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class CoreTests : System.IDisposable
{
	public CoreTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	[Fact]
	public void EventReachesListenersInOrder()
	{
		var seen = new List<string>();
		Probe.Listen(EventName.WindowShow).Then = args => seen.Add("first " + Main.windowName + " " + TouchConsole.Pages().Count(p => p.name == "Page_BG"));
		Probe.Listen(EventName.WindowShow).Then = args => seen.Add("second");
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_BG");
		// Main and UIRoot heard it first (added at the scene's Awake), then the probes in their order.
		Assert.Equal(new[] { "first Page_BG 2", "second" }, seen);
	}

	[Fact]
	public void QueuedRequestGoesOutAfterItsTimeout()
	{
		Probe requests = Probe.Listen(EventName.Request);
		float queued = Time.time;
		float sent = 0;
		requests.Then = args => sent = Time.time;
		MainModel.instance.AddQueueRequest(new QueueServerRequestData { queueAgent = "NodeJSAgent", queueMethod = "getSettings", queueKey = "{}", timeout = 1f });
		Player.RunFor(0.5);
		Assert.Empty(requests.Heard);
		Assert.True(Player.RunUntil(() => requests.Heard.Count > 0, 3));
		Assert.Equal(new object[] { "NodeJSAgent", "getSettings", "{}" }, requests.Heard.Single());
		Assert.True(sent - queued >= 1f);
	}

	[Fact]
	public void LogKeepsEachEntryOnceOnItsLine()
	{
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu"), 20), App.Screen());
		string tag = System.Guid.NewGuid().ToString("N");
		FileSaver.WriteLog("first " + tag);
		FileSaver.WriteLog("second " + tag);
		string[] lines = File.ReadAllLines(MainModel.application_folder + "ApplicationData/" + Login.user_id + "/main.log");
		Assert.Equal(new[] { "first " + tag, "second " + tag }, lines.Where(l => l.Contains(tag)).Select(l => l.Substring(l.IndexOf(" : ") + 3)));
	}
}
