/*
 * Builds a 3D root view. Events show and hide the panel and model. The view draws one labelled
 * item per entry of the static showRoots list, and turns a comma-separated string of
 * letter-and-number entries into sphere, line and curve segments that it sends out for drawing.
 * showRoots is read here and never assigned, so it must be filled before JarvisShowRoots, or any
 * lookup through GetRoot, runs. Each frame Update casts a ray from the mouse and passes hover,
 * press and release on to the JarvisItem under it, and it can also reorder the items by camera
 * distance.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Timers;
using System;
using System.Linq.Expressions;
using Stores;
using UnityEngine.Purchasing;
using System.Security.Cryptography.X509Certificates;
using DG.Tweening;
using itemtype = System.UInt32;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using nsoftware.IPWorks;
using JsonFx.Json;

public class Jarvis : MonoBehaviour
{

	/// <summary>
	/// When true, JarvisShowRoots chains each drawn item to the one drawn before it with a line,
	/// starting from the origin.
	/// </summary>
	public static bool showRay;
	/// <summary>
	/// DrawItem treats 0 and 2 the same and labels with the root string; every other value labels
	/// with the item's text.
	/// </summary>
	public static int mode; //0- azbuka, 2- pisme, 1- teks
	public GameObject rootModel;
	public JarvisItem pref;
	public GameObject line;
	public Transform rootInterface;
	public Transform rootPoints;
	public Camera cam;
	public Toggle toggle;

	public static Dictionary<string, DC_Root3DItem> roots;
	/// <summary>
	/// Source for drawing and for GetRoot lookups. When it is null, JarvisShowRoots still clears
	/// the old items and then draws nothing.
	/// </summary>
	public static List<DC_Root3DItem> showRoots;

	private string innerRoot;
	/// <summary>
	/// Collider last hit by the mouse ray, kept so the item behind it gets MouseExit when the ray
	/// moves to another collider.
	/// </summary>
	public Collider curCollider;
	/// <summary>
	/// Radius step for multi-letter lines: letter i (1 to 3) is laid out at sphereSize*(i+1), so
	/// with 12 the rings sit at 24, 36 and 48.
	/// </summary>
	public float sphereSize = 12;

	/// <summary>
	/// Starts hidden and registers its handlers here, so events sent from the first frame on
	/// already reach this object.
	/// </summary>
	void Awake()
	{
		rootInterface.gameObject.SetActive(false);
		rootModel.SetActive(false);

		EventDispatcher.Add(EventName.JarvisShow, Show);
		EventDispatcher.Add(EventName.JarvisHide, Hide);
		EventDispatcher.Add(EventName.JarvisShowRoots, JarvisShowRoots);
		EventDispatcher.Add(EventName.JarvisShowLines, JarvisShowLines);

		innerRoot = string.Empty;
	}

	void Start()
	{
	}

	void Show()
	{
		rootInterface.gameObject.SetActive(true);
		rootModel.SetActive(true);
	}

	void Hide()
	{
		rootInterface.gameObject.SetActive(false);
		rootModel.SetActive(false);
	}

	public void EnterRoot(InputField field)
	{
		#region отбор допустимых символов

		string str = field.text;
		// Keeps only runs of characters from the fixed set and joins them, so a space or digit
		// between two allowed letters is simply dropped.
		MatchCollection mc = Regex.Matches(str, "[абгдеузхтйКлмнсНпцкршТ]+");
		str = string.Empty;
		foreach (Match m in mc)
			str += m.Value;

		// Writes the filtered text back into the field so the user sees exactly what will be sent;
		// an empty result sends nothing.
		field.text = str;

		#endregion

		if (str == string.Empty)
			return;

		List<string> list = new List<string>() { str };

		EventDispatcher.SendEvent(EventName.JarvisSetRoots, list);
	}

	void JarvisShowRoots()
	{
		// Clears every child of rootInterface (items and lines) first, so repeated calls replace
		// the view instead of stacking it.
		Caltevex.Lib.RemoveObjects(rootInterface);

		if (showRoots == null)
			return;

		Vector3 v1 = Vector3.zero;
		Vector3 v2 = Vector3.zero;

		// Walks the list from its end. Single-letter roots are placed at distance 1000 along their
		// coordinate and longer roots at 3000, giving an inner and an outer shell.
		for (int i = showRoots.Count - 1; i >= 0; i--)
		{
			DC_Root3DItem it = showRoots[i];

			if (it.root.Length == 1)
			{
				v2 = it.coord.GetVector(1000f);
			}
			else
			{
				v2 = it.coord.GetVector(3000f);
			}

			DrawItem(it, v2);
			if (showRay)
			{
				DrawLine(v1, v2);
			}
			v1 = v2;
		}
	}

	void JarvisShowLines(object[] args)
	{
		// args[0] holds comma-separated entries, each with letters and a number. The first letter
		// run is the root and the first digit run is its value, so an entry with letters and 5
		// gives val 5, and an entry with no digits makes Convert.ToSingle throw on the empty
		// match.
		string rootsStr = (string)args[0];
		string[] arrRoot = Caltevex.Lib.ParseStr(rootsStr, ",");
		List<DC_PS_Item> list = new List<DC_PS_Item>();

		foreach (string root in arrRoot)
		{
			if (root == string.Empty)
				continue;

			Match letters = Regex.Match(root, "[а-яА-Я]+");
			string r = letters.Value;

			Match digit = Regex.Match(root, "[0-9]+");
			float val = Convert.ToSingle(digit.Value);

			Vector3 v1 = Vector3.zero;

			for (int i = 0; i < r.Length; i++)
			{
				DC_Root3DItem item = GetRoot(r[i].ToString());
				// Unit direction of this letter; the per-index cases below scale it to the ring
				// radius.
				Vector3 v2 = item.coord.GetVector(1f).normalized;

				// A one-letter root becomes a single sphere at its 1000 point with value 1.5 times
				// the number, e.g. 4 becomes 6.
				if (r.Length == 1)
				{
					v2 = GetRoot(item.root).coord.GetVector(1000f);

					DC_PS_Item ps = new DC_PS_Item();
					ps.root = r;
					ps.letter = item.root;
					ps.type = PS_Type.Sphere;
					ps.point1 = v2;
					ps.point2 = v2;
					ps.value = val * 1.5f;
					list.Add(ps);
				}
				else
				{
					#region Линии

					DC_PS_Item ps = new DC_PS_Item();
					ps.root = r;
					ps.letter = item.root;

					// Index 0 adds two zero-length lines at the letter's 1000 point and stores
					// that point in v1. The continue skips the fix-up below, since the curve
					// pattern starts with the second letter.
					switch (i)
					{
						case 0:
							v2 = GetRoot(item.root).coord.GetVector(1000f);

							//первая точка

							ps.type = PS_Type.Line;
							ps.point1 = v2;
							ps.point2 = v2;
							ps.value = val;
							list.Add(ps);

							//вторая точка

							ps = new DC_PS_Item();
							ps.root = r;
							ps.letter = item.root;
							ps.type = PS_Type.Line;
							ps.point1 = v2;
							ps.point2 = v2;
							ps.value = val;
							list.Add(ps);

							v1 = v2;
							continue;

						#region dots

						// Draws a line from the first letter's outer point in to radius
						// 2*sphereSize along the previous letter's direction, then a curve at that
						// radius to the current letter's direction. The previous letter is read
						// from the last list entry.
						case 1:
							//первая точка

							ps.type = PS_Type.Line;
							ps.point1 = v1;

							v1 = GetRoot(list[list.Count - 1].letter).coord.GetVector(1f).normalized;

							ps.point2 = v1 * sphereSize * 2;
							ps.value = val;
							list.Add(ps);

							//вторая точка

							ps = new DC_PS_Item();
							ps.root = r;
							ps.letter = item.root;
							ps.type = PS_Type.Curve;
							ps.point1 = v1 * sphereSize * 2;
							ps.point2 = v2 * sphereSize * 2;
							ps.value = val;
							list.Add(ps);

							v1 = v2;
							break;
						// Third letter: a radial line along the previous direction from 2 to 3
						// times sphereSize, then a curve at 3 times sphereSize; with 12 that runs
						// from 24 out to 36.
						case 2:
							//первая точка

							ps.type = PS_Type.Line;
							ps.point1 = v1 * sphereSize * 2;
							ps.point2 = v1 * sphereSize * 3;
							ps.value = val;
							list.Add(ps);

							//вторая точка

							ps = new DC_PS_Item();
							ps.root = r;
							ps.letter = item.root;
							ps.type = PS_Type.Curve;
							ps.point1 = v1 * sphereSize * 3;
							ps.point2 = v2 * sphereSize * 3;
							ps.value = val;
							list.Add(ps);

							v1 = v2;
							break;
						// Fourth letter: the same pattern from 3 to 4 times sphereSize. A letter
						// at index 4 or above matches no case and adds no entries.
						case 3:
							//первая точка

							ps.type = PS_Type.Line;
							ps.point1 = v1 * sphereSize * 3;
							ps.point2 = v1 * sphereSize * 4;
							ps.value = val;
							list.Add(ps);

							//вторая точка

							ps = new DC_PS_Item();
							ps.root = r;
							ps.letter = item.root;
							ps.type = PS_Type.Curve;
							ps.point1 = v1 * sphereSize * 4;
							ps.point2 = v2 * sphereSize * 4;
							ps.value = val;
							list.Add(ps);

							v1 = v2;
							break;

						#endregion
					}

					if (list.Count == 1)
						continue;

					//последняя линия до точки

					int last = list.Count - 1;
					DC_PS_Item lastPS = list[last];

					// When the newest entry's letter is one of the four listed, the line before it
					// is re-aimed from the previous entry's end straight out to this letter's 1000
					// point, and the newest entry collapses to a zero-length line at that point.
					if (lastPS.letter == "К" || lastPS.letter == "а" || lastPS.letter == "м" || lastPS.letter == "ш")
					{
						//curve
						list[last - 1].point1 = list[last - 2].point2;
						list[last - 1].point2 = GetRoot(item.root).coord.GetVector(1000f);

						//line
						list[last].type = PS_Type.Line;
						list[last].point1 = list[last - 1].point2;
						list[last].point2 = list[last - 1].point2;
					}

					// When the entry two back carries one of the same four letters, the middle
					// entry becomes a straight line to the newest entry's end, and the newest
					// entry collapses to a point there. For the second letter, that entry is the
					// second zero-length line of the first letter.
					DC_PS_Item beforePS = list[last - 2];

					if (beforePS.letter == "К" || beforePS.letter == "а" || beforePS.letter == "м" || beforePS.letter == "ш")
					{
						//line
						list[last - 1].type = PS_Type.Line;
						list[last - 1].point1 = list[last - 2].point2;
						list[last - 1].point2 = list[last].point2;

						//line
						list[last].type = PS_Type.Line;
						list[last].point1 = list[last - 1].point2;
						list[last].point2 = list[last - 1].point2;
					}

					#endregion
				}
			}
		}

		// Sends one flat list with the entries of all roots in input order.
		EventDispatcher.SendEvent(EventName.JarvisShowLinesDraw, list);
	}

	/// <summary>
	/// Linear search for the first item whose root equals the argument exactly; returns null when
	/// there is none.
	/// </summary>
	DC_Root3DItem GetRoot(string root)
	{
		foreach (DC_Root3DItem it in showRoots)
		{
			if (it.root == root)
			{
				return it;
			}
		}

		return null;
	}

	/// <summary>
	/// Each call creates a new item under rootInterface with ID 0 at a world position.
	/// </summary>
	void DrawItem(DC_Root3DItem root, Vector3 v)
	{
		JarvisItem item = Instantiate(pref);
		item.ID = 0;

		item.transform.parent = rootInterface;
		item.transform.localScale = Vector3.one;
		item.transform.position = v;

		switch (mode)
		{
			case 0:
				item.label.text = root.root;
				item.labelDig.text = root.stat.ToString();
				break;
			case 2:
				item.label.text = root.root;
				item.labelDig.text = root.stat.ToString();
				break;
			default:
				item.label.text = root.text;
				item.labelDig.text = root.stat.ToString();
				break;
		}

		// Width is the label's preferred width capped at the label rect width, plus 8, and height
		// is the preferred height plus 2. A preferred width of 50 in a 120-wide rect gives 58.
		Vector2 v2 = item.GetComponent<RectTransform>().sizeDelta;
		if (item.label.preferredWidth < item.label.GetComponent<RectTransform>().rect.width)
		{
			v2.x = item.label.preferredWidth + 8;
		}
		else
		{
			v2.x = item.label.GetComponent<RectTransform>().rect.width + 8;
		}
		v2.y = item.label.preferredHeight + 2;
		item.GetComponent<RectTransform>().sizeDelta = v2;
		// Scales the collider to the same size so the ray hit area matches the visible box.
		item.collider.localScale = new Vector3(v2.x, v2.y, 0);
	}

	/// <summary>
	/// Parented under rootInterface, so the next JarvisShowRoots clears it along with the items.
	/// </summary>
	void DrawLine(Vector3 v1, Vector3 v2)
	{
		GameObject go = Instantiate(line);
		go.transform.parent = rootInterface;
		go.transform.localScale = Vector3.one;
		LineRenderer lr = go.GetComponent<LineRenderer>();
		lr.SetPosition(0, v1);
		lr.SetPosition(1, v2);
	}

	/// <summary>
	/// Skips children whose name contains "v" and compares the first digit run as a string, so
	/// "p12" matches 12 but "p012" does not; returns null when nothing matches.
	/// </summary>
	Transform GetMeshByID(int id)
	{
		foreach (Transform child in rootPoints)
		{
			if (child.name.Contains("v"))
				continue;

			Match digit = Regex.Match(child.name, "[0-9]+");

			if (digit.Value != id.ToString())
				continue;

			return child;
		}

		return null;
	}

	void Update()
	{
		// Does nothing while the camera viewport width is below 0.01.
		if (cam.rect.width < 0.01f)
			return;

		RaycastHit hit;
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);

		if (Physics.Raycast(ray, out hit))
		{
			if (curCollider != hit.collider)
			{
				if (curCollider != null)
				{
					// The hit collider's grandparent must carry the JarvisItem that receives the
					// pointer calls.
					curCollider.transform.parent.parent.GetComponent<JarvisItem>().MouseExit();
				}

				curCollider = hit.collider;
				curCollider.transform.parent.parent.GetComponent<JarvisItem>().MouseEnter();
			}
		}
		else
		{
			if (curCollider != null)
			{
				// Clearing here makes the next hit on any collider, even the same one, count as a
				// new enter.
				curCollider = null;
			}
		}

		if (curCollider != null && Input.GetMouseButtonDown(0))
		{
			curCollider.transform.parent.parent.GetComponent<JarvisItem>().MouseDown();
		}

		if (curCollider != null && Input.GetMouseButtonUp(0))
		{
			curCollider.transform.parent.parent.GetComponent<JarvisItem>().MouseUp();
		}

		//sorting
		if (toggle.isOn == false)
			return;

		// One pass over adjacent children. When the nearer one comes first, it moves to the
		// farther one's index, so nearer items drift later in sibling order, which the UI draws on
		// top. A full sort can take several frames.
		for (int i = 0; i < rootInterface.childCount - 1; i++)
		{
			Transform t1 = rootInterface.GetChild(i);
			Transform t2 = rootInterface.GetChild(i + 1);

			float d1 = (cam.transform.position - t1.position).magnitude;
			float d2 = (cam.transform.position - t2.position).magnitude;

			int index1 = t1.GetSiblingIndex();
			int index2 = t2.GetSiblingIndex();

			if (d1 < d2)
			{
				if (index1 < index2)
				{
					t1.SetSiblingIndex(index2);
				}
			}
		}
	}

}

/// <summary>
/// Serializable record pairing a root string with an id and a stat count.
/// </summary>
[Serializable]
public class DC_JarvisRootItem
{
	public string root;
	public int id;
	public int stat;
}
