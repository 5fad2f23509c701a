/*
 * Turns an incoming chat message into per-word speech data, asks the TTS agent to synthesize it,
 * downloads each word's audio and duration files, and starts playback once all have arrived.
 * ChatMessageSynthesis builds DC_SynthData through SetSynthWords and sends the request. JobResult
 * receives the base path and starts one LoadMp3 coroutine per word. Update polls until every word
 * has both files, then StartPlaySpeech hands the data to SynthMain. Static flags carry the state:
 * busy lasts from acceptance to SpeechPlayEnded, wait until playback starts or fails, talk once
 * audio is ready. Failure paths go through SpeechPlayEnded or StartPlaySpeech(true), so the flags
 * are reset.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

public class Synthesis : MonoBehaviour {
	/// <summary>
	/// When this is true as the TTS result arrives, the audio is discarded and the message ends
	/// without speech.
	/// </summary>
	public static bool chatTimeOut = false;
	public static bool busy = false;
	public static bool wait = false;
	public static bool talk = false;
	/// <summary>
	/// Consumed by the next message that becomes ready: it is shown without speech and the flag is
	/// cleared.
	/// </summary>
	public static bool skip = false;
	public static bool skipAll = false; // Пропустить все сообщения

	/// <summary>
	/// Points to the most recently awakened instance.
	/// </summary>
	public static Synthesis instance;

	public SynthMain synthMain;
	public string pathSynthWords;
	public DC_SynthData synthData;

	private void Awake() {
		instance = this;
		synthMain = GetComponent<SynthMain>();

		EventDispatcher.Add( EventName.ChatMessageSynthesis, ChatMessageSynthesis );
		EventDispatcher.Add( EventName.SpeechPlayEnded, SpeechPlayEnded );
		EventDispatcher.Add( EventName.JobResult, JobResult );
		EventDispatcher.Add( EventName.SpeechBreak, SpeechBreak );
		EventDispatcher.Add( EventName.SynthesisError, SynthesisError );
	}

	private void ChatMessageSynthesis( object[] args ) {
		busy = true;
		wait = true;
		EventDispatcher.SendEvent( EventName.SynthesisStarted );
		DC_SystemMessage mess = (DC_SystemMessage)args[0];
		// A message with no text still ends through SpeechPlayEnded, so listeners of
		// SynthesisStarted receive a matching end.
		if( mess.text == null ) {
			DebugLog.Write( DebugLogType.Synthesis, "!!!!!!!!!!!!!!!!! message.text = null" );
			DebugLog.Write( DebugLogType.Synthesis, "!!!!!!!!!!!!!!!!! message.command: " + mess.command );
			SpeechPlayEnded();
			return;
		}
		EventDispatcher.SendEvent( EventName.ChangeSystemChatStateVisual, true );
		DebugLog.Write( DebugLogType.Synthesis, "Входящее сообщение: " + mess.text );
		synthData = new DC_SynthData();
		synthData.text = mess.text;
		synthData.parsed = mess.parsed;
		// An optional second argument carries the dialog list item that displays the message.
		if( args.Length > 1 ) {
			synthData.item = (UIDialogListItem)args[1];
		}
		// A lazy match removes each tag separately, so "a <b>x</b>" becomes "a x".
		synthData.textNoTags = Regex.Replace( synthData.text, @"<.*?>", string.Empty );
		if( mess.subject == null )
			synthData.subject = string.Empty;
		else {
			// Only the subject's first word is kept, in lower case, so "Weather today" becomes
			// "weather".
			int endSubject = mess.subject.IndexOf( " " );
			if( endSubject == -1 ) {
				synthData.subject = mess.subject;
			} else {
				synthData.subject = mess.subject.Substring( 0, endSubject );
			}
		}
		synthData.subject = synthData.subject.ToLower();
		synthData.synGroups = mess.synGroups;
		synthData.synGroupsWeight = mess.synGroupsWeight;
		// SetSynthWords can append spelled-out numbers to synthData.text, so the result is copied
		// back into the message.
		SetSynthWords( synthData );

		mess.text = synthData.text;

		if( synthData.words.Count == 0 ) {
			SpeechPlayEnded();
			return;
		}
		chatTimeOut = false;

		// The sentence field carries textRequest, the ';'-joined list of word ids and words.
		string dataJob = "{\"toFiles\":true,\"format\":\"wav\",\"locale\":\"ru\",\"voice\":\"jane-hmm-hsmm\",\"sentence\":\"" + synthData.textRequest + "\"}";
		DebugLog.Write( DebugLogType.Synthesis, "Отправлено на синтез: " + synthData.textRequest );
		EventDispatcher.SendEvent( EventName.Request, Agent.JAVA_TTS, Method.GET_OPEN_MARY_AUDIO_AND_DURATION_FROM_ID, dataJob );
		// Unescaped quotes are used only for the log copy.
		dataJob = dataJob.Replace( "\\\"", "\"" );
		EventDispatcher.SendEvent( EventName.LogFileAdd, "------------------ >> To synthesis (" + synthData.jobID + "): " + synthData.text + " " + dataJob );
	}

	//Формируем данные синтеза
	private void SetSynthWords( DC_SynthData data ) {
		if( data.parsed == null ) return;
		string sent = string.Empty;
		data.volumes = new List<int>();
		data.words = new Dictionary<int, DC_SynthWord>();

		foreach( DC_SystemMessageParsedItem pItem in data.parsed ) {
			// Strips one leading punctuation character from parsed words longer than one
			// character, so "(word" can match the word later taken from the text.
			if( pItem.word.Length > 1 && ".,-:\"();".Contains( pItem.word.Substring( 0, 1 ) ) ) {
				pItem.word = pItem.word.Substring( 1 );
			}
		}
		string tNoTags = data.textNoTags.ToLower();
		// Костыль!!!
		tNoTags = tNoTags.Replace( "..", "." );

		string[] words = Caltevex.Lib.ParseStr( tNoTags, " " );

		int wCount = 0;
		
		int pause = 0;
		int firstEndIndex = -1;
		// maxPause is the sentence-end pause, reused as the top of the pause ramp below.
		int maxPause = GetPause( "!" ).time;

		DC_SynthWord word = new DC_SynthWord();

        foreach ( string w in words ) {
			if( w == string.Empty ) continue;
			// The pause found in this token is written to the next word's pauseTime, so a comma
			// after a word delays the word that follows it.
			if( w.Contains( "," ) || w.Contains( ":" ) || w.Contains( "-" ) || w.Contains( ";" ) )
				pause = GetPause( "," ).time;
			if( w.Contains( "." ) || w.Contains( "!" ) || w.Contains( "?" ) ) {
				// Records the index of the first word that ends a sentence; later sentence ends do
				// not move it.
				if( firstEndIndex == -1 ) firstEndIndex = wCount;
				pause = GetPause( "!" ).time;
			}

			// Any token containing a digit is spelled out by NumberToRussian. Each spelled word
			// becomes its own entry with wordID 0 and synGroup 0, and any pending punctuation
			// pause is dropped.
			bool numberWord = Regex.IsMatch( w, "[0-9]" );
			if( numberWord ) {
                Match number = Regex.Match( w, "[0-9%]+" );
				string numberRus = NumberToRussian.ToRussian( number.Value.ToLower() );
				// Numbers longer than two characters get their spelled form appended in
				// parentheses, in the text and in the dialog item's labels, for every occurrence
				// of the token.
				if( number.Value.Length > 2 ) {
					data.text = data.text.Replace( w, w + " (" + numberRus + ")" );
					if( data.item != null ) {
						data.item.labelText.text = data.text;
						data.item.labelText.skin.labels[0].text = data.text;
					}
				}
				string[] ws = Caltevex.Lib.ParseStr( numberRus, " " );
				foreach( string ww in ws ) {
					if( ww == string.Empty || ww == " " ) continue;
					word.index = wCount;
					word.word = ww;
					word.wordID = 0;
					word.synGroup = 0;
					data.words.Add( wCount, word );
					word = new DC_SynthWord();
					pause = 0;
					wCount++;
				}
				continue;
			}

			// Keeps the first run of Cyrillic letters or square brackets. A token without one is
			// skipped, and its pending pause carries on to the next word.
			Match firstWord = Regex.Match( w, "[а-яА-ЯёЁ\\[\\]]+" );
			string firstWordStr = firstWord.Value.ToLower();

			if( firstWordStr == string.Empty ) continue;
			word.index = wCount;
            word.word = firstWordStr;

            // Matches parsed words with 'ё' normalized to 'е'. The first match supplies wordID and
            // synGroup, and an unmatched word keeps 0 and is requested by its spelling.
            foreach (DC_SystemMessageParsedItem pItem in data.parsed) {
				string wp = pItem.word.Replace( "ё", "е" );
				if( wp == firstWordStr ) {
                    word.wordID = pItem.word_id;
					word.synGroup = pItem.syn_group;
					break;
				}
			}

			data.words.Add( wCount, word );
			// A word equal to the subject overrides the sentence-end index, even when the subject
			// comes later.
			if( data.subject == word.word ) firstEndIndex = wCount;
			word = new DC_SynthWord();
			word.pauseTime = pause;
			pause = 0;
			wCount++;
		}
		if( data.words.Count == 0 ) return;
		// The first word never gets a leading punctuation pause.
		data.words[0].pauseTime = 0;

		// Формируем строку для запроса синтеза
		for( int w = 0; w < data.words.Count; w++ ) {
            DC_SynthWord wordItem = data.words[w];
            if ( wordItem.wordID > 0) {
                sent += "id-" + wordItem.wordID + ";";
            } else {
				sent += "w-" + wordItem.word + ";";
			}
			wordItem.volume = 100; // По умолчанию громкость 100!!!
		}
		if( sent.Length > 0 ) sent = sent.Substring( 0, sent.Length - 1 );
		data.textRequest = sent;

		// pauses[0] serves both as the starting pause and as GetPause's fallback.
		int startPause = synthMain.pauses[0].time;
		int minVolume = SynthMain.minVolume;

		// Volume rises linearly up to firstEndIndex and then decays as (firstEndIndex + 1) / (w +
		// 1). With minVolume 50 and firstEndIndex 3, word 0 gets 62, word 3 gets 100 and word 7
		// gets 75. Without an end index, every word gets minVolume.
		for( int w = 0; w < data.words.Count; w++ ) {
			if( firstEndIndex == -1 || firstEndIndex == 0 && w == 0 ) {
				data.words[w].volume = minVolume;
			} else if( w <= firstEndIndex ) {
				data.words[w].volume = (int)((float)((100 - minVolume) * (w + 1)) / (firstEndIndex + 1)) + minVolume;
			} else {
				data.words[w].volume = (int)((float)((100 - minVolume) * (firstEndIndex + 1)) / (w + 1)) + minVolume;
			}
			// A word with a punctuation pause keeps it. Other words get a pause ramp of the same
			// shape, from startPause up to maxPause.
			if( data.words[w].pauseTime > 0 ) continue;
			if( firstEndIndex == -1 || firstEndIndex == 0 && w == 0 ) {
				data.words[w].pauseTime = startPause;
			} else if( w <= firstEndIndex ) {
				data.words[w].pauseTime = (int)((float)((maxPause - startPause) * (w + 1)) / (firstEndIndex + 1)) + startPause;
			} else {
				data.words[w].pauseTime = (int)((float)((maxPause - startPause) * (firstEndIndex + 1)) / (w + 1)) + startPause;
			}
		}

		string pausesView = string.Empty;
		string volumesView = string.Empty;
		foreach( DC_SynthWord synthWord in data.words.Values ) {
			pausesView = pausesView + " <color=yellow>" + synthWord.pauseTime + "</color> " + synthWord.word;
			volumesView = volumesView + " <color=yellow>" + synthWord.volume + "</color> " + synthWord.word;
		}

		DebugLog.Write( DebugLogType.Synthesis, "Subject: " + data.subject + " " + firstEndIndex );
		DebugLog.Write( DebugLogType.Synthesis, "Pause View: " + pausesView );
		DebugLog.Write( DebugLogType.Synthesis, "Volume View: " + volumesView );
	}

	/// <summary>
	/// Returns the first pause whose ID contains the given text, and pauses[0] for empty text or
	/// when nothing matches.
	/// </summary>
	private SynthPause GetPause( string word ) {
		SynthPause defaultPause = synthMain.pauses[0];
		if( word.Length == 0 ) return defaultPause;
		foreach( SynthPause pause in synthMain.pauses ) {
			if( pause.ID.Contains( word ) )
				return pause;
		}
		return defaultPause;
	}

	private void JobResult( object[] args ) {
		DC_Job job = (DC_Job)args[0];
        // Results of other agents or methods are ignored.
        if ( job.method.agentName == Agent.JAVA_TTS && job.method.name == Method.GET_OPEN_MARY_AUDIO_AND_DURATION_FROM_ID ) {
            if( job.errorString != string.Empty ) {
                EventDispatcher.SendEvent( EventName.LogFileAdd, "------------------ << From synthesis (" + job.jobID + "): Error - " + job.errorString );
                SpeechPlayEnded();
                return;
            }
            // The decoded result is a base path, and each word's file name is appended to it.
            pathSynthWords = Caltevex.Lib.DecodeJsonString( job.result );
            EventDispatcher.SendEvent( EventName.LogFileAdd, "------------------ << From synthesis (" + job.jobID + "): " + this.synthData.text );
            RomanStaticInfo.ErrorLog( "=========StartPlaySpeech chatTimeOut " + chatTimeOut + " =========" );
            if( !chatTimeOut ) {
                DebugLog.Write( DebugLogType.Synthesis, "Загружаем синтез слов" );
                foreach( DC_SynthWord word in this.synthData.words.Values ) {
                    StartCoroutine( LoadMp3( word ) );
                }
            } else {
                DebugLog.Write( DebugLogType.Synthesis, "ChatTimeOut !!!" );
                chatTimeOut = false;
                SpeechPlayEnded();
            }
        }
    }

	/// <summary>
	/// Downloads the .wav file and then the .dur file for one word; file names mirror the request
	/// tokens, with "w-" names URL-escaped. A word whose audio never arrives keeps Update from
	/// reporting ready, so a failure reports SynthesisError only if the word still belongs to the
	/// current message while it is waiting.
	/// </summary>
	IEnumerator LoadMp3( DC_SynthWord word ) {
		string path = pathSynthWords;
        if( word.wordID <= 0 ) {
			path = path + "w-" + WWW.EscapeURL( word.word ) + ".wav";
		} else {
			path = path + "id-" + word.wordID + ".wav";
		}
		WWW www1 = new WWW( path );
		yield return www1;
		word.mp3 = www1.audioClip;
		if( word.mp3 != null ) {
			word.soundLength = word.mp3.length;
		} else {
			DebugLog.Write( DebugLogType.Synthesis, "Error path: " + path );
			// Ожидание этого сообщения кончается: текст показывается без озвучки
			if( wait && synthData.words.ContainsValue( word ) ) SynthesisError();
		}
		path = pathSynthWords;
        if( word.wordID <= 0 ) {
            path = path + "w-" + WWW.EscapeURL( word.word ) + ".dur";
		} else {
			path = path + "id-" + word.wordID + ".dur";
		}
		WWW www2 = new WWW( path );
		yield return www2;
		if( www2.error == null ) {
			word.dur = www2.text;
		} else {
			DebugLog.Write( DebugLogType.Synthesis, "Error path: " + path );
			if( wait && synthData.words.ContainsValue( word ) ) SynthesisError();
		}
	}

	//==== Проигрывания озвучки =====
	private void Update() {
		// Polling stops once talk is set, until SpeechPlayEnded clears it.
		if( talk ) return;
		if( busy && synthData.words != null ) {
			talk = true;
			// The total is recomputed on each poll as clip lengths plus pauses in seconds. Words
			// of 0.4 s and 0.5 s with pauses of 0 and 200 ms give 1.1 s.
			synthData.soundLength = 0;
            // Проверяем, что запросы на создание озвучки отработали
            foreach ( DC_SynthWord  word in synthData.words.Values ) {
				if( word.mp3 == null || word.dur == null ) {
					talk = false;
					break;
				}
				synthData.soundLength += word.soundLength + ((float)word.pauseTime / 1000);
            }
		}
		if( talk ) {
			DebugLog.Write( DebugLogType.Synthesis, "READY ===============================================" );
			StartPlaySpeech( skip );
			if( skip ) {
				skip = false;
				EventDispatcher.SendEvent( EventName.ResetChatInputSize );
			}
		}
	}

	/// <summary>
	/// Without speech, the item is only shown, and the SpeechPlayEnded event, which this class also
	/// handles, resets the flags.
	/// </summary>
	private void StartPlaySpeech( bool noSpeech = false ) {
		wait = false;
		UIPage_3D_BottomMenu.WakeUp();
		if( noSpeech ) {
			if( synthData.item != null ) {
				synthData.item.Show();
			}
			EventDispatcher.SendEvent( EventName.SpeechPlayEnded );
			return;
		}
		EventDispatcher.SendEvent( EventName.SynthesisTalk );
		EventDispatcher.SendEvent( EventName.ChatMessageSpeechStart );
		synthMain.SetData( synthData );
		// отображаем надпись на чате
		if( synthData.item != null ) {
			synthData.item.Show();
		}
	}

	private void SpeechPlayEnded() {
		busy = false;
		wait = false;
		talk = false;
		EventDispatcher.SendEvent( EventName.SynthesisEnded );
		EventDispatcher.SendEvent( EventName.ChatMessageSpeechEnd );
	}

	/// <summary>
	/// A break is ignored while audio is still loading.
	/// </summary>
	private void SpeechBreak() {
		if( wait ) return;
		DebugLog.Write( "SpeechBreak" );
		SpeechPlayEnded();
	}

	private void SynthesisError() {
		StartPlaySpeech( true );
	}
}
