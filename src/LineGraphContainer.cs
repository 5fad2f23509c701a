using UnityEngine;

/// <summary>
/// The container of one line of the line graph, named by its series label.
/// </summary>
public class LineGraphContainer : MonoBehaviour
{
	public string element_id;
}
