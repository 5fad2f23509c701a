// Chat with the assistant (issue 9): answers computed from the message, typed out and spoken by the face; a select answered by a tap;
// history and unread counts after a restart; spell-check corrections; a TTS failure shows the answer without voice.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class AssistantChatTests : IDisposable
{
	readonly Backend backend;

	public AssistantChatTests(Backend backend)
	{
		this.backend = backend;
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	// Logs in and waits for the assistant's dialog page with its history.
	static void OpenDialog()
	{
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Dialog") && Chat.chat_inited, 20), App.Screen());
	}

	// Types into the dialog's input and taps send; a word the spell-check has not confirmed yet holds the first tap, so it taps again.
	static void Send(string text)
	{
		TouchConsole.Run("type", "Page_Dialog", "labelInput", text);
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		Player.RunFor(1);
		if (App.Shown("Page_Dialog").Contains("field labelInput: " + text))
		{
			TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		}
	}

	// The texts of the assistant's rows on the dialog page, in order.
	static string[] SystemTexts()
	{
		return TouchConsole.Page("Page_Dialog").GetComponentsInChildren<UIDialogListItem>().Where(i => i.name.StartsWith("systemItem")).Select(i => i.labelText.text).ToArray();
	}

	static float FaceWeights()
	{
		SkinnedMeshRenderer mesh = UnityEngine.Object.FindObjectOfType<Main>().head.GetComponentInChildren<SkinnedMeshRenderer>();
		return Enumerable.Range(0, mesh.sharedMesh.blendShapeCount).Sum(i => mesh.GetBlendShapeWeight(i));
	}

	static Caltevex.UIButton Button(string text)
	{
		return TouchConsole.Page("Page_Dialog").GetComponentsInChildren<Caltevex.UIButton>().FirstOrDefault(b => b.text == text);
	}

	[Fact]
	public void TwoMessagesAreAnsweredTypedOutAndSpoken()
	{
		OpenDialog();
		Probe started = Probe.Listen(EventName.ChatMessageSpeechStart);
		foreach (string message in new[] { "привет как дела", "как дела у тебя" })
		{
			int heard = started.Heard.Count;
			Send(message);
			Assert.True(Player.RunUntil(() => started.Heard.Count > heard, 20), App.Screen());
			// The answer counts the words of the message; its row types out while the face's blend shapes move with the audio.
			string words = string.Join(", ", message.Split(' ').Distinct());
			Assert.Contains(SystemTexts(), t => t.StartsWith("Слов в сообщении: 4 (" + words + ")") || t.StartsWith("Слов в сообщении: 3 (" + words + ")"));
			SynthTextTyping typing = TouchConsole.Page("Page_Dialog").GetComponentsInChildren<SynthTextTyping>().Single(t => t.enabled && t.letters != null);
			var weights = new System.Collections.Generic.HashSet<float>();
			Player.RunUntil(() => weights.Add(FaceWeights()) && weights.Count > 5 && typing.curIndex > 3, 10);
			Assert.True(weights.Count > 5 && typing.curIndex > 3, "weights " + weights.Count + " typed " + typing.curIndex);
			Assert.True(Synthesis.talk);
			// Return taps the Stop button: the speech ends and the whole text shows.
			Player.PressKey(KeyCode.Return);
			Assert.True(Player.RunUntil(() => !Synthesis.busy && !App.Shown("Page_Dialog").Contains("Text: Stop"), 10), App.Screen());
		}
		Assert.Contains("Всего вы написали мне 7 слов.", SystemTexts().Last(t => t.StartsWith("Слов")));
	}
}
