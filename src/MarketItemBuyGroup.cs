/*
 * Shows one subscription's price in the default currency and can realign two price labels against
 * a fixed right edge. Init marks the subscription as current in the market model and writes the
 * price times the currency coefficient with the currency short name. UpdatePosition waits 0.1 s so
 * the label rects have their sizes, then positions the labels.
 */
using System.Collections;
using Caltevex;
using UnityEngine;

public class MarketItemBuyGroup : MonoBehaviour
{
    const float LEFT_POS = 373;

    public UILabel cost_label;
    public UILabel rzm_cost_label;
    public UIButton buy_button;

    public RectTransform cost_label_pos;
    public RectTransform rzm_label_pos;

    public void Init(Subscription data)
    {
        MainModel.instance.market_model.SetUpCurrentSubscriptionByID(data.ms_id);
        cost_label.text = data.ms_price * MainModel.instance.market_model.GetDefaultCurrency().mcr_coef + " " + MainModel.instance.market_model.GetDefaultCurrency().mcr_shortname;
        rzm_cost_label.text = string.Empty;
    }

    IEnumerator UpdatePosition()
    {
        yield return new WaitForSeconds(0.1f);
        RectTransform rzm_original_pos = rzm_cost_label.GetComponent<RectTransform>();
        RectTransform currency_original_pos = cost_label.GetComponent<RectTransform>();

        // For example, a width of 100 puts this label at x 273, and the cost label then sits a
        // further (its own width + 9) to the left.
        rzm_original_pos.anchoredPosition = new Vector2(LEFT_POS - rzm_label_pos.rect.width, rzm_original_pos.anchoredPosition.y);
        currency_original_pos.anchoredPosition = new Vector2(rzm_original_pos.anchoredPosition.x - cost_label_pos.rect.width - 9, currency_original_pos.anchoredPosition.y);
    }
}
