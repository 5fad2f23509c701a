using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Caltevex;

/// <summary>
/// Предметы на интерфейсе.
/// </summary>
public class CubeItem : MonoBehaviour {
	/// <summary>
	/// Порядковый номер предмета по кубу.
	/// </summary>
	public int linkID;

	/// <summary>
	/// Уровень доступа к этому чему-либо.
	/// </summary>
	public LevelAccess levelAccess;

	/// <summary>
	/// Меш к которому привязывается предмет.
	/// </summary>
	public Transform linkMesh;

	/// <summary>
	/// Луч.
	/// </summary>
	public CubeRay ray;

	/// <summary>
	/// Смещение.
	/// </summary>
	[HideInInspector]
	public float offset;
	
	/// <summary>
	/// Камера.
	/// </summary>
	Camera cam;

	public bool showed;

	/// <summary>
	/// Окно.
	/// </summary>
	[HideInInspector]
	public UIWindow window;

	/// <summary>
	/// Компонент прозрачности и отображения.
	/// </summary>
	public CanvasGroup cg;

	/// <summary>
	/// Отображать ли в рендере.
	/// </summary>
	public bool rend;

	/// <summary>
	/// Увеличивается или уменьшается элемент.
	/// </summary>
	bool zooming;
	
	/// <summary>
	/// Расстояние до камеры.
	/// </summary>
	[HideInInspector]
	public float camDistance;
	
	/// <summary>
	/// Информация о размере и координатах на экране.
	/// </summary>
	[HideInInspector]
	public Rect rect;

	GameObject iconSelected;

	void Awake () {
		cam = Camera.main;
		cg = GetComponent<CanvasGroup>();
		foreach(Camera curCam in Camera.allCameras) {
			if ((curCam.cullingMask & (1 << gameObject.layer)) == 0) continue;
			cam = curCam;
			break;
		}

		zooming = true;

		UIButton selectButton = GetComponentInChildren<UIButton> ();
		if (selectButton != null && selectButton.skin != null && selectButton.skin.icons.Count > 1) {
			iconSelected = selectButton.skin.icons[1].gameObject;
		}

		EventDispatcher.Add(EventName.UI_ComponentChanged, UI_ComponentChanged);
	}
	
	/// <summary>
	/// Show this item.
	/// </summary>
	public void Show() {
		showed = true;
		if(window == null) window = GetComponentInChildren<UIWindow>();
		if(window != null) {
			window.IsOpen(true, 0);
			window.Raycast(true);
		}
	}
	
	/// <summary>
	/// Скрываем предмет.
	/// </summary>
	public void Hide() {
		showed = false;
		window.IsOpen(false, 0);
		window.Raycast(false);
		if(ray != null) Destroy(ray.gameObject);
	}

	/// <summary>
	/// На каждом кадре вычисляем положение и ориентацию меша
	/// </summary>
	void Update () {
		if(cam == null) return;
		camDistance = Vector3.Distance(cam.transform.position, transform.position);

		
		if(linkMesh == null) {
			Destroy(gameObject);
			return;
		}
		
		transform.position = linkMesh.position + linkMesh.position.normalized * offset;
		transform.LookAt (cam.transform, cam.transform.up);
		// Если хотим перемещать куб, то блокируем клики у элементов на кубе
		if(window != null) window.BlockRaycast(!CameraManager.move);
	}

	public UIWindow GetWindow() {
		if(window == null) window = GetComponentInChildren<UIWindow>();
		return window;
	}

	/// <summary>
	/// При нажатии пункт меню.
	/// </summary>
	public void OnDown() {
		CameraManager.cubeItemOver = true;
	}

	public void Selected(bool value) {
		if (iconSelected == null) {
			return;
		}
		iconSelected.SetActive (value);
	}
	
	void UI_ComponentChanged() {
		rect = Lib.GetBoundTransform(transform);
	}
}
