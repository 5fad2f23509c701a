/*
 * Holds a parsed root-statistics response: a list of items, each with a root, its id, a frequency
 * count and a float value.
 */
using System.Collections.Generic;
using Caltevex;

//GET_USER_ROOT_STAT
public class DC_GetUserRootStat {
	public List<DC_GetUserRootStatItem> response;
}

public class DC_GetUserRootStatItem {
	public string root;
	public string rootId;
	public int freq;
	public float value;
}
