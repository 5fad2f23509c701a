// Stand-in of Unity's event data: BaseEventData and PointerEventData hold the values of one UI event.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used
		{
			get { return m_Used; }
		}

		public virtual void Use()
		{
			m_Used = true;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem.currentSelectedGameObject; }
			set { m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			pointerId = -1;
			button = InputButton.Left;
		}

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int clickCount { get; set; }
		public InputButton button { get; set; }
	}
}
