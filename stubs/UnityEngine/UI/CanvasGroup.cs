// Stand-in of Unity's CanvasGroup: holds alpha and the interactable/raycast flags that Selectables below it obey.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		float m_Alpha = 1f;

		[SerializeField]
		bool m_Interactable = true;

		[SerializeField]
		bool m_BlocksRaycasts = true;

		[SerializeField]
		bool m_IgnoreParentGroups;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}
	}
}
