/*
 * Serializable root with its id, stat value, coordinates and list of parent items.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class DC_Root3DParents
{
    public string root;
    public int id;
    public int stat;
    public DC_Root3DCoords coord;
    public List<DC_Root3DItem> parents;
}
