// Stand-in of Unity's plain assets: Material, Mesh, TextAsset and AssetBundle. Blank ones hold nothing; no asset bundle can be read.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

		// A blank material.
		internal Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<string, Vector2> kv in source.m_TextureScales)
			{
				m_TextureScales[kv.Key] = kv.Value;
			}
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			m_TextureScales[name] = value;
		}
	}

	public sealed class Mesh : Object
	{
		readonly List<string> m_BlendShapeNames = new List<string>();

		// A blank mesh: no blend shapes.
		public Mesh()
		{
		}

		public int blendShapeCount { get { return m_BlendShapeNames.Count; } }

		public string GetBlendShapeName(int shapeIndex)
		{
			return m_BlendShapeNames[shapeIndex];
		}

		public int GetBlendShapeIndex(string blendShapeName)
		{
			return m_BlendShapeNames.IndexOf(blendShapeName);
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		// A blank text asset: empty.
		internal TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
	}

	// No asset bundle can be read here: loading one ends with a null bundle.
	public sealed class AssetBundle : Object
	{
		AssetBundle()
		{
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return new T[0];
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get { return null; } }
	}
}
