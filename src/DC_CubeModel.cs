/*
 * Serializable cube model data: a list of labelled items with integer ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DC_CubeModel {
    public List<DC_CubeModelItem> items;
}

[Serializable]
public class DC_CubeModelItem {
    public string label;
    public int id;
}
