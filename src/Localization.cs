using System.Collections.Generic;

namespace Caltevex
{
	/// <summary>
	/// Texts of the localized keys. A text that is no key comes back unchanged.
	/// </summary>
	public static class Localization
	{
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>
		{
			{ "CALENDAR_MONTH_1", "Январь" },
			{ "CALENDAR_MONTH_2", "Февраль" },
			{ "CALENDAR_MONTH_3", "Март" },
			{ "CALENDAR_MONTH_4", "Апрель" },
			{ "CALENDAR_MONTH_5", "Май" },
			{ "CALENDAR_MONTH_6", "Июнь" },
			{ "CALENDAR_MONTH_7", "Июль" },
			{ "CALENDAR_MONTH_8", "Август" },
			{ "CALENDAR_MONTH_9", "Сентябрь" },
			{ "CALENDAR_MONTH_10", "Октябрь" },
			{ "CALENDAR_MONTH_11", "Ноябрь" },
			{ "CALENDAR_MONTH_12", "Декабрь" },
			{ "CALENDAR_DAY_1", "Пн" },
			{ "CALENDAR_DAY_2", "Вт" },
			{ "CALENDAR_DAY_3", "Ср" },
			{ "CALENDAR_DAY_4", "Чт" },
			{ "CALENDAR_DAY_5", "Пт" },
			{ "CALENDAR_DAY_6", "Сб" },
			{ "CALENDAR_DAY_7", "Вс" }
		};

		public static string GetString(string key)
		{
			string text;
			if (key != null && strings.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}
	}
}
