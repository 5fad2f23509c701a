using System.Collections.Generic;

/// <summary>
/// Spells a run of digits and '%' signs as Russian words separated by single spaces, for the
/// synthesis to voice word by word: "25%" gives "двадцать пять процентов". A number up to
/// hundreds of billions is read as a cardinal; a longer one, or one with a leading zero, digit
/// by digit.
/// </summary>
public static class NumberToRussian
{
	static readonly string[] units = { "ноль", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
	static readonly string[] units_feminine = { "ноль", "одна", "две" };
	static readonly string[] teens = { "десять", "одиннадцать", "двенадцать", "тринадцать", "четырнадцать", "пятнадцать", "шестнадцать", "семнадцать", "восемнадцать", "девятнадцать" };
	static readonly string[] tens = { "", "", "двадцать", "тридцать", "сорок", "пятьдесят", "шестьдесят", "семьдесят", "восемьдесят", "девяносто" };
	static readonly string[] hundreds = { "", "сто", "двести", "триста", "четыреста", "пятьсот", "шестьсот", "семьсот", "восемьсот", "девятьсот" };

	// Forms for 1, for 2..4 and for 5..20 of each group of three digits, from the thousands up.
	static readonly string[][] scales =
	{
		new string[] { "тысяча", "тысячи", "тысяч" },
		new string[] { "миллион", "миллиона", "миллионов" },
		new string[] { "миллиард", "миллиарда", "миллиардов" }
	};
	static readonly string[] percent = { "процент", "процента", "процентов" };

	public static string ToRussian(string number)
	{
		List<string> words = new List<string>();
		string digits = string.Empty;
		foreach (char c in number)
		{
			if (c == '%')
			{
				long value = AddNumber(words, digits);
				words.Add(percent[Form(value)]);
				digits = string.Empty;
			}
			else
			{
				digits += c;
			}
		}
		AddNumber(words, digits);
		return string.Join(" ", words.ToArray());
	}

	/// <summary>
	/// Adds the words of the digits and returns their value (0 for none).
	/// </summary>
	static long AddNumber(List<string> words, string digits)
	{
		if (digits == string.Empty)
		{
			return 0;
		}
		if (digits.Length > 12 || (digits.Length > 1 && digits[0] == '0'))
		{
			foreach (char c in digits)
			{
				words.Add(units[c - '0']);
			}
			return long.Parse(digits.Substring(digits.Length - 2));
		}
		long value = long.Parse(digits);
		if (value == 0)
		{
			words.Add(units[0]);
			return 0;
		}
		for (int scale = scales.Length - 1; scale >= 0; scale--)
		{
			int group = (int)(value / Power(scale + 1) % 1000);
			if (group > 0)
			{
				// "тысяча", not "одна тысяча".
				if (group != 1 || scale != 0)
				{
					AddGroup(words, group, scale == 0);
				}
				words.Add(scales[scale][Form(group)]);
			}
		}
		int rest = (int)(value % 1000);
		if (rest > 0)
		{
			AddGroup(words, rest, false);
		}
		return value;
	}

	/// <summary>
	/// Words of 1..999; thousands take the feminine "одна", "две".
	/// </summary>
	static void AddGroup(List<string> words, int group, bool feminine)
	{
		if (group >= 100)
		{
			words.Add(hundreds[group / 100]);
		}
		int two_digits = group % 100;
		if (two_digits >= 10 && two_digits < 20)
		{
			words.Add(teens[two_digits - 10]);
			return;
		}
		if (two_digits >= 20)
		{
			words.Add(tens[two_digits / 10]);
		}
		int unit = two_digits % 10;
		if (unit > 0)
		{
			words.Add(feminine && unit < 3 ? units_feminine[unit] : units[unit]);
		}
	}

	static long Power(int groups)
	{
		long result = 1;
		for (int i = 0; i < groups; i++)
		{
			result *= 1000;
		}
		return result;
	}

	/// <summary>
	/// 0 for 1, 21, 31...; 1 for 2..4, 22..24...; 2 for the rest (5..20, 25..30, 0).
	/// </summary>
	static int Form(long value)
	{
		long last_two = value % 100;
		long last = value % 10;
		if (last_two >= 11 && last_two <= 14)
		{
			return 2;
		}
		if (last == 1)
		{
			return 0;
		}
		if (last >= 2 && last <= 4)
		{
			return 1;
		}
		return 2;
	}
}
