// Stand-in of Graph Maker's pie slice: the slice's share and the object whose Image carries its colour.
using UnityEngine;

public class WMG_Pie_Graph_Slice : MonoBehaviour
{
	public GameObject objectToColor;
	/// <summary>The row's percent this slice was drawn for.</summary>
	public float percent;
}
