/*
 * Shows a string of length letters picked at random from the Text's starting content and redraws
 * it every speed seconds; letters can repeat, so "AB" with length 4 may give "BBAB".
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextAnim : MonoBehaviour
{
	public float speed = 1;

	public float length = 8;

	Text labelText;

	string letters;

	float timer;

	void Awake ()
	{
		labelText = GetComponent<Text> ();
		letters = labelText.text;
		SetText ();
	}

	void LateUpdate ()
	{
		timer -= Time.deltaTime;
		if (timer < 0)
		{
			timer = speed;
			SetText ();
		}
	}

	void SetText ()
	{
		string text;
		text = string.Empty;
		for (int i = 0; i < length; i++)
			text += letters [Random.Range (0, letters.Length)];
		labelText.text = text;
	}
}
