/*
 * Drives the statistics window's pie and line graphs through global events. Awake subscribes to
 * line and root statistic events and to string messages that highlight or restore a pie slice by
 * name. Root data is drawn on the pie after a half-second delay, but only when the model is not in
 * line mode. Line data switches the view to the line graph. Init picks the visible graph from the
 * same model flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIGraphController : MonoBehaviour {
    public WMG_Pie_Graph pie_graph;
    public LineGraphCore line_graph;
    public GameObject    line;
    public Transform     line_graph_container;
    public Text          no_data_text;

    /// <summary>
    /// Colour of the most recently highlighted slice, restored by HidePieChartInfo. Only one colour
    /// is kept, so highlighting a second slice before hiding the first overwrites it.
    /// </summary>
    private Color        current_element_color;
    private Color        selected_element_color = new Color(0.6117f, 1f, 1f, 1f);

    void Awake() {
        EventDispatcher.Add(EventName.ShowLineStatistic, ShowLineStatistic);
        EventDispatcher.Add(EventName.SetupRootStatisticInfo, SetupRootStatisticInfo);

        Messenger<string>.AddListener("show_pie_chart_item_info", ShowPieChartInfo);
        Messenger<string>.AddListener("hide_pie_chart_item_info", HidePieChartInfo);
    }
    /// <summary>
    /// Removes the two Messenger listeners added in Awake.
    /// </summary>
    public void Purge() {
        Messenger<string>.RemoveListener("show_pie_chart_item_info", ShowPieChartInfo);
        Messenger<string>.RemoveListener("hide_pie_chart_item_info", HidePieChartInfo);
    }

    void ShowPieChartInfo(string root) {
        foreach (GameObject node in pie_graph.slices) {
            // Slices are matched by GameObject name against the root string; the first match is
            // recoloured and the search stops.
            if (node.name == root) {
                WMG_Pie_Graph_Slice sl = node.GetComponent<WMG_Pie_Graph_Slice>();
                Image img = sl.objectToColor.GetComponent<Image>();
                current_element_color = img.color;
                img.color = selected_element_color;
                break;
            }
        }
    }
    void HidePieChartInfo(string root) {
         foreach (GameObject node in pie_graph.slices) {
            if (node.name == root) {
                WMG_Pie_Graph_Slice sl = node.GetComponent<WMG_Pie_Graph_Slice>();
                Image img = sl.objectToColor.GetComponent<Image>();
                img.color = current_element_color;
                break;
            }
        }
    }

    void SetupRootStatisticInfo(params object[] args) {
        // args[0] must be a List<DC_RootTableShortInfo>; another type throws InvalidCastException
        // at this cast.
        List<DC_RootTableShortInfo> info = (List<DC_RootTableShortInfo>)args[0];

        StartCoroutine(ShowPieInfo(info));


    }
    IEnumerator ShowPieInfo(List<DC_RootTableShortInfo> data) {
        yield return new WaitForSeconds(0.5f);
        // The mode flag is read after the delay, so if line mode is active by then the pie stays
        // hidden and LoadingHide is not sent.
        if (!MainModel.instance.stat_model.is_line_statistic_show) {
            pie_graph.gameObject.SetActive(true);
            pie_graph.caltevex_stat_info = data;
            pie_graph.DrawPie(line);

            EventDispatcher.SendEvent(EventName.LoadingHide);
        }
    }

    void ShowLineStatistic(params object[] args) {
        pie_graph.gameObject.SetActive(false);
        line_graph.gameObject.SetActive(true);

        // args[0] must be a list holding one list of points per line.
        line_graph.SetupData((List<List<DC_RootLineStatisticShortInfo>>)args[0]);
    }



    public void Init() {
        if (MainModel.instance.stat_model.is_line_statistic_show) {
            pie_graph.gameObject.SetActive(false);
            line_graph.gameObject.SetActive(true);
        }
        else {
            pie_graph.gameObject.SetActive(true);
            line_graph.gameObject.SetActive(false);
        }
    }

    public void CloseWindow() {
        EventDispatcher.SendEvent(EventName.WindowHide);
        EventDispatcher.SendEvent(EventName.Window3DHide);

        // Resets the splitter to index 0 and turns it off before the cube and its main menu are
        // shown.
        EventDispatcher.SendEvent(EventName.SplitterSetIndex, 0);

        EventDispatcher.SendEvent(EventName.SplitterOff);

        EventDispatcher.SendEvent(EventName.CubeShow);
        EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.50f);
    }

    public void ChoseLineGraph() {
        // Only requests the data; the view switches when ShowLineStatistic receives it.
        EventDispatcher.SendEvent(EventName.GetLineStatistic);
    }
    public void ChosePieGraph() {
    }
}
