// Stand-in of Unity's layout groups: hold their settings; no layout is done.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public virtual float preferredWidth
		{
			get { return 0f; }
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField]
		Vector2 m_CellSize = new Vector2(100f, 100f);

		[SerializeField]
		Vector2 m_Spacing = Vector2.zero;

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}

		// The width of the active children set in one row.
		public override float preferredWidth
		{
			get
			{
				int count = 0;
				foreach (Transform child in transform)
				{
					if (child.gameObject.activeSelf)
					{
						count++;
					}
				}
				return count == 0 ? 0f : count * m_CellSize.x + (count - 1) * m_Spacing.x;
			}
		}
	}
}
