/*
 * Serializable shapes for a user-data JSON reply. UserDataInfoParent wraps it under 'response',
 * and UserDataInfo holds dialog data entries and targets; each target carries its questions and
 * its roots, and each root carries per-lemma info with a coefficient.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class UserDataInfoParent
	{
		public UserDataInfo response;
	}
	[Serializable]
	public class UserDataInfo
	{
		public int dialogStateFlag;
		public int questionIndex;
		public List<DC_UserDataDialog> userData;
		public List<DC_UserTarget> userTargets;
	}
	[Serializable]
	public class DC_UserDataDialog
	{
		public string data;
		public int dataType;
		public string phraseStart;
		public string source;
		public int sourceType;
		public string subject;
	}
	[Serializable]
	public class DC_UserTarget
	{
		/// <summary>
		/// Start and finish dates are kept as strings, so parsing them is left to whoever reads
		/// them.
		/// </summary>
		public string finishDate;
		public int flagUpdated;
		public string progress;
		public int questionIndex;
		public string estimate;
		public List<DC_UserDataQuestions> questions;
		public List<DC_UserTargetRoot> roots;
		public string startDate;
		public int state;
		public string target;
	}
	[Serializable]
	public class DC_UserTargetRoot
	{
		public string freq;
		public string root;
		public List<DC_UserTargetRootInfo> rootInfo;
		public string weight;
	}
	[Serializable]
	public class DC_UserTargetRootInfo
	{
		public float coeff;
		public string infoLemma;
		public string lemma;
	}
	[Serializable]
	public class DC_UserDataQuestions
	{
		public string answer;
		public int answerType;
		public string cases;
		public string text;
	}
