/*
 * Drives one accordion row of the market list: a collapsed summary with title, terms and cost, and
 * an expandable panel with description, subscription picker and buy or play buttons. Init stores
 * the item and builds the subscription group. DrawElements then sets the summary and ShowFullInfo
 * fills the panel. Both look up the purchase date from the market model, and a non-empty date
 * string marks the item as owned throughout. The accordion item calls ChangeItemState to resize
 * the row, swap the time text and pick which buttons show. Global events redraw the row on license
 * updates and recompute the selected flag when a node is picked.
 */
using System;
using System.Collections;
using Caltevex;
using UnityEngine;
using UnityEngine.UI;

public class MarketNode : MonoBehaviour
{
    enum MarketNodeState
    {
        OPEN,
        CLOSE
    }
	
    /// <summary>
    /// DrawElements stores one of these in current_alpha: the coming-soon value for inactive items
    /// and the default value for active ones.
    /// </summary>
    const float COMING_ALPHA = 0.6f;
    const float DEFAULT_ALPHA = 0.4f;

	float current_alpha = 0;

    public bool selected = false;
    bool overed = false;
    /// <summary>
    /// Height of the expanded row. It starts at 325, and AboutTextResize recomputes it as the panel
    /// container height plus 100.
    /// </summary>
    private float full_size_height = 325;

    /// <summary>
    /// Purchase date string from the model's license lookup. Empty means not bought, and its first
    /// space-separated token is parsed as a date.
    /// </summary>
    private string date_of_purchase = string.Empty;

    public CustomEventTrigger bg_button;

    public CanvasGroup bg_image;

    public UILabel title_txt,
        subtitle_txt,
        time_txt,
        cost_txt,
        cost_rzm_txt;

    public Image image_container;
    private CustomImage custom_image;
    public GameObject time_icon;

    public Button over_button;

    public GameObject coming_soon_object, buyed_icon;

    MarketItem market_data;
    public UILabel discount_txt;
    public GameObject discount_group;

    CustomAccordeonItem accordion_controller;
    private Coroutine current_routine;

    bool info_showed;
    /// <summary>
    /// time_info is the collapsed-row text (terms or purchase date). full_time_info is shown when
    /// the row is expanded and stays blank unless ShowFullInfo found a purchase date.
    /// </summary>
    string time_info, full_time_info;
    public bool _is_buyed = false;

    public MarketItemSubscribeGroup subscribe_group;

    public UILabel about_text;
    public GameObject full_container;
    public CustomAutoReSizeLayout full_info_resize_container;
    public CustomLayoutSizeListener about_text_resize_listener;

    public GameObject buy_button;
    public GameObject play_button;
    public GameObject description_button;
    
    void Awake()
    {
        buy_button.SetActive(false);
        EventDispatcher.Add(EventName.MarketNodeSelectionUpdate, SelectionUpdate);
        EventDispatcher.Add(EventName.UpdateMarketVisuals, UpdateLicenseVisual);

        // Mouse up maps to RollOver and mouse down to RollOut, so a pressed row gets the dimmer
        // alpha.
        bg_button.OnMouseUp = RollOver;
        bg_button.OnMouseDown = RollOut;
        
        accordion_controller = GetComponent<CustomAccordeonItem>();
        // Both callbacks go to ChangeItemState, which expands the row when current_state reads
        // CLOSE and collapses it otherwise.
        accordion_controller.CallbackInit(ChangeItemState, ChangeItemState);
        
        about_text_resize_listener.resize_callback += AboutTextResize;
    }

    void Start()
    {
    }

    void AboutTextResize()
    {
        // Adds the about text's height to the resize container, then derives the open row height
        // as container height plus 100. For example, a 400-high container gives a 500-high row.
        full_info_resize_container.additional_size = new Vector2(0, about_text_resize_listener.GetComponent<RectTransform>().rect.height);
        full_size_height = full_info_resize_container.GetComponent<RectTransform>().rect.height + 100;
    }
    
    void RollOver()
    {
        if (accordion_controller.current_state == CustomAccordeonItem.AccordeonItemState.CLOSE)
        {
            // Hover alpha is 0.2 when collapsed and 0.21 when open, just above the 0.2 that
            // ChangeItemState sets for an open row.
            bg_image.alpha = 0.2f;
        }
        else
        {
            bg_image.alpha = 0.21f;
        }
    }
    
    
    void RollOut()
    {
        if (accordion_controller.current_state == CustomAccordeonItem.AccordeonItemState.CLOSE)
        {
            bg_image.alpha = 0.12f;
        }
        else
        {
            bg_image.alpha = 0.2f;
        }
    }
    
