/*
 * Shows one roster user on a button: SetData writes the name, then takes the avatar from memory,
 * from FileSaver by id, or by a GET_AVATAR request. CheckAvatar also runs on each
 * UserAvatarLoadedFromServer event, and when the shown user leaves the roster the slot is reset to
 * an empty id.
 */
using UnityEngine;

public class CubeItemUser : MonoBehaviour {

    [HideInInspector]
    public DC_User data;
    private Caltevex.UIButton button;

	private void Awake() {
        // The button is the first UIButton under the first child UIWindow; CheckAvatar writes the
        // sprite into that button's first skin icon.
        button = GetComponentInChildren<Caltevex.UIWindow>().GetComponentInChildren<Caltevex.UIButton>();
        EventDispatcher.Add(EventName.RosterUserRemoved, RosterUserRemoved);
        EventDispatcher.Add(EventName.UserAvatarLoadedFromServer, CheckAvatar);
	}

    /// <summary>
    /// Matches by name, not id; on a match the same data object is cleared and redrawn, and SetData
    /// then stops at the empty id.
    /// </summary>
    private void RosterUserRemoved(object[] args) {
        DC_User user = (DC_User)args[0];
        if (user.name == data.name) {
            data.id     = string.Empty;
            data.name   = "Свободно";
            SetData(data);
        }
    }

    public void SetData(DC_User data) {
        this.data = data;
        this.button.text = data.name;
        if (data.id == string.Empty) {
            return;
        }
        if (data.avatar != null) {
            CheckAvatar();
        }
        else {
            EventDispatcher.SendEvent(EventName.Request, 
                                      Agent.NODE_JS_AGENT,
                                      Method.GET_AVATAR,
                                      "{\"username\":\"" + data.name + "\"}"
                                      );
        }
    }

    private void CheckAvatar() {
        if (data.avatar == null) {
            data.avatar = FileSaver.GetUserAvatar(data.id);
        }
        if (data.avatar == null) {
            return;
        }
        // The sprite is built from the bytes once and kept on the avatar, so later calls reuse it.
        if (data.avatar.sprite == null && data.avatar.image_bytes != null) {
            data.avatar.sprite = MainModel.instance.GetImageSpriteFromBytes(data.avatar.image_bytes);
        }
        button.skin.icons[0].sprite = data.avatar.sprite;
	}

    public void Select() {
        EventDispatcher.SendEvent(EventName.CubeItemSelect, data, this);
    }
}
