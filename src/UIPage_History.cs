/*
 * Displays the chat history. Show opens the window and fills rootItems with pooled system chat
 * items, one for each entry of MainModel.instance.current_question. LateUpdate restacks the items
 * and resizes the container every frame, except frames with a mouse press or wheel input, and
 * clamps and auto-scrolls the content. Purge gives the items back to the pool. When the window
 * finishes hiding it calls Remove, which destroys this object.
 */
using DC2;
using Caltevex;
using Caltevex.XMLElementParser;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Функционал окна чата
/// </summary>
public class UIPage_History : MonoBehaviour
{
    public Transform rootItems;
    public Scrollbar scrollbar;

    public int listHeight;

    public bool scrollDown;
    public float topPos;

    RectTransform rt;

    UIDialogListItem lastItem;
    UIDialogListItem lastPlayerItem;

    /// <summary>
    /// Static, so the value is shared by every instance of this page.
    /// </summary>
    static bool close;
    Caltevex.UIWindow window;

    bool isMousePressed;
    bool isChildCountChanged;
    bool isHistoryCome;

    bool isNewMessage;
    bool isChatReady;

    float current_container_position;
    float current_container_height;
    float check_last_element_height;

    private DC_ChatHistory current_process_history;

    List<Transform> childs;

    private void Awake()
    {
        rt = rootItems.GetComponent<RectTransform>();
        EventDispatcher.Add(EventName.ChatSelectWordInUserMessage, SelectLastUserMessage);
        EventDispatcher.Add(EventName.ScreenResized, ScreenResized);
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        // The window calls Remove once its hide has finished, so Hide destroys the page only after
        // that.
        window.callHideEnd = Remove;
    }

    public void Show(object[] args)
    {
        close = false;
        this.window.IsOpen(true, args);
        CreateForm();
    }

    public void Hide(object[] args)
    {
        close = true;
        this.window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(this.gameObject);
    }

    public void CreateForm()
    {
        UIDialogListItem item;
        GameObject obj = null;
        this.childs = new List<Transform>();
        foreach (DC_UserDataQuestions data in MainModel.instance.current_question)
        {
            // Reuses a pooled SYSTEM_CHAT element; Purge returns it under the item's element_id.
            obj = DynamicElementPool.instance.getFreeBufferElement(UIElementID.SYSTEM_CHAT.ToString());
            obj.transform.SetParent(rootItems);
            item = obj.GetComponent<UIDialogListItem>();
            RectTransform rt = item.GetComponent<RectTransform>();
            // Sets the item's left and right edges on its anchors and keeps its vertical offsets.
            rt.offsetMin = new Vector2(0, rt.offsetMin.y);
            rt.offsetMax = new Vector2(0, rt.offsetMax.y);
            lastItem = item;
            this.childs.Add(item.transform);
            item.SetSystemDialog(data);
        }

        // Makes the next layout pass reset the scrollbar value and start laying out items.
        isNewMessage = true;
        isChildCountChanged = true;
        // isChatReady turns true 0.1 seconds later; until then the layout may jump to the 21st
        // item.
        StartCoroutine(SetReadyChat());
    }

    private void SelectLastUserMessage()
    {
        if (lastPlayerItem != null)
        {
            lastPlayerItem.ShowOmonimWordInText();
        }
    }

    public void Purge()
    {
        if (childs != null)
        {
            foreach (Transform t in childs)
            {
                if (t.GetComponent<UIDialogListItem>() != null)
                {
                    t.GetComponent<UIDialogListItem>().Purge();
                }

                // Returns every tracked item to the pool, including inactive ones, keyed by its
                // element id.
                DynamicElementPool.instance.setFreeBufferElement(t.GetComponent<UIDialogListItem>().element_id.ToString(),
                    t.gameObject);
            }
        }
    }

    private IEnumerator SetReadyChat()
    {
        yield return new WaitForSeconds(0.1f);
        isChatReady = true;
    }

    private void ScreenResized()
    {
        // Stays true until the user next presses or scrolls, so every frame until then snaps to
        // topPos.
        scrollDown = true;
    }

    void LateUpdate()
    {
        // Reset each frame, because the height is rebuilt from scratch whenever layout runs.
        listHeight = 0;


        if (isHistoryCome)
        {
            if (isChatReady)
            {
                isChatReady = false;
            }
            isHistoryCome = false;
        }

        if (isChildCountChanged)
        {
            float listContainerHeight = rt.GetComponent<RectTransform>().rect.height;
            foreach (Transform t in this.childs)
            {
                if (!t.gameObject.activeSelf)
                {
                    continue;
                }
                RectTransform rtt = t.GetComponent<RectTransform>();

                // Items are stacked downward from the top and inactive ones are skipped. Items
                // taller than 64 take their height plus a 6 gap; the others take a fixed 70. E.g.
                // heights 100, 40 and 80 give y 0, -106 and -176 and a listHeight of 262.
                rtt.anchoredPosition3D = new Vector3(0f, -listHeight);
                if (rtt.sizeDelta.y > 64)
                {
                    listHeight += (int)rtt.sizeDelta.y + 6;
                }
                else
                {
                    listHeight += 70;
                }
            }

            // Adds 30 of padding below the last item.
            rt.sizeDelta = new Vector2(0f, listHeight + 30);

            // topPos is how far the content overflows the viewport; the position is clamped so it
            // never scrolls past that.
            topPos = rt.sizeDelta.y - listContainerHeight;
            if (rt.sizeDelta.y > listContainerHeight)
            {
                if (rt.anchoredPosition.y > topPos)
                {
                    rt.anchoredPosition = new Vector2(0, topPos);
                }
            }

            // Scrollbar.size is the handle's share of the track, so the bar is shown only when the
            // content clearly exceeds the view.
            this.scrollbar.gameObject.SetActive(this.scrollbar.size < 0.9f);

            if (isNewMessage)
            {
                scrollbar.value = 0f;
                isNewMessage = false;
            }

            if (!isChatReady)
            {
                if (this.childs.Count > 20)
                {
                    // Scrolls to the 21st item. E.g. topPos 2000 and item y -1500 give (2000 -
                    // 1500 + 10) / 2000 = 0.255.
                    this.scrollbar.value = (topPos + childs[20].GetComponent<RectTransform>().anchoredPosition.y + 10) / topPos;
                }
            }
        }

        // A press or wheel movement stops the layout and auto-scroll for that frame. Once input
        // stops, layout resumes on the next frame as long as there are items.
        if (Input.GetMouseButton(0) || Input.mouseScrollDelta != Vector2.zero)
        {
            scrollDown = false;
            isChildCountChanged = false;
        }
        else if (this.childs != null && this.childs.Count > 0)
        {
            isChildCountChanged = true;
        }

        if (Input.GetMouseButton(0))
        {
            isMousePressed = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isMousePressed = false;
        }

        if (scrollDown)
        {
            float y = rt.anchoredPosition.y;

            // manual position change
            y = Mathf.Lerp(rt.anchoredPosition.y, topPos, Time.deltaTime * 1f);
            // Snaps straight to topPos, the position where the content is fully scrolled.
            y = topPos;
            rt.anchoredPosition = new Vector2(0, y);
        }
    }

}
