// The start (issue 5): the scene the start builds passes the start-up check and shows the login page; keys and quitting.
using System;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class StartTests : IDisposable
{
	public StartTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	[Fact]
	public void StartCheckPassesAndLoginPageShowsItsFields()
	{
		Assert.True(App.IsOpen("Page_BG"));
		Assert.True(App.IsOpen("Page_3D_BG"));
		string shown = App.Shown("Page_3D_Login");
		Assert.Contains("field labelLogin: ", shown);
		Assert.Contains("field labelPass: ", shown);
	}

	[Fact]
	public void EscapeRunsTheLastBackAction()
	{
		int backs = 0;
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new Action(() => backs++));
		Player.PressKey(KeyCode.Escape);
		Player.RunUntil(() => backs > 0, 2);
		Assert.Equal(1, backs);
		Assert.Empty(UIPage_BG.callBacks);
	}

	[Fact]
	public void LoginPageExitQuitsTheApp()
	{
		// Once the page has opened, its close outlasts the quit's wait.
		Player.RunFor(1);
		TouchConsole.Run("tap", "Page_3D_Login", "Exit");
		Assert.True(Player.RunUntil(() => Player.IsQuitting, 3));
	}
}
