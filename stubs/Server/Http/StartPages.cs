// The HTTP pages the app reads before it logs in: version.html and the registration plug-in (new account, password recovery code).
using System;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class StartPages
	{
		readonly Store store;
		readonly Options options;

		public StartPages(HttpServer http, Store store, Options options)
		{
			this.store = store;
			this.options = options;
			http.Routes["version.html"] = Version;
			http.Routes["plugins/caltevexRegistration/registration"] = Registration;
		}

		// The start configuration Main.CheckConfig reads: the current client version and a message ("" lets the app start);
		// a file ends with a line break, and Main.CheckConfig cuts its text after the "}".
		void Version(HttpListenerContext context)
		{
			JObject config = new JObject
			{
				["client_version_win"] = options.ClientVersion,
				["client_version_android"] = options.ClientVersion,
				["message"] = options.StartMessage
			};
			HttpServer.WriteText(context, 200, config.ToString(Formatting.None) + "\n");
		}

		void Registration(HttpListenerContext context)
		{
			string reg = HttpServer.Query(context, "newRegistration");
			string code = HttpServer.Query(context, "getActivationCode");
			if (reg != null)
				HttpServer.WriteText(context, 200, NewRegistration(JObject.Parse(Uri.UnescapeDataString(reg))));
			else if (code != null)
				HttpServer.WriteText(context, 200, ActivationCode(JObject.Parse(Uri.UnescapeDataString(code))));
			else
				HttpServer.WriteText(context, 400, "Ошибка: неизвестный запрос");
		}

		// A new active account; a taken login is answered "Ошибка: ...: free1, free2, free3", the form UIModal_Login turns into suggestion buttons.
		string NewRegistration(JObject reg)
		{
			string login = ((string)reg["userId"] ?? "").ToLowerInvariant();
			string password = (string)reg["password"] ?? "";
			if (login.Length == 0 || password.Length == 0)
				return "Ошибка регистрации, не указаны логин или пароль";
			string answer = null;
			store.Change(d =>
			{
				if (Store.FindUser(d, login) != null)
				{
					string free = "";
					for (int i = 1, found = 0; found < 3; i++)
					{
						if (Store.FindUser(d, login + i) == null)
						{
							free += (found > 0 ? ", " : "") + login + i;
							found++;
						}
					}
					answer = "Ошибка: логин " + login + " занят, свободные логины: " + free;
					return;
				}
				d.users[login] = new UserRecord
				{
					login = login,
					password = password,
					name = (string)reg["fullName"] ?? "",
					email = (string)reg["email"] ?? "",
					sex = (int?)reg["sex"] ?? 0,
					birthday = (string)reg["bithday"] ?? "",
					homeTown = (string)reg["homeTown"] ?? "",
					country = (string)reg["country"] ?? "",
					city = (string)reg["city"] ?? "",
					registered = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
				};
				answer = "Пользователь " + login + " зарегистрирован. Войдите со своим логином и паролем";
			});
			Console.WriteLine("http: registration of " + login + ": " + answer);
			return answer;
		}

		// A recovery code for the user, good as a password for an hour; the mail that would carry it is printed.
		string ActivationCode(JObject query)
		{
			string login = ((string)query["userId"] ?? "").ToLowerInvariant();
			byte[] bytes = new byte[12];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			string code = "";
			foreach (byte b in bytes)
				code += (char)('0' + b % 10);
			UserRecord user = null;
			store.Change(d =>
			{
				user = Store.FindUser(d, login);
				if (user != null)
				{
					user.activationCode = code;
					user.activationCodeDate = DateTime.UtcNow;
				}
			});
			if (user == null)
				return "Ошибка, пользователь " + login + " не найден";
			Console.WriteLine("mail to " + user.email + ": activation code of " + user.login + " is " + code);
			return "Код восстановления отправлен на " + user.email;
		}
	}
}
