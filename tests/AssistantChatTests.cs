// Chat with the assistant (issue 9): answers computed from the message, typed out and spoken by the face; a select answered by a tap;
// history and unread counts after a restart; spell-check corrections and the user's own words; a TTS failure shows the answer without voice.
// Issue 32: a correction changes the misspelt word alone, and the words of an edited message are let go.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class AssistantChatTests : IDisposable
{
	readonly Backend backend;
	readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

	public AssistantChatTests(Backend backend)
	{
		this.backend = backend;
		Fresh();
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		Thread.CurrentThread.CurrentCulture = culture;
		App.Close();
		Fresh();
	}

	// The chat's and the speech's static state as a new process has it (the scenes of the tests share one process).
	static void Fresh()
	{
		Chat.chat_inited = false;
		Synthesis.busy = Synthesis.wait = Synthesis.talk = Synthesis.skip = false;
	}

	static void OpenDialog()
	{
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Dialog") && Chat.chat_inited, 20), App.Screen());
	}

	// Types into the dialog's input and taps send; a word the spell-check has not confirmed yet holds the first tap, so it taps again.
	internal static void Send(string text)
	{
		TouchConsole.Run("type", "Page_Dialog", "labelInput", text);
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		Player.RunFor(1);
		if (App.Shown("Page_Dialog").Contains("field labelInput: " + text))
		{
			TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		}
	}

	static string[] SystemTexts()
	{
		return TouchConsole.Page("Page_Dialog").GetComponentsInChildren<UIDialogListItem>().Where(i => i.name.StartsWith("systemItem")).Select(i => i.labelText.text).ToArray();
	}

	static string Speech()
	{
		DC_SynthData d = Synthesis.instance.synthData;
		return "busy " + Synthesis.busy + " wait " + Synthesis.wait + " talk " + Synthesis.talk + " words " + (d == null || d.words == null ? "none" : string.Join(" ", d.words.Values.Select(w => w.word + (w.mp3 == null ? "-" : "+") + (w.dur == null ? "-" : "+")))) + "\n";
	}

	static float FaceWeights()
	{
		SkinnedMeshRenderer mesh = UnityEngine.Object.FindObjectOfType<Main>().head.GetComponentInChildren<SkinnedMeshRenderer>();
		return Enumerable.Range(0, mesh.sharedMesh.blendShapeCount).Sum(i => mesh.GetBlendShapeWeight(i));
	}

	// Weak references to the spell-check's words of the message in the input.
	static WeakReference[] Words()
	{
		SpellCheckCore core = TouchConsole.Page("Page_Dialog").GetComponentInChildren<SpellCheckCore>(true);
		var words = (System.Collections.IList)typeof(SpellCheckCore).GetField("message_words", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(core);
		return words.Cast<object>().Select(w => new WeakReference(w)).ToArray();
	}

	static Caltevex.UIButton Button(string text)
	{
		return TouchConsole.Page("Page_Dialog").GetComponentsInChildren<Caltevex.UIButton>().FirstOrDefault(b => b.text == text);
	}

	// The spoken answers are skipped with Return (the Stop button) until the question's button shows with its label.
	static void AwaitButton(string text)
	{
		Assert.True(App.WaitFor(() =>
		{
			if (Synthesis.talk)
			{
				Player.PressKey(KeyCode.Return);
			}
			return Button(text) != null;
		}, 30), App.Screen());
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
			Assert.True(Player.RunUntil(() => started.Heard.Count > heard, 30), Speech() + App.Screen());
			// The answer counts the words of the message; its row types out while the face's blend shapes move with the audio.
			Assert.Contains(SystemTexts(), t => t.StartsWith("Слов в сообщении: " + message.Split(' ').Length + " (" + string.Join(", ", message.Split(' ')) + ")"));
			SynthTextTyping typing = TouchConsole.Page("Page_Dialog").GetComponentsInChildren<SynthTextTyping>().Single(t => t.enabled && t.letters != null);
			var weights = new System.Collections.Generic.HashSet<float>();
			Player.RunUntil(() => weights.Add(FaceWeights()) && weights.Count > 5 && typing.curIndex > 3, 10);
			Assert.True(weights.Count > 5 && typing.curIndex > 3, "weights " + weights.Count + " typed " + typing.curIndex);
			// Return taps the Stop button: the speech ends and the whole text shows.
			Player.PressKey(KeyCode.Return);
			Assert.True(Player.RunUntil(() => !Synthesis.busy && !App.Shown("Page_Dialog").Contains("Text: Stop"), 10), App.Screen());
			// The second is heard on a device set to Russian.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
		}
		// The counts come from the store: the second answer's total is the first's plus the second message's four words.
		int[] totals = SystemTexts().Where(t => t.StartsWith("Слов в сообщении")).Select(t => int.Parse(t.Split(new[] { "Всего вы написали мне " }, StringSplitOptions.None)[1].Split(' ')[0])).ToArray();
		Assert.Equal(totals[totals.Length - 2] + 4, totals.Last());
	}

	[Fact]
	public void SelectQuestionIsAnsweredByATap()
	{
		OpenDialog();
		Send("какая завтра погода?");
		AwaitButton("погода");
		Assert.NotNull(Button("завтра"));
		Button("погода").skin_button.onClick.Invoke();
		Assert.True(Player.RunUntil(() => SystemTexts().Any(t => t.StartsWith("Вы выбрали «погода»")), 20), App.Screen());
		Assert.Null(Button("завтра"));
	}

	[Fact]
	public void FeedbackQuestionSendsThePickedImage()
	{
		OpenDialog();
		Send("хочу оставить отзыв");
		AwaitButton("Да");
		string image = Path.Combine(backend.DataDir, "feedback.png");
		File.WriteAllBytes(image, new Texture2D(8, 4).EncodeToPNG());
		Environment.SetEnvironmentVariable("PICK_IMAGE", image);
		try
		{
			// "Да" opens the picker; its image goes to the Dialog agent as the feedback (8 x 4 pixels of 4 bytes).
			TouchConsole.Run("tap", "Page_Dialog", "DialogButtonClickHandler", "Да");
			Func<int[]> sent = () =>
			{
				LitJson.JsonData store = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(backend.DataDir, "store.json")));
				return store.Keys.Contains("feedback") ? Enumerable.Range(0, store["feedback"].Count).Select(i => Convert.FromBase64String((string)store["feedback"][i]["image"]).Length).ToArray() : new int[0];
			};
			Assert.True(Player.RunUntil(() => sent().Contains(8 * 4 * 4), 10), string.Join(" ", sent()));
		}
		finally
		{
			Environment.SetEnvironmentVariable("PICK_IMAGE", null);
		}
	}

	[Fact]
	public void HistoryAndUnreadCountComeBackAfterRestart()
	{
		OpenDialog();
		Send("запомни этот разговор");
		Assert.True(Player.RunUntil(() => SystemTexts().Any(t => t.Contains("запомни, этот, разговор")), 20), App.Screen());
		// Away from the dialog, the assistant says something: one unread message, kept in the unread file.
		TouchConsole.Run("tap", "MainController", "Show_FriendMessages");
		Assert.True(Player.RunUntil(() => !App.IsOpen("Page_Dialog"), 5));
		MainModel.instance.SendMessageToVoice("Пока вас не было, я ждала", "unread", true);
		Assert.True(Player.RunUntil(() => Chat.unread_messages_count == 1, 10), "unread " + Chat.unread_messages_count);
		App.Close();

		Assert.True(App.Open(), App.Screen());
		var loaded = new System.Collections.Generic.List<int>();
		Probe.Listen(EventName.UpdateUnreadMessages).Then = args => loaded.Add(Chat.unread_messages_count);
		OpenDialog();
		// The count came back from the file, then opening the dialog read the message.
		Assert.Equal(1, loaded.First());
		Assert.Equal(0, Chat.unread_messages_count);
		string[] shown = SystemTexts();
		Assert.Contains(shown, t => t.Contains("запомни, этот, разговор"));
		Assert.Equal("Пока вас не было, я ждала", shown.Last());
		Assert.Contains("text Text: запомни этот разговор", App.Shown("Page_Dialog"));
	}

	[Fact]
	public void MisspeltWordGetsCorrections()
	{
		OpenDialog();
		TouchConsole.Run("type", "Page_Dialog", "labelInput", "превет как ты");
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		// The send is held: the misspelt word is marked and the server's corrections show as buttons over the input.
		Assert.True(Player.RunUntil(() => Button("привет") != null, 10), App.Screen());
		Assert.NotNull(Button("Оставить свой вариант"));
		Player.RunFrames(2);
		Button("привет").skin_button.onClick.Invoke();
		Player.RunFrames(2);
		Assert.Contains("field labelInput: привет как ты", App.Shown("Page_Dialog"));
		Assert.Null(Button("Оставить свой вариант"));
		WeakReference[] first = Words();
		Assert.NotEmpty(first);

		// The correction replaces the misspelt word alone, not the same letters inside a longer word.
		TouchConsole.Run("type", "Page_Dialog", "labelInput", "ватный ватн");
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		Assert.True(Player.RunUntil(() => Button("вата") != null, 10), App.Screen());
		Player.RunFrames(2);
		Button("вата").skin_button.onClick.Invoke();
		Player.RunFrames(2);
		Assert.Contains("field labelInput: ватный вата", App.Shown("Page_Dialog"));
		// The words of the first message, answered and replaced, are held by nothing (not by the bus's listeners).
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Assert.DoesNotContain(first, w => w.IsAlive);

		// A word kept as typed goes into the user dictionary: after a restart it is sent at the first tap.
		TouchConsole.Run("type", "Page_Dialog", "labelInput", "крабля");
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		Assert.True(Player.RunUntil(() => Button("корабля") != null, 10), App.Screen());
		Player.RunFrames(2);
		Button("Оставить свой вариант").skin_button.onClick.Invoke();
		App.Close();
		Assert.True(App.Open(), App.Screen());
		OpenDialog();
		TouchConsole.Run("type", "Page_Dialog", "labelInput", "крабля");
		TouchConsole.Run("tap", "Page_Dialog", "SendMessage");
		Assert.True(App.WaitFor(() => App.Shown("Page_Dialog").Contains("text Text: крабля"), 5), App.Screen());
	}

	[Fact]
	public void AnswerShowsWithoutVoiceWhenTtsFails()
	{
		OpenDialog();
		Probe started = Probe.Listen(EventName.ChatMessageSpeechStart);
		// The server can't write its audio: its word folder is a file for the while.
		string tts = Path.Combine(backend.DataDir, "tts");
		Directory.Move(tts, tts + ".off");
		File.WriteAllText(tts, "");
		try
		{
			Send("тишина");
			Assert.True(Player.RunUntil(() => SystemTexts().Any(t => t.StartsWith("Слов в сообщении: 1 (тишина)")), 20), App.Screen());
			Assert.True(Player.RunUntil(() => !Synthesis.busy, 5));
			Assert.Empty(started.Heard);
		}
		finally
		{
			File.Delete(tts);
			Directory.Move(tts + ".off", tts);
		}
	}
}
