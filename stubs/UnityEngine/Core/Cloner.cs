// The stand-in's Instantiate: clones a whole object tree with its components and their serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go.transform;
			}
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				// An asset: a copy of it.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneObject(source, null, map, pairs);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				Serialization.CopyFields(p.Key, p.Value, map);
			}
			if (parent != null)
			{
				clone.transform.SetParent(parent, worldPositionStays);
			}
			clone.SetActive(source.activeSelf);
			return go != null ? (Object)clone : map[comp];
		}

		// Builds the copy inactive (its root), so that no Awake runs before every field is copied.
		static GameObject CloneObject(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject g = new GameObject(src.name);
			g.activeSelfValue = parent != null && src.activeSelfValue;
			g.tag = src.tag;
			g.layer = src.layer;
			if (parent != null)
			{
				g.transform.SetParent(parent.transform, false);
			}
			((RectTransform)g.transform).CopyFrom((RectTransform)src.transform);
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component n = Player.CreateComponent(g, c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)n).enabled = b.enabled;
				}
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.children)
			{
				CloneObject(child.gameObject, g, map, pairs);
			}
			return g;
		}
	}
}
