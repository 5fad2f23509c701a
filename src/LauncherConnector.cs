/*
 * The app's bridge to the launcher that hosts it: the release numbers the launcher updated the
 * app between, the launcher's file manager, the user data it keeps for offline notifications,
 * log-out and notifications. Messages to the launcher go to the log.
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
		SendToLauncher("ShowFileManager", title + "|" + pattern);
		StartCoroutine(FileChosen());
	}

	// Stand-in of the launcher's file manager: the file that PICK_TEXT names is chosen a frame later; without it the choice is cancelled.
	System.Collections.IEnumerator FileChosen()
	{
		yield return null;
		string path = System.Environment.GetEnvironmentVariable("PICK_TEXT");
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
		Debug.Log("Launcher " + command + " " + value);
	}
}
