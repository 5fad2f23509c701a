// Friends (issue 10) through the app, with no licence: search, the user card, a request, its cancel, the refused accept, chat. Each test has a server of its own.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class FriendsTests : IDisposable
{
	readonly Backend server = Backend.With();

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

	static void Shows(string page, string text)
	{
		Assert.True(App.WaitFor(() => App.IsOpen(page) && App.Shown(page).Contains(text), 10), App.Screen());
	}

	static void OpenCard(string login)
	{
		Do("tap", "MainController", "Show_FindFriend");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_FindFriend"), 5));
		Player.RunFor(0.5);
		Do("type", "Page_FindFriend", "labelInputName", login);
		Do("tap", "Page_FindFriend", "UserFind");
		Shows("Page_FriendInfo", "labelFullName: " + login);
	}

	static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

	[Fact]
	public void Explore()
	{
		LogIn("alice", "secret");
		OpenCard("bob");
		Do("tap", "Page_FriendInfo", "AddFriend");
		Shows("Page_FriendInfo", "buttonRemove: Отменить заявку");
		var bob = new nsoftware.IPWorks.Xmpp { IMServer = "localhost" };
		var toBob = new List<string>();
		bob.OnMessageIn += (s, e) => { lock (toBob) toBob.Add(e.MessageText); };
		bob.Connect("bob", "secret2");
		bob.MessageText = Base64("привет, алиса");
		bob.SendMessage("alice@localhost");
		Player.RunFor(2);
		Console.WriteLine("UNREAD " + MainModel.instance.friends["bob@localhost"].user_chat.unread_messages_count + " " + Chat.unread_messages_count);
		Do("tap", "Page_FriendInfo", "FriendChat");
		Player.RunFor(2);
		Console.WriteLine("UNREAD " + MainModel.instance.friends["bob@localhost"].user_chat.unread_messages_count + " " + Chat.unread_messages_count);
		Console.WriteLine("CHAT\n" + App.Screen());
		bob.MessageText = "chs:t";
		bob.SendMessage("alice@localhost");
		Console.WriteLine("TYPING " + App.WaitFor(() => TouchConsole.Page("Page_Dialog").GetComponent<UIPage_Dialog>().typing_status_icon.activeSelf, 5));
		Do("type", "Page_Dialog", "labelInput", "hi bob");
		Console.WriteLine("CHST " + SpinWait.SpinUntil(() => { lock (toBob) return toBob.Contains("chs:t"); }, 5000));
		Do("tap", "Page_Dialog", "SendMessage");
		Do("tap", "Page_Dialog", "SendMessage");
		Console.WriteLine("SENT " + App.WaitFor(() => { lock (toBob) return toBob.Contains(Base64("hi bob")); }, 5));
		lock (toBob) Console.WriteLine("TOBOB " + string.Join("|", toBob));
		bob.Disconnect();
		Player.RunFor(2);
		Do("tap", "Page_3D_BottomMenu", "Menu_Friends");
		Player.RunFor(2);
		Do("tap", "Cube Groups/Группа 11", "Select");
		Player.RunFor(2);
		Console.WriteLine("USERS\n" + App.Screen());
	}
}
