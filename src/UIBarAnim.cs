/*
 * Eases the width toward a random target between 10 and the starting width. Each frame, a new
 * target is picked with a probability of random percent, so a value of 1 means about once in 100
 * frames.
 */
using UnityEngine;

public class UIBarAnim : MonoBehaviour
{
	public float speed = 1;

	public float random = 1;
	
	float widthMax;

	float widthMin = 10;

	RectTransform rt;

	float target;

	void Awake ()
	{
		rt = GetComponent<RectTransform> ();
		widthMax = rt.sizeDelta.x;
		SetTarget ();
	}

	void LateUpdate ()
	{
		float width = Mathf.Lerp (rt.sizeDelta.x, target, Time.deltaTime * speed);
		rt.sizeDelta = new Vector2 (width, rt.sizeDelta.y);
		if (Random.Range (0f, 100) < random)
			SetTarget ();
	}

	void SetTarget ()
	{
		target = Random.Range (widthMin, widthMax);
	}
}
