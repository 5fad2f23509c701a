/*
 * Developer log sinks under another name: the same as RomanStaticInfo, which does the work.
 */
public static class SelriRio
{
	public static void ErrorLog(string text)
	{
		RomanStaticInfo.ErrorLog(text);
	}

	public static void InfoLog(string text)
	{
		RomanStaticInfo.InfoLog(text);
	}

	public static void Log(string text)
	{
		RomanStaticInfo.Log(text);
	}
}