    public void ChangeItemState()
    {
        if (accordion_controller.current_state == CustomAccordeonItem.AccordeonItemState.CLOSE)
        {
            // Opening a row makes its item the model's current item, which SendPlayVoice checks
            // later.
            MainModel.instance.market_model.SetUpCurrentItemByID(market_data.mi_id);
            if (current_routine != null)
            {
                // Stops the previous voice timer so that only the latest open can trigger speech.
                StopCoroutine(current_routine);
            }

            full_container.gameObject.SetActive(true);
            full_container.GetComponent<CanvasGroup>().alpha = 1;
            time_txt.text = full_time_info;


            bg_image.alpha = 0.2f;
            
            // Sets the model's current subscription and the group's cost label back to the item's
            // first subscription.
            subscribe_group.SetupDefaultSubscript();
            
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, full_size_height);
            current_routine = StartCoroutine(SendPlayVoice());
            // Owned items hide the purchase controls. The play button shows only for an active
            // item in the lecture category.
            if (!string.IsNullOrEmpty(date_of_purchase))
            {
                if (market_data.mi_mc_id == MainModel.instance.market_model.lecture_default_id && market_data.mi_active)
                {
                    play_button.SetActive(true);
                }
                buy_button.SetActive(false);
                subscribe_group.gameObject.SetActive(false);
            }
            else
            {
                subscribe_group.gameObject.SetActive(true);
                if (market_data.mi_active)
                {
                    buy_button.SetActive(true);    
                }
                
            }
            description_button.SetActive(false);
        }
        else
        {
            full_container.gameObject.SetActive(false);
            time_txt.text = time_info;
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 120);
            full_container.GetComponent<CanvasGroup>().alpha = 0;
            bg_image.alpha = 0.12f;
            play_button.SetActive(false);
            Debug.LogError("Close Acc " + string.IsNullOrEmpty(date_of_purchase));
            // The description button comes back for items that are unbought or inactive; owned
            // active items keep it hidden.
            if (string.IsNullOrEmpty(date_of_purchase) || !market_data.mi_active)
            {
                description_button.SetActive(true);
            }
        }

        // Owned or inactive items show no cost, whichever way the row toggled.
        if (!string.IsNullOrEmpty(date_of_purchase) || !market_data.mi_active)
        {
            cost_txt.text = string.Empty;
        }
    }

    void UpdateLicenseVisual()
    {
        if (market_data != null)
        {   
            DrawElements();
        }
    }

    void SelectionUpdate()
    {
        if (market_data == null || MainModel.instance.market_model.current_market_item == null)
        {
            selected = false;
            return;
        }

        if (market_data.mi_id != MainModel.instance.market_model.current_market_item.mi_id)
        {
            selected = false;
        }
        else
        {
            selected = true;   
        }
    }

    void ShowFullInfo(bool play_sound = true)
    {
        full_time_info = string.Empty;
        if (market_data != null)
        {
            // Refreshes the purchase date here as well, so the ownership state matches what the
            // model reports now.
            date_of_purchase = MainModel.instance.market_model.GetLicenseInfoByProductID(market_data.mi_id);
            
            if (string.IsNullOrEmpty(date_of_purchase))
            {
                if (market_data.mi_active)
                {
                    subscribe_group.gameObject.SetActive(true);
                    subscribe_group.Init(market_data);   
                    buy_button.SetActive(true);
                }
                else
                {
                    subscribe_group.gameObject.SetActive(false);
                    buy_button.SetActive(false);
                    
                    // Lowers the panel's minimum height to 18, since there is no picker or buy
                    // button to hold.
                    full_info_resize_container.target_min_size = new Vector2(full_info_resize_container.target_min_size.x, 18);
                    full_info_resize_container.Resize();
                }
                
                
            }
            else
            {
                subscribe_group.gameObject.SetActive(false);
                full_info_resize_container.Resize();
                
                
                // Only the text before the first space is parsed, using the current culture, and
                // it is shown as day.month.year.
                DateTime time_res = DateTime.Parse(date_of_purchase.Split(' ')[0]);
                full_time_info = "Дата покупки: " + time_res.ToString("dd.MM.yyyy");

                cost_txt.text = string.Empty;
                
                full_info_resize_container.target_min_size = new Vector2(full_info_resize_container.target_min_size.x, 18);
                full_info_resize_container.Resize();
            }


            about_text.text = market_data.mi_desc;
        }

        // Init activates the panel first. After one second this coroutine hides it again if the
        // row is still collapsed.
        StartCoroutine(HideFullContainer());
    }

    IEnumerator HideFullContainer()
    {
        yield return new WaitForSeconds(1);
        if (accordion_controller.current_state == CustomAccordeonItem.AccordeonItemState.CLOSE)
        {
            full_container.gameObject.SetActive(false);
        }
    }
    
    IEnumerator SendPlayVoice()
    {
        // Speaks the description only if this item is still the model's current item after seven
        // seconds.
        yield return new WaitForSeconds(7);

        if (market_data.mi_id == MainModel.instance.market_model.current_market_item.mi_id)
        {
            MainModel.instance.SendMessageToVoice(MainModel.instance.market_model.current_market_item.mi_desc, MainModel.instance.market_model.current_market_item.mi_id.ToString(), false);
        }
    }

    public void Init(MarketItem data)
    {
        full_container.gameObject.SetActive(true);
        description_button.SetActive(true);

        market_data = data;
        time_txt.text = string.Empty;
        title_txt.text = data.mi_name;
        subscribe_group.Init(market_data);
        DrawElements();
        ShowFullInfo();
    }

    public void StartPlayLecture()
    {
        MainController.dialog_controller.GotoFaceDialog();
        QueueServerRequestData queue_data = new QueueServerRequestData();
        queue_data.queueAgent = Agent.DIALOG;
        queue_data.queueMethod = Method.GET_LECTURE;
        // The request key is a JSON object with the item name under "name", passed through
        // Lib.EncodeJsonString.
        queue_data.queueKey = Lib.EncodeJsonString("{\"name\":\"" + market_data.mi_name + "\"}");
        queue_data.timeout = 0.1f;
        MainModel.instance.AddQueueRequest(queue_data);
    }

    void DrawElements()
    {
        time_txt.text = string.Empty;

        buyed_icon.SetActive(false);
        if (!market_data.mi_active)
        {
            // Inactive items show the coming-soon marker and no prices or time icon, and their
            // purchase state is not looked up.
            current_alpha = COMING_ALPHA;
            coming_soon_object.SetActive(true);
            cost_rzm_txt.text = string.Empty;
            cost_txt.text = string.Empty;
            time_icon.gameObject.SetActive(false);
        }
        else
        {
            description_button.SetActive(true);
            date_of_purchase = MainModel.instance.market_model.GetLicenseInfoByProductID(market_data.mi_id);
            current_alpha = DEFAULT_ALPHA;
            time_icon.gameObject.SetActive(true);
            if (market_data.mi_subscriptions == null || market_data.mi_subscriptions.Count == 0)
            {
                time_txt.text = string.Empty;
                time_icon.SetActive(false);
            }
            else
            {
                
                time_icon.SetActive(true);
                cost_rzm_txt.text = string.Empty;
                for (int i = 0; i < market_data.mi_subscriptions.Count; i++)
                {
                    // Joins the subscription terms with slashes and no trailing slash: two
                    // subscriptions give "<value> <name>/<value> <name>".
                    time_txt.text += market_data.mi_subscriptions[i].mp_value + " " + market_data.mi_subscriptions[i].mpt_name + (i == market_data.mi_subscriptions.Count-1 ? string.Empty : "/");  
                }
                
            }

            // Saved so that a collapse in ChangeItemState can put this terms text back.
            time_info = time_txt.text;
            
            if (string.IsNullOrEmpty(date_of_purchase))
            {
                subscribe_group.gameObject.SetActive(true);
                
                description_button.SetActive(true);
                buyed_icon.SetActive(false);
                play_button.SetActive(false);
            }
            else
            {
                description_button.SetActive(false);
                DateTime time_res = DateTime.Parse(date_of_purchase.Split(' ')[0]);
                time_txt.gameObject.SetActive(true);
                time_txt.text = "Дата покупки: " + time_res.ToString("dd.MM.yyyy"); 
                time_info = time_txt.text;
                
                
                cost_rzm_txt.text = string.Empty;
                cost_txt.text = string.Empty;
                
                discount_group.gameObject.SetActive(false);
                
                // Owned items in the lecture category get a play button instead of the bought
                // icon.
                if (market_data.mi_mc_id == MainModel.instance.market_model.lecture_default_id)
                {
                    play_button.SetActive(true);
                    buyed_icon.SetActive(false);
                }
                else
                {
                    buyed_icon.SetActive(true);    
                }
            }
        }
        
    }

    public void SelectMarketItem()
    {
        MainModel.instance.market_model.SetUpCurrentItemByID(market_data.mi_id);
        // Both events fire after the model's current item is set, so listeners read the new
        // selection.
        EventDispatcher.SendEvent(EventName.MarketNodeSelectionUpdate);
        EventDispatcher.SendEvent(EventName.MarketChangeInfo);
    }

    public void OnRollOut()
    {
        overed = false;
    }


    public void OnRollOver()
    {
        overed = true;
    }

    public void BuyItem()
    {
        // The buy modal opens only from an expanded row, where the picker has set the current
        // subscription.
        if (accordion_controller.current_state == CustomAccordeonItem.AccordeonItemState.OPEN)
        {
            EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_BUY);
        }
    }
}
