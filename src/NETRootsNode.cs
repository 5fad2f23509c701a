/*
 * Fills one root-list row with its 1-based position, the root text and the weight string followed
 * by a percent sign.
 */
using UnityEngine;
using Caltevex;
using UnityEngine.UI;

public class NETRootsNode : MonoBehaviour {
    public UILabel position_label;
    public UILabel root_label;
    public UILabel perc_label;

    public void SetData(int pos, DC_UserTargetRoot info) {
        position_label.text = pos.ToString();
        root_label.text = info.root;
        perc_label.text = info.weight + "%";
    }
}
