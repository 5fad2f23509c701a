// The stand-in's serialized fields, as Unity's serializer treats them: which fields count, their defaults,
// deep copies for Instantiate, and placeholders for unset references on loaded objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 5;
		const int MaxPlaceholderDepth = 2;
		static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

		static bool IsCore(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		// Serialized: public or [SerializeField]; not static, const, readonly or [NonSerialized]; of a type Unity serializes.
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (cache.TryGetValue(type, out list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
					{
						continue;
					}
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					if (IsSerializable(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			cache[type] = list;
			return list;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsValueType)
			{
				return !t.IsGenericType;
			}
			Type e = ElementType(t);
			if (e != null)
			{
				return ElementType(e) == null && IsSerializable(e);
			}
			return IsPlainClass(t);
		}

		// A [Serializable] class of the app or the stand-ins (not .NET's own) that is not a Unity object, a delegate or a
		// collection, with a parameterless constructor.
		static bool IsPlainClass(Type t)
		{
			string ns = t.Namespace ?? "";
			return t.IsClass && t != typeof(object) && !ns.StartsWith("System") && !ns.StartsWith("Microsoft") && !ns.StartsWith("Mono") && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		// Element type of T[] or List<T>, else null.
		static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				return t.GetElementType();
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return t.GetGenericArguments()[0];
			}
			return null;
		}

		static object Empty(Type t)
		{
			if (t.IsArray)
			{
				return Array.CreateInstance(t.GetElementType(), 0);
			}
			return Activator.CreateInstance(t);
		}

		internal static object NewPlain(Type t)
		{
			return Activator.CreateInstance(t, true);
		}

		// Defaults the serializer leaves: "" for a null string, an empty List/array, an instance of a plain [Serializable] class.
		internal static void SetDefaults(object target)
		{
			SetDefaults(target, 0);
		}

		static void SetDefaults(object target, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v == null)
				{
					if (t == typeof(string))
					{
						f.SetValue(target, "");
					}
					else if (ElementType(t) != null)
					{
						f.SetValue(target, Empty(t));
					}
					else if (IsPlainClass(t) && depth < MaxDepth)
					{
						v = NewPlain(t);
						f.SetValue(target, v);
					}
				}
				if (v != null && IsPlainClass(t) && depth < MaxDepth)
				{
					SetDefaults(v, depth + 1);
				}
				else if (v != null && ElementType(t) != null && IsPlainClass(ElementType(t)) && depth < MaxDepth)
				{
					foreach (object item in (IList)v)
					{
						if (item != null)
						{
							SetDefaults(item, depth + 1);
						}
					}
				}
			}
		}

		// Copies the serialized fields of a component to its clone; references inside the cloned tree go to their counterparts.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			CopyFields(from, to, map, 0);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
			}
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
			{
				return null;
			}
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type e = ElementType(t);
			if (e != null)
			{
				IList src = (IList)v;
				if (t.IsArray)
				{
					Array arr = Array.CreateInstance(e, src.Count);
					for (int i = 0; i < src.Count; i++)
					{
						arr.SetValue(CopyValue(src[i], e, map, depth), i);
					}
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in src)
				{
					list.Add(CopyValue(item, e, map, depth));
				}
				return list;
			}
			if (IsPlainClass(v.GetType()) && depth < MaxDepth)
			{
				object copy = NewPlain(v.GetType());
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return v;
		}

		// A loaded object (a view, or the scene the start builds): defaults, then placeholders for its unset references.
		internal static void Load(GameObject root)
		{
			bool scene = !Player.IsTemplate(root);
			List<Component> all = new List<Component>();
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (!(c is Transform))
				{
					SetDefaults(c);
					all.Add(c);
				}
			}
			foreach (Component c in all)
			{
				Placeholders(c, 0, scene);
			}
		}

		// Where a serialized Component or GameObject field is null: a descendant named as the field, else the first matching
		// component among the descendants (depth first), then on the object itself, else one elsewhere in the scene (for a scene
		// object: any component type but Transform; for a view: only the app's own MonoBehaviour types, so that no second
		// singleton is made), else a new active child named after the field carrying it (a GameObject field: a new child).
		// Asset fields (Sprite, Texture2D, AudioClip ...) get a blank asset. Placeholders' own fields go down MaxPlaceholderDepth levels.
		static void Placeholders(Component c, int depth, bool scene)
		{
			GameObject go = c.gameObject;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				Type t = f.FieldType;
				if (!typeof(Object).IsAssignableFrom(t) || (Object)f.GetValue(c) != null)
				{
					continue;
				}
				Object value = null;
				if (t == typeof(GameObject))
				{
					Transform named = Named(go.transform, f.Name);
					value = named != null ? named.gameObject : NewChild(go, f.Name);
				}
				else if (typeof(Component).IsAssignableFrom(t))
				{
					value = FindComponent(go, t, f.Name, scene);
					if (value == null && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour))
					{
						GameObject child = NewChild(go, f.Name);
						Component added = child.AddComponent(t);
						value = added;
						if (depth < MaxPlaceholderDepth)
						{
							Placeholders(added, depth + 1, scene);
						}
					}
				}
				else
				{
					value = Blank(t, f.Name);
				}
				if (value != null)
				{
					f.SetValue(c, value);
				}
			}
		}

		static GameObject NewChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		static Transform Named(Transform t, string name)
		{
			foreach (Transform child in t.children)
			{
				if (child.name == name)
				{
					return child;
				}
				Transform found = Named(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static Component FindComponent(GameObject go, Type t, string fieldName, bool scene)
		{
			Transform named = Named(go.transform, fieldName);
			if (named != null && named.gameObject.GetComponent(t) != null)
			{
				return named.gameObject.GetComponent(t);
			}
			foreach (Transform child in go.transform.children)
			{
				Component[] found = child.gameObject.GetComponentsInChildren(t, true);
				if (found.Length > 0)
				{
					return found[0];
				}
			}
			Component own = go.GetComponent(t);
			if (own != null)
			{
				return own;
			}
			bool appType = typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly;
			if ((scene && !typeof(Transform).IsAssignableFrom(t)) || appType)
			{
				return Player.FindInScene(t);
			}
			return null;
		}

		// A blank asset of the type (or of its first concrete subtype in the same assembly), named as given; null if none can be made.
		internal static Object Blank(Type t, string name)
		{
			Type concrete = t;
			if (t.IsAbstract || t == typeof(Object))
			{
				concrete = null;
				if (t != typeof(Object))
				{
					foreach (Type s in t.Assembly.GetTypes())
					{
						if (t.IsAssignableFrom(s) && !s.IsAbstract && s.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
						{
							concrete = s;
							break;
						}
					}
				}
			}
			if (concrete == null || concrete.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			Object asset = (Object)Activator.CreateInstance(concrete, true);
			asset.name = name;
			return asset;
		}
	}
}
