/*
 * Passes a drag over to a separate panel. BeginDrag shows the panel, sends an end-drag to the
 * trigger object and disables the trigger. Half a second later it marks dragging and sends a
 * begin-drag to the panel. LateUpdate waits for the left mouse button to be released, then hides
 * the panel and re-enables the trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_ComponentBeginDrag : MonoBehaviour {

    public GameObject panel;
    public EventTrigger trigger;
    private bool drag;

    private void Awake()
    {
        // The panel starts hidden until BeginDrag.
        panel.SetActive(false);
    }

    public void BeginDrag()
    {
        panel.SetActive(true);

        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(trigger.gameObject, pointer, ExecuteEvents.endDragHandler);

        trigger.enabled = false;

        StartCoroutine(StartDrag());
    }

    private void LateUpdate()
    {
        if (!drag) return;

        if (Input.GetMouseButtonUp(0))
        {
            drag = false;
            panel.SetActive(false);
            trigger.enabled = true;
        }
    }

    private IEnumerator StartDrag()
    {
        // A release during this delay is not seen, because drag is still false; the panel stays up
        // until a later release.
        yield return new WaitForSeconds(0.5f);

        drag = true;

        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(panel.gameObject, pointer, ExecuteEvents.beginDragHandler);
    }
}
