/*
 * Shows answer buttons in place of the chat input for three cases: a sequence of word-meaning
 * questions from a DC_SystemAnswer, a select or yes/no feedback prompt from a DC_SystemMessage,
 * and a Stop button while a system user's message is spoken. Start subscribes the handlers to
 * EventDispatcher events. ShowDialogButtons stores incoming data in Chat, and CheckSystemDialog
 * builds the buttons. Each builder hides the input field and send button, clones
 * system_dialog_button and passes a computed height to dialog_core.SetHeight; ClearDialogButtons
 * destroys the clones and restores the input. The click handlers send the chosen answer through
 * SystemAnswerSend and reset the panel size.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Caltevex;

public class InputFieldDialogButtonsController : MonoBehaviour 
{
    /// <summary>
    /// Last DC_SystemMessage received by ShowDialogButtons; UnblockChat reads it to decide whether
    /// to keep the enlarged panel.
    /// </summary>
    public static DC_SystemMessage system_dialog = null;

    // ---------------------------------------------------------

    private const float BUTTON_DEFAULT_HEIGHT = 41f;

    /// <summary>
    /// Обертка для поля ввода с цетрированием по контенту
    /// </summary>
    public GameObject input_field_container;

    /// <summary>
    /// Кнопки диалога с пользователем (ответ (если есть) и стоп (если идет ответ))
    /// </summary>
    public UIButton system_dialog_button;

    /// <summary>
    /// Контроллер ДИАЛОГА
    /// </summary>
    public UIPage_Dialog dialog_core;

    /// <summary>
    /// Кнопка отправки сообщений
    /// </summary>
    public GameObject send_message_button;

    /// <summary>
    /// Обертка для поля ввода текста
    /// </summary>
    public GameObject input_field_view;

    /// <summary>
    /// Index of the omonim entry being asked about in Chat.current_omonims_data.value. It is reset
    /// to 0 when new data arrives and advanced after each answer.
    /// </summary>
    private static int omonims_counter;
    /// <summary>
    /// Word of the current entry, copied into the answer item built on click.
    /// </summary>
    private static string omonim_word;
    private bool is_omonims_buttons;
    private bool is_dialog_buttons;
    private bool is_stop_button_showed;

    /// <summary>
    /// Pooled label showing the current word; it is returned to DynamicElementPool when an omonim
    /// button is clicked.
    /// </summary>
    private GameObject label_go;
    private DC_SystemAnswer omonims_data;
    /// <summary>
    /// Buttons created by the last builder; ClearDialogButtons destroys exactly these.
    /// </summary>
    private List<UIButton> buttons;

    /// <summary>
    /// Keeps CheckSystemDialog from building buttons again while a dialog is up; cleared when the
    /// dialog is answered.
    /// </summary>
    private bool dialog_showed;


    void Start()
    {
        dialog_showed = false;

        EventDispatcher.Add(EventName.ShowChatDialogButtons, ShowDialogButtons);
        EventDispatcher.Add(EventName.ChatMessageSpeechStart, ShowStopButton);
        EventDispatcher.Add(EventName.ChatMessageSpeechEnd, HideStopButton);
        EventDispatcher.Add(EventName.SynthesisStarted, BlockTextField);
        EventDispatcher.Add(EventName.UnblockChat, UnblockChat);
        EventDispatcher.Add(EventName.ClearDialogButtons, ClearDialogButtons);
        EventDispatcher.Add(EventName.CheckChatDialogAvailable, CheckChatDialogAvailable);
    }

    private void CheckSystemDialog()
    {
        if (dialog_showed)
        {
            return;
        }
        
        // Omonim data is checked first. System dialogs produce buttons only for the select and
        // feedback commands, so any other command leaves dialog_showed false.
        if(Chat.current_omonims_data != null)
        {
            dialog_showed = true;
            CreateOmonimsButtons();
        }
        
        if(Chat.current_system_dialog != null)
        {
            if(Chat.current_system_dialog.command == "select" || Chat.current_system_dialog.command == "feedback")
            {
                dialog_showed = true;;
                CreateDialogButtons();
            }      
        }      
    }

    /// <summary>
    /// Создание кнопок для "Тру-диалога"
    /// </summary>
    private void CreateOmonimsButtons()
    {
        if (Chat.current_omonims_data == null) return;

        ClearDialogButtons();


        send_message_button.gameObject.SetActive(false);
        dialog_core.BlockText(false);

        system_dialog_button.gameObject.SetActive(true);

        // The entry is an untyped object, so it becomes a DC_SystemMessageOmonim by serialising it
        // to JSON and reading it back.
        string item = DataClass.ToJson(Chat.current_omonims_data.value[omonims_counter]);
        DC_SystemMessageOmonim current_omonim = DataClass.ToObject<DC_SystemMessageOmonim>(item);
        int count = 0;

        //Init Buttons
        {
            // One 44-unit row per case plus one row for the word label: three cases give 176, the
            // label sits at 186, and with the 20 added below SetHeight receives 196.
            dialog_core.additional_height = 44f * (current_omonim.cases.Count + 1);
            buttons = new List<UIButton>();


            {
                label_go = DynamicElementPool.instance.getFreeBufferElement(UIElementID.CUSTOM_LABEL.ToString());
                label_go.transform.SetParent(transform);
                label_go.transform.position = transform.position;
                label_go.transform.localScale = transform.localScale;

                label_go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dialog_core.additional_height + 10);


                UILabel label_info = label_go.GetComponent<UILabel>();
                label_info.text = "<size=17>" + current_omonim.word + "</size>";
            }

            omonim_word = current_omonim.word;

            // Stores the word, the sentence and the index in MainModel before raising
            // ChatSelectWordInUserMessage. The final answer clears them and raises the event
            // again.
            MainModel.instance.omonim_word = current_omonim.word;
            MainModel.instance.omonim_words = Chat.current_omonims_data.sentence;
            MainModel.instance.omonim_word_position = omonims_counter;

            EventDispatcher.SendEvent(EventName.ChatSelectWordInUserMessage);


            input_field_view.gameObject.SetActive(false);
            // This value is sent whenever buttons replace the input field; ClearDialogButtons
            // sends the other value when the input returns.
            EventDispatcher.SendEvent(EventName.ChatSendMessage, "chs:t");


            foreach (string omonim_case in current_omonim.cases)
            {
                UIButton button = Lib.AddObject(system_dialog_button, input_field_container.transform);
                button.transform.SetParent(transform);

                RectTransform rt = button.GetComponent<RectTransform>();
                // Cases stack upward from 30 in 44-unit steps (30, 74, 118), with 25 units of side
                // margin.
                rt.anchoredPosition = new Vector2(0f, 30f + count * 44);
                rt.offsetMin = new Vector2(25f, rt.offsetMin.y);
                rt.offsetMax = new Vector2(-25, rt.offsetMax.y);


                UIButton button_info = button.GetComponent<UIButton>();
                button_info.text = omonim_case;
                // Every case button carries the entry's position as text, which the click handler
                // parses back with Convert.ToInt32.
                button_info.value = current_omonim.position.ToString();
                buttons.Add(button_info);

                EventTrigger button_trigger = button.GetComponent<EventTrigger>();

                Button tb = button_info.skin_button;
                // Runtime listeners already on the button are removed, so a click runs only the
                // handler added here, which receives this iteration's button.
                tb.onClick.RemoveAllListeners();
                tb.onClick.AddListener(() =>
                {
                    OmonimsButtonClickHandler(button_info);
                });

                count++;
            }

            dialog_core.additional_height += 20;


            dialog_core.SetHeight(dialog_core.additional_height);

        }

        // The template is active only while clones are being made from it.
        system_dialog_button.gameObject.SetActive(false);

        is_stop_button_showed = false;

        this.send_message_button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Создание кнопок для системных диалоговЫХ сообщений с командами стоп, сказать to backend selected
    /// </summary>
    private void CreateDialogButtons()
    {
		dialog_core.BlockText(false);

        // Every command other than feedback gets one button per value item; CheckSystemDialog lets
        // only select reach here.
        if(Chat.current_system_dialog.command != "feedback")
        {
            GenerateUsualDialog();
        }
        else
        {		
            GenerateFeedBackDialog();
        }
		
        is_stop_button_showed = false;
    }

    private void GenerateFeedBackDialog()
    {
		

          ClearDialogButtons();

        int count = 0;

        // Two fixed 44-unit rows: with the 20 added later, SetHeight gets 108, and the Yes and No
        // buttons sit at y 10 and 54.
        dialog_core.additional_height = 88;


        is_stop_button_showed = false;

        buttons = new List<UIButton>();

        this.send_message_button.gameObject.SetActive(false);

        system_dialog_button.gameObject.SetActive(true);

        input_field_view.gameObject.SetActive(false);
        EventDispatcher.SendEvent(EventName.ChatSendMessage, "chs:t");


        for (int i = 0; i < 2; i++)
        {
            UIButton button = Lib.AddObject(system_dialog_button, input_field_container.transform);

            RectTransform rt = button.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(0, 10 + count * 44);
            rt.offsetMin = new Vector2(5, rt.offsetMin.y);
            rt.offsetMax = new Vector2(-5, rt.offsetMax.y);



            if(i == 0)
            {
                button.text = "Да";
                button.value = "yes";
            }
            else
            {
                button.text = "Нет";
                button.value = "no";
            }

            buttons.Add(button);

            EventTrigger button_trigger = button.GetComponent<EventTrigger>();


            Button tb = button.skin_button;
            tb.onClick.RemoveAllListeners();
            tb.onClick.AddListener(() =>
            {
                DialogButtonClickHandler(button);
            });

            count++;
        }

        dialog_core.additional_height += 20;
        dialog_core.SetHeight(dialog_core.additional_height);


        system_dialog_button.gameObject.SetActive(false);

    }
    private void GenerateUsualDialog()
    {
        ClearDialogButtons();
        send_message_button.gameObject.SetActive(false);

        int count = 0;

        // Three options give 132, and with the 20 added later SetHeight gets 152; the buttons sit
        // at y 10, 54 and 98.
        dialog_core.additional_height = 44f * Chat.current_system_dialog.value.Count;


        buttons = new List<UIButton>();


        this.send_message_button.gameObject.SetActive(false);


        system_dialog_button.gameObject.SetActive(true);

        input_field_view.gameObject.SetActive(false);
        EventDispatcher.SendEvent(EventName.ChatSendMessage, "chs:t");

        foreach (object obj in Chat.current_system_dialog.value)
        {
            string item = DataClass.ToJson(obj);
            // Each option is round-tripped through JSON into a DC_SystemMessageSelect; its label
            // is shown and its name becomes the button value.
            DC_SystemMessageSelect current_selected_button_data = DataClass.ToObject<DC_SystemMessageSelect>(item);


            UIButton button = Lib.AddObject(system_dialog_button, input_field_container.transform);

            RectTransform rt = button.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(0, 10 + count * 44);
            rt.offsetMin = new Vector2(5, rt.offsetMin.y);
            rt.offsetMax = new Vector2(-5, rt.offsetMax.y);



            button.text = current_selected_button_data.label;
            button.value = current_selected_button_data.name;
            buttons.Add(button);

            EventTrigger button_trigger = button.GetComponent<EventTrigger>();


            Button tb = button.skin_button;
            tb.onClick.RemoveAllListeners();
            tb.onClick.AddListener(() =>
            {
                DialogButtonClickHandler(button);
            });

            count++;
        }

        dialog_core.additional_height += 20f;
        dialog_core.SetHeight(dialog_core.additional_height);


        system_dialog_button.gameObject.SetActive(false);

    }


    /// <summary>
    /// Обработчик событий при нажатии на кнопки ответов системы
    /// </summary>
    /// <param name="button"></param>
    public void DialogButtonClickHandler(UIButton button)
    {   
        dialog_showed = false;
        // Feedback answers return here without clearing the buttons or Chat.current_system_dialog.
        // Yes calls FileSaver.BrowseImage, and no sends feedback with null.
        if (Chat.current_system_dialog.command == "feedback")
        {
            if (button.value == "yes")
                FileSaver.BrowseImage();
            else
                MainModel.instance.SendFeedback(null);

            return;
        }


        ClearDialogButtons();



        // The select answer is built by string concatenation: value x and label Y give
        // {"command":"select","value":{"name":"x", "label":"Y"}}.
        string data = "{\"command\":\"select\",\"value\":{\"name\":\"" + button.value + "\", \"label\":\"" + button.text + "\"}}";
        EventDispatcher.SendEvent(EventName.SystemAnswerSend, data);
        // Clearing the stored dialog stops a later CheckSystemDialog, such as the one after Stop,
        // from rebuilding these buttons.
        Chat.current_system_dialog = null;

        dialog_core.ResetSize();
    }

    /// <summary>
    /// Обработчик событий при нажатии на кнопки с одмонимами.
    /// </summary>
    /// <param name="button"></param>
    public void OmonimsButtonClickHandler(UIButton button)
    {
        dialog_core.additional_height = 0;

        ClearDialogButtons();

        DynamicElementPool.instance.setFreeBufferElement(UIElementID.CUSTOM_LABEL.ToString(), label_go);

        // Every entry except the last is answered in place, and then the next question is built.
        // With two entries, index 0 advances to 1, and answering index 1 sends the whole set.
        if (omonims_counter < Chat.current_omonims_data.value.Count - 1)
        {
            DC_SystemAnswerItem item = new DC_SystemAnswerItem();
            item.position = Convert.ToInt32(button.value);
            item.select = button.text;
            item.word = omonim_word;
            Chat.current_omonims_data.value[omonims_counter] = item;

            omonims_counter++;

            CreateOmonimsButtons();
        }
        else
        {
            dialog_showed = false;

            DC_SystemAnswerItem item = new DC_SystemAnswerItem();
            item.position = Convert.ToInt32(button.value);
            item.select = button.text;
            item.word = omonim_word;
            Chat.current_omonims_data.value[omonims_counter] = item;


            // All answers go out as one JSON of the modified data; the extra true argument is
            // passed on to the SystemAnswerSend handlers.
            string json_result = DataClass.ToJson(Chat.current_omonims_data);
            EventDispatcher.SendEvent(EventName.SystemAnswerSend, json_result, true);
            MainModel.instance.omonim_word = "";
            MainModel.instance.omonim_words = null;
            MainModel.instance.omonim_word_position = 0;

            EventDispatcher.SendEvent(EventName.ChatSelectWordInUserMessage);


            Chat.current_omonims_data = null;
            omonims_data = null;

            dialog_core.ResetSize();
        }

    }


    public void CheckChatDialogAvailable()
    {
        CheckSystemDialog();
    }

    private void BlockTextField()
    {
        dialog_core.BlockText(false);
    }

    private void UnblockChat()
    {
        DebugLog.Write(DebugLogType.ChatDebug, "UnblockChat", omonims_data + " " + system_dialog +" " + (system_dialog != null ? system_dialog.command : null));
        // The panel returns to its default size only when no omonim questions are pending and the
        // last system dialog was not a select.
        if(omonims_data == null)
        {
            if(system_dialog == null || system_dialog.command != "select")
            {
                dialog_core.ResetSize();
            }
        }        
    }

    private void ShowDialogButtons(object[] args)
    {
        // New omonim data restarts at its first entry. An argument of any other type stores
        // nothing but still runs CheckSystemDialog.
        if (args[0] is DC_SystemMessage)
        {
            system_dialog = (DC_SystemMessage)args[0];            
            Chat.current_system_dialog = system_dialog;
            
        }
        else if (args[0] is DC_SystemAnswer)
        {
            omonims_counter = 0;
            omonims_data = (DC_SystemAnswer)args[0];
            Chat.current_omonims_data = omonims_data;
        }


        CheckSystemDialog();
    }

    private void ShowStopButton()
    {
        // Only users whose id contains system get a Stop button.
        if (Chat.currentUser.id.IndexOf("system") == -1) return;

        dialog_core.BlockText(false);

        ClearDialogButtons();

        input_field_view.gameObject.SetActive(false);

        // HideStopButton and the Return key in Update act only while this flag is set.
        is_stop_button_showed = true;

        int count = 0;

        // The -20 here and the +20 below cancel out, so SetHeight gets INPUT_FIELD_DEFAULT_HEIGHT.
        dialog_core.additional_height = UIPage_Dialog.INPUT_FIELD_DEFAULT_HEIGHT - 20;

        buttons = new List<UIButton>();

        system_dialog_button.gameObject.SetActive(true);
        send_message_button.gameObject.SetActive(false);

        UIButton button = Lib.AddObject(system_dialog_button, input_field_container.transform);
        RectTransform rt = button.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, 10 + count * 44);
        rt.offsetMin = new Vector2(5, rt.offsetMin.y);
        rt.offsetMax = new Vector2(-5, rt.offsetMax.y);

        button.text = "Stop";
        button.value = "Stop";
        buttons.Add(button);

        EventTrigger button_trigger = button.GetComponent<EventTrigger>();


        Button tb = button.skin_button;
        tb.onClick.RemoveAllListeners();
        tb.onClick.AddListener(() =>
        {
            StopButtonClickHandler(button);
        });

        dialog_core.additional_height += 20;
        dialog_core.SetHeight(dialog_core.additional_height);

        system_dialog_button.gameObject.SetActive(false);


    }

    public void StopButtonClickHandler(UIButton button)
    {   
        HideStopButton();
        EventDispatcher.SendEvent(EventName.SpeechBreak);
        // Shows any dialog or omonim questions that arrived during speech, unless dialog_showed is
        // still set.
        CheckSystemDialog();
    }

    private void ClearDialogButtons()
    {
        // Resets additional_height but not the panel size; callers that need the default size call
        // dialog_core.ResetSize themselves. label_go is left untouched here.
        dialog_core.additional_height = 0;


        input_field_view.gameObject.SetActive(true);

        if (buttons != null)
        {
            foreach (UIButton button in buttons)
            {
                Destroy(button.gameObject);
            }

            buttons = null;
        }

        send_message_button.gameObject.SetActive(true);


        EventDispatcher.SendEvent(EventName.ChatSendMessage, "chs:c");
    }

    private void HideStopButton()
    {
        DebugLog.Write(DebugLogType.ChatDebug, "--------------", " HideStopButton is_stop_button_showed " + is_stop_button_showed, "--------------");
        // Acts only while Stop is showing, so the end of speech does not remove select or omonim
        // buttons.
        if (is_stop_button_showed)
        {
            is_stop_button_showed = false;
            ClearDialogButtons();
            dialog_core.ResetSize();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (is_stop_button_showed)
            {
                // The handler ignores its button argument, so null is passed.
                StopButtonClickHandler(null);
            }
        }
    }
}
