/*
 * Market window listing category buttons and the shop items of the selected category. Show asks
 * the market model to fetch licenses, zeroes the panel's position and size delta, opens the
 * window, picks the recommended category and draws buttons and items. Clicking a category button
 * dims the previous one, sets the model's current category by the button's text and rebuilds the
 * item nodes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Caltevex;

public class MarketItemsList : MonoBehaviour
{
    public GameObject category_group;
    public UIButton sample_category_button_instance;

    public MarketNode sample_market_node_instance;

    public ItemsListSeparator category_separator;
    public ItemsListSeparator items_separator;

    private CanvasGroup current_category;

    public RectTransform items_container;
    public RectTransform main_container;

    public MarketInfoPage info_page;

    private Vector2 CATEGORY_START_POS = new Vector2(0, 0);
    private float items_separator_default_y = 1000;
    private float items_container_default_y = 1000;

    RectTransform market_items_container_transform;

    private UIWindow window;

    /// <summary>
    /// Hooks Remove as the window's hide-end callback, so the object is destroyed once the hide
    /// finishes.
    /// </summary>
    void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        window.callHideEnd = Remove;
        market_items_container_transform = items_container.GetComponent<RectTransform>();
    }

    void Update()
    {
    }

    public void Show(object[] args)
    {
        MainModel.instance.market_model.GetMarketLicensesFromServer();

        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);

        // The recommended category is set before drawing, since DrawCurrentCategoryItems reads
        // current_market_category.
        MainModel.instance.market_model.current_market_category = MainModel.instance.market_model.recommend_category;

        DrawCategories();

        Synthesis.chatTimeOut = false;
    }



    //------- Categories
    void DrawCategories()
    {
        // Without market_data no buttons are made, but the current category's items are still
        // drawn.
        if (MainModel.instance.market_model.market_data != null)
        {
            // The sample is enabled only while cloning so the copies come out active, then hidden
            // again.
            sample_category_button_instance.gameObject.SetActive(true);
            int cnt_iter = 0;
            for (int i = 0; i < MainModel.instance.market_model.market_data.response.categories.Count; i++)
            {
                UIButton button_instance = Lib.AddObject<UIButton>(sample_category_button_instance, category_group.transform);
                category_group.GetComponent<CustomAutoReSizeLayout>().InitChild(button_instance.GetComponent<CustomLayoutSizeListener>());
                button_instance.text = MainModel.instance.market_model.market_data.response.categories[i].mc_name;

                Button button = button_instance.skin_button;
                // Existing listeners on the clone are dropped before adding the click handler;
                // each closure captures its own button_instance, so a click selects that button.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => SelectCategory(button_instance));

                // Only the first button starts at alpha 1 and becomes current_category; the others
                // are left as created.
                if (cnt_iter == 0)
                {
                    button_instance.GetComponent<CanvasGroup>().alpha = 1;
                    current_category = button_instance.GetComponent<CanvasGroup>();
                }

                cnt_iter += 1;
            }
            sample_category_button_instance.gameObject.SetActive(false);
        }

        DrawCurrentCategoryItems();
    }

    /// <summary>
    /// Needs current_category set, which DrawCategories does for the first button; the old button
    /// drops to alpha 0.6 and the model looks the category up by the button's text.
    /// </summary>
    void SelectCategory(UIButton button)
    {
        current_category.alpha = 0.6f;
        button.GetComponent<CanvasGroup>().alpha = 1;
        current_category = button.GetComponent<CanvasGroup>();

        MainModel.instance.market_model.SetUpCurrentCategoryByName(button.text);

        DrawCurrentCategoryItems();
    }

    /// <summary>
    /// Rebuilds the item list for the model's current category; the first node is selected right
    /// away and the list scrolls back to y 0.
    /// </summary>
    void DrawCurrentCategoryItems()
    {
        ClearMarketItems();

        if (MainModel.instance.market_model.current_market_category != null)
        {
            sample_market_node_instance.gameObject.SetActive(true);
            for (int i = 0; i < MainModel.instance.market_model.current_market_category.shop_items.Count; i++)
            {
                MarketNode node_instance = Lib.AddObject<MarketNode>(sample_market_node_instance, items_container.transform);
                // Zeroing the horizontal offsets pins each node's left and right edges to its
                // anchors while its vertical offsets stay.
                node_instance.GetComponent<RectTransform>().offsetMin = new Vector2(0, node_instance.GetComponent<RectTransform>().offsetMin.y);
                node_instance.GetComponent<RectTransform>().offsetMax = new Vector2(0, node_instance.GetComponent<RectTransform>().offsetMax.y);

                node_instance.Init(MainModel.instance.market_model.current_market_category.shop_items[i]);
                // Each node is registered with both the resize layout and the sort group of
                // items_container.
                items_container.GetComponent<CustomAutoReSizeLayout>().InitChild(node_instance.GetComponent<CustomLayoutSizeListener>());
                items_container.GetComponent<CustomSortGroup>().InitChild(node_instance.GetComponent<CustomLayoutSizeListener>());
                
                if (i == 0)
                {
                    node_instance.SelectMarketItem();
                }
            }
            sample_market_node_instance.gameObject.SetActive(false);
        }
        market_items_container_transform.anchoredPosition = new Vector2(market_items_container_transform.anchoredPosition.x, 0);
    }

    /// <summary>
    /// Destroy takes effect at frame end, so old nodes remain children while new ones are added in
    /// the same frame.
    /// </summary>
    void ClearMarketItems()
    {
        foreach (Transform child in items_container.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Closing also sends SpeechBreak and makes the bottom menu's market button visible.
    /// </summary>
    public void Hide(object[] args)
    {
        window.IsOpen(false, args);
        EventDispatcher.SendEvent(EventName.SpeechBreak);
        EventDispatcher.SendEvent(EventName.BottomMenuMarketButtonVisible, true);
    }

    void Remove()
    {
        Destroy(gameObject);
    }
}
