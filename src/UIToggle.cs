using UnityEngine;
using Caltevex;

/// <summary>
/// Holds text and skin name settings, looks up a child UISkin lazily and stops each frame while
/// that skin lacks a first label.
/// </summary>
public class UIToggle : MonoBehaviour {
	public string text = null;
	public string skinName = null;

	UISkin skin;
	string inputText = null;
	//==================================================================
	void Awake()
	{
		// A null skinName also differs from string.Empty, so the default null still calls SetSkin.
		if(skinName != string.Empty) SetSkin();
	}
	//==================================================================
	void SetSkin()
	{
		if(!Application.isPlaying) return;
	}
	//==================================================================
	void Update() {
		// The lookup repeats every frame until a UISkin is found, then stays cached.
		if(skin == null)
			skin = GetComponentInChildren<UISkin>();
		if(skin == null || skin.labels.Count == 0 || skin.labels[0] == null)
			return;
	}
}
