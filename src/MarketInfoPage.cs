/*
 * Market detail panel that subscribes to info-change and license-update events, places its buy,
 * subscribe, coming_soon and byed groups below the product image, and keeps the about group clear
 * of the subscribe group. Buying raises the buy modal through the event dispatcher, and a delayed
 * routine sends the current item's description to voice output.
 */
using UnityEngine;
using UnityEngine.UI;

using Caltevex;

public class MarketInfoPage : MonoBehaviour
{
    private UIWindow window;

    public UILabel title_txt;
    public UILabel subtitle_txt;

    public MarketItemSubscribeGroup subscribe_group;
    public MarketItemBuyGroup buy_group;
    public MarketItemAboutGroup about_group;

    public GameObject coming_soon_group;
    public GameObject byed_group;

    public GameObject buyed_icon;
    public UILabel buying_date_label;
    public UILabel time_remaning_label;

    public UILabel payment_label;

    public UILabel about_txt;

    public Image image_container;

    void Awake()
    {
        EventDispatcher.Add(EventName.MarketChangeInfo, ShowInfo);
        EventDispatcher.Add(EventName.UpdateMarketVisuals, UpdateLicenseVisual);
    }

    /// <summary>
    /// License updates rerun ShowInfo with play_sound set to false.
    /// </summary>
    void UpdateLicenseVisual()
    {
        ShowInfo(false);
    }

    Coroutine current_routine;
    int current_item_id;
    /// <summary>
    /// Waits two seconds, then voices the current item's description only if current_item_id still
    /// equals the model's current item, so an item switched during the wait is not read out.
    /// </summary>
    System.Collections.IEnumerator SendPlayVoice()
    {
        yield return new WaitForSeconds(2.0f);
        if (current_item_id == MainModel.instance.market_model.current_market_item.mi_id)
            MainModel.instance.SendMessageToVoice(MainModel.instance.market_model.current_market_item.mi_desc, MainModel.instance.market_model.current_market_item.mi_id.ToString(), false);
    }

    public void Show(object[] args)
    {
        Synthesis.chatTimeOut = false;
    }

    void ShowInfo(bool play_sound = true)
    {
    }

    /// <summary>
    /// After a 0.02 second wait, moves about_group to x 25 and 15 units below subscribe_group's
    /// bottom unless it is already lower; with subscribe at y -300 and 200 tall, an about group at
    /// -450 moves to -515. The group is shown either way.
    /// </summary>
    System.Collections.IEnumerator SortPosition()
    {
        yield return new WaitForSeconds(0.02f);
        if (about_group.GetComponent<RectTransform>().anchoredPosition.y >= subscribe_group.GetComponent<RectTransform>().anchoredPosition.y - subscribe_group.GetComponent<RectTransform>().rect.height)
        {
            about_group.GetComponent<RectTransform>().anchoredPosition = new Vector2(25, subscribe_group.GetComponent<RectTransform>().anchoredPosition.y - subscribe_group.GetComponent<RectTransform>().rect.height - 15);
        }
        about_group.gameObject.SetActive(true);
    }


/// <summary>
/// Puts the four groups 15 units below the image's bottom edge, keeping their x; an image at y -20
/// that is 300 tall places them at -335.
/// </summary>
void CorrectElementPositionByImage()
    {
        buy_group.GetComponent<RectTransform>().anchoredPosition = new Vector2(buy_group.GetComponent<RectTransform>().anchoredPosition.x,  image_container.GetComponent<RectTransform>().anchoredPosition.y  - image_container.GetComponent<RectTransform>().rect.height - 15);
        subscribe_group.GetComponent<RectTransform>().anchoredPosition = new Vector2(subscribe_group.GetComponent<RectTransform>().anchoredPosition.x, image_container.GetComponent<RectTransform>().anchoredPosition.y - image_container.GetComponent<RectTransform>().rect.height - 15);
        coming_soon_group.GetComponent<RectTransform>().anchoredPosition = new Vector2(coming_soon_group.GetComponent<RectTransform>().anchoredPosition.x, image_container.GetComponent<RectTransform>().anchoredPosition.y - image_container.GetComponent<RectTransform>().rect.height - 15);
        byed_group.GetComponent<RectTransform>().anchoredPosition = new Vector2(byed_group.GetComponent<RectTransform>().anchoredPosition.x, image_container.GetComponent<RectTransform>().anchoredPosition.y - image_container.GetComponent<RectTransform>().rect.height - 15);
    }

    public void Hide(object[] args)
    {
        window.IsOpen(false, args);
    }

    void Remove()
    {
        Destroy(gameObject);
    }

    public void BuyItem()
    {
        EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_BUY);
    }
}
