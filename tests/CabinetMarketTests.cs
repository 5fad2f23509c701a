// Cabinet, settings, avatar, screenshot (issue 11) and market, buying, lectures (issue 13) through the app's pages, each against a server of its own.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CabinetMarketTests : IDisposable
{
	readonly Backend server = Backend.With();

	public CabinetMarketTests()
	{
		Assert.True(App.Open(), App.Screen());
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_Dialog") && App.IsOpen("Page_3D_BottomMenu"), 20), App.Screen());
		Player.RunFor(1.1);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("PICK_IMAGE", null);
		App.Close();
		server.Dispose();
	}

	static string Do(params string[] words)
	{
		return TouchConsole.Run(words);
	}

	static string Opened(string page)
	{
		Assert.True(App.WaitFor(() => App.IsOpen(page), 10), App.Screen());
		return App.Shown(page);
	}

	string Store()
	{
		return File.ReadAllText(Path.Combine(server.DataDir, "store.json"));
	}

	[Fact]
	public void CabinetSavesTheProfileWithItsDateCheckAndDeletesTheAccount()
	{
		Do("tap", "MainController", "Show_Cabinet");
		Opened("Page_Cabinet");
		Assert.True(App.WaitFor(() => App.Shown("Page_Cabinet").Contains("Text: alice"), 5), App.Screen());
		// alice gave no birthday: the cabinet still shows the whole profile, from the date the app's dates begin.
		Assert.Contains("01.01.1900", App.Shown("Page_Cabinet"));
		Do("tap", "Page_Cabinet", "EditProfile");
		Do("type", "Page_Cabinet", "labelInputFullName", "Алиса \"Лиса\"");
		Do("type", "Page_Cabinet", "labelInputDate", "35");
		Do("type", "Page_Cabinet", "labelInputMoth", "13");
		Do("type", "Page_Cabinet", "labelInputYear", "1850");
		Do("type", "Page_Cabinet", "labelInputCity", "Москва");
		// The window takes a finger once open; Tab leaves the year: its end of edit corrects the date.
		Player.RunFor(0.2);
		Do("check", "Page_Cabinet", "checkFemale");
		Do("tap", "Page_Cabinet/labelInputYear", "ActivateInputField");
		Do("key", "Tab");
		Player.RunFor(0.5);
		Do("tap", "Page_Cabinet", "Save");
		Assert.Contains("Профиль сохранён", Opened("Modal_Message"));
		Assert.Contains("1900-12-31", Store());
		Assert.Contains("Алиса \\\"Лиса\\\"", Store());
		Do("tap", "Modal_Message", "Close");
		Do("tap", "MainController", "Show_Cabinet");
		Player.RunFor(2);
		Assert.Contains("31.12.1900", App.Shown("Page_Cabinet"));
		Do("tap", "Page_Cabinet", "EditProfile");
		Player.RunFor(0.2);
		Assert.Contains("box checkFemale: on", App.Shown("Page_Cabinet"));
		Do("tap", "Page_Cabinet", "UserRemoveDialog");
		Assert.Contains("Удалить аккаунт alice", Opened("Modal_Dialog"));
		Do("tap", "Modal_Dialog", "Ok");
		Opened("Page_3D_Login");
		App.Login("alice", "secret");
		Assert.Contains("Неверный логин", Opened("Modal_Message"));
	}

	[Fact]
	public void SettingsHoldAfterARestart()
	{
		Do("tap", "MainController", "Show_Setup");
		Opened("Page_Setup");
		Player.RunFor(0.2);
		// The background music, a looping track, plays on through the change of volume.
		AudioSource music = UnityEngine.Object.FindObjectOfType<SoundManager>().music;
		music.clip = AudioClip.Create("music", 44100 * 60, 1, 44100, false, false);
		music.loop = true;
		music.Play();
		Player.RunFor(1);
		Do("check", "Page_Setup", "checkSetup1");
		Do("check", "Page_Setup", "checkSound");
		Assert.True(music.time >= 1, "music at " + music.time);
		// The finger picks the third quality in the drop-down.
		UnityEngine.Object.FindObjectOfType<UIPage_Setup>().selQuality.value = 2;
		Assert.Equal(0, PlayerPrefs.GetInt(UserData.ownerUser.id + "OFFLINE_NOTIFICATION", 1));
		Player.Reset();
		Scene.Build();
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_Login"), 15), App.Screen());
		// The sound is off from the start, before the login reads the user's setting.
		Assert.True(UnityEngine.Object.FindObjectOfType<SoundManager>().music.volume < 0.01f);
		App.Login("alice", "secret");
		Assert.True(App.WaitFor(() => App.IsOpen("Page_3D_BottomMenu"), 20), App.Screen());
		Do("tap", "MainController", "Show_Setup");
		string shown = Opened("Page_Setup");
		Assert.Contains("box checkSetup1: off", shown);
		Assert.Contains("box checkSound: off", shown);
		Assert.Contains("box checkSetup2: on", shown);
		Assert.Equal(8, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void PickedAvatarIsCroppedAndUploadedAndACancelledPickOpensNothing()
	{
		Do("tap", "MainController", "Show_Cabinet");
		Opened("Page_Cabinet");
		Do("tap", "Page_Cabinet", "ShowAvatarEditor");
		Player.RunFor(1);
		Assert.False(App.IsOpen("Modal_EditAvatar"));
		string image = Path.Combine(server.DataDir, "face.png");
		File.WriteAllBytes(image, new Texture2D(640, 480).EncodeToPNG());
		Environment.SetEnvironmentVariable("PICK_IMAGE", image);
		Do("tap", "Page_Cabinet", "ShowAvatarEditor");
		Opened("Modal_EditAvatar");
		Do("tap", "Modal_EditAvatar", "CropImage");
		Assert.True(Player.RunUntil(() => UserData.avatar_data != null && Store().Contains(UserData.avatar_data.image_hash), 5), Store());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIPage_Cabinet>().avatar_image.sprite);
		// A picture smaller than the crop frame: the frame fits into it.
		string hash = UserData.avatar_data.image_hash;
		Assert.True(App.WaitFor(() => !App.IsOpen("Modal_EditAvatar"), 5), App.Screen());
		File.WriteAllBytes(image, new Texture2D(100, 80).EncodeToPNG());
		Do("tap", "Page_Cabinet", "ShowAvatarEditor");
		Opened("Modal_EditAvatar");
		Do("tap", "Modal_EditAvatar", "CropImage");
		Assert.True(Player.RunUntil(() => UserData.avatar_data.image_hash != hash && Store().Contains(UserData.avatar_data.image_hash), 5), Store());
	}

	[Fact]
	public void SharedScreenshotIsSavedAndHandedToTheShareIntent()
	{
		Do("tap", "Page_3D_BG", "ShowTopMenu");
		Do("tap", "Page_3D_BG", "OpenScreenForm");
		Assert.True(App.WaitFor(() => App.Shown("Page_3D_BG").Contains("accept_btn"), 3), App.Screen());
		Do("tap", "Page_3D_BG", "CropImage");
		Assert.True(Player.RunUntil(() => AndroidJavaObject.Log.Any(l => l.Contains("startActivity")), 3));
		Assert.Contains(AndroidJavaObject.Log, l => l.Contains("EXTRA_STREAM"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ScreenShot.png")));
	}

	[Fact]
	public void MarketShowsTheCatalogueAndBothPurchasesEndUnpaid()
	{
		// The market button does nothing until the catalogue has loaded.
		Assert.True(Player.RunUntil(() => MainModel.instance.market_model.inited, 10));
		Do("tap", "Page_3D_BottomMenu", "OpenMarket");
		string market = Opened("Page_RightMarket");
		Assert.Contains("Рекомендованное", market);
		Assert.Contains("Лекции", market);
		// A second category's button shows its items, with their choice of subscriptions.
		Do("press", "Page_RightMarket", "Статистика");
		Assert.True(App.WaitFor(() => App.Shown("Page_RightMarket").Contains("main_label: Выберите подписку:"), 3), App.Screen());
		Do("press", "Page_RightMarket", "Лекции");
		Player.RunFrames(2);
		OpenBuy();
		Do("tap", "Modal_MarketBuy", "ShowTerms");
		Assert.Contains("Стоимость услуги: 105 (базовая цена 100)", Opened("Modal_Terms"));
		Do("tap", "Modal_Terms", "Ok");
		Opened("Modal_MarketBuy");
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		Do("tap", "Modal_MarketBuy", "BuyItem");
		Player.RunFor(3);
		Console.SetOut(console);
		Assert.Contains("OpenURL: http://localhost/pay?order=1&item=101&subscription=1001&amount=105.0&currency=RUB", printed.ToString());
		Do("tap", "Page_3D_BottomMenu", "OpenMarket");
		Opened("Page_RightMarket");
		OpenBuy();
		Do("tap", "Modal_MarketBuy", "ChangePayType", "Google");
		Do("tap", "Modal_MarketBuy", "BuyItem");
		Assert.True(Player.RunUntil(() => Store().Contains("\"Google\""), 5));
		Assert.DoesNotContain("\"paid\"", Store());
	}

	static void OpenBuy()
	{
		Do("tap", "Page_RightMarket", "ItemOpen");
		Player.RunFor(1);
		Assert.Contains("cost_label: 105.0 RUB", App.Shown("Page_RightMarket"));
		Do("tap", "Page_RightMarket", "BuyItem");
		Opened("Modal_MarketBuy");
	}

	[Fact]
	public void LectureAskedInTheChatMeetsTheLicenceRefusalAndThePaymentOffer()
	{
		Do("type", "Page_Dialog", "labelInput", "лекция звуки речи");
		Do("tap", "Page_Dialog", "SendMessage");
		Do("tap", "Page_Dialog", "SendMessage");
		Assert.Contains("Для лекции 101 нужна лицензия", Opened("Modal_Message"));
		Assert.True(PlayerLecture.active);
		Assert.False(UnityEngine.Object.FindObjectOfType<PlayerLecture>().buttons.activeSelf);
	}
}
