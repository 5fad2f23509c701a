using UnityEngine;
using UnityEngine.UI;
using Caltevex;

/// <summary>
/// Lets the user pick the speech-recognition type with three toggles. Show reflects Chat.setup into
/// the toggles, and Hide reads them back and saves Chat.setup as JSON to PlayerPrefs under
/// "chatSetup" before closing.
/// </summary>
public class UIChatSetup : MonoBehaviour {
	public UI_Component setup1;
	public UI_Component setup2;
	public UI_Component type1;
	public UI_Component type2;
	public UI_Component type3;

	UIWindow window;
	//=========================================================
	void Awake() {
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		EventDispatcher.Add(EventName.DialogSetupShow, Show);
		EventDispatcher.Add(EventName.DialogSetupHide, Hide);
	}

	//=========================================================
	void Show(object[] args) {
		window.IsOpen(true, args);
		// Only the toggle matching the current type is switched on; a type outside the three sets
		// none.
		switch(Chat.setup.typeASR) {
			case(TypeASR.Yandex): type1.SetToggle(true); break;
			case(TypeASR.Sphinx): type2.SetToggle(true); break;
			case(TypeASR.PocketSphinx): type3.SetToggle(true); break;
		}
	}
	//=========================================================
	void Hide(object[] args) {
		// Reading the toggles before saving keeps the stored setup in step with the screen.
		SetType();

		PlayerPrefs.SetString("chatSetup", DataClass.ToJson<DC_ChatSetup>(Chat.setup));
		PlayerPrefs.Save();
	
		window.IsOpen(false, args);
	}
	//=========================================================
	void Remove() {
		Destroy(gameObject);
	}
	//=========================================================
	public void Close() {
		EventDispatcher.SendEvent(EventName.DialogSetupHide);
	}
	//=========================================================
	void SetType() {
		// The first toggle that is on wins; when neither of the first two is on, PocketSphinx is
		// chosen.
		if(type1.GetToggle()) {
			Chat.setup.typeASR = TypeASR.Yandex;
		}
		else if(type2.GetToggle()) {
			Chat.setup.typeASR = TypeASR.Sphinx;
		}
		else {
			Chat.setup.typeASR = TypeASR.PocketSphinx;
		}
	}
}
