// Stand-in of Unity's renderers and particle system: components that hold the values the app sets; they draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		Material m_Material;

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField]
		Mesh m_Mesh;

		[SerializeField]
		List<float> m_BlendShapeWeights = new List<float>();

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		public float GetBlendShapeWeight(int index)
		{
			return index >= 0 && index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			if (index < 0)
			{
				return;
			}
			while (m_BlendShapeWeights.Count <= index)
			{
				m_BlendShapeWeights.Add(0f);
			}
			m_BlendShapeWeights[index] = value;
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField]
		List<Vector3> m_Positions = new List<Vector3>();

		public void SetPosition(int index, Vector3 position)
		{
			while (m_Positions.Count <= index)
			{
				m_Positions.Add(Vector3.zero);
			}
			m_Positions[index] = position;
		}
	}

	public class ParticleSystem : Component
	{
		public float startSpeed = 5f;
		public float startLifetime = 5f;
		public float startSize = 1f;

		[SerializeField]
		MinMaxCurve m_Rate = new MinMaxCurve(10f);

		[SerializeField]
		float m_Radius = 1f;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		[System.Serializable]
		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				constantMin = constant;
				constantMax = constant;
			}
		}

		// Modules are views on their particle system, as Unity's are: setting a member sets the system's value.
		public struct EmissionModule
		{
			readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system)
			{
				m_System = system;
			}

			public MinMaxCurve rate
			{
				get { return m_System.m_Rate; }
				set { m_System.m_Rate = value; }
			}
		}

		public struct ShapeModule
		{
			readonly ParticleSystem m_System;

			internal ShapeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public float radius
			{
				get { return m_System.m_Radius; }
				set { m_System.m_Radius = value; }
			}
		}
	}
}
