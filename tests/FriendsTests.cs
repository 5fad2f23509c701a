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

	public FriendsTests()
	{
		// As at a program start: no friend list kept from an earlier test's session.
		UserData.friends = null;
	}

	public void Dispose()
	{
		App.Close();
		server.Dispose();
	}

	// Alice and bob (password secret2); friends in group 11 when asked.
	void Start(bool friends)
	{
		server = friends ? Backend.With("--add-friend", "alice", "bob", "11") : Backend.With();
		Assert.True(App.Open(), App.Screen());
	}

	static string Do(params string[] words)
	{
		return TouchConsole.Run(words);
	}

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

	static void Shows(string page, string text, double seconds = 10)
	{
		Assert.True(App.WaitFor(() => App.IsOpen(page) && App.Shown(page).Contains(text), seconds), App.Screen());
	}

	// The search form, once its window has opened.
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

	string Status(string owner, string friend)
	{
		var store = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(server.DataDir, "store.json")))["friends"];
		return Enumerable.Range(0, store.Count).Select(i => store[i]).Where(f => (string)f["owner"] == owner && (string)f["friend"] == friend).Select(f => (string)f["status"]).SingleOrDefault();
	}

	static void Send(nsoftware.IPWorks.Xmpp from, string to, string text)
	{
		from.MessageText = text;
		from.SendMessage(to);
	}

	static string Base64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	[Fact]
	public void ChatWithAFriendShowsPresenceUnreadTypingAndMessages()
	{
		Start(true);
		LogIn("alice", "secret");
		var bob = new nsoftware.IPWorks.Xmpp { IMServer = "localhost" };
		var toBob = new List<string>();
		bob.OnMessageIn += (s, e) => { lock (toBob) toBob.Add(e.MessageText); };
		bob.Connect("bob", "secret2");
		CanvasGroup notice = UnityEngine.Object.FindObjectOfType<UIPage_3D_BottomMenu>().friend_online_button.GetComponent<CanvasGroup>();
		Shows("Page_3D_BottomMenu", "Text: bob");
		Assert.True(notice.alpha > 0);

		Send(bob, "alice@localhost", Base64("привет, алиса"));
		Do("tap", "Page_3D_BottomMenu", "ShowFriendMessages");
		Shows("Page_3D_FriendMessages", "message_label: привет, алиса");
		Assert.Contains("unread_label: 1", App.Shown("Page_3D_FriendMessages"));

		Do("tap", "Page_3D_FriendMessages/bob", "OpenChat");
		Shows("Page_Dialog", "Text: привет, алиса");
		UIPage_Dialog dialog = TouchConsole.Page("Page_Dialog").GetComponent<UIPage_Dialog>();
		Send(bob, "alice@localhost", "chs:t");
		Assert.True(App.WaitFor(() => dialog.typing_status_icon.activeSelf, 5));
		Do("type", "Page_Dialog", "labelInput", "hi bob");
		Assert.True(SpinWait.SpinUntil(() => { lock (toBob) return toBob.Contains("chs:t"); }, 5000));
		// The first send asks the spell check about the unknown words; the second sends as written.
		Do("tap", "Page_Dialog", "SendMessage");
		Do("tap", "Page_Dialog", "SendMessage");
		Assert.True(App.WaitFor(() => { lock (toBob) return toBob.Contains(Base64("hi bob")); }, 5));

		bob.Disconnect();
		Assert.True(App.WaitFor(() => notice.alpha <= 0, 10));
		Assert.Equal(0, Chat.listUsers["bob"].statusID);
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
		Assert.False(App.IsOpen("Cube Six Friends"));
	}

	[Fact]
	public void RequestReachesTheOtherWhoseAcceptNeedsTheLicence()
	{
		Start(false);
		LogIn("alice", "secret");
		OpenCard("bob");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Page_FriendInfo", "buttonRemove: Отменить заявку");
		Assert.Equal("Request_In", Status("bob", "alice"));

		LogOut();
		LogIn("bob", "secret2");
		Shows("Page_3D_BottomMenu", "Text: 1");
		OpenCard("alice");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Modal_Message", "«addFriend» нужна лицензия");
		Assert.Equal("Request_In", Status("bob", "alice"));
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
