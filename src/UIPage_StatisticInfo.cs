/*
 * Shows the statistics as either a pie graph or a line graph, chosen by the stat model's
 * is_line_statistic_show flag when the page opens. Data arrives through events:
 * SetupRootStatisticInfo feeds the pie after a short delay, and ShowLineStatistic feeds the line
 * graph and switches to it. Messenger messages carrying a slice name tint that slice and later
 * restore it. Show and Hide also toggle Chat.opened and the bottom menu's 3D button, and
 * CloseWindow sends the events that lead back to the cube main menu.
 */
using Caltevex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPage_StatisticInfo : MonoBehaviour
{
  public WMG_Pie_Graph pie_graph;
  public LineGraphCore line_graph;
  public GameObject line;
  public Transform line_graph_container;
  public Text no_data_text;
  private UIWindow window;
  /// <summary>
  /// The colour the highlighted slice had before tinting. Only one is kept, so highlighting a
  /// second slice before the first is restored overwrites it.
  /// </summary>
  private Color current_element_color;
  private Color selected_element_color = new Color(0.6117f, 1f, 1f);

  public void Show(params object[] args)
  {
    this.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    this.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    this.window.IsOpen(true, args);
    Chat.opened = true;
    EventDispatcher.SendEvent(EventName.BottomMenu3DButton, true);
    // The line-data handler is subscribed on each Show, not in Awake.
    EventDispatcher.Add(EventName.ShowLineStatistic, this.ShowLineStatistic);
    if (MainModel.instance.stat_model.is_line_statistic_show)
    {
      this.pie_graph.gameObject.SetActive(false);
      this.line_graph.gameObject.SetActive(true);
      // Outside friend comparison, while the line graph is shown, the bottom menu offers the pie
      // choice and not the line one.
      if (!MainModel.instance.stat_model.is_friend_compare)
      {
        EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, true);
        EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, false);
      }
      // Both branches ask the model to check its buffer for the chosen graph type; the data comes
      // back later through events.
      MainModel.instance.stat_model.CheckLineStatisticBufferExist();
    }
    else
    {
      this.pie_graph.gameObject.SetActive(true);
      this.line_graph.gameObject.SetActive(false);
      MainModel.instance.stat_model.CheckSimpleStatisticBufferExist();
    }
  }

  public void Hide(params object[] args)
  {
    Chat.opened = false;
    Messenger<string>.RemoveListener("show_pie_chart_item_info", this.ShowPieChartInfo);
    Messenger<string>.RemoveListener("hide_pie_chart_item_info", this.HidePieChartInfo);
    EventDispatcher.SendEvent(EventName.BottomMenu3DButton, false);
    this.window.IsOpen(false, args);
  }

  private void Remove()
  {
    UnityEngine.Object.Destroy(this.gameObject);
  }

  private void Awake()
  {
    this.window = this.transform.GetComponentInChildren<UIWindow>();
    this.window.callHideEnd = this.Remove;
    EventDispatcher.Add(EventName.SetupRootStatisticInfo, this.SetupRootStatisticInfo);
    Messenger<string>.AddListener("show_pie_chart_item_info", this.ShowPieChartInfo);
    Messenger<string>.AddListener("hide_pie_chart_item_info", this.HidePieChartInfo);
  }

  private void ShowPieChartInfo(string root)
  {
    foreach (GameObject slice in this.pie_graph.slices)
    {
      // Slices are matched by GameObject name against the message argument; the first match is
      // tinted and the loop stops.
      if (slice.name == root)
      {
        Image image = slice.GetComponent<WMG_Pie_Graph_Slice>().objectToColor.GetComponent<Image>();
        this.current_element_color = image.color;
        image.color = this.selected_element_color;
        break;
      }
    }
  }

  private void HidePieChartInfo(string root)
  {
    foreach (GameObject slice in this.pie_graph.slices)
    {
      if (slice.name == root)
      {
        slice.GetComponent<WMG_Pie_Graph_Slice>().objectToColor.GetComponent<Image>().color = this.current_element_color;
        break;
      }
    }
  }

  private void SetupRootStatisticInfo(params object[] args)
  {
    this.StartCoroutine(this.ShowPieInfo((List<DC_RootTableShortInfo>) args[0]));
  }

  private IEnumerator ShowPieInfo(List<DC_RootTableShortInfo> data)
  {
    // Waits half a second, then draws only if the page is still in pie mode. In line mode the data
    // is dropped and the loading indicator is left as it is.
    yield return new WaitForSeconds(0.5f);
    if (!MainModel.instance.stat_model.is_line_statistic_show)
    {
      this.pie_graph.gameObject.SetActive(true);
      this.pie_graph.caltevex_stat_info = data;
      this.pie_graph.DrawPie(this.line);
      EventDispatcher.SendEvent(EventName.LoadingHide);
    }
  }

  private void ShowLineStatistic(params object[] args)
  {
    this.pie_graph.gameObject.SetActive(false);
    this.line_graph.gameObject.SetActive(true);
    // Expects a list of series lists as the first argument; every call switches the view to the
    // line graph.
    this.line_graph.SetupData((List<List<DC_RootLineStatisticShortInfo>>) args[0]);
  }

  public void CloseWindow()
  {
    // The order is: hide the windows, reset the splitter, then show the cube and its main menu
    // interface with 0.5 as the extra argument.
    EventDispatcher.SendEvent(EventName.WindowHide);
    EventDispatcher.SendEvent(EventName.Window3DHide);
    EventDispatcher.SendEvent(EventName.SplitterSetIndex, 0);
    EventDispatcher.SendEvent(EventName.SplitterOff);
    EventDispatcher.SendEvent(EventName.CubeShow);
    EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.5f);
  }

  public void ChoseLineGraph()
  {
    EventDispatcher.SendEvent(EventName.GetLineStatistic);
  }

  public void ChosePieGraph()
  {
  }
}
