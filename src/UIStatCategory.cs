/*
 * Holds a statistic category's id, root count and type, and reads its label from the UIButton on
 * the same GameObject.
 */
using UnityEngine;
using Caltevex;

public class UIStatCategory : MonoBehaviour {
    public int         category_id;
    public int         roots_count;
    public ExtendsStatisticType     statistic_type;

    public string      label
    {
        get
        {
            var uiButton = gameObject.GetComponent<UIButton>();
            return uiButton.text;
        }
   }
};
