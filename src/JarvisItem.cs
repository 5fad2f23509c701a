/*
 * Drives an Animator from pointer callbacks and, on press, sends a getRootByName request to the
 * KOLUCHI_NODE_JS_AGENT with the item's label.
 */
using UnityEngine;
using UnityEngine.UI;

public class JarvisItem : MonoBehaviour {

    public int ID;
    public Text label;
    public Text labelDig;
    public Animator anim;
    public Transform collider;

    public void MouseEnter() {
        anim.SetTrigger("Highlighted");
    }

    public void MouseExit() {
        anim.SetTrigger("Normal");
    }

    public void MouseDown() {
        anim.SetTrigger("Pressed");

        DebugLog.Write(DebugLogType.Jarvis, "MouseDown", string.Empty, ID.ToString());

        // Labels longer than four characters only animate and log; shorter ones are sent as the
        // name field of a JSON string.
        if (label.text.Length > 4) {
            return;
        }

        string args = "{\"name\":\"" + label.text + "\"}";
        EventDispatcher.SendEvent(
            EventName.Request,
            Agent.KOLUCHI_NODE_JS_AGENT,
            "getRootByName",
            args
        );
    }

    public void MouseUp() {
        anim.SetTrigger("Highlighted");
    }
}
