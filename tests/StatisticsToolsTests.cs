// Statistics (issue 12) and the tool pages (issue 14) through the app, against a server stand-in seeded with a ROOT user and a plain one.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The server stand-in on the app's ports with "root" (ROOT) and "alice": the shared fixture seeds no ROOT user.
public class RootBackend : IDisposable
{
	readonly Process server;

	public RootBackend()
	{
		string dir = Backend.Temp("server");
		Run("--add-user root pw ROOT --data " + dir).WaitForExit();
		Run("--add-user alice secret --data " + dir).WaitForExit();
		server = Run("--data " + dir);
		var ready = new ManualResetEvent(false);
		server.OutputDataReceived += (s, e) => { if (e.Data == "server ready") ready.Set(); };
		server.BeginOutputReadLine();
		Assert.True(ready.WaitOne(30000), "server stand-in did not start");
	}

	static Process Run(string args)
	{
		var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Backend.Root, "stubs/Server/bin/Debug/Server.exe") + "\" " + args);
		info.UseShellExecute = false;
		info.RedirectStandardOutput = true;
		return Process.Start(info);
	}

	public void Dispose()
	{
		server.Kill();
		server.WaitForExit();
	}
}

public class StatisticsToolsTests : IClassFixture<RootBackend>, IDisposable
{
	public StatisticsToolsTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	static void LogIn(string login, string password)
	{
		App.Login(login, password);
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Dialog"), 20), App.Screen());
	}

	static string Tap(string page, string method)
	{
		return TouchConsole.Run("tap", page, method);
	}

	// Issue 12: an uploaded text becomes my words and their analysis comes back, for the chosen period; the root figures take the licence path (which also removes the page).
	[Fact]
	public void UploadedWordsAreAnalysedAndReadAloudWhileTheLicenceRefusesTheRoots()
	{
		string file = Path.Combine(Backend.Temp("text"), "words.txt");
		File.WriteAllText(file, "брат читает\nкнигу брата");
		Environment.SetEnvironmentVariable("PICK_TEXT", file);
		LogIn("root", "pw");
		Probe requests = Probe.Listen(EventName.Request);
		Probe analysis = Probe.Listen(EventName.ShowStatisticAnalysisData);
		MainController.stat_controller.ShowStatisticList();
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Statistic"), 5));
		// The words are of a day long past: all time counts them, the last week doesn't.
		TouchConsole.Run("type", "Page_Statistic", "test_date_txt", "2020-01-01");
		Tap("Page_Statistic", "LoadTextForParse");
		Assert.True(App.WaitFor(() => App.IsOpen("Modal_Message") && App.Shown("Modal_Message").Contains("Файл отправлен"), 30), App.Screen());
		// The licence server refuses getRoots: the page goes and the payment offer is asked for.
		Assert.True(App.WaitFor(() => !App.IsOpen("Page_Statistic") && requests.Heard.Any(r => (string)r[1] == "payProcess"), 30), App.Screen());
		MainController.stat_controller.ShowStatisticList();
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Statistic"), 5));
		Tap("Page_Statistic", "ShowAnalysis");
		// The last week at once, before the licence's refusal takes the page again; the two answers come in either order, fewer words first.
		TouchConsole.Run("tap", "Page_Statistic/analysis_drop_date_button", "set_value", "1");
		Func<StatisticAnalysisData[]> answers = () => analysis.Heard.Select(a => (StatisticAnalysisData)a[0]).GroupBy(d => d.hex_statInfo).Select(g => g.First())
			.OrderBy(d => d.hex_statInfo.StartsWith("Слов: ") ? int.Parse(d.hex_statInfo.Split(' ')[1]) : 0).ToArray();
		Assert.True(App.WaitFor(() => answers().Length == 2, 30), App.Screen());
		var data = answers()[1];
		Assert.Matches("Слов: [1-9]", data.hex_statInfo);
		Assert.Contains(data.result, r => r.Contains("брат"));
		Environment.SetEnvironmentVariable("PICK_TEXT", null);
	}

