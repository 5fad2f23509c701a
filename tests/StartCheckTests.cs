// Start-up check error paths (issue 7, Main.CheckConfig): the configuration's message, a client version mismatch, an unreachable configuration.
using System;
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
}
