/*
 * Sets the chat input area back to its one-line height. With line_count 1 and LINE_HEIGHT 25 the
 * formula gives 60, which Reset stores in UIPage_Dialog.INPUT_FIELD_DEFAULT_HEIGHT and applies
 * through the UIPage_Dialog on this object; it then raises UpdateChatListPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InputFieldResizer : MonoBehaviour {

    private const int LINE_HEIGHT = 25;

    public InputField input_field;
    public RectTransform input_field_container;    
    public LowTextController low_text_controller;

	private int line_count = 1;
	private List<int> line_lengths = new List<int>();

    public void OnTextValueChanged()
    {     
        
    }

    
    IEnumerator CheckTextLength() 
    {
        yield return new WaitForSeconds(0.1f);

        Debug.LogError("input_field.Length " + input_field.text.Length + " text.Length " + low_text_controller.GetComponent<Text>().text.Length);

        Debug.LogError("caret pos " + input_field.caretPosition);
    }

	public void Reset()
	{
		line_lengths = new List<int>();
		line_count = 1;
		// ShowStopButton reads this static value for its panel height, so it is written along with
		// the applied height.
		UIPage_Dialog.INPUT_FIELD_DEFAULT_HEIGHT = 60 + (line_count - 1) * LINE_HEIGHT;
		this.GetComponent<UIPage_Dialog>().SetHeight(60 + (line_count - 1) * LINE_HEIGHT);


		EventDispatcher.SendEvent(EventName.UpdateChatListPosition);
	}
}
