/*
 * Serializable node of the 3D root view: text, id, coordinates, info, selection state, group and a
 * link to its parent item.
 */
using System;

[Serializable]
public class DC_Root3DItem
{
    public string text;
    public string root;
    public int id;
    public int stat;
    public DC_Root3DCoords coord;
    public DC_RootInfoItem info;
    public DC_Root3DItem parent;
    public bool selected;
    public string group;
}
