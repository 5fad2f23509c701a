// Friends (issue 10) through the app, behind the licence: search, groups, the card, a request, its cancel, the refused accept, chat with a message kept offline, the order of the messages list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class FriendsTests : IDisposable
{
	readonly Backend server = Backend.WithUsers("carol", "secret3", "dave", "secret4");

	public FriendsTests()
	{
		Assert.True(App.Open(), App.Screen());
	}

	public void Dispose()
	{
		App.Close();
		server.Dispose();
	}

	static string Do(params string[] words) => TouchConsole.Run(words);

	static void LogIn(string login, string password)
	{
		App.Login(login, password);
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu") && App.IsOpen("Page_Dialog"), 25), App.Screen());
		// The bottom menu takes a tap a second after its last one (the face it opened).
		Player.RunFor(1.5);
	}

	static void BobInstead() => Instead("bob", "secret2");

	static void Instead(string login, string password)
	{
		Do("tap", "Page_3D_BottomMenu", "LogOut");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Login") && !App.IsOpen("Page_3D_BottomMenu"), 15), App.Screen());
		LogIn(login, password);
	}

	static void Shows(string page, string text)
	{
		Assert.True(App.WaitFor(() => App.IsOpen(page) && App.Shown(page).Contains(text), 10), App.Screen());
	}

	static void FindForm()
	{
		Do("tap", "MainController", "Show_FindFriend");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindFriend"), 5));
		Player.RunFor(0.5);
	}

	// A search by login: the card, or the message that there is none.
	static void Find(string login, string page, string text)
	{
		FindForm();
		Do("type", "Page_FindFriend", "labelInputName", login);
		Do("tap", "Page_FindFriend", "UserFind");
		Shows(page, text);
	}

	static void AskBob()
	{
		Find("bob", "Page_FriendInfo", "labelWords: Новичок");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Page_FriendInfo", "buttonRemove: Отменить заявку");
	}

	static void Say(nsoftware.IPWorks.Xmpp bob, string body)
	{
		bob.MessageText = body;
		bob.SendMessage("alice@localhost");
	}

	// Writes the words to the assistant, which stores them, and waits until the server has made its answer's speech files, which hold its next jobs up on a loaded machine.
	static void Chat(string text)
	{
		Probe replies = Probe.Listen(EventName.JobResult);
		AssistantChatTests.Send(text);
		Player.RunUntil(() => replies.Heard.Any(a => ((DC_Job)a[0]).method.name == Method.GET_OPEN_MARY_AUDIO_AND_DURATION_FROM_ID), 30);
	}

	static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

	[Fact]
	public void SearchShowsCandidatesOnTheCubeAndSaysWhenNoneMatch()
	{
		// bob lives 36 km from alice, dave in her town, carol beyond the search's 100 km.
		LogIn("bob", "secret2");
		LocationTests.SetCity("Rivermouth");
		Instead("carol", "secret3");
		LocationTests.SetCity("Oakdale");
		Instead("dave", "secret4");
		LocationTests.SetCity("Riverton");
		Instead("alice", "secret");
		LocationTests.SetCity("Riverton");
		Find("nobody", "Modal_Message", "Нет запрашиваемого юзера");
		FindForm();
		// Ticking the distance asks for her position again; a device with a decimal comma sends it as well.
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
		try
		{
			Do("check", "Page_FindFriend", "checkboxDist");
			Player.RunFor(1);
			Do("tap", "Page_FindFriend", "UserFind");
			Shows("Cube Six Friends", "км");
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
		Assert.Contains("Text: dave", App.Shown("Cube Six Friends"));
		Assert.DoesNotContain("Text: carol", App.Shown("Cube Six Friends"));
		Do("tap", "Cube Six Friends/bob", "Select");
		Shows("Page_3D_BG", "Прямой кандидат");
		Do("tap", "Cube Six Friends/bob", "Select");
		Shows("Page_FriendInfo", "labelFullName: bob");

		FindForm();
		Do("check", "Page_FindFriend", "checkboxTown");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindTown"), 5));
		Do("type", "Page_FindTown", "inputField", "Hil");
		Shows("Page_FindTown", "label: Hillview, South Province, Westland");
		Do("tap", "Page_FindTown/Hillview, South Province, Westland", "Select");
		Shows("Page_FindFriend", "labelTown: Hillview");
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Modal_Message", "Не найдено ни одного кандидата");
	}

	[Fact]
	public void SearchByWordOrSexNarrowsWithMirrorsAndCompatibility()
	{
		LogIn("alice", "secret");
		Chat("брат сестра");
		// bob's words don't hold the root of «сестра», alice's do: bob is a mirror candidate.
		FindForm();
		Do("type", "Page_FindFriend", "labelInputWord", "сестра");
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Cube Six Friends", "Text: bob");
		Do("tap", "Cube Six Friends/bob", "Select");
		Shows("Page_3D_BG", "Зеркальный кандидат");
		// bob's words hold one of alice's two roots: a plain search shows her with that share.
		BobInstead();
		Chat("брат");
		FindForm();
		Do("type", "Page_FindFriend", "labelInputWord", "");
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Cube Six Friends", "Text: alice");
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<CubeItemFriend>(), i => i.textSex == "50.0%");
		// Both are men: a search by sexual compatibility finds no one.
		FindForm();
		Do("check", "Page_FindFriend", "checkboxSex");
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Modal_Message", "Не найдено ни одного кандидата");
	}

	[Fact]
	public void SearchFromTheAssistantNeedsTheLicence()
	{
		LogIn("alice", "secret");
		EventDispatcher.SendEvent(EventName.RosterReceiveMessage, "system", "{\"command\":\"friends\",\"group_id\":11}");
		Shows("Modal_Message", "«searchForFriends» нужна лицензия");
	}

	[Fact]
	public void GroupsCubeShowsAnEmptyGroupWhosePlusOpensTheSearch()
	{
		LogIn("alice", "secret");
		Do("tap", "Page_3D_BottomMenu", "Menu_Friends");
		Shows("Cube Groups", "Name: Группа 11");
		Do("tap", "Cube Groups/Группа 11", "Select");
		Shows("Cube Users", "button Button");
		Assert.DoesNotContain("Text: bob", App.Shown("Cube Users"));
		Assert.Contains("labelDesc: Участники группы 11", App.Shown("Page_3D_Users"));
		Do("tap", "Cube Users/Item Free(Clone)", "Select");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindFriend"), 5), App.Screen());
	}

	[Fact]
	public void RequestReachesTheOtherWhoseAcceptNeedsTheLicence()
	{
		LogIn("alice", "secret");
		AskBob();
		BobInstead();
		Shows("Page_3D_BottomMenu", "Text: 1");
		Find("alice", "Page_FriendInfo", "buttonRemove: Отменить заявку");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Modal_Message", "«addFriend» нужна лицензия");
		Assert.Contains("\"Request_In\"", File.ReadAllText(Path.Combine(server.DataDir, "store.json")));
	}

	[Fact]
	public void CancellingARequestReachesBothLists()
	{
		LogIn("alice", "secret");
		AskBob();
		Do("tap", "Page_FriendInfo", "FriendRemove");
		Shows("Modal_Message", "Заявка в друзья отменена");
		Shows("Page_FriendInfo", "button buttonSelect");
		BobInstead();
		Find("alice", "Page_FriendInfo", "button buttonSelect");
		Assert.DoesNotContain("buttonRemove", App.Shown("Page_FriendInfo"));
		Assert.DoesNotContain("Text: 1", App.Shown("Page_3D_BottomMenu"));
	}

	[Fact]
	public void MessagesListShowsTheNewestOfTwoUnreadFirst()
	{
		var bob = new nsoftware.IPWorks.Xmpp { IMServer = "localhost" };
		var carol = new nsoftware.IPWorks.Xmpp { IMServer = "localhost" };
		bob.Connect("bob", "secret2");
		carol.Connect("carol", "secret3");
		try
		{
			// alice asks bob, then carol, and takes each request back: both stay in her list.
			LogIn("alice", "secret");
			foreach (string login in new[] { "bob", "carol" })
			{
				Find(login, "Page_FriendInfo", "labelWords: Новичок");
				Do("tap", "Page_FriendInfo", "AddFriend");
				Shows("Page_FriendInfo", "buttonRemove: Отменить заявку");
				Do("tap", "Page_FriendInfo", "FriendRemove");
				Shows("Modal_Message", "Заявка в друзья отменена");
				Do("tap", "Modal_Message", "Close");
			}
			// While she is away, bob writes, then carol.
			App.Close();
			Assert.True(App.Open(), App.Screen());
			Say(bob, Base64("привет от боба"));
			Thread.Sleep(1500);
			Say(carol, Base64("привет от кэрол"));
			LogIn("alice", "secret");
			Assert.True(App.WaitFor(() => MainModel.instance.friends["bob@localhost"].user_chat.unread_messages_count == 1 && MainModel.instance.friends["carol@localhost"].user_chat.unread_messages_count == 1, 10));
			Do("tap", "MainController", "Show_FriendMessages");
			Shows("Page_3D_FriendMessages", "carol");
			string shown = App.Shown("Page_3D_FriendMessages");
			Assert.True(shown.IndexOf("carol") < shown.IndexOf("bob"), shown);
		}
		finally
		{
			bob.Disconnect();
			carol.Disconnect();
		}
	}

	[Fact]
	public void TheRequestedChatsWithTypingAndUnreadWhileTheRequesterCannotReply()
	{
		var bob = new nsoftware.IPWorks.Xmpp { IMServer = "localhost" };
		var toBob = new List<string>();
		bob.OnMessageIn += (s, e) => { lock (toBob) toBob.Add(e.MessageText); };
		bob.Connect("bob", "secret2");
		try
		{
			LogIn("alice", "secret");
			AskBob();
			Assert.True(App.WaitFor(() => { lock (toBob) return toBob.Exists(m => m.Contains("friends_changed")); }, 5));
			// Alice away (the app closed): the message waits on the server; after her login it shows once, though the archive holds it too.
			App.Close();
			Assert.True(App.Open(), App.Screen());
			Say(bob, Base64("привет, алиса"));
			LogIn("alice", "secret");
			ChatModelV2 chat = MainModel.instance.friends["bob@localhost"].user_chat;
			Assert.True(App.WaitFor(() => chat.unread_messages_count == 1, 10));

			Find("bob", "Page_FriendInfo", "buttonRemove: Отменить заявку");
			Do("tap", "Page_FriendInfo", "FriendChat");
			Shows("Page_Dialog", "Text: привет, алиса");
			Assert.Single(App.Shown("Page_Dialog").Split('\n'), l => l.Contains("Text: привет, алиса"));
			Assert.Equal(0, chat.unread_messages_count);
			var dialog = TouchConsole.Page("Page_Dialog").GetComponent<UIPage_Dialog>();
			Say(bob, "chs:t");
			Assert.True(App.WaitFor(() => dialog.typing_status_icon.activeSelf, 5));
			// Not friends: the app shows its alert and sends nothing alice writes.
			Assert.True(dialog.no_friend_alert.activeSelf);
			Do("type", "Page_Dialog", "labelInput", "hi bob");
			Do("tap", "Page_Dialog", "SendMessage");
			Do("tap", "Page_Dialog", "SendMessage");
			Player.RunFor(1);
			Assert.DoesNotContain("Text: hi bob", App.Shown("Page_Dialog"));
			lock (toBob) Assert.DoesNotContain(Base64("hi bob"), toBob);
		}
		finally
		{
			bob.Disconnect();
		}
	}
}
