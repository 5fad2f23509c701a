/*
 * Serializable containers for a spell-check server reply: a response list of nodes, each pairing a
 * checked word with candidate entries that carry a word, an id and an integer rank.
 */
using System;
using System.Collections.Generic;

//========================================================
using UnityEngine;

//========================================================

    [System.Serializable]
    public class SpellCheckServerWords
    {
        public List<SpellCheckNode> response;
    }

    [System.Serializable]
    public class SpellCheckNode
    {
        public string word;
        public List<SpellCheckServerWordNode> values;
    }

    [System.Serializable]
    public class SpellCheckServerWordNode
    {
        public string word;
        public string id;
        public int rank;
	}
