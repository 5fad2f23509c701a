// Stand-in of Unity's EventSystem: the current one and its selected object; no input module, no raycasts.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		void Awake()
		{
			current = this;
		}

		// Deselects the old object and selects the new one, through their ISelectHandler/IDeselectHandler components.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			if (selected == m_CurrentSelected)
			{
				return;
			}
			if (pointer == null)
			{
				pointer = new BaseEventData(this);
			}
			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, null);
		}

		// No pointer is ever over the UI here.
		public bool IsPointerOverGameObject()
		{
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}
	}
}
