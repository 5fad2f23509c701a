/*
 * Fills the bar with segmentCount copies of its first child laid side by side, and in play mode
 * eases each copy's height toward a random fraction of the bar's height. It runs in edit mode too.
 * Update rebuilds when the count or the size changes, ChangeCount clones the template and queues
 * old children for removal, and ChangeSize lays the copies out. LateUpdate destroys the queued
 * children and animates heights only while playing.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIBarSegment : MonoBehaviour
{
	public int segmentCount = 8;

	public float speed = 5;

	public float randomSwitch = 10;

	/// <summary>
	/// Last applied count; when it differs from segmentCount, Update rebuilds.
	/// </summary>
	int _segmentCount;

	RectTransform rt;

	Transform transformSeg;

	class DC_BarSegment
	{
		public Transform mesh;
		public RectTransform rt;
		public float value;
	}

	List<DC_BarSegment> segments;

	/// <summary>
	/// Old children queued by ChangeCount and destroyed in the next LateUpdate, not during the loop
	/// over the transform.
	/// </summary>
	List<GameObject> dels;

	Vector2 _size;

	void Awake ()
	{
		Init ();
	}

	void Init ()
	{
		rt = GetComponent<RectTransform> ();
		transformSeg = transform.GetChild (0);
		segments = new List<DC_BarSegment> ();
		dels = new List<GameObject> ();
	}

	void Update ()
	{
		// Without rt, the component initialises and waits for the next frame.
		if (rt == null)
		{
			Init ();
			return;
		}
		if (_segmentCount != segmentCount)
		{
			// The count is clamped to the range 1 to 100.
			if (segmentCount < 1)
				segmentCount = 1;
			if (segmentCount > 100)
				segmentCount = 100;
			_segmentCount = segmentCount;
			ChangeCount ();
		}
		// A change in the length of the size vector triggers a new layout; if there are no
		// segments yet, a full rebuild runs instead.
		if (_size.magnitude != rt.sizeDelta.magnitude)
		{
			_size = rt.sizeDelta;
			if (segments == null || segments.Count == 0)
			{
				ChangeCount ();
				return;
			}
			ChangeSize ();
		}
	}

	void ChangeCount ()
	{
		if (segments == null)
		{
			Init ();
			return;
		}
		dels.Clear ();
		segments.Clear ();
		// Every child except the template is queued, including segments from earlier builds.
		foreach (Transform item in transform)
		{
			if (item != transformSeg)
				dels.Add (item.gameObject);
		}
		RectTransform rectTransform = GetComponent<RectTransform> ();
		for (int i = 0; i < segmentCount; i++)
		{
			Transform segment = Instantiate (transformSeg);
			segment.gameObject.SetActive (true);
			segment.parent = transform;
			segment.localRotation = Quaternion.identity;
			segment.localScale = Vector3.one;
			DC_BarSegment am = new DC_BarSegment ();
			am.mesh = segment;
			am.rt = segment.GetComponent<RectTransform> ();
			segments.Add (am);
		}
		ChangeSize ();
	}

	void ChangeSize ()
	{
		if (segments == null)
		{
			Init ();
			return;
		}
		int index = 0;
		// The width is truncated to whole pixels: a bar 100 wide with 8 segments gives segments 12
		// wide at x 0, 12, …, 84, which leaves 4 pixels free on the right.
		int segmentWidth = (int)rt.sizeDelta.x / segments.Count;
		foreach (DC_BarSegment segment in segments)
		{
			segment.rt.anchoredPosition = new Vector2 (index * segmentWidth, 0);
			segment.rt.sizeDelta = new Vector2 (segmentWidth, rt.sizeDelta.y);
			index++;
		}
	}

	void LateUpdate ()
	{
		if (dels != null && dels.Count > 0)
		{
			dels.RemoveAll(item => item == null);
			foreach (GameObject item in dels)
				DestroyImmediate (item);
		}
		if (segments == null || !Application.isPlaying)
			return;
			
		foreach (DC_BarSegment seg in segments)
		{
			// Each segment picks a new value between 0.1 and 1 with a probability of randomSwitch
			// percent per frame; value starts at 0, so heights shrink until the first pick.
			if (Random.Range (0f, 100) < randomSwitch)
				seg.value = Random.Range (0.1f, 1f);
			float height = Mathf.Lerp (seg.rt.sizeDelta.y, rt.sizeDelta.y * seg.value, Time.deltaTime * speed);
			seg.rt.sizeDelta = new Vector2 (seg.rt.sizeDelta.x, height);
		}
	}
}
