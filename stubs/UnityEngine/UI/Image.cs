// Stand-in of Unity's Image component: holds its sprite; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField]
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// Sizes the rect to the sprite's pixel size.
		public override void SetNativeSize()
		{
			if (m_Sprite != null)
			{
				rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
			}
		}
	}
}
