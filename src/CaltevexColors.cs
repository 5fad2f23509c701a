using UnityEngine;

/// <summary>
/// Colours of the 22 roots (ids 1..22, in the order of "абгдеузхтйКлмнсНпцкршТ"): each root gets
/// its own hue, going once round the colour wheel.
/// </summary>
public static class CaltevexColors
{
	const int ROOTS_COUNT = 22;

	public static Color GetColorFromID(int id)
	{
		float hue = (float)(id - 1) / ROOTS_COUNT;
		return FromHue(hue - Mathf.Floor(hue));
	}

	public static Color GetColorByRoot(string root)
	{
		return GetColorFromID(StatisticData.GetIDByRoot(root));
	}

	static Color FromHue(float hue)
	{
		const float saturation = 0.7f;
		const float value = 0.9f;
		float h = hue * 6f;
		int sector = (int)h;
		float f = h - sector;
		float p = value * (1f - saturation);
		float q = value * (1f - saturation * f);
		float t = value * (1f - saturation * (1f - f));
		switch (sector)
		{
			case 0: return new Color(value, t, p);
			case 1: return new Color(q, value, p);
			case 2: return new Color(p, value, t);
			case 3: return new Color(p, q, value);
			case 4: return new Color(t, p, value);
			default: return new Color(value, p, q);
		}
	}
}
