// scratch (f10), removed after use
using System;
using UnityEngine;
using Xunit;
public class ScratchF10 : IDisposable
{
	Backend server = Backend.With("--add-friend", "alice", "bob", "11");
	public void Dispose() { App.Close(); server.Dispose(); }
	static void P(string s)
	{
		Console.WriteLine("F10 " + s + ": " + UnityEngine.Object.FindObjectsOfType<UIPage_FindFriends>().Length);
		foreach (Transform t in UnityEngine.Object.FindObjectOfType<UIRoot>().transform) Console.WriteLine("F10   " + t.name + " " + t.gameObject.activeSelf);
	}
	[Fact]
	public void FindFriendsPageGoes()
	{
		UserData.friends = null;
		Assert.True(App.Open());
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu") && App.IsOpen("Page_Dialog"), 25));
		Player.RunFor(1.5);
		TouchConsole.Run("tap", "MainController", "Show_FindFriend");
		App.WaitFor(() => App.IsOpen("Page_FindFriend"), 5);
		TouchConsole.Run("type", "Page_FindFriend", "labelInputName", "bob");
		TouchConsole.Run("tap", "Page_FindFriend", "UserFind");
		App.WaitFor(() => App.IsOpen("Page_FriendInfo"), 5);
		Player.RunFor(1);
		P("card");
		TouchConsole.Run("tap", "Page_FriendInfo", "FriendRemove");
		Player.RunFor(3);
		P("removed");
		TouchConsole.Run("tap", "Page_3D_BottomMenu", "ShowFriendMessages");
		Player.RunFor(3);
		P("list");
	}
}
