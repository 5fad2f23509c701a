/*
 * Builds the word list for the selected target and keeps it laid out. CreateWordInfo subscribes to
 * UIElementChangedSize, places one pooled node per distinct root that has at least one rootInfo
 * entry, then runs the layout once. Later size-change events rerun the layout, which stacks
 * children by their current heights and resizes the container to their total. Purge hands every
 * child back to the pool.
 */
using UnityEngine;
using Caltevex;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// скрипт для отображения списка слов цели
public class NETWordsContainer : MonoBehaviour {
    public Transform container;
    public Dictionary<string, bool> placed_roots;

    // формируем данные для списка
    public void CreateWordInfo(List<DC_UserTargetRoot> roots) {
        placed_roots = new Dictionary<string, bool>();
        // Registered so that rows expanding or collapsing, which send this event from
        // NETWordsNode.ChangeInfo, make the list restack.
        EventDispatcher.Add(EventName.UIElementChangedSize, OnElementChangedSize);

        int step = 0;
        for (int i = 0; i < roots.Count; i++) {
            // Null entries and entries with a missing or empty rootInfo are skipped and take no
            // number, so numbering stays contiguous.
            if (roots[i] != null && roots[i].rootInfo != null
                && roots[i].rootInfo.Count > 0 && !placed_roots.ContainsKey(roots[i].root)) {
                placed_roots.Add(roots[i].root, true);
                GameObject node = DynamicElementPool.instance.getFreeBufferElement(UIElementID.TARGET_WORDS_NODE.ToString());
                node.transform.SetParent(container);

                node.transform.localScale = container.localScale;
                RectTransform rect           = node.GetComponent<RectTransform>();
                rect.offsetMin               = new Vector2(0f, rect.offsetMin.y);
                rect.offsetMax               = new Vector2(0f, rect.offsetMax.y);

                NETWordsNode node_script     = node.GetComponent<NETWordsNode>();
                node_script.SetData(step + 1, roots[i]);

                step++;
            }
        }
        OnElementChangedSize();
    }

    void OnElementChangedSize() {
        // pos walks down from 0 by each child's height. With heights 30, 90 and 30 the children
        // land at 0, -30 and -120, and the container becomes 150 tall.
        float pos = 0;
        for (int step = 0; step < container.transform.childCount; step++) {
            Transform node = container.transform.GetChild(step);
            RectTransform rect = node.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0f, pos);

            pos -= rect.sizeDelta.y;
        }

        RectTransform cont_rect = container.GetComponent<RectTransform>();
        cont_rect.sizeDelta = new Vector2(cont_rect.sizeDelta.x, Mathf.Abs(pos));
    }

    public void Purge() {
        // Walks from the last child down to index 0, so that a child leaving the container during
        // the walk does not shift the indices still to be visited.
        for (int i = container.transform.childCount - 1; i >= 0; i--) {
            GameObject can = container.transform.GetChild(i).gameObject;
            DynamicElementPool.instance.setFreeBufferElement(UIElementID.TARGET_WORDS_NODE.ToString(), can);
        }
    }
}
