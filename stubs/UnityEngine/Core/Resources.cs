// Stand-in of Unity's Resources: views (JSON files) become object trees; asset types get blank assets.
//
// Where: <folder>/<path>.json, the folder being $UNITY_RESOURCES if set (looked at first), else <exe dir>/Resources
// (App.csproj copies src/Resources there). A view is a template: it lives under a hidden inactive object, gets no
// Awake/Update, and Instantiate of it gives live objects. Views are cached per path.
//
// View format (every key optional but "name"; "active" defaults to true):
// {
//   "name": "Page_Login", "active": true, "tag": "Untagged", "layer": 0,
//   "transform": { "sizeDelta": [1080, 1920], "anchorMin": [0, 0], "anchorMax": [1, 1], "anchoredPosition": [0, 0], "pivot": [0.5, 0.5] },
//   "components": [
//     { "type": "UIPage_3D_Login", "fields": { "x": 1, "title": "Child/Title", "mode": "Open" } },
//     { "type": "UnityEngine.Animator", "events": ["AnimBegin", "AnimEnd"], "length": 0.1 },
//     { "type": "CanvasGroup", "enabled": false }
//   ],
//   "children": [ { "name": "Title", "components": [ { "type": "Text", "fields": { "text": "Hello" } } ] } ]
// }
// - "type": a component type; full name, or plain name (the app's types, then UnityEngine's, e.g. "Text", "Animator").
// - Fields (or writable properties) are set by name, from "fields" and from any other key of the component entry.
//   Values: numbers, strings, booleans; enums by name or number; Vector2/3/4, Color, Rect and other structs as
//   [x, y, ...] in field order or {"x": ..}; lists and arrays as [...]; [Serializable] classes as {...};
//   a GameObject or Component field as a path from the view's root ("" = the root, "A/B" = child B of child A),
//   or as "Resources:<path>" for another view (a separate prefab): that view's root, or its component of the field's type;
//   an asset field (Sprite, Texture2D, AudioClip ...) as any string: a blank asset of that name; or as {...}: a blank
//   asset with those fields (e.g. a Mesh's "m_BlendShapeNames").
// - Then, as for any loaded object, null strings become "", null lists/arrays empty, and unset references get
//   placeholders (see Serialization.Placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type t = systemTypeInstance;
			if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject view = View(path);
				if (view == null || t == typeof(Object) || t == typeof(GameObject))
				{
					return view;
				}
				return view.GetComponent(t);
			}
			string key = t.FullName + ":" + path;
			Object asset;
			if (!assets.TryGetValue(key, out asset))
			{
				asset = LoadAsset(path, t);
				assets[key] = asset;
			}
			return asset;
		}

		static string Find(string path, params string[] extensions)
		{
			List<string> folders = new List<string>();
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
			if (!string.IsNullOrEmpty(env))
			{
				folders.Add(env);
			}
			folders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"));
			foreach (string folder in folders)
			{
				foreach (string ext in extensions)
				{
					string file = Path.Combine(folder, path + ext);
					if (File.Exists(file))
					{
						return file;
					}
				}
			}
			return null;
		}

		static string LastPart(string path)
		{
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		static Object LoadAsset(string path, Type t)
		{
			if (t == typeof(TextAsset))
			{
				string file = Find(path, ".txt", ".bytes", ".json");
				if (file == null)
				{
					return null;
				}
				TextAsset text = new TextAsset(File.ReadAllBytes(file));
				text.name = LastPart(path);
				return text;
			}
			return Serialization.Blank(t, LastPart(path));
		}

		static GameObject View(string path)
		{
			GameObject view;
			if (views.TryGetValue(path, out view) && view != null)
			{
				return view;
			}
			string file = Find(path, ".json");
			if (file == null)
			{
				return null;
			}
			JsonData data = JsonMapper.ToObject(File.ReadAllText(file));
			List<KeyValuePair<Component, JsonData>> fields = new List<KeyValuePair<Component, JsonData>>();
			view = Build(data, Player.Templates, LastPart(path), fields);
			foreach (KeyValuePair<Component, JsonData> kv in fields)
			{
				Apply(kv.Key, kv.Value, view);
			}
			Serialization.Load(view);
			views[path] = view;
			return view;
		}

		static bool Has(JsonData obj, string key)
		{
			return obj.IsObject && ((IDictionary)obj).Contains(key);
		}

		static GameObject Build(JsonData node, GameObject parent, string defaultName, List<KeyValuePair<Component, JsonData>> fields)
		{
			GameObject go = new GameObject(Has(node, "name") ? (string)node["name"] : defaultName);
			go.transform.SetParent(parent.transform, false);
			if (Has(node, "active"))
			{
				go.activeSelfValue = (bool)node["active"];
			}
			if (Has(node, "tag"))
			{
				go.tag = (string)node["tag"];
			}
			if (Has(node, "layer"))
			{
				go.layer = (int)node["layer"];
			}
			if (Has(node, "transform"))
			{
				fields.Add(new KeyValuePair<Component, JsonData>(go.transform, node["transform"]));
			}
			if (Has(node, "components"))
			{
				foreach (JsonData entry in node["components"])
				{
					string typeName = (string)entry["type"];
					Type t = ResolveType(typeName);
					if (t == null)
					{
						Debug.LogError("Resources: no component type " + typeName);
						continue;
					}
					Component c = Player.CreateComponent(go, t);
					JsonData values = new JsonData();
					values.SetJsonType(JsonType.Object);
					foreach (string key in entry.Keys)
					{
						if (key == "fields")
						{
							foreach (string f in entry["fields"].Keys)
							{
								values[f] = entry["fields"][f];
							}
						}
						else if (key == "enabled" && c is Behaviour)
						{
							((Behaviour)c).enabled = (bool)entry["enabled"];
						}
						else if (key != "type")
						{
							values[key] = entry[key];
						}
					}
					fields.Add(new KeyValuePair<Component, JsonData>(c, values));
				}
			}
			if (Has(node, "children"))
			{
				foreach (JsonData child in node["children"])
				{
					Build(child, go, "GameObject", fields);
				}
			}
			return go;
		}

		// A component type by full name, else by plain name (the app's types first, then UnityEngine's).
		static Type ResolveType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found))
			{
				return found;
			}
			Type byName = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try
				{
					all = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					all = e.Types;
				}
				foreach (Type t in all)
				{
					if (t == null || !typeof(Component).IsAssignableFrom(t))
					{
						continue;
					}
					if (t.FullName == name)
					{
						types[name] = t;
						return t;
					}
					if (t.Name == name && (byName == null || (byName.Assembly == typeof(Object).Assembly && t.Assembly != typeof(Object).Assembly)))
					{
						byName = t;
					}
				}
			}
			types[name] = byName;
			return byName;
		}

		static void Apply(object target, JsonData values, GameObject root)
		{
			Type type = target.GetType();
			foreach (string key in values.Keys)
			{
				FieldInfo f = FindField(type, key);
				if (f != null)
				{
					f.SetValue(target, Convert(values[key], f.FieldType, root));
					continue;
				}
				PropertyInfo p = type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null && p.CanWrite)
				{
					p.SetValue(target, Convert(values[key], p.PropertyType, root), null);
					continue;
				}
				Debug.LogWarning("Resources: no field " + key + " on " + type.Name);
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}

		static object Convert(JsonData v, Type t, GameObject root)
		{
			if (v == null)
			{
				return null;
			}
			if (t == typeof(string))
			{
				return v.IsString ? (string)v : v.ToJson();
			}
			if (t.IsEnum)
			{
				return v.IsString ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (int)v);
			}
			if (t.IsPrimitive)
			{
				object n = v.IsBoolean ? (object)(bool)v : v.IsInt ? (object)(int)v : v.IsLong ? (object)(long)v : v.IsDouble ? (object)(double)v : (object)(string)v;
				return System.Convert.ChangeType(n, t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				string path = (string)v;
				Transform at;
				if (path.StartsWith("Resources:"))
				{
					GameObject other = View(path.Substring("Resources:".Length));
					at = other == null ? null : other.transform;
				}
				else
				{
					at = path == "" ? root.transform : root.transform.Find(path);
				}
				if (at == null)
				{
					Debug.LogWarning("Resources: no object " + path + " in view " + root.name);
					return null;
				}
				return t == typeof(GameObject) ? (object)at.gameObject : at.gameObject.GetComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object asset = Serialization.Blank(t, v.IsString ? (string)v : t.Name);
				if (asset != null && v.IsObject)
				{
					Apply(asset, v, root);
				}
				return asset;
			}
			Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (element != null)
			{
				IList list = t.IsArray ? (IList)Array.CreateInstance(element, v.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < v.Count; i++)
				{
					if (t.IsArray)
					{
						list[i] = Convert(v[i], element, root);
					}
					else
					{
						list.Add(Convert(v[i], element, root));
					}
				}
				return list;
			}
			object value = Serialization.NewPlain(t);
			if (v.IsArray)
			{
				FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < v.Count && i < fs.Length; i++)
				{
					fs[i].SetValue(value, Convert(v[i], fs[i].FieldType, root));
				}
			}
			else
			{
				Apply(value, v, root);
			}
			return value;
		}
	}
}
