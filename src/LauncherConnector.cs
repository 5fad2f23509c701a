/*
 * The app's bridge to the launcher that hosts it: the release numbers the launcher updated the
 * app between, the launcher's file manager, the user data it keeps for offline notifications,
 * log-out and notifications. The launcher here is its plain host stand-in, LauncherHost.
 */
using UnityEngine;

public class LauncherConnector : MonoBehaviour
{
	public static LauncherConnector instance;

	// Версии до и после обновления лаунчером
	public string revFrom = string.Empty;
	public string revTo = string.Empty;

	void Awake()
	{
		instance = this;
	}

	// Лаунчер показывает выбор файла; выбранный файл он передаёт в FileSaver.SetTextForParse
	public void ShowFileManager(string title, string pattern)
	{
		StartCoroutine(FileChosen(title, pattern));
	}

	// Выбор приходит от лаунчера в следующем кадре; без выбора ничего не передаётся
	System.Collections.IEnumerator FileChosen(string title, string pattern)
	{
		yield return null;
		string path = LauncherHost.ChooseFile(title, pattern);
		if (!string.IsNullOrEmpty(path))
		{
			FileSaver.SetTextForParse(path);
		}
	}

	// Данные для уведомлений без приложения; пустые строки - забыть
	public void SendUserDataToLauncher(string login, string pass, string server)
	{
		SendToLauncher("UserData", login + "@" + server);
	}

	public void SendLogOut()
	{
		SendToLauncher("LogOut", string.Empty);
	}

	public void SendNotification(string user, string text)
	{
		SendToLauncher("Notification", user + ": " + text);
	}

	void SendToLauncher(string command, string value)
	{
		LauncherHost.Receive(command, value);
	}
}
