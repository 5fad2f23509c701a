// Stand-in of the TTS agent: makes each word's .wav and .dur with espeak-ng (Http/SpeechFiles.cs) and answers the URL the app appends the file names to.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ServerStub
{
	public partial class JavaTtsAgent : Agent
	{
		// {"toFiles":true,"format":"wav","locale":"ru","voice":"...","sentence":"id-12;w-слово;..."} -> the base URL as the result text.
		public string getOpenMaryAudioAndDurationFromId(Job job)
		{
			string sentence = (string)job.Data["sentence"] ?? "";
			string[] names = sentence.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
			string[] errors = new string[names.Length];
			Parallel.For(0, names.Length, i => errors[i] = SpeechFiles.Instance.Make(names[i]));
			string error = errors.FirstOrDefault(e => e != null);
			if (error != null)
				throw new JobError(error);
			return SpeechFiles.Instance.BaseUrl;
		}
	}
}
