using System;
using System.Collections.Generic;

/// <summary>
/// Answer of Parsing.askPerfectQuestion: the parts of the sentence, its word pairs and the DOT
/// edges of its tree. sourceString is the asked sentence, set by the client.
/// </summary>
[Serializable]
public class DC_Parsing
{
	public string sourceString;
	public string objective;
	public string subject;
	public string rheme;
	public string tense;
	public DC_ParsingPairs all_pairs;
	public string digraph;
}

[Serializable]
public class DC_ParsingPairs
{
	public List<DC_ParsingPair> pair_array;
}

/// <summary>
/// A pair of words: the dominant one and the dependent one.
/// </summary>
[Serializable]
public class DC_ParsingPair
{
	public string dom;
	public string dep;
}
