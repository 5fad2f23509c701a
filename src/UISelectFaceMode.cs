/*
 * A dropdown for the face mode. On Start it restores the saved name and id, defaulting to id "2".
 * It then sets Chat.synthesMode and sends FaceSetMode. Choosing a list button copies its caption,
 * closes the list, sends its value and saves both keys.
 */
using UnityEngine;
using Caltevex;

public class UISelectFaceMode : MonoBehaviour {

    public UIButton button;
    public GameObject list;

	void Start()
	{
        button.text = PlayerPrefs.GetString("face_mode_name", "Эмоции, звук, печать");
        var id = PlayerPrefs.GetString("face_mode_id", "2");

        Chat.synthesMode = id;

        EventDispatcher.SendEvent(EventName.FaceSetMode, id);
	}

    public void SwitchList()
    {
        list.SetActive(!list.activeSelf);
    }

    public void Select(UIButton selButton)
    {
        button.text = selButton.text;
        list.SetActive(false);

        EventDispatcher.SendEvent(EventName.FaceSetMode, selButton.value);
        
        PlayerPrefs.SetString("face_mode_name", selButton.text);
        PlayerPrefs.SetString("face_mode_id", selButton.value);
        // PlayerPrefs.Save writes the choice to storage right away, so the next Start restores it.
        PlayerPrefs.Save();
    }
}
