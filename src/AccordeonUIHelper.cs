/*
 * Tracks a single open item of a scrolling list and eases the list so a newly opened item sits
 * near its top. An item's ItemOpen registers itself with its controller, which closes the
 * previously registered item before recording the new one. If correction is enabled, a coroutine
 * waits briefly, computes a target y clamped to the scrollable range and raises a flag. Update
 * then lerps the list toward that target every frame until it is within 0.1 units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomAccordeonController : MonoBehaviour
{
    /// <summary>
    /// Null until the first registration, and never cleared here, not even by ItemClose.
    /// </summary>
    private CustomAccordeonItem current_opened_item;

    private RectTransform rect;

    private float current_open_item_y = 0;

    /// <summary>
    /// Set by the coroutine and cleared by Update once the list is within 0.1 units of
    /// current_open_item_y.
    /// </summary>
    private bool move_to_current_open_item = false;


    public bool correct_list_pos_to_open_item = true;


    void Start()
    {
        // Both Update and the coroutine read rect, so Start must have run before any item is
        // opened.
        rect = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (move_to_current_open_item)
        {
            // A lerp factor of 15 * deltaTime closes that share of the remaining gap each frame.
            // At 60 fps that is 0.25, so a 100-unit gap shrinks to 75 after one frame. x is pinned
            // to 0.
            rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, new Vector2(0, current_open_item_y), 15 * Time.deltaTime);

            if (rect.anchoredPosition.y - current_open_item_y > -0.1f &&
                    rect.anchoredPosition.y - current_open_item_y < 0.1f)
            {
                move_to_current_open_item = false;
            }
        }
    }


    public void RegisterOpenItem(CustomAccordeonItem item)
    {
        if (current_opened_item != null)
        {
            // If the same item is opened again, its close callback runs before its open callback.
            current_opened_item.ItemClose();
        }

        current_opened_item = item;


        if (correct_list_pos_to_open_item)
        {
            RectTransform item_rect = item.GetComponent<RectTransform>();

            StartCoroutine(CorrectListPosition(item_rect));
        }
    }


    System.Collections.IEnumerator CorrectListPosition(RectTransform item_rect)
    {
        // Sizes and positions are read after this 0.1 s pause, not when the item opened. The item
        // may be destroyed during the pause, which Unity's null check below catches.
        yield return new WaitForSeconds(0.1f);
    
        if (item_rect != null)
        {
            // The list only moves when it is taller than its parent, so there is something to
            // scroll.
            if (rect.rect.height > transform.parent.GetComponent<RectTransform>().rect.height)
            {
                // The item lands 120 units below the top, so an item at y -500 gives 380. The
                // result is clamped to the range 0 to (list height - parent height), for example
                // 1000 - 600 = 400.
                current_open_item_y = Mathf.Abs(item_rect.anchoredPosition.y) - 120;

                if (current_open_item_y < 0)
                    current_open_item_y = 0;

                if (current_open_item_y > rect.rect.height - transform.parent.GetComponent<RectTransform>().rect.height)
                {
                    current_open_item_y = rect.rect.height - transform.parent.GetComponent<RectTransform>().rect.height;
                }

                move_to_current_open_item = true;
            }
        }
    }
}

public class CustomAccordeonItem : MonoBehaviour
{
    public enum AccordeonItemState
    {
        OPEN = 0,
        CLOSE
    }

    public AccordeonItemState current_state = AccordeonItemState.CLOSE;


    /// <summary>
    /// Must be assigned before ItemOpen, which calls it without a null check.
    /// </summary>
    public CustomAccordeonController controller;


    private Action open_callback;
    private Action close_callback;


    /// <summary>
    /// Either callback may be null. Calling this again replaces both.
    /// </summary>
    public void CallbackInit(Action open_callback, Action close_callback)
    {
        this.open_callback = open_callback;
        this.close_callback = close_callback;
    }


    void Start()
    {
      
    }


    void Update()
    {
       
    }

    /// <summary>
    /// Registering first means the previous item's close callback runs before this item's open
    /// callback.
    /// </summary>
    public void ItemOpen()
    {
        controller.RegisterOpenItem(this);

        if (open_callback != null)
        {
            open_callback();
        }

        current_state = AccordeonItemState.OPEN;
    } 

    /// <summary>
    /// Only runs the callback and sets the state. The controller still holds this item, so it is
    /// closed again when another item opens.
    /// </summary>
    public void ItemClose()
    {
        if (close_callback != null)
        {
            close_callback();
        }

        current_state = AccordeonItemState.CLOSE;
    } 
}
