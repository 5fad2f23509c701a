// Face, cube, targets and speech (issue 15): a target created on the NET page is listed again; the face mode and the synthesis panel's setting outlive a restart; a cube menu item opens the list.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class FaceCubeTargetsTests : IDisposable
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
		TouchConsole.Run("tap", "Page_3D_BottomMenu", "Menu_Targets");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_TargetList"), 5), App.Screen());
		WaitOpenAnimation();
		TouchConsole.Run("tap", "Page_TargetList", "CreateNewTarget");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_NewEditTarget"), 5), App.Screen());
		WaitOpenAnimation();
		TouchConsole.Run("type", "Page_NewEditTarget", "input_word_label", "бизнес");
		TouchConsole.Run("tap", "Page_NewEditTarget", "SaveTarget");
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
}
