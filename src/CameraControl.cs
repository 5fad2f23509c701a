/*
 * Orbit camera rig. A mouse drag rotates the target, and the scroll wheel moves the pivot along
 * local Z to zoom. In LateUpdate the camera and this rig ease toward the pivot and the target,
 * while the viewport width follows CameraManager.splitterPosition.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour 
{
    public Camera m_Camera;
    public Transform target;
    public Transform pivot;
    public float zoom = 100;
    public float zoomMin = 50;
    public float zoomMax = 200;
    public bool active;
    public Vector3 mousePosition;
    public bool guiOver;

    void Update()
    {
        // Storing the press position makes the first drag frame's delta zero, so the view does not
        // jump.
        if (Input.GetMouseButtonDown(0))
            mousePosition = Input.mousePosition;

        if (Input.mouseScrollDelta.y != 0 && active)
            ZoomDelta(zoom * -Input.mouseScrollDelta.y / 5);

        pivot.localPosition = new Vector3(0, 0, -zoom);

        // refresh camera position
        pivot.localPosition = new Vector3(0, 0, -zoom);

        // camera move 
        if (Input.GetMouseButton(0)) 
        {
            Vector3 delta = mousePosition - Input.mousePosition;
            mousePosition = Input.mousePosition;
            target.Rotate(delta.y / 2, -delta.x / 2, 0);
        }
    }

    void LateUpdate() 
    {
        // resize camera
        float x = m_Camera.rect.width;
        // The width closes deltaTime·10 of its gap each frame; once it is 0.001 or less, the
        // camera object is switched off.
        x = Mathf.Lerp(x, CameraManager.splitterPosition, Time.deltaTime * 10f);
        Rect r = new Rect(0, 0, x, 1);
        m_Camera.rect = r;
        m_Camera.gameObject.SetActive(x > 0.001f);

        // camera gui active
        m_Camera.gameObject.SetActive(x > 0.001f);

        // camera move and rotate
        m_Camera.transform.position = Vector3.Lerp(m_Camera.transform.position, pivot.position, Time.deltaTime * 5f);
        transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * 5f);
        transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, Time.deltaTime * 5f);
    }

    void ZoomDelta(float value) 
    {
        Vector3 v = pivot.localPosition;

        zoom += value;
        // Zoom stays within [zoomMin, zoomMax]; with the defaults, 40 becomes 50.
        if (zoom < zoomMin) zoom = zoomMin;
        if (zoom > zoomMax) zoom = zoomMax;
        v.z = -zoom;
        pivot.localPosition = v;
    }
}
