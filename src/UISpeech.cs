/*
 * A speech dialog window. DialogWindowShow and DialogWindowHide events open and close it, and it
 * destroys itself after hiding. Speech recognition results arrive as JSON-encoded XML. The text of
 * the first child element goes into the input, and the indicator turns green "Ready". DialogAsk
 * adds the typed text to the dialog list as a user line. DialogAnswer adds items that other code
 * sends. F5 and F6 add fixed sample lines.
 */
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Caltevex;
using UnityEngine.EventSystems;

public class UISpeech : MonoBehaviour
{
    public static bool open;

    public UI_Component labelTitle;
    public UI_Component labelInput;
    public UIDialogList dialogList;
    private UIWindow window;

    private string lastSend;

    public Image indicator;
    public Text labelIndicator;

    private SpeechSave speechSave;
    
    private void Awake()
    {
        // The indicator shows gray "OFF" until the first recognition result.
        indicator.color = Color.gray;
        labelIndicator.text = "OFF";

        speechSave = GetComponent<SpeechSave>();

        window = transform.GetComponentInChildren<UIWindow>();
        window.callHideEnd = Remove;

        EventDispatcher.Add(EventName.DialogWindowShow, Show);
        EventDispatcher.Add(EventName.DialogWindowHide, Hide);
        EventDispatcher.Add(EventName.DialogAnswer, DialogAnswer);
        EventDispatcher.Add(EventName.JobResult, JobResult);
    }

    private void Show(object[] args)
    {
        // The static open flag lets other code check that the dialog has been shown.
        open = true;
        window.IsOpen(true, args);
    }

    private void Hide(object[] args)
    {
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    public void MainMenu()
    {
        EventDispatcher.SendEvent(EventName.DialogWindowHide);
        EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.5f);
        EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
    }

    public void Send()
    {
    }

    private void JobResult(object[] args)
    {
        var job = (DC_Job)args[0];

        // Only the Yandex ASR method of the Java ASR agent is handled here.
        if (job.method.agentName == Agent.JAVA_ARS_AGENT && job.method.name == Method.GET_YANDEX_ASR)
        {
            var res = Lib.DecodeJsonString(job.result);
            // The decoded text is parsed as XML. Only the first child of the root is read, and the
            // loop breaks after it.
            var xmlRes = XDocument.Parse(res);
            var root = xmlRes.Root;
            var elements = root.Elements();

            foreach (XElement element in elements)
            {
                labelInput.SetInputText(element.Value);
                break;
            }
            
            // After a result, speechSave.record is set to true and the indicator switches to
            // ready.
            speechSave.record = true;
            indicator.color = Color.green;
            labelIndicator.text = "Ready";
            
            return;
        }
    }

    public void DialogAsk()
    {
        // Empty input is ignored. lastSend keeps the text of the last line sent.
        if (labelInput.value == string.Empty) return;

        lastSend = labelInput.value;

        var item = new DC_ChatItem();
        item.system = false;
        // User lines are non-system items that carry the login name and the current time.
        item.info = Login.login;
        item.datetime = Lib.GetDateTime();
        item.text = labelInput.value;

        dialogList.AddItem(item);

        // Clearing goes through SetInputText. Its field change listener also resets the
        // component's value.
        labelInput.SetInputText(string.Empty);
    }

    private void DialogAnswer(object[] args)
    {
        var item = (DC_ChatItem)args[0];

        // args[0] must be a DC_ChatItem.
        dialogList.AddItem(item);
    }

    private void Update()
    {

        // F5 adds a system sample and F6 a user sample, both shown in the same list.
        if (Input.GetKeyUp(KeyCode.F5))
        {
            var item = new DC_ChatItem();
            item.system = true;
            item.info = "System 1";
            item.datetime = Lib.GetDateTime();
            item.text = "System System System System System System System System System System System System F5";

            dialogList.AddItem(item);
        }
        if (Input.GetKeyUp(KeyCode.F6))
        {
            var item = new DC_ChatItem();
            item.system = false;
            item.info = "User 1";
            item.datetime = Lib.GetDateTime();
            item.text = "User User User User User User User User User User User User F6";

            dialogList.AddItem(item);
        }
    }
}
