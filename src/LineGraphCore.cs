/*
 * Draws a multi-series line graph in Unity UI from lists of statistic points, one list per series
 * and one item per day. SetupData stores the series, builds invisible hover columns and rotated
 * day titles along the x axis, and has to run before any selection event, since drawing reuses its
 * x_step and series. Select and deselect events add or remove series by label in
 * selected_line_statistic_data, then trigger a redraw that scales every series to the highest
 * selected percent, with unselected series drawn almost transparent. Hovering a column through
 * DelimOver stacks value labels for that day, and DelimOut removes them.
 */
using Caltevex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LineGraphCore : MonoBehaviour
{
    public Text y_value_label;
    public RectTransform graph_point;
    public RectTransform graph_line;
    public RectTransform over_line;
    public RectTransform pos_label;
    public RectTransform shadow;
    public RectTransform point_line_container;
    public RectTransform day_title;
    public RectTransform graph_container;
    public RectTransform lineY;
    public RectTransform lineX;
    public GameObject all_dynamic_elements_container;
    /// <summary>
    /// Series chosen for display, keyed by the root_link_label of their first item; only these set
    /// the y scale and stay opaque.
    /// </summary>
    Dictionary<string, List<DC_RootLineStatisticShortInfo>> selected_line_statistic_data = new Dictionary<string, List<DC_RootLineStatisticShortInfo>>();
    Dictionary<string, List<DC_RootLineStatisticShortInfo>> statistic_data;
    /// <summary>
    /// Every series as given to SetupData; each inner list holds one item per day, and the first
    /// list's length sets the column count.
    /// </summary>
    List<List<DC_RootLineStatisticShortInfo>> total_line_statistic_data;
    List<float[]> many;
    private bool is_on_resize = true;
    private float max_width = 400;
    private float max_height = 423;
    /// <summary>
    /// Top of the y scale, taken from the largest selected percent; GetMaxPoint raises a 0 to 1.
    /// </summary>
    private float max_point = 25;
    List<RectTransform> labels;
    List<RectTransform> line_labels;
    List<LineGraphContainer> graph_containers;
    /// <summary>
    /// Day index to the point nodes of every selected series on that day; filled only while two or
    /// more series are selected, and read by DelimOver.
    /// </summary>
    Dictionary<int, List<RectTransform>> day;
    /// <summary>
    /// True from the start of a delayed DrawGraphics until a draw finishes, so rapid selection
    /// events start only one pending redraw.
    /// </summary>
    bool is_graphic_drawing;
    /// <summary>
    /// True until the first draw finishes; while set, selection changes redraw after a 0.4 second
    /// delay instead of at once.
    /// </summary>
    bool from_starting;
    float max_childs;
    /// <summary>
    /// Distance between day columns, lineX width over the gaps between days: 400 wide with 5 days
    /// gives 100.
    /// </summary>
    float x_step;
    /// <summary>
    /// Registers the selection handlers, then hides the graph until other code activates it.
    /// </summary>
    void Start()
    {
        from_starting = true;
        EventDispatcher.Add(EventName.SelectLineGraphNode, SelectGraphNode);
        EventDispatcher.Add(EventName.DeselectLineGraphNode, DeselectGraphNode);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Needs at least one series, since the column count comes from the first list. With 5 days and
    /// lineX 400 wide, x_step is 100 and hover columns sit at x 35, 135, 235, 335 and 435, each 10
    /// wide and as tall as lineY. PlaceDayTitle runs after x_step is set because it spaces titles
    /// by it.
    /// </summary>
    public void SetupData(List<List<DC_RootLineStatisticShortInfo>> line_statistic_data)
    {
        RomanStaticInfo.Log(" Setup Line Graphics Data ");
        total_line_statistic_data = line_statistic_data;
        CleanAllContainer();
        GetMaxPoint();
        max_width = lineX.rect.size.x;
        max_height = lineY.rect.size.y;
        float xx = 40;
        max_childs = total_line_statistic_data[0].Count;
        x_step = max_width / (max_childs - 1);
        max_point = 0;
        for (int i = 0; i < max_childs; i++)
        {
            // Each column carries its day index so DelimOver can find that day's points in the day
            // dictionary.
            RectTransform point = Lib.AddObject<RectTransform>(over_line, all_dynamic_elements_container.transform);
            point.anchoredPosition = new Vector3(xx - 5, -50);
            point.sizeDelta = new Vector2(10, max_height);
            point.GetComponent<OverLineIteration>().category = i;
            xx += x_step;
        }
        StartCoroutine(HideLoadingScreen());
        PlaceDayTitle();
        is_on_resize = false;
    }
    /// <summary>
    /// Keeps the series at even positions: from five lists, those at 0, 2 and 4 are returned, in
    /// order.
    /// </summary>
    List<List<DC_RootLineStatisticShortInfo>> OptimizeLineStatData(List<List<DC_RootLineStatisticShortInfo>> income)
    {
        List<List<DC_RootLineStatisticShortInfo>> result = new List<List<DC_RootLineStatisticShortInfo>>();
        int i = 0;
        foreach (var lst in income)
        {
            if (i % 2 == 0)
            {
                result.Add(lst);
            }
            i++;
        }
        return result;
    }
    /// <summary>
    /// Sends LoadingHide one second after setup, while titles and columns are built at once.
    /// </summary>
    IEnumerator HideLoadingScreen()
    {
        yield return new WaitForSeconds(1f);
        EventDispatcher.SendEvent(EventName.LoadingHide);
    }
    void OnRectTransformDimensionsChange()
    {
    }
    /// <summary>
    /// Rebuilds the hover columns for the current lineX and lineY sizes after a half-second pause,
    /// then redraws; here columns are 40 wide and centred on x 50 plus each step.
    /// </summary>
    IEnumerator ResizeContent()
    {
        CleanAllContainer();
        yield return new WaitForSeconds(0.5f);
        if (total_line_statistic_data != null)
        {
            max_width = lineX.rect.size.x;
            max_height = lineY.rect.size.y;
            float xx = 50;
            max_childs = total_line_statistic_data[0].Count;
            x_step = max_width / (max_childs - 1);
            max_point = 0;
            for (int i = 0; i < max_childs; i++)
            {
                RectTransform point = Lib.AddObject<RectTransform>(over_line, all_dynamic_elements_container.transform);
                point.anchoredPosition = new Vector3(xx - 20, -50);
                point.sizeDelta = new Vector2(40, max_height);
                point.GetComponent<OverLineIteration>().category = i;
                xx += x_step;
            }
            StartCoroutine(DrawGraphics());
            EventDispatcher.SendEvent(EventName.LoadingHide);
            StartCoroutine(OnRes());
        }
    }
    /// <summary>
    /// Clears is_on_resize one second after a resize rebuild.
    /// </summary>
    IEnumerator OnRes()
    {
        yield return new WaitForSeconds(1f); is_on_resize = false;
    }
    /// <summary>
    /// Marks a draw as pending and waits 0.4 seconds so several selection events can land before a
    /// single draw.
    /// </summary>
    IEnumerator DrawGraphics()
    {
        is_graphic_drawing = true;
        yield return new WaitForSeconds(0.4f);
        DrawGraphicsWithoutWait();
    }
    void DrawGraphicsWithoutWait()
    {
        GetMaxPoint();
        DrawPrioritySelectedLines();
    }
    /// <summary>
    /// Scans only the selected series, so unselected ones can exceed the scale; with selected
    /// percents 3, 12 and 7 the top is 12.
    /// </summary>
    void GetMaxPoint()
    {
        max_point = 0;
        foreach (var pair in selected_line_statistic_data)
        {
            foreach (var st_data in pair.Value)
            {
                if (max_point < st_data.short_info.percent)
                {
                    max_point = st_data.short_info.percent;
                }
            }
        }
        // A top of 0 would divide by zero in the y formula, so it falls back to 1.
        if (max_point == 0)
        {
            max_point = 1;
        }
        y_value_label.text = max_point.ToString();
    }
    /// <summary>
    /// Rebuilds every series from scratch, each in its own container under graph_container, then
    /// reveals the overlay of columns and titles by setting its alpha to 1.
    /// </summary>
    void DrawPrioritySelectedLines()
    {
        day = new Dictionary<int, List<RectTransform>>();
        ClearGraphContainer();
        graph_containers = new List<LineGraphContainer>();
        foreach (var lst in total_line_statistic_data)
        {
            float xx = 40;
            int d = 0;//day number
                      //Create Separate Container for UI points and Line
            RectTransform container = Lib.AddObject<RectTransform>(point_line_container, graph_container.transform);
            container.offsetMax = new Vector2(0, 0);
            container.offsetMin = new Vector2(0, 0);
            graph_containers.Add(container.GetComponent<LineGraphContainer>());
            float angle = 0;
            for (int j = 0; j < lst.Count; j++)
            {
                RectTransform node = Lib.AddObject<RectTransform>(graph_point, container);
                // Example: percent 5 with max_point 20 and max_height 400 gives y = 0.25 * 400 +
                // 50 = 150.
                float yy = (lst[j].short_info.percent / max_point) * max_height + 50; // + box container length + 50
                node.anchoredPosition = new Vector3(xx, yy);
                node.GetComponent<DotValue>().short_info = lst[j].short_info;
                container.GetComponent<LineGraphContainer>().element_id = lst[j].short_info.root_link_label;
                if (!selected_line_statistic_data.ContainsKey(lst[j].short_info.root_link_label))
                {
                    // Unselected series stay in the layout at alpha 0.01, almost invisible.
                    container.GetComponent<CanvasGroup>().alpha = 0.01f;
                }
                else if (selected_line_statistic_data.Count == 1)
                {
                    // With exactly one series selected, every point shows its own value label
                    // instead of using hover labels.
                    node.transform.GetChild(0).gameObject.SetActive(true);
                    // Values of 1 or more show one decimal (12.34 gives 12.3), values between 0
                    // and 1 show three (0.4567 gives 0.457), anything else shows no decimals.
                    if (lst[j].short_info.percent >= 1)
                    {
                        node.transform.GetChild(0).GetComponent<UILabel>().text = lst[j].short_info.percent.ToString("0.0");
                    }
                    else if (lst[j].short_info.percent > 0)
                    {
                        node.transform.GetChild(0).GetComponent<UILabel>().text = lst[j].short_info.percent.ToString("0.000");
                    }
                    else
                    {
                        node.transform.GetChild(0).GetComponent<UILabel>().text = lst[j].short_info.percent.ToString("0");
                    }
                }
                else
                {
                    // With several series selected, points are grouped by day for DelimOver
                    // instead.
                    if (!day.ContainsKey(d))
                    {
                        day.Add(d, new List<RectTransform>());
                    }
                    day[d].Add(node);
                }
                // Every point but the last gets a segment to the next point.
                if (j < lst.Count - 1)
                {
                    float yy2 = (lst[j + 1].short_info.percent / max_point) * max_height + 50; // + box container length + 50
                    RectTransform line = Lib.AddObject<RectTransform>(graph_line, container);
                    line.anchoredPosition = new Vector3(xx, yy);
                    // Example: from (40, 150) to (140, 250) with x_step 100 gives a 45 degree
                    // rotation and a length of about 141.4.
                    angle = GetAngle(xx, yy, xx + x_step, yy2);
                    line.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                    float dist = Vector2.Distance(new Vector2(xx, yy), new Vector2(xx + x_step, yy2));
                    line.sizeDelta = new Vector2(dist, 1.5f);
                }
                // Moving the node last puts it above the segment created after it, so the dot
                // draws over its outgoing line.
                node.transform.SetAsLastSibling();
                d++;
                xx += x_step;
            }
        }
        is_graphic_drawing = false;
        // After the first completed draw, selection changes redraw immediately.
        from_starting = false;
        all_dynamic_elements_container.gameObject.GetComponent<CanvasGroup>().alpha = 1;
        RomanStaticInfo.Log("Draw Ended");
    }
    /// <summary>
    /// Unity destroys objects at the end of the frame, so the old children still exist while new
    /// ones are created in the same call.
    /// </summary>
    void ClearGraphContainer()
    {
        foreach (Transform child in graph_container.gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in graph_container.transform)
        {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// Removes the series named by args[0]; an unknown label changes nothing but still triggers a
    /// redraw.
    /// </summary>
    void DeselectGraphNode(object[] args)
    {
        if (selected_line_statistic_data == null)
        {
            return;
        }
        if (selected_line_statistic_data.ContainsKey((string)args[0]))
        {
            selected_line_statistic_data.Remove((string)args[0]);
        }
        // Before the first draw, a pending delayed draw absorbs this change; afterwards the graph
        // redraws at once.
        if (from_starting)
        {
            if (!is_graphic_drawing)
            {
                StartCoroutine(DrawGraphics());
            }
        }
        else
        {
            DrawGraphicsWithoutWait();
        }
    }
    /// <summary>
    /// Finds the series whose first item carries the label in args[0] and selects it; a label
    /// already selected or not found leaves the selection unchanged, and the graph is redrawn
    /// either way.
    /// </summary>
    void SelectGraphNode(object[] args)
    {
        foreach (var lst in total_line_statistic_data)
        {
            if (lst[0].short_info.root_link_label == (string)args[0])
            {
                if (!selected_line_statistic_data.ContainsKey((string)args[0]))
                {
                    selected_line_statistic_data.Add((string)args[0], lst);
                }
                break;
            }
        }
        if (from_starting)
        {
            if (!is_graphic_drawing)
            {
                StartCoroutine(DrawGraphics());
            }
        }
        else
        {
            DrawGraphicsWithoutWait();
        }
    }
    /// <summary>
    /// Places one rotated date title per response entry, spaced by x_step from x 50, thinning them
    /// out as the date count grows.
    /// </summary>
    void PlaceDayTitle()
    {
        float xx = 50;
        // The overlay starts at alpha 0 when its CanvasGroup is first added, and
        // DrawPrioritySelectedLines raises it to 1, so columns and titles appear with the first
        // graph.
        if (all_dynamic_elements_container.gameObject.GetComponent<CanvasGroup>() == null)
        {
            all_dynamic_elements_container.gameObject.AddComponent<CanvasGroup>();
            all_dynamic_elements_container.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        }
        RectTransform point = null;
        int c = 0;
        float skipper = 0f;
        // Counts of 11 to 19 label every 3rd date, 21 to 29 every 6th and above 30 every 9th; any
        // other count, including exactly 20 or 30, labels every date. With 25 dates, titles appear
        // at indexes 0, 6, 12, 18 and 24.
        if (MainModel.instance.stat_model.line_statistic_container.response.Count > 10 && MainModel.instance.stat_model.line_statistic_container.response.Count < 20)
        {
            skipper = 3;
        }
        else if (MainModel.instance.stat_model.line_statistic_container.response.Count > 20 && MainModel.instance.stat_model.line_statistic_container.response.Count < 30)
        {
            skipper = 6;
        }
        else if (MainModel.instance.stat_model.line_statistic_container.response.Count > 30)
        {
            skipper = 9;
        }

        foreach (var str in MainModel.instance.stat_model.line_statistic_container.response)
        {
            if (skipper > 0)
            {
                if (c % skipper == 0)
                {
                    point = Lib.AddObject<RectTransform>(day_title, all_dynamic_elements_container.transform);
                    point.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    // After the 90 degree rotation the title's height runs along x, so half of it
                    // plus 10 is subtracted from the column's x; it sits 35 below the anchor.
                    point.anchoredPosition = new Vector2(xx - (point.sizeDelta.y / 2) - 10, -35);
                    point.GetComponent<Text>().text = str.date;
                }
            }
            else
            {
                point = Lib.AddObject<RectTransform>(day_title, all_dynamic_elements_container.transform);
                point.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                point.anchoredPosition = new Vector2(xx - (point.sizeDelta.y / 2) - 10, -35);
                point.GetComponent<Text>().text = str.date;
            }
            c++;
            xx += x_step;
        }
    }
    /// <summary>
    /// Resets the per-draw collections and destroys the hover columns, day titles and graph
    /// containers.
    /// </summary>
    void CleanAllContainer()
    {
        many = new List<float[]>();
        graph_containers = new List<LineGraphContainer>();
        foreach (Transform child in all_dynamic_elements_container.transform)
        {
            Destroy(child.gameObject);
        }
        ClearGraphContainer();
    }
    /// <summary>
    /// Shows value labels for every selected series on the hovered day; does nothing while labels
    /// from an earlier hover remain or no day grouping exists, which holds unless two or more
    /// series are selected.
    /// </summary>
    public void DelimOver(OverLineIteration iteration)
    {
        if (labels != null)
        {
            return;
        }
        if (day == null || day.Count == 0)
        {
            return;
        }
        labels = new List<RectTransform>();
        line_labels = new List<RectTransform>();
        if (iteration != null)
        {
            float newX = 0;
            float newY = 0;
            // The stack starts 40 units below the mouse per label: three labels with the mouse at
            // y 500 start at 380, then each label moves the next up by its height plus 5.
            float START_Y = Input.mousePosition.y - 40 * day[iteration.category].Count;
            float label_height = 0;
            // Sorted ascending by percent, so the smallest value is placed first, at the bottom of
            // the stack.
            day[iteration.category].Sort((a, b) => {
                float x = a.GetComponent<DotValue>().short_info.percent;
                float y = b.GetComponent<DotValue>().short_info.percent;
                return x.CompareTo(y);
            });
            foreach (RectTransform point in day[iteration.category])
            {
                RectTransform label = Lib.AddObject<RectTransform>(pos_label, transform);
                // Labels go left of the point by their own width, unless that would give a
                // negative x, in which case they start at the point.
                newX = point.anchoredPosition.x - label.sizeDelta.x < 0 ? point.anchoredPosition.x : point.anchoredPosition.x - label.sizeDelta.x;
                newY = point.anchoredPosition.y + label.sizeDelta.y;
                label.anchoredPosition = new Vector2(newX, START_Y);
                labels.Add(label);
                label.transform.GetChild(1).GetComponent<UILabel>().text = point.GetComponent<DotValue>().short_info.root_link_label;
                if (point.GetComponent<DotValue>().short_info.percent >= 1)
                {
                    label.transform.GetChild(2).GetComponent<UILabel>().text = point.GetComponent<DotValue>().short_info.percent.ToString("0.0");
                }
                else if (point.GetComponent<DotValue>().short_info.percent > 0)
                {
                    label.transform.GetChild(2).GetComponent<UILabel>().text = point.GetComponent<DotValue>().short_info.percent.ToString("0.000");
                }
                else
                {
                    label.transform.GetChild(2).GetComponent<UILabel>().text = point.GetComponent<DotValue>().short_info.percent.ToString("0");
                }
                label_height += label.sizeDelta.y + 8;
                START_Y += label.sizeDelta.y + 5;
            }
            // The shadow is sized to the stack, 247 wide and the sum of each label's height plus
            // 8, plus 10 more, tall; it is anchored from the last label's x and the final START_Y.
            shadow.transform.SetSiblingIndex(10);
            shadow.sizeDelta = new Vector2(247, label_height + 10);
            shadow.anchoredPosition = new Vector3(newX - 10, START_Y - 10);
            shadow.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Destroys the hover labels and hides the shadow; resetting labels to null lets the next
    /// DelimOver build a new set.
    /// </summary>
    public void DelimOut()
    {
        if (labels == null || labels.Count == 0)
        {
            return;
        }
        foreach (RectTransform label in labels)
        {
            Destroy(label.gameObject);
        }
        shadow.gameObject.SetActive(false);
        labels = null;
    }
    /// <summary>
    /// Returns the direction from the first point to the second in degrees, counter-clockwise from
    /// the positive x axis; Atan2 also covers vertical and leftward directions.
    /// </summary>
    float GetAngle(float x1, float y1, float x2, float y2)
    {
        var deltaX = x2 - x1;
        var deltaY = y2 - y1;
        return Mathf.Atan2(deltaY, deltaX) * Mathf.Rad2Deg;
    }
    void Update()
    {
    }
}
public class GraphObject
{

}
