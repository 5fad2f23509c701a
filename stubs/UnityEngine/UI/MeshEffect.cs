// Stand-in of Unity's mesh-effect types: BaseMeshEffect, VertexHelper and UIVertex; no mesh is ever built.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public class VertexHelper
	{
		readonly List<UIVertex> m_Stream = new List<UIVertex>();

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(m_Stream);
		}

		public void Clear()
		{
			m_Stream.Clear();
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			m_Stream.AddRange(verts);
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
