// Start-up check error paths (issue 7, Main.CheckConfig): the configuration's message, a client version mismatch, an unreachable configuration, a page that is no configuration.
using System;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("config")]
public class StartCheckTests : IDisposable
{
	public void Dispose()
	{
		App.Close();
	}

	static string ModalAfterStart()
	{
		Assert.False(App.Open(), "the login page opened");
		Assert.True(App.IsOpen("Modal_Message"));
		return App.Shown("Modal_Message");
	}

	[Fact]
	public void ConfigMessageIsShownAndClosingQuits()
	{
		using (Backend.With("--message", "Сервер на обслуживании"))
		{
			Assert.Contains("Сервер на обслуживании", ModalAfterStart());
			TouchConsole.Run("tap", "Modal_Message", "Close");
			Assert.True(Player.RunUntil(() => Player.IsQuitting, 3));
		}
	}

	[Fact]
	public void VersionMismatchAsksForAnUpdate()
	{
		using (Backend.With("--client-version", "2.0"))
		{
			Assert.Contains("Требуется обновить версию клиента", ModalAfterStart());
		}
	}

	[Fact]
	public void UnreachableConfigIsReported()
	{
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:9");
		try
		{
			Assert.Contains("Ошибка доступа к конфигурационному файлу", ModalAfterStart());
		}
		finally
		{
			Environment.SetEnvironmentVariable("WWW_REDIRECT", Backend.Http);
		}
	}

	[Fact]
	public void MaintenancePageInPlaceOfTheConfigIsReported()
	{
		// A site that answers every request with its maintenance page.
		var site = new HttpListener();
		site.Prefixes.Add("http://127.0.0.1:8081/");
		site.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerResponse page = site.GetContext().Response;
					byte[] text = Encoding.UTF8.GetBytes("<html><body>Сайт на обслуживании</body></html>");
					page.OutputStream.Write(text, 0, text.Length);
					page.Close();
				}
			}
			catch (Exception)
			{
				// The site closed.
			}
		}) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:8081");
		try
		{
			Assert.Contains("Ошибка конфигурационного файла", ModalAfterStart());
		}
		finally
		{
			Environment.SetEnvironmentVariable("WWW_REDIRECT", Backend.Http);
			site.Close();
		}
	}
}
