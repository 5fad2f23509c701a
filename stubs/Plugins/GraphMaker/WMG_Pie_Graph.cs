// Stand-in of Graph Maker's pie graph, with the app maker's additions (caltevex_stat_info, DrawPie): DrawPie builds one slice object per row, named by its label and coloured by its colour; nothing is rendered.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WMG_Pie_Graph : MonoBehaviour
{
	/// <summary>The slice objects of the last DrawPie, in row order.</summary>
	public List<GameObject> slices = new List<GameObject>();
	/// <summary>The rows to draw: the app's DC_RootTableShortInfo list (read by field name: root_link_label, color, percent).</summary>
	public IList caltevex_stat_info;
	/// <summary>The object the last DrawPie was given.</summary>
	public GameObject DrawnLine { get; private set; }

	public void DrawPie(GameObject line)
	{
		DrawnLine = line;
		foreach (GameObject old in slices)
		{
			Destroy(old);
		}
		slices.Clear();
		if (caltevex_stat_info == null)
		{
			return;
		}
		foreach (object row in caltevex_stat_info)
		{
			GameObject slice = new GameObject((string)Field(row, "root_link_label"));
			slice.transform.SetParent(transform, false);
			WMG_Pie_Graph_Slice component = slice.AddComponent<WMG_Pie_Graph_Slice>();
			component.percent = (float)Field(row, "percent");
			component.objectToColor = new GameObject("Slice");
			component.objectToColor.transform.SetParent(slice.transform, false);
			component.objectToColor.AddComponent<Image>().color = (Color)Field(row, "color");
			slices.Add(slice);
		}
	}

	static object Field(object row, string name)
	{
		return row.GetType().GetField(name).GetValue(row);
	}
}
