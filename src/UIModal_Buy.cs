/*
 * Runs the purchase dialog for the market model's current item and subscription. Show fills in the
 * title and term and clones a hidden template checkbox for each of two named pay types. It checks
 * the one that matches the model's default and computes the cost. The checkbox and drop-list
 * handlers change the selection and recompute the cost. UpdateCost reads the default currency and
 * pay type coefficients from the model. BuyItem builds a request with one category, one item and
 * one subscription, rounds the cost to one decimal, hands it to PurchaseController and then hides
 * the dialog.
 */
using Caltevex;
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIModal_Buy : MonoBehaviour
{
    private UIWindow window;

    public UILabel title_txt;
    public UILabel time_txt;
    public UILabel cost_txt;

    public UILabel choose_pay_type_label;
    public UICheckbox payment_checkbox_sample;
    public Transform payment_container;

    public UIDropList payment_drop_list;
    public UIDropList currency_drop_list;

    string current_currency_code;
    /// <summary>
    /// Holds the mps_id of the selected pay type. It stays 0 until Show or a selection sets it.
    /// </summary>
    int current_pay_method_id = 0;

    float current_cost;

    float default_pay_label_y = 102;
    float default_pay_container_y = 20;

    void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        // When the hide animation ends, the whole dialog object is destroyed, so a hidden dialog
        // does not stay in the scene.
        window.callHideEnd = Remove;
    }

    public void Show(object[] args)
    {
        // Zeroes the position and size delta so the rect matches its anchors.
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        title_txt.text = "Покупка услуги \n \"" + MainModel.instance.market_model.current_market_item.mi_name + "\"";
        time_txt.text = "Срок подписки: " + MainModel.instance.market_model.current_market_item_subscription.mp_value + " " + MainModel.instance.market_model.current_market_item_subscription.mpt_name;

        int count = 0;
        foreach(MarketPayType payment_method in MainModel.instance.market_model.pay_types)
        {
            // Only these two pay type names get a checkbox, in the order of the model's pay_types
            // list.
            if (payment_method.mps_name == "Google" || payment_method.mps_name == "PayPal")
            {
                UICheckbox sample_instance = Lib.AddObject(payment_checkbox_sample, payment_container);
                sample_instance.intID = payment_method.mps_id;
                if (payment_method.mps_name == MainModel.instance.market_model.GetDefaultPayType().mps_name)
                {
                    current_pay_method_id = payment_method.mps_id;
                    sample_instance.check = true;
                } 
                sample_instance.m_Text = payment_method.mps_name;
                count++;
            }
        }

        // The template is hidden only after the loop, once all the clones exist.
        payment_checkbox_sample.gameObject.SetActive(false); 

        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");

        UpdateCost();
    }

    public void ChangePayType(string pay_type)
    {
        foreach (Transform child in payment_container)
        {
            if (child.GetComponent<UICheckbox>() != null)
            {
                child.GetComponent<UICheckbox>().check = false;
            }    
        }

        // A known name recomputes the cost from the model's default pay type. Otherwise the first
        // checkbox is checked again, its id is looked up in the model, and the cost is recomputed.
        if (MainModel.instance.market_model.GetPayTypeByName(pay_type) != null)
        {
            UpdateCost();
            current_pay_method_id = MainModel.instance.market_model.GetDefaultPayType().mps_id;    
        }
        else
        {
            payment_container.GetChild(0).GetComponent<UICheckbox>().check = true;
            MainModel.instance.market_model.GetPayTypeByID(payment_container.GetChild(0).GetComponent<UICheckbox>().intID);
            UpdateCost();
        }
    }

    public void ChangeCurrency(string curr_code)
    {
        current_currency_code = curr_code;
        UpdateCost();
    }

    public void CloseWindow()
    {
        EventDispatcher.SendEvent(EventName.WindowModalHide);
    }

    public void Hide(object[] args)
    {
        window.IsOpen(false, args);
    }

    void Remove()
    {
        Destroy(gameObject);
    }

    public void Close()
    {
        Hide(null);
    }
    
    public void PaymentSelect(UICheckbox box)
    {
        foreach (Transform child in payment_container)
        {
            if (child.GetComponent<UICheckbox>() != null)
            {
                // Checkboxes are matched by intID, which holds the pay type id set in Show.
                if (child.GetComponent<UICheckbox>().intID != box.intID)
                {
                    child.GetComponent<UICheckbox>().check = false;    
                }
                else
                {
                    child.GetComponent<UICheckbox>().check = true;
                    
                    current_pay_method_id = box.intID;
                    MainModel.instance.market_model.GetPayTypeByID(current_pay_method_id);
                    UpdateCost();
                }
            }    
        }
    } 

    public void BuyItem()
    {
        MarketBuyRequestObject request = new MarketBuyRequestObject();

        request.subscr = new MarketCategoryRequestObject();
        request.subscr.categories = new List<MarketCategory>();
        request.subscr.categories.Add(MainModel.instance.market_model.GetCategoryByID(MainModel.instance.market_model.current_market_item.mi_mc_id).GetSimpleClone());
        request.subscr.categories[0].shop_items = new List<MarketItem>();
        request.subscr.categories[0].shop_items.Add(MainModel.instance.market_model.current_market_item.GetSimpleClone());
        request.subscr.categories[0].shop_items[0].mi_subscriptions = new List<Subscription>();
        request.subscr.categories[0].shop_items[0].mi_subscriptions.Add(MainModel.instance.market_model.current_market_item_subscription.GetSimpleClone());

        request.currency = MainModel.instance.market_model.GetDefaultCurrency().mcr_shortname; 
        request.paysystem = MainModel.instance.market_model.GetDefaultPayType().mps_name;
        // For example, a cost of 12.34 is sent as 12.3, both as the double price and as the float
        // test price.
        double res_cost = Math.Round(current_cost, 1);
        request.price = res_cost;
        request.test_price = (float)res_cost;
        request.userName = Login.login;
        
        PurchaseController.InitPurchase(request);
        
        Hide(null);
        // Switches the bottom menu to the face view after the purchase starts.
        EventDispatcher.SendEvent(EventName.BottomMenu, "Face");
    }

    public void ShowTerms()
    {
        MainController.ShowTermsModal(current_cost.ToString(), MainModel.instance.market_model.current_market_item_subscription.ms_price.ToString());
    }

    void UpdateCost()
    {
        // The cost is subscription price × currency coefficient × pay type coefficient, so 100 × 2
        // × 1.5 gives 300. It is shown unrounded.
        current_cost = (MainModel.instance.market_model.current_market_item_subscription.ms_price * MainModel.instance.market_model.GetDefaultCurrency().mcr_coef *MainModel.instance.market_model.GetDefaultPayType().mps_coef);
        cost_txt.text = current_cost + " " + MainModel.instance.market_model.GetDefaultCurrency().mcr_shortname;
    }
}
