/*
 * Admin rule records: a response list and a save list wrap DC_AdminDataItem entries, which copy
 * themselves field by field through reflection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
public class DC_AdminData 
{
    public List<DC_AdminDataItem> response;
}

public class DC_AdminDataSave 
{
    public List<DC_AdminDataItem> rules;
}

[Serializable]
public class DC_AdminDataItem
{
    // 0
    public int id;
    public string name = string.Empty;
    public string in_node = string.Empty;
    public string formula = string.Empty;
    public string info = string.Empty;

    // 1
    public bool enable = false;
    public bool in_round_direction;
    public bool in_forward_and_back_direction;
    public bool in_any_direction;

    // 2
    public bool out_root1 = false;
    public bool out_root2 = false;
    public bool out_root3 = false;
    public bool out_root4 = false;

    // 3
    public bool leader_statistic = false;
    public bool forward_statistic = false;
    public bool backward_statistic = false;
    public bool last_statistic  = false;
    public bool calculator_statistic = false;

    // client only
    public bool changed = false;
    public bool working = false;

    public DC_AdminDataItem Clone()
    {
        DC_AdminDataItem item = new DC_AdminDataItem();
        item.SetData(this);
        return item;
    }

    public void SetData(DC_AdminDataItem data)
    {
        // GetFields() returns the public instance fields, so every field above is copied, with
        // reference values shared; a null data throws on GetValue.
        FieldInfo[] fields = this.GetType().GetFields();
        foreach (FieldInfo field in fields)
        {
            field.SetValue(this, field.GetValue(data));
        }
    }
}
