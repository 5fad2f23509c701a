// Account jobs (issue 7) through the app's pages, each against a server of its own: remembered login, log out, reconnect, register (privacy policy), recover and change the password, server field, exit.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AccountTests : IDisposable
{
	readonly Backend server = Backend.With();

	public AccountTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
		server.Dispose();
	}

	static string Do(params string[] words)
	{
		return TouchConsole.Run(words);
	}

	static ConnectManager Connect
	{
		get { return UnityEngine.Object.FindObjectOfType<ConnectManager>(); }
	}

	static void LogIn(string login, string password)
	{
		App.Login(login, password);
		Assert.True(App.WaitFor(() => Connect.statusXMPP == ConnectStatus.Success && App.IsOpen("Page_3D_BottomMenu"), 20), App.Screen());
	}

	static string Modal(string name)
	{
		Assert.True(App.WaitFor(() => App.IsOpen(name), 10), App.Screen());
		string text = App.Shown(name);
		Do("tap", name, "Close");
		Player.RunFor(0.5);
		return text;
	}

	static void LogOut()
	{
		Do("tap", "Page_3D_BottomMenu", "LogOut");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Login") && !App.IsOpen("Page_3D_BottomMenu"), 15), App.Screen());
	}

	string Stored(string login, string field)
	{
		return (string)LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(server.DataDir, "store.json")))["users"][login][field];
	}

	[Fact]
	public void RememberedLoginBringsTheNextStartIn()
	{
		Do("check", "Page_3D_Login", "toggleAutoConnect");
		LogIn("alice", "secret");
		// The next start: the app quits (PlayerPrefs are saved) and the scene is built anew.
		UnityEngine.Application.Quit();
		Assert.True(Player.RunUntil(() => Player.IsQuitting, 3));
		Player.Reset();
		Scene.Build();
		Assert.True(App.WaitFor(() => Connect.statusXMPP == ConnectStatus.Success && App.IsOpen("Page_3D_BottomMenu"), 25), App.Screen());
	}

	[Fact]
	public void LogOutShowsTheLoginPageAndTheNextLoginWorks()
	{
		LogIn("alice", "secret");
		LogOut();
		Assert.Equal(0, PlayerPrefs.GetInt("login_autoConnect", 1));
		LogIn("alice", "secret");
		// The push service's id of this device reaches the server after the login.
		Assert.True(Player.RunUntil(() => File.ReadAllText(Path.Combine(server.DataDir, "store.json")).Contains(SystemInfo.deviceUniqueIdentifier), 5));
	}

	[Fact]
	public void LostConnectionIsShownAndReconnects()
	{
		LogIn("alice", "secret");
		GameObject error = UnityEngine.Object.FindObjectOfType<UILoading>().connectError;
		server.Dispose();
		Assert.True(App.WaitFor(() => error.activeSelf, 15));
		using (Backend.With())
		{
			Assert.True(App.WaitFor(() => !error.activeSelf && Connect.statusXMPP == ConnectStatus.Success, 30), App.Screen());
		}
	}

	static void Passwords(string page, string password)
	{
		Do("type", page, "labelPassword", password);
		Do("type", page, "labelPassword2", password);
		Player.RunFrames(2);
	}

	static void Register(string login, string password)
	{
		Do("tap", "Page_3D_Login", "Register");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Register"), 5));
		Do("type", "Page_3D_Register", "labelLogin", login);
		Passwords("Page_3D_Register", password);
		Do("type", "Page_3D_Register", "labelName", "Carol King");
		Do("type", "Page_3D_Register", "labelEmail", "carol@example.com");
		Do("check", "Page_3D_Register", "checkboxPolicy");
		Player.RunFrames(2);
		Do("tap", "Page_3D_Register", "Send");
	}

	[Fact]
	public void NewAccountRegistersAndLogsIn()
	{
		Register("carol", "short");
		Do("tap", "Page_3D_Register", "ViewPolicy");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_PrivacyPolicy"), 5));
		Do("tap", "Page_3D_PrivacyPolicy", "Close");
		Assert.True(App.WaitFor(() => !App.IsOpen("Page_3D_PrivacyPolicy"), 5));
		// The page's own check: a password under 7 letters keeps the button off.
		Assert.Contains("buttonRegister (disabled)", App.Shown("Page_3D_Register"));
		// A password with a hash sign reaches the server whole.
		Passwords("Page_3D_Register", "carol#pass");
		Do("tap", "Page_3D_Register", "Send");
		Assert.Contains("carol зарегистрирован", Modal("Modal_Login"));
		LogIn("carol", "carol#pass");
	}

	[Fact]
	public void TakenLoginOffersFreeOnes()
	{
		Register("alice", "alicepass");
		Assert.True(App.WaitFor(() => App.IsOpen("Modal_Login"), 10));
		Assert.Contains("text Text: alice1\ntext Text: alice2\ntext Text: alice3", App.Shown("Modal_Login"));
	}

	[Fact]
	public void RecoveredPasswordLogsIn()
	{
		Do("tap", "Page_3D_Login", "PasswordRecover");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_PassRecover"), 5));
		Do("type", "Page_3D_PassRecover", "labelLogin", "bob");
		// No network: the request for the code fails, and the page still offers to send it.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:9");
		try
		{
			Do("tap", "Page_3D_PassRecover", "GetCode");
			Modal("Modal_Message");
		}
		finally
		{
			Environment.SetEnvironmentVariable("WWW_REDIRECT", Backend.Http);
		}
		Assert.Contains("button buttonSend", App.Shown("Page_3D_PassRecover"));
		Do("tap", "Page_3D_PassRecover", "GetCode");
		Assert.Contains("Код восстановления отправлен", Modal("Modal_Message"));
		Do("type", "Page_3D_PassRecover", "labelCode", Stored("bob", "activationCode"));
		// A new password with a quote and a backslash reaches the server whole.
		Passwords("Page_3D_PassRecover", "new\"bob\\pass");
		Do("tap", "Page_3D_PassRecover", "Recover");
		Assert.Contains("Пароль изменён", Modal("Modal_Message"));
		Assert.Equal("new\"bob\\pass", Stored("bob", "password"));
		Assert.Equal("new\"bob\\pass", PlayerPrefs.GetString("login_pass"));
	}

	[Fact]
	public void ChangedPasswordLogsInAndTheOldOneFails()
	{
		LogIn("alice", "secret");
		MainController.Show_Cabinet();
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Cabinet"), 5));
		Do("tap", "Page_Cabinet", "PasswordChange");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_PassChange"), 5));
		Passwords("Page_PassChange", "alicepass2");
		Do("tap", "Page_PassChange", "ChangePass");
		Assert.Contains("Пароль изменён", Modal("Modal_Message"));
		LogOut();
		App.Login("alice", "secret");
		Assert.Contains("Неверный пароль", Modal("Modal_Message"));
		LogIn("alice", "alicepass2");
	}

	[Fact]
	public void ServerFieldPointsTheLogin()
	{
		Do("tap", "Page_3D_Login", "ShowIP");
		Do("type", "Page_3D_Login", "labelIP", "nohost.invalid");
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => UnityEngine.Object.FindObjectOfType<UILoading>().connectError.activeSelf, 15));
		Assert.Equal("nohost.invalid", PlayerPrefs.GetString("login_server"));
		Do("type", "Page_3D_Login", "labelIP", "localhost");
		LogIn("alice", "secret");
	}

	[Fact]
	public void ExitQuits()
	{
		Do("tap", "Page_3D_Login", "Exit");
		Assert.True(Player.RunUntil(() => Player.IsQuitting, 3));
	}
}
