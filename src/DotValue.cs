using UnityEngine;

/// <summary>
/// A point of the line graph: the statistic row it stands for.
/// </summary>
public class DotValue : MonoBehaviour
{
	public DC_RootTableShortInfo short_info;
}
