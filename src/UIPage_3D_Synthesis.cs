/*
 * Drives a playback panel for a synthesized audio clip, with a time slider, play and pause
 * buttons, a slow-down control and sliders whose values live in the shared settings. Awake wires
 * the window callbacks and loads slider values from Main.setting. LateUpdate writes those values
 * back every frame and keeps the time slider and the AudioSource position in step, so Hide only
 * has to save the settings.
 */
using UnityEngine;
using Caltevex;
using Caltevex.Com.Agent;
using UnityEngine.UI;

public class UIPage_3D_Synthesis : MonoBehaviour 
{
	public UILabel labelTime;
	public Slider  sliderTime;
	public UILabel labelPhonemes;
	public UILabel labelValue;
	public UIButton buttonPlay;
	public UIButton buttonPause;	
	public UILabel labelSpeed;
	public UILabel labelMorphs;
	public UILabel labelEmos;
	public Slider sliderPhonemes;
	public Slider sliderEmos;
	public UILabel labelValuePhonemes;
	public UILabel labelValueEmos;
	public Slider sliderHeadX;
	public Slider sliderHeadY;
	public Slider sliderHeadZ;
	public UIInputField labelPauseMin;
	public UIInputField labelPauseMax;
	public UIInputField labelVolumeMin;
	public UIInputField labelVolumeMax;
	
	UILabel labelHeadX;
	UILabel labelHeadY;
	UILabel labelHeadZ;
		
	UIWindow window;
	Synthesis synthesis;
	SynthMain synthMain;
	
	AudioSource audioSource;
	public bool playing;	
	public int speedPlaying;
	
	public RectTransform content;
	
	int index;
	
	void Awake() 
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callShowEnd = Init;
		window.callHideEnd = Remove;		
		synthesis = FindObjectOfType<Synthesis>();
		synthMain = synthesis.GetComponent<SynthMain>();
		audioSource = GetComponent<AudioSource>();
		
		sliderPhonemes.value = Main.setting.valuePhonemes;
		sliderEmos.value     = Main.setting.valueEmos;
		
		sliderHeadX.value = 0.5f;
		sliderHeadY.value = 0.5f;
		sliderHeadZ.value = 0.5f;
		
		labelHeadX = sliderHeadX.GetComponentInChildren<UILabel>();
		labelHeadY = sliderHeadY.GetComponentInChildren<UILabel>();
		labelHeadZ = sliderHeadZ.GetComponentInChildren<UILabel>();
		
		sliderTime.value = 0f;
		speedPlaying = 1;
		
		EventDispatcher.Add( EventName.SynthesisInit, Init );
	}		
	
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta   = Vector2.zero;		
		window.IsOpen(true, args);	
		
		// SpeedInc halves the divisor and reapplies the label and pitch. From the initial value of
		// 1 it stays at 1, so a freshly opened page plays at normal speed.
		SpeedInc();		
	}
	public void Hide(object[] args)
	{
		Main.SaveSetting();
		window.IsOpen(false, args);
	}
	void Remove()
	{
		Destroy(gameObject);
	}
	
	public void Init()
	{
		labelPhonemes.text = string.Empty;
		labelValue.text    = string.Empty;
		sliderTime.value   = 0f;
	}
			
	public void Play()
	{
		if(Synthesis.chatTimeOut) return;		
		
		playing = true;
		
		buttonPlay.gameObject.SetActive(false);
		buttonPause.gameObject.SetActive(true);
		
		if(playing)
		{
			// Playback starts at the slider's fraction of the clip: with a 10 s clip and the
			// slider at 0.25, audio starts at 2.5 s. The slider is locked because LateUpdate now
			// drives it from the audio time.
			audioSource.time = sliderTime.value * audioSource.clip.length;
			audioSource.Play();
			sliderTime.interactable = false;
		}
		else
		{
			audioSource.Pause();
			sliderTime.interactable = true;
		}
	}
	public void Pause()
	{
		playing = false;
		
		buttonPlay.gameObject.SetActive(true);
		buttonPause.gameObject.SetActive(false);		
		
		if(playing)
		{
			audioSource.time = sliderTime.value * audioSource.clip.length;
			audioSource.Play();
			sliderTime.interactable = false;
		}
		else
		{
			// Pausing unlocks the slider so the user can scrub through the clip.
			audioSource.Pause();
			sliderTime.interactable = true;
		}
	}
	public void SpeedInc()
	{
		// speedPlaying is a slow-down divisor that steps through powers of two from 1 to 64. For
		// example, 8 becomes 4, which gives the label "x 1/4" and pitch 0.25, while 1 stays at 1.
		speedPlaying /= 2;
		if(speedPlaying < 1)
		{
			speedPlaying = 1;
		}
		if(speedPlaying == 1)
		{
			labelSpeed.text = "x 1";
		}
		else
		{
			labelSpeed.text = "x 1/" + speedPlaying;
		}
		
		audioSource.pitch = 1f / speedPlaying;
	}
	public void SpeedDec()
	{
		// The divisor is doubled and capped at 64: 32 becomes 64 and 64 stays 64, which gives
		// pitch 1/64.
		speedPlaying *= 2;
		if(speedPlaying > 64)
		{
			speedPlaying = 64;
		}
		if(speedPlaying == 1)
		{
			labelSpeed.text = "x 1";
		}
		else
		{
			labelSpeed.text = "x 1/" + speedPlaying;
		}
		audioSource.pitch = 1f / speedPlaying;
	}
	
	public void NextPhoneme()
	{
	}
	
	void LateUpdate()
	{
		// Slider values are copied into the settings every frame so that Main.SaveSetting in Hide
		// stores the latest positions. The labels show them as whole percents, so 0.456 appears as
		// "46".
		Main.setting.valuePhonemes = sliderPhonemes.value;
		Main.setting.valueEmos     = sliderEmos.value;
		
		labelValuePhonemes.text  = (sliderPhonemes.value * 100f).ToString("##0");
		labelValueEmos.text  = (sliderEmos.value * 100f).ToString("##0");
		
		if(audioSource == null || audioSource.clip == null) return;
		
		float time = 0f;
		
		if(playing)
		{
			// If the clip stops by itself, the slider stays where it was and playing remains true.
			if(!audioSource.isPlaying) return;
			
			time = audioSource.time;
			sliderTime.value = time / audioSource.clip.length;
		}
		else
		{
			// While paused, the slider decides the position: its fraction times the clip length
			// seeks the audio, so dragging it moves the playhead.
			time = audioSource.clip.length * sliderTime.value;
			audioSource.time = time;
		}
		labelTime.text = time.ToString("#0.00");
		
		index = 0;
		float totalTime = 0;		
		int rangePause = 0;		
		bool isMorph = false;
	}
	
	public void Close()
	{
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[]{name});
	}
	
}
