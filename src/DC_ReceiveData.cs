/*
 * Replies parsed by ApiManager's Receive_ helpers and by its license error branch: each carries
 * its data in outputData (the answer also a response).
 */
using System;

[Serializable]
public class LicenseErrorClass
{
	public string error;
}

[Serializable]
public class DC_ParsingData
{
	public object outputData;
}

[Serializable]
public class DC_GetRulesData
{
	public object outputData;
}

[Serializable]
public class Receive_SetRules
{
	public object outputData;
}

[Serializable]
public class Receive_GetRoots
{
	public object outputData;
}

[Serializable]
public class Receive_Answer
{
	public Receive_AnswerData outputData;
}

[Serializable]
public class Receive_AnswerData
{
	public object response;
}
