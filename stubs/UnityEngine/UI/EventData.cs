// Stand-in of Unity's event data: BaseEventData and PointerEventData hold the values of one UI event.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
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
			button = InputButton.Left;
		}

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int clickCount { get; set; }
		public InputButton button { get; set; }
	}
}
