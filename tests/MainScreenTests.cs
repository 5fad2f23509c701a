// After login (issue 8): friends and avatars from the store, bottom and top menus, navigation and Escape, the idle check, loading.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("backend")]
public class MainScreenTests : IDisposable
{
	readonly Backend backend;

	public MainScreenTests(Backend backend)
	{
		this.backend = backend;
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
	}

	static void LogIn(string login, string password)
	{
		App.Login(login, password);
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Face") && App.IsOpen("Page_Dialog") && App.IsOpen("Page_3D_BottomMenu"), 20), App.Screen());
		Player.RunFor(1.1);
	}

	static void Tap(string page, string method, string opens)
	{
		TouchConsole.Run("tap", page, method);
		Assert.True(App.WaitFor(() => App.IsOpen(opens), 3), method + "\n" + App.Screen());
		Player.RunFor(1.1);
	}

	[Fact]
	public void LoginLoadsFriendsAndAvatarsFromTheStore()
	{
		// bob, as his client would: a new avatar, and a friend request to alice.
		LogIn("bob", "secret2");
		byte[] image = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
		string hash = FileSaver.HexStringFromBytes(System.Security.Cryptography.SHA1.Create().ComputeHash(image)), b64 = Convert.ToBase64String(image);
		Probe replies = Probe.Listen(EventName.JobResult);
		EventDispatcher.SendEvent(EventName.Request, "JavaAgent", "sendFriendRequest", "{\"friendLogin\":\"alice\",\"groupId\":11}");
		EventDispatcher.SendEvent(EventName.Request, "NodeJSAgent", "setAvatar", Caltevex.Lib.EncodeJsonString("{\"mini_avatar\":\"" + b64 + "\", \"mini_avatarHash\":\"" + hash + "\", \"big_avatar\":\"" + b64 + "\", \"big_avatarHash\":\"" + hash + "\"}"));
		Assert.True(Player.RunUntil(() => replies.Heard.Any(a => ((DC_Job)a[0]).method.name == "setAvatar"), 10));
		// bob logs out from the bottom menu; alice logs in on the login page that comes back.
		TouchConsole.Run("tap", "Page_3D_BottomMenu", "LogOut");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Login") && !App.IsOpen("Page_3D_BottomMenu"), 10), App.Screen());
		LogIn("alice", "secret");
		// The friends the store holds for alice, with their statuses; the bottom menu counts the requests in.
		LitJson.JsonData store = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(backend.DataDir, "store.json")));
		var records = store["friends"].Cast<LitJson.JsonData>().Where(f => (string)f["owner"] == "alice" && (string)f["status"] != "None").ToList();
		Assert.NotEmpty(records);
		records.ForEach(f => Assert.Equal((string)f["status"], MainModel.instance.friends[f["friend"] + "@localhost"].user_info.info.status.ToString()));
		int requests = records.Count(f => (string)f["status"] == "Request_In");
		Assert.Contains(requests > 0 ? "text Text: " + requests : "button buttonFriends", App.Shown("Page_3D_BottomMenu"));
		// The messages page lists them by name.
		Tap("Page_3D_BottomMenu", "ShowFriendMessages", "Page_3D_FriendMessages");
		records.ForEach(f => Assert.Contains("name_label: " + f["friend"], App.Shown("Page_3D_FriendMessages")));
		// bob's avatar came from the store into alice's data folder.
		string file = Path.Combine(Application.persistentDataPath, "ApplicationData", "bob@localhost", "avatar.jpg");
		Assert.True(App.WaitFor(() => File.Exists(file) && File.ReadAllBytes(file).SequenceEqual(image), 10));
		// alice turns the request down, so that other tests find no request between them.
		UserData.RemoveFriend("bob@localhost", false);
		Assert.True(Player.RunUntil(() => replies.Heard.Any(a => ((DC_Job)a[0]).method.name == "removeFriend"), 10));
	}

	[Fact]
	public void BottomMenuButtonsOpenTheirPages()
	{
		LogIn("alice", "secret");
		Tap("Page_3D_BottomMenu", "Menu_Cube", "Page_3D_Cube");
		Tap("Page_3D_BottomMenu", "OpenMarket", "Page_RightMarket");
		// The market is a split screen: the splitter's buttons show.
		Assert.Contains("button buttonL", App.Shown("UISplitter"));
		// A move of the splitter that keeps a strip (val) under the 2D root ends with the screen resized.
		UnityEngine.Object.FindObjectOfType<UISplitter>().val = 40;
		Probe resized = Probe.Listen(EventName.ScreenResized);
		TouchConsole.Run("press", "UISplitter", "buttonL");
		Assert.True(Player.RunUntil(() => resized.Heard.Count > 0, 5));
		Tap("Page_3D_BottomMenu", "ShowFriendMessages", "Page_3D_FriendMessages");
		Assert.DoesNotContain("buttonL", App.Shown("UISplitter"));
		Tap("Page_3D_BottomMenu", "Menu_Friends", "Page_3D_Groups");
		Tap("Page_3D_BottomMenu", "Menu_Face", "Page_Dialog");
		Assert.True(App.IsOpen("Page_3D_Face"));
		// An optional button shows only when a page asks for it.
		Assert.DoesNotContain("statistic_pie_graph_button", App.Shown("Page_3D_BottomMenu"));
		EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, true);
		Assert.Contains("button statistic_pie_graph_button", App.Shown("Page_3D_BottomMenu"));
	}

	[Fact]
	public void TopMenuAndNavigationComeBackWithEscape()
	{
		LogIn("alice", "secret");
		TouchConsole.Run("tap", "Page_3D_BG", "ShowTopMenu");
		Player.RunFrames(2);
		Assert.Contains("button find_friend_btn", App.Shown("Page_3D_BG"));
		TouchConsole.Run("press", "Page_3D_BG", "find_friend_btn");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindFriend"), 3), App.Screen());
		Assert.DoesNotContain("find_friend_btn", App.Shown("Page_3D_BG"));
		// The 3D background types the page's title.
		Assert.True(App.WaitFor(() => App.Shown("Page_3D_BG").Contains("Поиск друзей"), 5), App.Shown("Page_3D_BG"));
		Tap("MainController", "Show_Cabinet", "Page_Cabinet");
		Assert.Contains("button buttonBack", App.Shown("Page_BG"));
		Player.PressKey(KeyCode.Escape);
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindFriend") && !App.IsOpen("Page_Cabinet"), 3), App.Screen());
		Assert.DoesNotContain("buttonBack", App.Shown("Page_BG"));
		// The search page leaves no back step: a double Escape goes to the face.
		Player.RunFor(0.6);
		Player.PressKey(KeyCode.Escape);
		Player.RunFrames(3);
		Player.PressKey(KeyCode.Escape);
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Face"), 3), App.Screen());
	}

	[Fact]
	public void IdleCheckAsksTheServerThenClearsItsNotice()
	{
		LogIn("alice", "secret");
		UIPage_3D_BottomMenu.timerNoWork = 0.1f;
		// Idle: the cube comes, and the next touch asks the server while the notice shows.
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Cube"), 3), App.Screen());
		Assert.False(UIPage_3D_BottomMenu.ready);
		Player.RunFor(1);
		Probe requests = Probe.Listen(EventName.Request);
		Probe notice = Probe.Listen(EventName.PageDescShow);
		Player.PressKey(KeyCode.Space);
		Assert.True(App.WaitFor(() => UIPage_3D_BottomMenu.ready, 10));
		// The 3D background took the notice; the server's answer cleared it.
		Assert.Equal("ПРОВЕРКА СВЯЗИ С НЕЙРОНАМИ", (string)notice.Heard.Single()[0]);
		Assert.Contains(requests.Heard, a => (string)a[1] == "getLemmasSynGroup");
		Assert.DoesNotContain("ПРОВЕРКА", App.Shown("Page_3D_BG"));
	}

	[Fact]
	public void EscapeWaitsWhileLoading()
	{
		int backs = 0;
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new Action(() => backs++));
		EventDispatcher.SendEvent(EventName.LoadingShow);
		Player.PressKey(KeyCode.Escape);
		Player.RunFor(0.6);
		Assert.Equal(0, backs);
		EventDispatcher.SendEvent(EventName.LoadingHide);
		Player.PressKey(KeyCode.Escape);
		Assert.True(Player.RunUntil(() => backs == 1, 2));
	}
}