	// Issue 14: Jarvis from the bottom menu, parsing with its tree image, and a ROOT user's rule kept after reopening, with the server log.
	[Fact]
	public void ToolPagesShowWhatTheServerComputed()
	{
		LogIn("root", "pw");
		// The bottom menu takes a tap a second after the last one (the login's Menu_Face).
		Player.RunUntil(() => false, 1.5);
		Tap("Page_3D_BottomMenu", "Menu_Jarvis");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_JarvisSetup") && App.Shown("Page_3D_Jarvis").Contains("Всего юзеров: 2"), 10), App.Screen());
		TouchConsole.Run("type", "Page_3D_Jarvis", "inputRoot", "брат");
		Assert.True(App.WaitFor(() => App.Shown("Jarvis").Contains("text label: бр\n"), 10), App.Screen());
		// The emotion and id modes ask for the roots' descriptions and label each root item with its emotion (of the server's catalogue), then its number.
		TouchConsole.Run("tap", "Page_JarvisSetup/selDrop", "set_value", "3");
		Assert.True(App.WaitFor(() => App.Shown("Jarvis").Contains("text label: удивление\n"), 10), App.Shown("Jarvis"));
		TouchConsole.Run("tap", "Page_JarvisSetup/selDrop", "set_value", "9");
		Assert.True(App.WaitFor(() => App.Shown("Jarvis").Contains("text label: " + Caltevex.Lib.GetIDByRoot("а") + "\n"), 10), App.Shown("Jarvis"));

		Player.RunUntil(() => false, 1.5);
		Tap("Page_3D_BottomMenu", "Menu_Face");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Dialog"), 5));
		Tap("Page_Dialog", "Parsing");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Parsing"), 5));
		// A quoted word travels in the request's JSON as text.
		TouchConsole.Run("type", "Page_Parsing", "labelInput", "мой \"брат\" читает книгу");
		Tap("Page_Parsing", "ParsingAsk");
		Assert.True(App.WaitFor(() => App.Shown("Page_Parsing").Contains("labelTheme: мой брат"), 10), App.Shown("Page_Parsing"));
		Tap("Page_Parsing", "TreeWindow");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Tree") && TouchConsole.Page("Page_Tree").GetComponent<UIPage_Tree>().image.sprite != null, 15));

		TouchConsole.Run("tap", "MainController", "Show_MainCube");
		Assert.True(App.WaitFor(() => App.IsOpen("Cube MainMenu"), 5));
		Tap("Cube MainMenu/Item Admin", "Select");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_AdminRules") && App.Shown("Page_AdminRules").Contains("labelNumPage"), 10), App.Screen());
		Tap("Page_AdminRules", "AddNewItem");
		TouchConsole.Run("check", "Page_AdminRules", "toggleLock");
		TouchConsole.Run("type", "Page_AdminRules", "labelName", "Правило");
		Tap("Page_AdminRules", "Save");
		Player.RunFrames(30);
		Tap("Page_AdminRules", "MainMenu");
		Tap("Cube MainMenu/Item Log", "Select");
		Assert.True(App.WaitFor(() => App.Shown("UILog").Contains("setRules DONE"), 10), App.Shown("UILog"));
		Tap("Cube MainMenu/Item Admin", "Select");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_AdminRules") && App.Shown("Page_AdminRules").Contains("labelName: Правило"), 10), App.Screen());
	}

