/*
 * Statistic row for a line graph that fills in its id, node label and percent, and hooks its event
 * trigger so that selecting the row sends the node label out and deselecting clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPage_LineStatisticItem : UIPage_StatisticItem
{
    bool is_extend_stats_item;
    public override void SetData(int index, DC_RootTableShortInfo data)
    {
        is_extend_stats_item = true;
        labelID.text = index.ToString();
        labelNodes.text = data.root_link_label;

        if (labelPerc != null)
        {
            // Precision grows as the value shrinks: 12.34 shows as 12.3, 0.5 as 0.500, and zero or
            // less with no decimals.
            if (data.percent >= 1)
                labelPerc.text = data.percent.ToString("0.0");
            else if (data.percent > 0)
                labelPerc.text = data.percent.ToString("0.000");
            else
                labelPerc.text = data.percent.ToString("0");
        }

        if (event_trigger != null)
        {
            event_trigger.OnSelectMethod = OnSelect;
            event_trigger.OnDeselectMethod = OnDeselect;
        }
    }

    public void OnSelect()
    {
        EventDispatcher.SendEvent(EventName.SelectLineGraphNode, labelNodes.text);

    }

    public void OnDeselect()
    {
        EventDispatcher.SendEvent(EventName.DeselectLineGraphNode);
    }

    public void OnMouseOver()
    {
    }

    public void OnMouseOut()
    {

    }
}
