/*
 * Stores a UIPage_Statistic.TimeType value on a UI object.
 */
using UnityEngine;
using Caltevex;

public class UITimeCategory : MonoBehaviour {
    public UIPage_Statistic.TimeType time_type;
}