	static void MenuReady()
	{
		Assert.True(Player.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPage_3D_BottomMenu>().timerWait <= 0, 5));
	}

	// Issue 14: a created target's questions, asked in the target chat, are listed on its history page; the target's page stacks its root rows and reads its weights on a device with a decimal comma too.
	[Fact]
	public void TargetHistoryListsTheQuestionsOfTheTargetChat()
	{
		LogIn("alice", "secret");
		MenuReady();
		Tap("Page_3D_BottomMenu", "Menu_Targets");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_TargetList"), 5), App.Screen());
		// The list's own getUserData reply comes first: had it come after the save, no target would be current.
		Player.RunUntil(() => false, 2);
		Tap("Page_TargetList", "CreateNewTarget");
		// The page's open animation starts after its delay: a person taps after it.
		Assert.True(App.WaitFor(() => App.IsOpen("Page_NewEditTarget"), 5), App.Screen());
		Player.RunUntil(() => false, 0.6);
		TouchConsole.Run("type", "Page_NewEditTarget", "input_word_label", "бизнес");
		Tap("Page_NewEditTarget", "SaveTarget");
		Assert.True(App.WaitFor(() => App.Shown("Page_NewEditTarget").Contains("Text: 20.0%"), 10), App.Screen());
		// The root rows stand one under the other in their list, whatever the scale of the screen.
		Transform roots = TouchConsole.Page("Page_NewEditTarget").GetComponent<UIPage_NET>().roots_container.container;
		Assert.Equal(5, roots.childCount);
		Assert.Equal(new[] { 0f, -30f, -60f, -90f, -120f }, Enumerable.Range(0, 5).Select(i => (float)Math.Round(roots.GetChild(i).localPosition.y, 3)));
		MenuReady();
		Tap("Page_3D_BottomMenu", "GotoTargetChat");
		// The question shows on the face first, then in the chat.
		Assert.True(App.WaitFor(() => App.Screen().Contains("Зачем вам цель «бизнес»?"), 10), App.Screen());
		MenuReady();
		Tap("Page_3D_BottomMenu", "Menu_Targets");
		Assert.True(App.WaitFor(() => App.Shown("Page_TargetList").Contains("Text: бизнес"), 10), App.Screen());
		Tap("Page_TargetList/бизнес", "OpenDialog");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_History"), 5), App.Screen());
		Assert.Contains("Text: Что мешает цели «бизнес»?", App.Shown("Page_3D_History"));
		// On a device whose numbers take a decimal comma (Russian) the target's page reads the server's weights all the same.
		MenuReady();
		Tap("Page_3D_BottomMenu", "Menu_Targets");
		Assert.True(App.WaitFor(() => App.Shown("Page_TargetList").Contains("Text: бизнес"), 10), App.Screen());
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
		try
		{
			TouchConsole.Run("tap", "Page_TargetList/бизнес", "ShowTargetInfo", "бизнес");
			Func<string[]> weights = () => TouchConsole.Page("Page_NewEditTarget").GetComponent<UIPage_NET>().words_container.container.Cast<Transform>()
				.Select(row => row.GetComponent<NETWordsNode>().word_perc_label.text).ToArray();
			Assert.True(App.WaitFor(() => App.IsOpen("Page_NewEditTarget") && weights().SequenceEqual(Enumerable.Repeat("20,0%", 5)), 10), App.Screen());
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	// The statistics page's calendar opens on this month; a day tapped and then closed without choosing leaves the date it was given as it was.
	[Fact]
	public void CalendarOpensOnThisMonthAndLeavesTheGivenDateUntilADayIsChosen()
	{
		LogIn("alice", "secret");
		MainController.stat_controller.ShowStatisticList();
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Statistic"), 5), App.Screen());
		// At once, before the licence's refusal of the roots takes the pages.
		Tap("Page_Statistic", "CalendarFrom");
		string month = "labelDate: " + Caltevex.Localization.GetString("CALENDAR_MONTH_" + DateTime.Now.Month) + "\n" + DateTime.Now.Year + "\n";
		Assert.True(App.WaitFor(() => App.IsOpen("Calendar") && App.Shown("Calendar").Contains(month), 5), App.Screen());
		Tap("Calendar", "Close");
		// Once the licence's refusal has taken the pages, a calendar shown with a date of its caller's.
		Assert.True(App.WaitFor(() => !App.IsOpen("Calendar") && App.IsOpen("Modal_Message"), 30), App.Screen());

		DC_Date date = new DC_Date(new DateTime(2024, 5, 20));
		EventDispatcher.SendEvent(EventName.WindowShow, "Calendar", 0, date);
		Assert.True(App.WaitFor(() => App.IsOpen("Calendar") && App.Shown("Calendar").Contains("labelSelectDay: 20\n"), 5), App.Screen());
		TouchConsole.Run("tap", "Calendar", "SelectDay", "3");
		Assert.True(App.WaitFor(() => App.Shown("Calendar").Contains("labelSelectDay: 3\n"), 5), App.Screen());
		Tap("Calendar", "Close");
		Assert.True(App.WaitFor(() => !App.IsOpen("Calendar"), 5), App.Screen());
		Assert.Equal(new[] { 2024, 5, 20 }, new[] { date.year, date.month, date.day });
	}

	// Issue 14: the Answer page asks the Answer agent and shows its reply.
	[Fact]
	public void AnswerPageShowsTheReplyToTheQuestion()
	{
		LogIn("root", "pw");
		Tap("Page_Dialog", "Answer");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Answer"), 5), App.Screen());
		TouchConsole.Run("type", "Page_Answer", "labelInput", "как меня зовут");
		Tap("Page_Answer", "DialogAsk");
		Assert.True(App.WaitFor(() => App.Shown("Page_Answer").Contains("System:\nВас зовут root."), 10), App.Shown("Page_Answer"));
	}

	// Issue 15: a ROOT user's chat with the system goes into the developer log file, both ways.
	[Fact]
	public void DeveloperLogFileKeepsTheChatWithTheSystem()
	{
		File.Delete("log.txt");
		Chat.chat_inited = false;
		LogIn("root", "pw");
		Assert.True(App.WaitFor(() => Chat.chat_inited, 10));
		AssistantChatTests.Send("как дела");
		Assert.True(Player.RunUntil(() => File.Exists("log.txt") && File.ReadAllText("log.txt").Contains("< From system: {\"command\":\"text\""), 10), App.Screen());
		Assert.StartsWith("> To system: как дела\r\n", File.ReadAllText("log.txt"));
	}

	// A plain user sees no admin items on the cube nor writes the developer log, and the server keeps its rules from him.
	[Fact]
	public void PlainUserSeesNoAdminPartsAndCannotSetRules()
	{
		LogIn("alice", "secret");
		TouchConsole.Run("tap", "MainController", "Show_MainCube");
		Assert.True(App.WaitFor(() => App.IsOpen("Cube MainMenu"), 5));
		Assert.False(TouchConsole.Page("Cube MainMenu").transform.Find("Item Admin").gameObject.activeSelf);
		Assert.False(TouchConsole.Page("Cube MainMenu").transform.Find("Item Log").gameObject.activeSelf);
		EventDispatcher.SendEvent(EventName.LogFileAdd, "> To system: alice");
		Assert.False(File.Exists("log.txt") && File.ReadAllText("log.txt").Contains("alice"));
		Probe results = Probe.Listen(EventName.JobResult);
		EventDispatcher.SendEvent(EventName.Request, "NodeJSAgent", "setRules", "{\"rules\":[{\"id\":0,\"name\":\"x\"}]}");
		Player.RunUntil(() => results.Heard.Any(r => ((DC_Job)r[0]).method.name == "setRules"), 3);
		Assert.DoesNotContain(results.Heard, r => ((DC_Job)r[0]).method.name == "setRules");
	}
}
