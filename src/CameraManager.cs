/*
 * Drives two cameras, a cube view and a face view, from mouse, wheel and touch input. Update
 * decides whether each press hit the UI or the scene, zooms and drags the cube or face target
 * transforms, and turns a short release into a collider-pick event. LateUpdate eases the follower
 * transforms toward those targets. A static splitter index and position, set by dispatcher events
 * and by screen orientation, control how much of the screen width both cameras share.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class CameraManager : MonoBehaviour 
{
    /// <summary>
    /// Splitter step, kept between 0 and 2 by the move events; index 3 can only be set through
    /// SplitterSetIndex.
    /// </summary>
    public static int splitterIndex = 0;

    public Camera camFace;
    public Transform cameraFace;
    public Transform cameraFaceTarget;
    public Transform cameraFaceLerp;
    public Transform cameraFacePivot;
    public float defDistFace = 130;

    public Camera camCube;
    public Transform cameraCube;
    public Transform cameraCubeTarget;
    public Transform cameraCubeLerp;
    public Transform cameraCubePivot;
    public float defDistCube = 70;
    public float zoomCube;
    public Transform cubeMesh;

    public Vector3 mousePosition;
    public Vector3 mouseDown;
    /// <summary>
    /// True while the screen aspect is at least 0.8; OrientChange runs only when this value flips.
    /// </summary>
    bool orientHorizont = false;
    private float resolution = 1;
    private Rect rectViewPort;
    private bool sound_played;
    private Quaternion save_cube_rotation = Quaternion.identity;

    /// <summary>
    /// Target viewport width fraction; LateUpdate here and in CameraControl eases the real width
    /// toward it.
    /// </summary>
    public static float splitterPosition = 1;
    /// <summary>
    /// Set once the pointer is more than 10 px from the press point, and cleared on release, where
    /// it suppresses the click pick.
    /// </summary>
    public static bool move;
    public static bool guiOver;
    public static bool cubeItemOver;
    public bool m_guiOver;

    void Start () 
    {
        zoomCube = defDistCube;

        // CubeItemsClear and CubeSetCentr share one handler, so both recentre the cube target.
        EventDispatcher.Add(EventName.CubeItemSelected, CubeItemSelected);
        EventDispatcher.Add(EventName.CubeItemsClear, CubeSetCentr);
        EventDispatcher.Add(EventName.CubeSetCentr, CubeSetCentr);
        EventDispatcher.Add(EventName.CameraZoomDelta, CameraZoomDelta);
        EventDispatcher.Add(EventName.SplitterMoveLeft, SplitterMoveLeft);
        EventDispatcher.Add(EventName.SplitterMoveRight, SplitterMoveRight);
        EventDispatcher.Add(EventName.SplitterSetIndex, SplitterSetIndex);
        EventDispatcher.Add(EventName.SplitterClick, SplitterClick);

        OrientChange();
    }

    void Update() 
    {
        m_guiOver = guiOver;

        float aspect = (float)Screen.width/(float)Screen.height;
        // The aspect is capped at 0.8, so a 1920x1080 screen counts as 0.8 and marks the layout
        // horizontal, while 1080x1920 (0.5625) stays vertical.
        if (aspect >= 0.8f) {
            aspect = 0.8f;
            if (!orientHorizont) {
                orientHorizont = true;
                OrientChange();
            }
        } else {
            if (orientHorizont) {
                orientHorizont = false;
                OrientChange();
            }
        }

        // The pivot distance grows on narrow screens: zoomCube 70 gives 87.5 in landscape and
        // about 124 at aspect 0.5625. The pivot is rewritten every frame, so zoomCube is the
        // lasting zoom state, and the face pivot uses it too.
        cameraCubePivot.localPosition = new Vector3(0, 0, -zoomCube / aspect);
        cameraFacePivot.localPosition = new Vector3(0, 0, -zoomCube / aspect);

        // capture mouse position
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            mouseDown = Input.mousePosition;

            // With touches, each finger is checked until one is over the UI; the scan stops at the
            // first ended touch.
            if (Input.touches.Length == 0)
                guiOver = EventSystem.current.IsPointerOverGameObject();
            else
            {
                guiOver = false;
                foreach(Touch touch in Input.touches)
                {
                    int fingerID = touch.fingerId;
                    if (EventSystem.current.IsPointerOverGameObject(fingerID))
                    {
                        guiOver = true;
                        break;
                    }
                    if (touch.phase == TouchPhase.Ended)
                        break;
                }
            }

            mousePosition = Input.mousePosition;
        }
        // While Cube.active, or while the pointer is over a cube item, guiOver is cleared every
        // frame.
        if (cubeItemOver && guiOver) guiOver = false;
        if (Cube.active) guiOver = false;

        // zoom
        if (Input.mouseScrollDelta.y != 0 && Camera.main != null) 
        {
            // Wheel input is ignored when the pointer sits exactly on an edge coordinate. A ray
            // hit on the "Cube" layer overrides the UI check, so scrolling over the cube still
            // zooms.
            if (Input.mousePosition.x != 0 && Input.mousePosition.y != 0 && Input.mousePosition.x != Screen.width && Input.mousePosition.y != Screen.height) 
            {
                guiOver = EventSystem.current.IsPointerOverGameObject();
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
	                if (hit.transform.gameObject.layer ==  LayerMask.NameToLayer("Cube")) 
	                {
	                    guiOver = false;
	                }
	            }
                if (Cube.active && !guiOver)
                    ZoomDelta(zoomCube * -Input.mouseScrollDelta.y / 5);
            }
        }
        if (Input.touchCount == 2 && Cube.active  && !guiOver) 
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            float prevTouchDeltaMag = ( touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
            // This is positive when the fingers move closer: at zoomCube 70, a gap shrinking from
            // 300 to 270 px adds 70, giving 140 before the clamp at 200.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            ZoomDelta(zoomCube * deltaMagnitudeDiff / 30f);
        }

        // sounds on mouce down in cube/face
        if (Input.GetMouseButtonDown(0)) 
        {
            if (Cube.active)
                EventDispatcher.SendEvent(EventName.SoundPlay, "CubeRotation");
            if (Face.active) {
                // The eyes flag stays on while the left button is held in the face view; releasing
                // the button clears it.
                SynthMain.eyesControl = true;
                EventDispatcher.SendEvent(EventName.SynthesisSetEmoEyes, "1", 1f, 0.2f);
            }
        }
        if (Input.GetMouseButtonUp(0)) 
        {
            SynthMain.eyesControl = false;
        }

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) 
        {
            Vector3 delta = mousePosition - Input.mousePosition;
            mousePosition = Input.mousePosition;

            if (!move && Vector3.Distance(mouseDown, mousePosition) > 10) move = true;
            // Held input does nothing until the drag threshold is passed, or while the press
            // counts as a UI press.
            if (!move || guiOver) return;

           if (Input.GetKey(KeyCode.LeftAlt)) 
           {
                // refresh target position
                if (Cube.active)
                    cameraCubeTarget.Translate(delta.x / 10, delta.y / 10, 0);
            } else {
                // refresh target rotation
                if (Cube.active) {
                    // A vertical drag pitches and a horizontal drag yaws by half the pixel delta;
                    // for example, 20 px to the right yaws −10°.
                    cameraCubeTarget.Rotate(delta.y / 2, -delta.x / 2, 0);
                    if (cameraCubeTarget.rotation != save_cube_rotation) 
                    {
                        save_cube_rotation = cameraCubeTarget.rotation;
                    }
                }
                if (Face.active) {
                    cameraFaceTarget.Rotate(0, -delta.x / 2, 0);
                    // Yaw is held to 270..360 or 0..90, which is ±90° around the front: dragging
                    // to 100° snaps to 90°, and dragging to 200° snaps to 270°.
                    if (cameraFaceTarget.localRotation.eulerAngles.y < 270 && cameraFaceTarget.localRotation.eulerAngles.y > 180)
                        cameraFaceTarget.localRotation = Quaternion.Euler(0, 270, 0);
                    if (cameraFaceTarget.localRotation.eulerAngles.y > 90 && cameraFaceTarget.localRotation.eulerAngles.y < 180)
                        cameraFaceTarget.localRotation = Quaternion.Euler(0, 90, 0);
                }
            }
            return;
        }
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) 
        {
            guiOver = false;
            cubeItemOver = false;
            // A release after a drag, or a release with no main camera, only clears move; any
            // other release is treated as a click.
            if (move || Camera.main == null) 
            {
                move = false;
                return;
            }

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                // Only hits on cubeMesh's own transform count; the hit collider's name goes out
                // with CubeColliderSelect.
                if (hit.transform == cubeMesh.transform) {
                    string colliderName = hit.collider.name;
                    EventDispatcher.SendEvent(EventName.CubeColliderSelect, colliderName);
                }
            }
        }
    }

    IEnumerator SoundPlayedOff() 
    {
        yield return new WaitForSeconds(0.2f);
        sound_played = false;
    }

    void CameraZoomDelta(object[] args) 
    {
        // args[0] must be a boxed float; an int or a double there throws InvalidCastException.
        ZoomDelta((float)args[0]);
    }

    void ZoomDelta(float value) 
    {
        Vector3 v = cameraCubePivot.localPosition;

        zoomCube += value;
        if (zoomCube < 20) zoomCube = 20;
        if (zoomCube > 200) zoomCube = 200;
        v.z = -zoomCube;
        cameraCubePivot.localPosition = v;
    }

    void CubeItemSelected(object[] args) 
    {
        CubeItem item = (CubeItem)args[0];
        // This moves only the target; cameraCubeLerp eases to the item in LateUpdate.
        cameraCubeTarget.position = item.transform.position;
    }

    void CubeSetCentr() 
    {
        cameraCubeTarget.position = Vector3.zero;

        Vector3 v = cameraCubePivot.localPosition;
        cameraCubePivot.localPosition = v;
    }

    void OrientChange() 
    {
        // In a horizontal layout, index 0 maps to 1, 1 to 0.62 and 3 to 0.52; a vertical layout
        // keeps 1. Index 2 gives 0.0001 in both, small enough that LateUpdate switches the cameras
        // off, and every call sets UISplitter.resize.
        splitterPosition = 1;
        if (orientHorizont) 
        {
            switch (splitterIndex) 
            {
                case 1: splitterPosition = 0.62f; break;
                case 3: splitterPosition = 0.52f; break;
            }
        }
        if (splitterIndex == 2) 
        {
            splitterPosition = 0.0001f;
        }
        UISplitter.resize = true;
    }

    void SplitterMoveLeft() 
    {
        // A vertical layout steps by 2 and skips the 0.62 split: index 0 goes straight to 2.
        splitterIndex += 1;
        if (!orientHorizont)
            splitterIndex += 1;
        if (splitterIndex > 2) splitterIndex = 2;
        OrientChange();
    }

    void SplitterMoveRight() 
    {
        // Mirror of SplitterMoveLeft: a vertical layout goes from 2 to 0, and the result is
        // clamped at 0.
        splitterIndex -= 1;
        if (!orientHorizont)
            splitterIndex -= 1;
        if (splitterIndex < 0) splitterIndex = 0;
        OrientChange();
    }

    void SplitterSetIndex(object[] args) 
    {
        // The index is not range-checked; OrientChange maps any index it does not list to full
        // width 1.
        splitterIndex = (int)args[0];
        OrientChange();
    }

    void SplitterClick() 
    {
        // A click at either end moves one step inward; at index 1 or 3 it does nothing.
        if (splitterIndex == 0) {
            EventDispatcher.SendEvent(EventName.SplitterMoveLeft);
            return;
        }
        if (splitterIndex == 2) {
            EventDispatcher.SendEvent(EventName.SplitterMoveRight);
            return;
        }
    }

    void LateUpdate() 
    {
        float x = camCube.rect.width;
        // The width eases by deltaTime·10 of its gap, about a sixth per frame at 60 fps, and both
        // cameras share the same rect.
        x = Mathf.Lerp(x, splitterPosition, Time.deltaTime * 10f);
        Rect r = new Rect(0, 0, x, 1);
        camCube.rect = r;
        camFace.rect = r;
        cameraCube.gameObject.SetActive(x > 0.001f);
        cameraFace.gameObject.SetActive(x > 0.001f);

		// lerp camera to target
        cameraCubeLerp.position = Vector3.Lerp(cameraCubeLerp.position, cameraCubeTarget.position, Time.deltaTime * 10f);
		cameraCubeLerp.rotation = Quaternion.Lerp(cameraCubeLerp.rotation, cameraCubeTarget.rotation, Time.deltaTime * 10f);
		cameraCube.position = Vector3.Lerp(cameraCube.position, cameraCubePivot.position, Time.deltaTime * 10f);

        // lerp camera to target
        cameraFaceLerp.position = Vector3.Lerp(cameraFaceLerp.position, cameraFaceTarget.position, Time.deltaTime * 5f);
        cameraFaceLerp.rotation = Quaternion.Lerp(cameraFaceLerp.rotation, cameraFaceTarget.rotation, Time.deltaTime * 5f);
    }
}
