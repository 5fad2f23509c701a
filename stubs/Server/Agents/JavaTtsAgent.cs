// Stand-in of the TTS agent: makes each word's .wav and .dur with espeak-ng (Http/SpeechFiles.cs) and answers the URL the app appends the file names to.
using System;

namespace ServerStub
{
	public partial class JavaTtsAgent : Agent
	{
		// {"toFiles":true,"format":"wav","locale":"ru","voice":"...","sentence":"id-12;w-слово;..."} -> the base URL as the result text.
		public string getOpenMaryAudioAndDurationFromId(Job job)
		{
			string sentence = (string)job.Data["sentence"] ?? "";
			foreach (string name in sentence.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string error = SpeechFiles.Instance.Make(name);
				if (error != null)
					throw new JobError(error);
			}
			return SpeechFiles.Instance.BaseUrl;
		}
	}
}
