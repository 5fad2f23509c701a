// Friends (issue 10) through the app: chat with a friend, the groups cube, search, a request and the licence, removal. Each test has a server of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class FriendsTests : IDisposable
{
	Backend server;

	public void Dispose()
	{
		App.Close();
		server.Dispose();
	}

	// Alice and bob (password secret2), friends in group 11 if asked.
	void Start(bool friends)
	{
		server = friends ? Backend.With("--add-friend", "alice", "bob", "11") : Backend.With();
		Assert.True(App.Open(), App.Screen());
	}

	static string Do(params string[] words) => TouchConsole.Run(words);

	static void LogIn(string login, string password)
	{
		App.Login(login, password);
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu") && App.IsOpen("Page_Dialog"), 25), App.Screen());
		// The bottom menu takes a tap a second after its last one (the face it opened).
		Player.RunFor(1.5);
	}

	static void LogOut()
	{
		Do("tap", "Page_3D_BottomMenu", "LogOut");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Login") && !App.IsOpen("Page_3D_BottomMenu"), 15), App.Screen());
	}

	static void Shows(string page, string text)
	{
		Assert.True(App.WaitFor(() => App.IsOpen(page) && App.Shown(page).Contains(text), 10), App.Screen());
	}

	// The search form, its window open.
	static void FindForm()
	{
		Do("tap", "MainController", "Show_FindFriend");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindFriend"), 5));
		Player.RunFor(0.5);
	}

	static void OpenCard(string login)
	{
		FindForm();
		Do("type", "Page_FindFriend", "labelInputName", login);
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Page_FriendInfo", "labelFullName: " + login);
	}

	// The stored friend records: "owner>friend:status" lines.
	string Stored()
	{
		var f = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(server.DataDir, "store.json")))["friends"];
		return string.Join("\n", Enumerable.Range(0, f.Count).Select(i => f[i]["owner"] + ">" + f[i]["friend"] + ":" + f[i]["status"]));
	}

	static void Say(nsoftware.IPWorks.Xmpp bob, string body)
	{
		bob.MessageText = body;
		bob.SendMessage("alice@localhost");
	}

	static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

	[Fact]
	public void ChatWithAFriendShowsPresenceUnreadTypingAndMessages()
	{
		Start(true);
		LogIn("alice", "secret");
		var bob = new nsoftware.IPWorks.Xmpp { IMServer = "localhost" };
		var toBob = new List<string>();
		bob.OnMessageIn += (s, e) => { lock (toBob) toBob.Add(e.MessageText); };
		bob.Connect("bob", "secret2");
		var notice = UnityEngine.Object.FindObjectOfType<UIPage_3D_BottomMenu>().friend_online_button.GetComponent<CanvasGroup>();
		Shows("Page_3D_BottomMenu", "Text: bob");
		Assert.True(notice.alpha > 0);

		Say(bob, Base64("привет, алиса"));
		Do("tap", "Page_3D_BottomMenu", "ShowFriendMessages");
		Shows("Page_3D_FriendMessages", "message_label: привет, алиса");
		Assert.Contains("unread_label: 1", App.Shown("Page_3D_FriendMessages"));

		Do("tap", "Page_3D_FriendMessages/bob", "OpenChat");
		Shows("Page_Dialog", "Text: привет, алиса");
		Say(bob, "chs:t");
		Assert.True(App.WaitFor(() => TouchConsole.Page("Page_Dialog").GetComponent<UIPage_Dialog>().typing_status_icon.activeSelf, 5));
		Do("type", "Page_Dialog", "labelInput", "hi bob");
		Assert.True(SpinWait.SpinUntil(() => { lock (toBob) return toBob.Contains("chs:t"); }, 5000));
		// The first send asks the spell check about the unknown words; the second sends as written.
		Do("tap", "Page_Dialog", "SendMessage");
		Do("tap", "Page_Dialog", "SendMessage");
		Assert.True(App.WaitFor(() => { lock (toBob) return toBob.Contains(Base64("hi bob")); }, 5));

		bob.Disconnect();
		Assert.True(App.WaitFor(() => notice.alpha <= 0, 10));
	}

	[Fact]
	public void GroupsCubeShowsAGroupsMembersAndTheirCard()
	{
		Start(true);
		LogIn("alice", "secret");
		Do("tap", "Page_3D_BottomMenu", "Menu_Friends");
		Shows("Cube Groups", "Name: Группа 11");
		Do("tap", "Cube Groups/Группа 11", "Select");
		Shows("Cube Users", "Text: bob");
		Assert.Contains("labelDesc: Участники группы 11", App.Shown("Page_3D_Users"));
		Do("tap", "Cube Users/bob", "Select");
		Shows("Page_FriendInfo", "buttonRemove: Удалить из друзей");
		Assert.Contains("labelGroup: Группа 11", App.Shown("Page_FriendInfo"));
	}

	[Fact]
	public void SearchShowsCandidatesOnTheCubeAndSaysWhenATownHasNone()
	{
		Start(false);
		LogIn("alice", "secret");
		FindForm();
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Cube Six Friends", "Text: bob");
		Do("tap", "Cube Six Friends/bob", "Select");
		Shows("Page_3D_BG", "Прямой кандидат");
		Do("tap", "Cube Six Friends/bob", "Select");
		Shows("Page_FriendInfo", "labelFullName: bob");

		FindForm();
		Do("tap", "Page_FindFriend", "OpenTownFromText");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindTown"), 5));
		Do("type", "Page_FindTown", "inputField", "Riv");
		Shows("Page_FindTown", "label: Riverton, North Province, Westland");
		Do("tap", "Page_FindTown/Riverton, North Province, Westland", "Select");
		Shows("Page_FindFriend", "labelTown: Riverton");
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Modal_Message", "Не найдено ни одного кандидата");
	}

	[Fact]
	public void SearchFromTheAssistantNeedsTheLicence()
	{
		Start(false);
		LogIn("alice", "secret");
		EventDispatcher.SendEvent(EventName.RosterReceiveMessage, "system", "{\"command\":\"friends\",\"group_id\":11}");
		Shows("Modal_Message", "«searchForFriends» нужна лицензия");
	}

	[Fact]
	public void RequestReachesTheOtherWhoseAcceptNeedsTheLicence()
	{
		Start(false);
		LogIn("alice", "secret");
		OpenCard("bob");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Page_FriendInfo", "buttonRemove: Отменить заявку");
		LogOut();
		LogIn("bob", "secret2");
		Shows("Page_3D_BottomMenu", "Text: 1");
		OpenCard("alice");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Modal_Message", "«addFriend» нужна лицензия");
		Assert.Contains("bob>alice:Request_In", Stored());
	}

	[Fact]
	public void RemovalReachesBothFriendLists()
	{
		Start(true);
		LogIn("alice", "secret");
		OpenCard("bob");
		Do("tap", "Page_FriendInfo", "FriendRemove");
		Shows("Page_FriendInfo", "button buttonSelect");
		Do("tap", "Page_3D_BottomMenu", "ShowFriendMessages");
		Shows("Page_3D_FriendMessages", "name_label: bob");
		Assert.DoesNotContain("Группа 11", App.Shown("Page_3D_FriendMessages"));

		LogOut();
		LogIn("bob", "secret2");
		Do("tap", "Page_3D_BottomMenu", "ShowFriendMessages");
		Shows("Page_3D_FriendMessages", "caption_label: User removed");
	}
}
