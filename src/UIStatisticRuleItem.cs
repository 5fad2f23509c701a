/*
 * A list row for a statistics rule. It shows the rule name, stores the id as a string in the
 * button value and, on Select, sends the button with StatisticSelectRule.
 */
using UnityEngine;

public class UIStatisticRuleItem : MonoBehaviour {

    public Caltevex.UIButton buttonName;

    public void SetData(DC_AdminDataItem rule)
    {
        buttonName.text = rule.name;
        buttonName.value = rule.id.ToString();
    }

    public void Select()
    {
        EventDispatcher.SendEvent(EventName.StatisticSelectRule, buttonName);
    }
}
