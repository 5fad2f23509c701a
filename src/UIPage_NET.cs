/*
 * Manages the target page: entering a new target word, or showing the selected target's roots and
 * words. Show displays either the current target (label, both lists, bottom-menu buttons) or the
 * entry field. SaveTarget checks and submits a new word, after which the on_targets_load message
 * makes OnTargetsReload fill the lists, while a creation error restores the entry field.
 * currentState decides which list is visible. Hide purges the word list before the window closes,
 * and Remove destroys the page afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Caltevex;
using System.Xml.Serialization;



using LitJson;
using LoggerClasses;


// page for create or work with our targets and roots
public class UIPage_NET : MonoBehaviour {
    public UIInputField input_word_label;
    public UILabel target_label;
    public UIButton save_target_button;
    public NETWordsContainer words_container;
    public NETRootsContainer roots_container;


    private enum NetState {
        ROOTS,
        WORDS
    }

    /// <summary>
    /// Static, so shared by every page instance; Show sets it false and Hide sets it true.
    /// </summary>
    static bool close;
    UIWindow   window;
    /// <summary>
    /// Defaults to WORDS, so the word list is the one shown first.
    /// </summary>
    NetState currentState = NetState.WORDS;

    void Awake(){
		window 	 = GetComponentInChildren<UIWindow>();
		// Remove is set as the window's callHideEnd callback, and that is what destroys the page
		// after Hide.
		window.callHideEnd = Remove;

        Messenger.AddListener("on_targets_load", OnTargetsReload);
        EventDispatcher.Add(EventName.LoadingErrorShow, OnCreationTargetError);
        EventDispatcher.Add(EventName.SetTargetsWordsMode, SetTxtState);
        EventDispatcher.Add(EventName.SetTargetsRootsMode, SetRootsState);
        EventDispatcher.Add(EventName.TargetChatBegin, GoToChat);
        EventDispatcher.Add(EventName.NewTargetReset, NewTargetReset);
	}

    void NewTargetReset()
    {
      input_word_label.gameObject.SetActive(true);
      save_target_button.gameObject.SetActive(true);
      target_label.gameObject.SetActive(false);

      EventDispatcher.SendEvent(EventName.BottomMenu3DButton, false);
      EventDispatcher.SendEvent(EventName.BottomMenuTargetRoots, false);
      EventDispatcher.SendEvent(EventName.BottomMenuTargetWords, false);
      EventDispatcher.SendEvent(EventName.BottomMenuTargetChat, false);

    }

    /// <summary>
    /// Clears the stored creation word and the typed text, and brings the entry field back so the
    /// user can retype.
    /// </summary>
    void OnCreationTargetError() {
        MainModel.instance.word_from_create_target = string.Empty;
        input_word_label.gameObject.SetActive(true);
        save_target_button.gameObject.SetActive(true);
        target_label.gameObject.SetActive(false);

        input_word_label.text = string.Empty;
    }

    void OnTargetsReload(){
        // The message is ignored while no target is selected.
        if (MainModel.instance.current_selected_user_target != null) {
            EventDispatcher.SendEvent(EventName.LoadingHide);
            ShowCurrentTargetInfo();

            EventDispatcher.SendEvent(EventName.BottomMenuTargetRoots, true);
            EventDispatcher.SendEvent(EventName.BottomMenuTargetWords, true);
            

            EventDispatcher.SendEvent(EventName.BottomMenu3DButton, true);
            EventDispatcher.SendEvent(EventName.BottomMenu2DButton, false);
            

            // The chat button is enabled for every target state except 1.
            if (MainModel.instance.current_selected_user_target.state != 1)
                EventDispatcher.SendEvent(EventName.BottomMenuTargetChat, true);
            else
                EventDispatcher.SendEvent(EventName.BottomMenuTargetChat, false);
        }
    }

    void ShowCurrentTargetInfo() {
        // Both lists are rebuilt from the same roots list, then currentState picks the visible
        // one.
        roots_container.CreateInfoList(MainModel.instance.current_selected_user_target.roots);
        words_container.CreateWordInfo(MainModel.instance.current_selected_user_target.roots);

        SetCurrentStateVisible();
    }

    void SetCurrentStateVisible() {
        if (currentState == NetState.ROOTS) {
            roots_container.gameObject.SetActive(true);
            words_container.gameObject.SetActive(false);
        }
        else {
            roots_container.gameObject.SetActive(false);
            words_container.gameObject.SetActive(true);
        }
    }

	public void Show(params object[] args){
        close = false;
        // Zeroes the rect's position and size before opening the window.
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);

        if (MainModel.instance.current_selected_user_target != null) {
            input_word_label.gameObject.SetActive(false);
            save_target_button.gameObject.SetActive(false);
            target_label.gameObject.SetActive(true);
            target_label.text = MainModel.instance.current_selected_user_target.target;
            
            ShowCurrentTargetInfo();

            EventDispatcher.SendEvent(EventName.BottomMenuTargetRoots, true);
            EventDispatcher.SendEvent(EventName.BottomMenuTargetWords, true);

            if (MainModel.instance.current_selected_user_target.state != 1)
                EventDispatcher.SendEvent(EventName.BottomMenuTargetChat, true);
            else
                EventDispatcher.SendEvent(EventName.BottomMenuTargetChat, false);
        }
        else {
            input_word_label.gameObject.SetActive(true);
            save_target_button.gameObject.SetActive(true);
            target_label.gameObject.SetActive(false);
            roots_container.gameObject.SetActive(false);
            words_container.gameObject.SetActive(false);

            EventDispatcher.SendEvent(EventName.BottomMenu3DButton,      false);

            EventDispatcher.SendEvent(EventName.BottomMenuTargetRoots,   false);
            EventDispatcher.SendEvent(EventName.BottomMenuTargetWords,   false);
            EventDispatcher.SendEvent(EventName.BottomMenuTargetChat,    false);

        }

        // A pre-set outer target name fills the entry field once and is then cleared, so it does
        // not return on the next Show.
        if (MainModel.instance.outer_target_name != null && MainModel.instance.outer_target_name != string.Empty) {
            input_word_label.text = MainModel.instance.outer_target_name;
            MainModel.instance.outer_target_name = string.Empty;
        }
    }
    
	public void Hide(params object[] args){
        close = true;

        // Returns word nodes to the pool before closing; root nodes are not purged here.
        words_container.Purge();
        window.IsOpen(false, args);
    }

	void Remove() {
        Messenger.RemoveListener("on_targets_load", OnTargetsReload);
		Destroy(gameObject);
	}

    public void SaveTarget() {
        // Empty input does nothing.
        if (input_word_label.text != string.Empty) {

            // убираем пробелы
            string res = input_word_label.text.Replace(" ", string.Empty);
            input_word_label.text = res;

            // если такая цель уже есть - выдаем ошибку
            if (MainModel.instance.CheckRepeatTarget(input_word_label.text)) {
                // This event also reaches OnCreationTargetError on this page, which clears the
                // entry field.
                EventDispatcher.SendEvent(EventName.LoadingErrorShow, "Цель должна быть уникальной!");
                return;
            }

            // The model keeps the lower-cased word, while the label and SaveNewTarget get the text
            // as typed minus spaces. "Big Cat" is kept as "bigcat" and sent as "BigCat".
            MainModel.instance.word_from_create_target = input_word_label.text.ToLower();

            input_word_label.gameObject.SetActive(false);
            save_target_button.gameObject.SetActive(false);
            target_label.gameObject.SetActive(true);
            target_label.text = input_word_label.text;

            MainModel.instance.SaveNewTarget(input_word_label.text);
            // Success and failure come back through OnTargetsReload and OnCreationTargetError,
            // subscribed in Awake.
            EventDispatcher.SendEvent(EventName.LoadingShow);
        }
    }

    public void GoToChat() {
        Messenger.Broadcast("go_to_main_screen");
    }

    public void SetTxtState() {
        currentState = NetState.WORDS;
        SetCurrentStateVisible();
    }

    public void SetRootsState() {
        currentState = NetState.ROOTS;
        SetCurrentStateVisible();
    }

    public void OnNewTargetTextFieldValueChanged() {
        // Only the last character is checked, so each change removes at most one trailing space.
        if (input_word_label.text.Length > 0 &&
            input_word_label.text.Substring(input_word_label.text.Length - 1, 1) == " ") {
            input_word_label.text = input_word_label.text.Substring(0, input_word_label.text.Length - 1);
        }
    }

    public void CloseWindow() {
        EventDispatcher.SendEvent(EventName.WindowHide);
        EventDispatcher.SendEvent(EventName.Window3DHide);

        // Sets the splitter to index 1 and turns it on. Then it shows the cube menu and the target
        // list page.
        EventDispatcher.SendEvent(EventName.SplitterSetIndex, 1);

        EventDispatcher.SendEvent(EventName.SplitterOn);


        EventDispatcher.SendEvent(EventName.CubeShow);
        EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.50f);
        EventDispatcher.SendEvent(EventName.WindowShow, "Page_TargetList", 0.50f);
    }
}
