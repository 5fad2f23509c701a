/*
 * Builds the subscription picker for one market item and keeps the shown cost and the market
 * model's current subscription in step with the choice. Init clears the old checkboxes and then
 * takes one of three paths. With no subscriptions it shows a one-time label, and with one it shows
 * that subscription's term and cost. With several it sorts them by id and clones a hidden template
 * checkbox for each, checking the first by default. Each clone's intID is its index in the sorted
 * list, and CheckboxClick uses it to look the subscription back up, so the list must keep that
 * order between Init and a click. SetCurrentSubscriptionCost is the shared step that sets the
 * model's current subscription and writes the cost label.
 */
using Caltevex;
using UnityEngine;

public class MarketItemSubscribeGroup : MonoBehaviour
{
    public UILabel main_label;
    public UICheckbox sample_check_box_instance;
    public UILabel cost_label;
    public Transform checkbox_container;
    UICheckbox selected_chbox;
    private MarketItem _market_item = null;

    public void Init(MarketItem item_data)
    {
        ClearContainer();
        _market_item = item_data;
        sample_check_box_instance.gameObject.SetActive(false);
        // A null list and an empty list are treated alike, and in that case the cost label keeps
        // whatever text it already had.
        if (item_data.mi_subscriptions == null || item_data.mi_subscriptions.Count == 0)
        {
            main_label.text = "Разовый";    
        }
        else if (item_data.mi_subscriptions.Count == 1)
        {
            main_label.text = "Cрок подписки:" + item_data.mi_subscriptions[0].mp_value + " " + item_data.mi_subscriptions[0].mpt_name;
            SetCurrentSubscriptionCost(item_data.mi_subscriptions[0]);
        }
        else
        {
            main_label.text = "Выберите подписку:";
            sample_check_box_instance.gameObject.SetActive(true);
            // Sorting happens in place on the item's own list, so anything else holding this
            // MarketItem also sees the ascending-id order.
            item_data.mi_subscriptions.Sort((x, y) => { 
                if (x.ms_id < y.ms_id) return -1;
                if (x.ms_id > y.ms_id) return 1;
                return 0;
            });

            int count = 0;
            foreach(Subscription item in item_data.mi_subscriptions)
            {
                UICheckbox sample_instance = Lib.AddObject(sample_check_box_instance, checkbox_container);
                sample_instance.check = false;
                if (count == 0)
                {
                    selected_chbox = sample_instance;
                    sample_instance.check = true;
                    SetCurrentSubscriptionCost(item_data.mi_subscriptions[count]);
                }
                sample_instance.intID = count;
                // This text is not formatted, so it can show more decimals than the cost label,
                // which uses the "0.0" format.
                sample_instance.m_Text = item.mp_value + " " + item.mpt_name + " - " + item.ms_price* MainModel.instance.market_model.GetDefaultCurrency().mcr_coef * MainModel.instance.market_model.GetDefaultPayType().mps_coef + " " +MainModel.instance.market_model.GetDefaultCurrency().mcr_shortname;

                if (count == item_data.mi_subscriptions.Count - 1 && GetComponent<CustomAutoReSizeLayout>() != null)
                {
                    GetComponent<CustomAutoReSizeLayout>().Resize();
                }

                count ++;
            }
            sample_check_box_instance.gameObject.SetActive(false);
            
        }
    }

    public void SetupDefaultSubscript()
    {
        if (_market_item == null || _market_item.mi_subscriptions == null || _market_item.mi_subscriptions.Count == 0)
        {
            return;
        }
        // Only the first subscription in list order is applied, because the loop returns on its
        // first pass.
        foreach (Subscription item in _market_item.mi_subscriptions)
        {
            SetCurrentSubscriptionCost(item);
            return;
        }
    }

    void SetCurrentSubscriptionCost(Subscription subscription)
    {
        MainModel.instance.market_model.SetUpCurrentSubscriptionByID(subscription.ms_id);
        cost_label.text = ((subscription.ms_price * MainModel.instance.market_model.GetDefaultCurrency().mcr_coef) * MainModel.instance.market_model.GetDefaultPayType().mps_coef).ToString("0.0") +  " " + MainModel.instance.market_model.GetDefaultCurrency().mcr_shortname;
    }

    void ClearContainer()
    {
        foreach(Transform child in checkbox_container)
        {
            Destroy(child.gameObject);
        }
    }

    public void CheckboxClick(UICheckbox box)
    {
        box.check = true;
        // The clicked box's intID is its index in the sorted subscription list, as set in Init.
        SetCurrentSubscriptionCost(_market_item.mi_subscriptions[box.intID]);
        MainModel.instance.market_model.SetUpCurrentSubscriptionByID(_market_item.mi_subscriptions[box.intID].ms_id);
        foreach (Transform child in checkbox_container)
        {
            if (child.gameObject.GetComponent<UICheckbox>() != null && child.gameObject.GetComponent<UICheckbox>() != box)
            {
                child.gameObject.GetComponent<UICheckbox>().check = false; 
            }
        }
    }
}
