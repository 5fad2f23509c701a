/*
 * Renders one row of the word list and, on demand, its extra lemma rows. SetData fills a top-level
 * row from the first rootInfo entry and keeps the target root. ChangeInfo toggles the row between
 * one 30-unit line and 30 units per rootInfo entry, creating or returning pooled child rows. It
 * then sends UIElementChangedSize so the container restacks the list. Child rows are the same
 * component, filled through SetSubData.
 */
using System;
using System.Globalization;
using UnityEngine;
using Caltevex;
using System.Collections.Generic;
using UnityEngine.UI;

public class NETWordsNode : MonoBehaviour {
    public UILabel position_label;
    public UILabel link_label;
    public UILabel link_perc_label;
    public UILabel word_label;
    public UILabel word_perc_label;

    /// <summary>
    /// Set by SetData and read by ChangeInfo and ShowAdditionalInfo for its rootInfo list and
    /// weight, so SetData must run before the row is expanded.
    /// </summary>
    private DC_UserTargetRoot inner_info;
    /// <summary>
    /// Child rows created by the latest expand; HideAdditionalInfo returns them to the pool on
    /// collapse.
    /// </summary>
    private List<GameObject>  additional_info;

    public void SetData(int pos, DC_UserTargetRoot info) {
        inner_info                        = info;
        position_label.text               = pos.ToString();

        if (info != null && info.rootInfo != null && info.rootInfo.Count > 0) {
            // A coeff of zero or below shows "-" and an empty link instead of the link lemma and
            // percentage.
            if (info.rootInfo[0].coeff > 0f) {
                link_label.text = info.rootInfo[0].infoLemma;
                link_perc_label.text = info.rootInfo[0].coeff.ToString("0.0") + "%";
            }
            else {
                link_perc_label.text = "-";
                link_label.text = string.Empty;
            }

            word_label.text = info.rootInfo[0].lemma;
            // weight is a string parsed with the invariant culture, so a decimal point is expected
            // whatever the device locale. "12.345" gives "12.3%", "0.5" gives "0.5000%", and zero
            // or negative values get no decimals.
            if (float.Parse(info.weight, CultureInfo.InvariantCulture) > 1f) {
                word_perc_label.text = float.Parse(info.weight, CultureInfo.InvariantCulture).ToString("0.0") + "%";
            }
            else if (float.Parse(info.weight, CultureInfo.InvariantCulture) > 0f) {
                word_perc_label.text = float.Parse(info.weight, CultureInfo.InvariantCulture).ToString("0.0000") + "%";
            }
            else {
                word_perc_label.text = float.Parse(info.weight, CultureInfo.InvariantCulture).ToString("0") + "%";
            }
        }
        else {
            // Placeholder text used when info or its rootInfo list is missing or empty.
            link_label.text = "Нет данных";
            link_perc_label.text = "-";
            word_label.text = "Нет данных";
            word_perc_label.text = "-";
        }
    }
    /// <summary>
    /// Fills a child row with no position number, using the parent's weight rather than a per-lemma
    /// value. Formatting matches SetData except that values in (0, 1] get three decimals instead of
    /// four.
    /// </summary>
    public void SetSubData(DC_UserTargetRootInfo root_info, string weight) {
        position_label.text = string.Empty;
        if (root_info.coeff > 0f) {
            link_label.text = root_info.infoLemma;
            link_perc_label.text = root_info.coeff.ToString("0.0") + "%";
        }
        else {
            link_perc_label.text = "-";
            link_label.text = string.Empty;
        }

        word_label.text = root_info.lemma;
        word_perc_label.text = weight + "%";
        if (float.Parse(weight, CultureInfo.InvariantCulture) > 1f) {
            word_perc_label.text = float.Parse(weight, CultureInfo.InvariantCulture).ToString("0.0") + "%";
        }
        else if (float.Parse(weight, CultureInfo.InvariantCulture) > 0f) {
            word_perc_label.text = float.Parse(weight, CultureInfo.InvariantCulture).ToString("0.000") + "%";
        }
        else {
            word_perc_label.text = float.Parse(weight, CultureInfo.InvariantCulture).ToString("0") + "%";
        }
    }

    public void ChangeInfo() {
        RectTransform rect = GetComponent<RectTransform>();
        // The height doubles as the state flag: exactly 30 means collapsed. Expanding a node with
        // 3 rootInfo entries sets 90; any other height collapses back to 30.
        if (rect.sizeDelta.y == 30) {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 30 * inner_info.rootInfo.Count);
            ShowAdditionalInfo();
        }
        else {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 30);
            HideAdditionalInfo();
        }

        EventDispatcher.SendEvent(EventName.UIElementChangedSize);
    }

    void ShowAdditionalInfo() {
        additional_info = new List<GameObject>();
        int step = 0;
        foreach (DC_UserTargetRootInfo node in inner_info.rootInfo) {
            // Entry 0 is already shown on this row by SetData, so child rows start from the second
            // entry; entry k is placed at y = -25k.
            if (step > 0) {
                GameObject can = DynamicElementPool.instance.getFreeBufferElement(UIElementID.TARGET_WORDS_NODE_NO_BG.ToString());
                can.transform.SetParent(transform);

                can.transform.localScale   = transform.localScale;
                RectTransform rect         = can.GetComponent<RectTransform>();
                rect.offsetMin             = new Vector2(0f, 0f);
                rect.offsetMax             = new Vector2(0f, 30f);

                can.transform.SetSiblingIndex(5);

                additional_info.Add(can);
                NETWordsNode js = can.GetComponent<NETWordsNode>();
                js.SetSubData(node, inner_info.weight);

                rect.anchoredPosition = new Vector2(0f, -step * 25f);
            }

            step++;
        }
    }
    /// <summary>
    /// Relies on ShowAdditionalInfo having filled the list; the next expand replaces the list with
    /// a new one.
    /// </summary>
    void HideAdditionalInfo() {
        foreach (GameObject node in additional_info) {
            DynamicElementPool.instance.setFreeBufferElement(UIElementID.TARGET_WORDS_NODE_NO_BG.ToString(), node);
        }
    }
}
