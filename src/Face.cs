/*
 * Shows or hides a dedicated face camera on the FaceShow and FaceHide events and mirrors its state
 * in the static active flag. The camera starts disabled in Awake, so nothing renders until
 * FaceShow arrives.
 */
using UnityEngine;
using Caltevex;

public class Face : MonoBehaviour
{
    public Camera camFace;
    public GameObject faceModel;
    public GameObject faceMesh;
    public GameObject fader;
    public static bool active;
    
    void Awake()
    {
        camFace.enabled = false;

        EventDispatcher.Add(EventName.FaceShow, Show);
        EventDispatcher.Add(EventName.FaceHide, Hide);
        EventDispatcher.Add(EventName.FaceSetMode, FaceSetMode);
    }

    void Show()
    {
        active = true;
        camFace.enabled = true;
    }

    void Hide()
    {
        active = false;
        camFace.enabled = false;
    }

    void FaceSetMode(object[] args)
    {
        string s = (string)args[0];
        switch(s)
        {
            case "3":
            case "4":
                break;
        }
    }
}
