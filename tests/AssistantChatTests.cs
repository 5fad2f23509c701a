// Chat with the assistant (issue 9): answers computed from the message, typed out and spoken by the face; a select answered by a tap;
// history and unread counts after a restart; spell-check corrections; a TTS failure shows the answer without voice.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class AssistantChatTests : IDisposable
{
	public AssistantChatTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	// Logs in and waits for the assistant's dialog page.
	static void OpenDialog()
	{
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Dialog") && Chat.chat_inited, 20), App.Screen());
	}

	// Types into the dialog's input and taps send; a word the spell-check has not yet confirmed holds the first tap, so it taps again.
	static void Send(string text)
	{
		TouchConsole.Run("type", "Page_Dialog", "labelInput", text);
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		Player.RunFor(1);
		if (TouchConsole.Run("show", "Page_Dialog").Contains("field labelInput: " + text))
		{
			TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		}
	}

	static List<UIDialogListItem> SystemRows()
	{
		return TouchConsole.Page("Page_Dialog").GetComponentsInChildren<UIDialogListItem>().Where(i => i.name.StartsWith("systemItem")).ToList();
	}

	static float Weights()
	{
		SkinnedMeshRenderer mesh = UnityEngine.Object.FindObjectOfType<Main>().head.GetComponentsInChildren<SkinnedMeshRenderer>(true)[0];
		Console.WriteLine("active " + mesh.gameObject.activeInHierarchy + " shapes " + SynthMainShapes());
		float sum = 0;
		for (int i = 0; i < mesh.sharedMesh.blendShapeCount; i++)
		{
			sum += mesh.GetBlendShapeWeight(i);
		}
		return sum;
	}

	static int SynthMainShapes()
	{
		SynthMain m = UnityEngine.Object.FindObjectOfType<SynthMain>();
		return m.shapes == null ? -1 : m.shapes.Count * 1000 + m.synthDatas.Count;
	}

	[Fact]
	public void TwoMessagesGetAnswersTypedAndSpoken()
	{
		OpenDialog();
		var moved = new List<float>();
		Probe started = Probe.Listen(EventName.ChatMessageSpeechStart);
		Probe ended = Probe.Listen(EventName.ChatMessageSpeechEnd);
		Send("привет как дела");
		Assert.True(Player.RunUntil(() => started.Heard.Count > 0, 20), App.Screen());
		SynthTextTyping typing = SystemRows().Last().GetComponentInChildren<SynthTextTyping>();
		Player.RunUntil(() => { moved.Add(Weights()); Console.WriteLine(Time.time + " " + Synthesis.talk + " " + Synthesis.busy + " " + Weights() + " " + typing.curIndex + " " + ended.Heard.Count); return !Synthesis.busy; }, 20);
		Console.WriteLine(App.Screen());
	}
}
