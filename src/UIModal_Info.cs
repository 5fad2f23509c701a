/*
 * Debug info modal that redraws one of four text pages every frame. The button methods only set
 * mode and Update dispatches on it, so the label follows live values from UserData, Synthesis,
 * Chat, the synth head and eyes, and Main. The static showed flag is set by Show and cleared by
 * Hide, and a second instance created while it is set destroys itself in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIModal_Info : MonoBehaviour {

    /// <summary>
    /// Shared across instances, so a second copy can detect that one is already open.
    /// </summary>
    public static bool showed;

    public Caltevex.UILabel labelText;

    string mode;

    Caltevex.UIWindow window;
    SynthHead synthHead;
    SynthEyes synthEyes;
    

    void Awake() {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        window.callHideEnd = Remove;

        // window is assigned first so that Remove works; the early return leaves synthHead and
        // synthEyes unset on this copy.
        if (showed) {
            Remove();
            return;
        }

        synthHead = FindObjectOfType<SynthHead>();
        synthEyes = FindObjectOfType<SynthEyes>();
    }

    public void Show(object[] args) {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        showed = true;

        // Show starts on the friends page.
        InfoFriends();
    }

    public void Hide(object[] args) {
        window.IsOpen(false, args);

        showed = false;
    }

    private void Remove() {
        Destroy(gameObject);
    }

    #region Buttons
    public void Close() {
        Hide(null);
    }

    public void InfoFriends() {
        mode = "InfoFriends";
    }

    public void InfoDialog() {
        mode = "InfoDialog";
    }

    public void InfoEmo() {
        mode = "InfoEmo";
    }

    public void InfoProps() {
        mode = "InfoProps";
    }
    #endregion

    /// <summary>
    /// An unknown or null mode matches no case and leaves the label unchanged.
    /// </summary>
    void Update() {
        switch (mode) {
            case "InfoFriends":
                _InfoFriends();
                break;
            case "InfoDialog":
                _InfoDialog();
                break;
            case "InfoEmo":
                _InfoEmo();
                break;
            case "InfoProps":
                _InfoProps();
                break;
        }
    }

    private void _InfoFriends() {
        labelText.text = string.Empty;
        labelText.text += "\n";

        // One line per friend: its key, status and group strID, separated by " ; ".
        foreach (KeyValuePair<string, DC_User> kvp in UserData.friends) {
            labelText.text += "<color=yellow>" + kvp.Key + "</color> ; " + 
                kvp.Value.info.status.ToString() + " ; " + 
                kvp.Value.group.strID             +
                "\n";
        }
    }

    private void _InfoDialog() {
        labelText.text = string.Empty;
        
        labelText.text += "<color=yellow>Talk</color> ; " + Synthesis.talk.ToString() + "\n";

        labelText.text += "\n========================\n";
        labelText.text += "<color=yellow>Последние входящие сообщения:</color>\n";

        // Walks back from the newest message, at most three: Count 5 gives 4, 3, 2; with Count 2
        // the index reaches -1 and the check breaks out.
        for (int i = Chat.listMessages.Count - 1; i >= Chat.listMessages.Count - 3; i--) {
            if (i < 0 || i > Chat.listMessages.Count) {
                break;
            }

            string msg = Chat.listMessages[i];
            labelText.text += msg + "\n";
        }
    }

    private void _InfoEmo() {
        labelText.text = string.Empty;

        // Without a head target the page stays empty; otherwise both the head and eyes targets are
        // expected to carry a SynthPreset.
        if (synthHead.targetPosition == null) {
            return;
        }
        SynthPreset buftarget = synthHead.targetPosition.GetComponent<SynthPreset>();
        SynthPreset buftargetEyes = synthEyes.targetPosition.GetComponent<SynthPreset>();

        labelText.text +=
            "<color=yellow>Голова</color> ; " +
            buftarget.synGroupID + "\n" +
            synthHead.value + "\n" +
            buftarget.descGroup + " (" + buftarget.descMove + ")\n\n";

        labelText.text +=
            "<color=yellow>Глаза</color> ; " +
            buftargetEyes.synGroupID + "\n" +
            synthEyes.value + "\n" +
            buftargetEyes.descGroup + " (" + buftargetEyes.descMove + ")\n\n";
    }

    private void _InfoProps() {
        labelText.text = string.Empty;

        // Each line shows one static field of Main by name.
        labelText.text += "<color=yellow>Main.cube_face:</color> "
                    + Main.cube_face + "\n";

        labelText.text += "<color=yellow>Main.window3DName:</color> "
                    + Main.window3DName + "\n";

        labelText.text += "<color=yellow>Main.windowName:</color> "
                    + Main.windowName + "\n";

        labelText.text += "<color=yellow>Main.cubeInterfaceName:</color> "
                    + Main.cubeInterfaceName + "\n";
    }
}
