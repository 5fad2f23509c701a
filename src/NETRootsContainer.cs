/*
 * Builds the root list for the selected target. Each distinct root string takes one pooled node,
 * which is moved under the container, stretched to its width, numbered and filled by its node
 * script. Then every child of the container is stacked downward 30 units apart.
 */
using UnityEngine;
using Caltevex;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// скрипт для отображения списка корней цели
public class NETRootsContainer : MonoBehaviour {
    public Transform container;
    public Dictionary<string, bool> placed_roots;

    // формируем данные для списка
    public void CreateInfoList(List<DC_UserTargetRoot> roots) {
        // Recreated on each call, so duplicates are filtered only within one call. For roots a, b,
        // a only two nodes are made, numbered 1 and 2, because i counts placed nodes, not input
        // entries.
        placed_roots = new Dictionary<string, bool>();
        int i = 0;
        for (int step = 0; step < roots.Count; step++) {
            if (!placed_roots.ContainsKey(roots[step].root)) {
                GameObject node = DynamicElementPool.instance.getFreeBufferElement(UIElementID.TARGET_ROOTS_NODE.ToString());
                node.transform.SetParent(container);

                node.transform.localScale = container.transform.localScale;
                RectTransform rect           = node.GetComponent<RectTransform>();
                // Zeroing the horizontal offsets makes the node fill the container width while
                // keeping its own vertical offsets.
                rect.offsetMin               = new Vector2(0f, rect.offsetMin.y);
                rect.offsetMax               = new Vector2(0f, rect.offsetMax.y);

                placed_roots.Add(roots[step].root, true);

                NETRootsNode node_script     = node.GetComponent<NETRootsNode>();
                node_script.SetData(i + 1, roots[step]);

                i++;
            }
        }

        // Positions every child currently under the container, not only the nodes just added. The
        // third child sits at y = -60.
        for (int step = 0; step < container.transform.childCount; step++) {
            Transform node               = container.transform.GetChild(step);
            node.localPosition           = new Vector3(0, -step * 30f, 0f);
        }
    }
    void Update(){
    }
}
