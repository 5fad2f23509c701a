// Face, cube, targets and speech (issue 15): a target created on the NET page is listed again; the face mode and the synthesis panel's setting outlive a restart; a cube menu item opens the list.
// The target cube on a Russian device and Jarvis's lines (issue 31).
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// A backend of its own: the target cube lists the words that alice sent here alone.
public class FaceCubeTargetsTests : IClassFixture<Backend>, IDisposable
{
	public void Dispose()
	{
		App.Close();
	}

	static void LogIn()
	{
		Assert.True(App.Open(), App.Screen());
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu") && App.IsOpen("Page_Dialog"), 20), App.Screen());
		// The menu takes taps again when its timer is out.
		Assert.True(Player.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIPage_3D_BottomMenu>().timerWait <= 0, 5));
	}

	[Fact]
	public void TargetCreatedOnTheNetPageIsListedAgainAfterReopening()
	{
		LogIn();
		CreateTarget("бизнес");
		// One row a root letter of the word (б з н е с), each a fifth of it.
		Assert.True(App.WaitFor(() => App.Shown("Page_NewEditTarget").Contains("text Text: 5"), 10), App.Screen());
		Assert.Contains("text target_label: бизнес", App.Shown("Page_NewEditTarget"));
		Assert.Contains("text Text: 20.0%", App.Shown("Page_NewEditTarget"));

		TouchConsole.Run("tap", "Page_NewEditTarget", "CloseWindow");
		Assert.True(App.WaitFor(() => !App.IsOpen("Page_NewEditTarget") && App.Shown("Page_TargetList").Contains("text Text: бизнес"), 10), App.Screen());
		WaitOpenAnimation();

		// The same name again is refused on the page, before any request.
		TouchConsole.Run("tap", "Page_TargetList", "CreateNewTarget");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_NewEditTarget"), 5), App.Screen());
		Probe errors = Probe.Listen(EventName.LoadingErrorShow);
		TouchConsole.Run("type", "Page_NewEditTarget", "input_word_label", "Бизнес");
		TouchConsole.Run("tap", "Page_NewEditTarget", "SaveTarget");
		Assert.Equal("Цель должна быть уникальной!", (string)errors.Heard.Single()[0]);

		// The cube's menu item, on its mesh, opens the list too; the list closes when the next screen opens.
		TouchConsole.Run("tap", "MainController", "Show_MainCube");
		Assert.True(App.WaitFor(() => App.IsOpen("Cube MainMenu"), 5), App.Screen());
		CubeItem item = TouchConsole.Page("Cube MainMenu").transform.Find("Item Targets").GetComponent<CubeItem>();
		Assert.Equal("id (" + item.linkID + ")", item.linkMesh.name);
		TouchConsole.Run("tap", "Cube MainMenu/Item Targets", "Select");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_TargetList") && App.Shown("Page_TargetList").Contains("text Text: бизнес"), 5), App.Screen());
		WaitOpenAnimation();
		TouchConsole.Run("tap", "MainController", "Show_Setup");
		Assert.True(App.WaitFor(() => !App.IsOpen("Page_TargetList"), 5), App.Screen());
	}

	// From the bottom menu's targets list, a new target of the word, saved.
	static void CreateTarget(string word)
	{
		TouchConsole.Run("tap", "Page_3D_BottomMenu", "Menu_Targets");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_TargetList"), 5), App.Screen());
		WaitOpenAnimation();
		TouchConsole.Run("tap", "Page_TargetList", "CreateNewTarget");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_NewEditTarget"), 5), App.Screen());
		WaitOpenAnimation();
		TouchConsole.Run("type", "Page_NewEditTarget", "input_word_label", word);
		TouchConsole.Run("tap", "Page_NewEditTarget", "SaveTarget");
	}

	// A window starts its open animation only after its show delay (up to 0.5 s); one closed before that never
	// leaves the screen, so the test waits it out as a person would.
	static void WaitOpenAnimation()
	{
		App.WaitFor(() => false, 0.6);
	}

	[Fact]
	public void FaceModeAndSynthesisSettingAreKeptAfterRestart()
	{
		// The main screen opens with the face page.
		LogIn();
		Assert.True(App.WaitFor(() => TouchConsole.Page("Page_3D_Face").transform.Find("Window/dropDown").gameObject.activeInHierarchy, 5), App.Screen());
		TouchConsole.Run("tap", "Page_3D_Face/dropDown", "Toggle");
		TouchConsole.Run("tap", "Page_3D_Face/dropDown", "Select", "mode1");
		Assert.Equal("1", Chat.synthesMode);

		TouchConsole.Run("tap", "Page_3D_Face", "ViewSynth");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Synthesis"), 5), App.Screen());
		TouchConsole.Run("tap", "Page_3D_Synthesis/sliderPhonemes", "set_value", "0.35");
		Assert.True(App.WaitFor(() => App.Shown("Page_3D_Synthesis").Contains("text Text: 35"), 3), App.Screen());
		TouchConsole.Run("tap", "Page_3D_Synthesis", "Close");
		Assert.True(App.WaitFor(() => !App.IsOpen("Page_3D_Synthesis"), 5), App.Screen());

		// A restart of the program on the same data folder reads both back.
		Player.Reset();
		Scene.Build();
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Login"), 15), App.Screen());
		Assert.Equal(0.35f, Main.setting.valuePhonemes);
		Assert.Equal("1", Chat.synthesMode);
		// The face page's mode selector keeps it too.
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Face"), 20), App.Screen());
		Assert.Equal("1", Chat.synthesMode);
	}

	// The target's cube on a Russian device: its one root's item takes taps, shows the target's share, and the helper lists each of the user's other words with that root.
	[Fact]
	public void TargetCubeShowsTheRootAndEveryWordWithIt()
	{
		LogIn();
		Assert.True(App.WaitFor(() => Chat.chat_inited, 10), App.Screen());
		AssistantChatTests.Send("она нам нужна ночью она");
		Assert.True(App.WaitFor(() => App.Shown("Page_Dialog").Contains("Слов в сообщении"), 10), App.Screen());
		CreateTarget("оно");
		Assert.True(App.WaitFor(() => App.Shown("Page_NewEditTarget").Contains("text Text: 100.0%"), 10), App.Screen());

		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		try
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
			TouchConsole.Run("tap", "MainController", "SetWindow3DMode");
			Assert.True(App.WaitFor(() => App.IsOpen("Cube Targets") && App.Shown("Cube Targets").Contains("text Count: оно 100,0%"), 5), App.Screen());
			CubeItem item = TouchConsole.Page("Cube Targets").GetComponentInChildren<CubeItem>();
			Assert.Equal(1f, item.cg.alpha);
			Assert.True(item.cg.blocksRaycasts);

			TouchConsole.Run("tap", "Cube Targets/Item Target(Clone)", "SelectItem");
			Assert.True(App.WaitFor(() => App.Shown("Page_3D_TargetHelpers").Contains("text labelGroupDesc"), 5), App.Screen());
			Assert.Equal("она 40%\nона 100.0%\nнам 20%\nнам 100.0%\nночью 20%\nночью 100.0%", TouchConsole.Page("Page_3D_TargetHelpers").GetComponent<UIPage_3D_TargetHelper>().labelGroupDesc.text);
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	// Two taps on Jarvis's show-lines button draw each stream of the roots once.
	[Fact]
	public void JarvisLinesAreDrawnOnceOnADoubleTap()
	{
		LogIn();
		TouchConsole.Run("tap", "Page_3D_BottomMenu", "Menu_Jarvis");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_JarvisSetup"), 10), App.Screen());
		WaitOpenAnimation();
		TouchConsole.Run("tap", "Page_JarvisSetup/selDrop", "set_value", "1");
		Assert.True(App.WaitFor(() => Jarvis.showRoots != null, 10), App.Screen());
		TouchConsole.Run("type", "Page_JarvisSetup", "inputRoots", "мнб50");
		TouchConsole.Run("tap", "Page_JarvisSetup", "JarvisShowSend");
		TouchConsole.Run("tap", "Page_JarvisSetup", "JarvisShowSend");
		App.WaitFor(() => false, 1);

		PS_Manager streams = UnityEngine.Object.FindObjectOfType<PS_Manager>();
		Assert.NotEmpty(streams.lines);
		Assert.Equal(streams.lines.Count, streams.lines.Select(l => l.type + " " + l.point1 + " " + l.point2).Distinct().Count());
		Assert.Equal(streams.lines.Sum(l => l.objs.Count), streams.GetComponentsInChildren<PS_Item>().Count(p => p.name.EndsWith("(Clone)")));
	}
}
