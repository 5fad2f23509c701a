/*
 * Fills a scroll list by clearing rootCells and adding two cells per pair, dom then dep.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScrollList : MonoBehaviour {

    public UIScrollListCell prefCell;
    public Transform rootCells;
    
    public void SetData(List<DC_ParsingPair> list)
    {       
        Caltevex.Lib.RemoveObjects(rootCells);
        UIScrollListCell item;
        // The cells alternate dom and dep, e.g. three pairs give six cells.
        foreach(DC_ParsingPair data in list)
        {
            item = Caltevex.Lib.AddObject<UIScrollListCell>(prefCell, rootCells);
            item.labelText.text = data.dom;
            item = Caltevex.Lib.AddObject<UIScrollListCell>(prefCell, rootCells);
            item.labelText.text = data.dep;
        }
    }
}
