// Stand-in of Unity's Transform and RectTransform: the hierarchy (parent, ordered children) and plain position/rotation/scale and rect values; no layout engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		internal virtual Vector3 GetLocalPosition()
		{
			return localPositionValue;
		}

		internal virtual void SetLocalPosition(Vector3 value)
		{
			localPositionValue = value;
		}

		public Transform parent
		{
			get { return parentValue; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentValue))
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null)
			{
				parentValue.children.Remove(this);
			}
			else
			{
				Player.RemoveRoot(gameObject);
			}
			parentValue = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			else
			{
				Player.AddRoot(gameObject);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (!wasActive && gameObject.activeInHierarchy)
			{
				Player.Activated(gameObject);
			}
			else if (wasActive && !gameObject.activeInHierarchy)
			{
				Player.Deactivated(gameObject);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentValue != null)
				{
					t = t.parentValue;
				}
				return t;
			}
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
				{
					if (c.name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		List<Transform> Siblings()
		{
			return parentValue != null ? parentValue.children : Player.RootTransforms();
		}

		public int GetSiblingIndex()
		{
			return Siblings().IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> list = Siblings();
			list.Remove(this);
			if (index < 0)
			{
				index = 0;
			}
			if (index > list.Count)
			{
				index = list.Count;
			}
			list.Insert(index, this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { SetLocalPosition(value); }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 lossyScale
		{
			get { return parentValue != null ? Vector3.Scale(parentValue.lossyScale, localScaleValue) : localScaleValue; }
		}

		public Vector3 position
		{
			get { return parentValue != null ? parentValue.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentValue != null ? parentValue.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentValue != null ? parentValue.rotation * localRotationValue : localRotationValue; }
			set { localRotationValue = parentValue != null ? Quaternion.Inverse(parentValue.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationValue.eulerAngles; }
			set { localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotationValue = localRotationValue * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		Vector2 pivotValue = new Vector2(0.5f, 0.5f);
		Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		Vector2 anchoredPositionValue;
		float z;

		internal RectTransform()
		{
		}

		RectTransform ParentRect
		{
			get { return parentValue as RectTransform; }
		}

		// The point in the parent's local space that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			RectTransform p = ParentRect;
			if (p == null)
			{
				return Vector2.zero;
			}
			Rect r = p.rect;
			float ax = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
			float ay = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 a = anchoredPositionValue + AnchorReference();
			return new Vector3(a.x, a.y, z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			anchoredPositionValue = new Vector2(value.x, value.y) - AnchorReference();
			z = value.z;
		}

		Vector2 ParentSize()
		{
			RectTransform p = ParentRect;
			if (p == null)
			{
				return Vector2.zero;
			}
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				float w = ps.x * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
				float h = ps.y * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
				return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
			}
		}

		public Vector2 anchoredPosition
		{
			get { return anchoredPositionValue; }
			set { anchoredPositionValue = value; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(anchoredPositionValue.x, anchoredPositionValue.y, z); }
			set
			{
				anchoredPositionValue = new Vector2(value.x, value.y);
				z = value.z;
			}
		}

		public Vector2 sizeDelta
		{
			get { return sizeDeltaValue; }
			set { sizeDeltaValue = value; }
		}

		public Vector2 anchorMin
		{
			get { return anchorMinValue; }
			set { anchorMinValue = value; }
		}

		public Vector2 anchorMax
		{
			get { return anchorMaxValue; }
			set { anchorMaxValue = value; }
		}

		public Vector2 pivot
		{
			get { return pivotValue; }
			set { pivotValue = value; }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPositionValue - Vector2.Scale(sizeDeltaValue, pivotValue); }
			set
			{
				Vector2 max = offsetMax;
				SetOffsets(value, max);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPositionValue + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
			set
			{
				Vector2 min = offsetMin;
				SetOffsets(min, value);
			}
		}

		void SetOffsets(Vector2 min, Vector2 max)
		{
			sizeDeltaValue = max - min;
			anchoredPositionValue = min + Vector2.Scale(sizeDeltaValue, pivotValue);
		}

		internal void CopyFrom(RectTransform o)
		{
			anchorMinValue = o.anchorMinValue;
			anchorMaxValue = o.anchorMaxValue;
			pivotValue = o.pivotValue;
			sizeDeltaValue = o.sizeDeltaValue;
			anchoredPositionValue = o.anchoredPositionValue;
			z = o.z;
			localRotation = o.localRotation;
			localScale = o.localScale;
		}
	}
}
