/*
 * Deserialization types for root info replies: a response list of items, each holding an id, a
 * root, an info text and two related-group arrays.
 */
using System.Collections.Generic;
using System;

class DC_RootInfo
{
    public List<DC_RootInfoItem> response;
}

[Serializable]
public class DC_RootInfoItem
{
    public int id;
    public string root;
    public string info;
    public DC_RootInfoAttr attr;
}

[Serializable]
public class DC_RootInfoAttr
{
    public string[] rel_group;
    public string[] rel_group_info;
}
