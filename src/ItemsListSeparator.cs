/*
 * Sets a separator's caption, then after a 0.05 second delay moves the line's left edge 15 units
 * past the text's width and its right edge to the anchor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ItemsListSeparator : MonoBehaviour
{
    public RectTransform text_pos;
    public RectTransform line;

    public void Init()
    {
        StartCoroutine(ChangeLineSize());
    }

    public void SetName(string name)
    {
        text_pos.GetComponent<Text>().text = name;
        Init();
    }

    System.Collections.IEnumerator ChangeLineSize()
    {
        yield return new WaitForSeconds(0.05f);

        line.offsetMin = new Vector2(text_pos.rect.width + 15, line.offsetMin.y);
        line.offsetMax = new Vector2(0, line.offsetMax.y);
    }
}
