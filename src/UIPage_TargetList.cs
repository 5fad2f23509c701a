/*
 * Lists the user's targets as rows taken from DynamicElementPool. Awake shows the loading
 * indicator and asks MainModel for the user data; Show subscribes ParseTargets to
 * on_targets_list_loaded, and ParseTargets builds the rows and hides the indicator. The rows are
 * therefore built only if that message arrives after Show. Hide unsubscribes, clears the rows and
 * sets the static close flag before closing the window.
 */
using Caltevex;
using System;
using System.Collections;
using UnityEngine;

public class UIPage_TargetList : MonoBehaviour
{
  public UITargetNode target_node;
  public GameObject targets_container;
  private static bool close;
  private UIWindow window;
  /// <summary>
  /// The number of targets at the last ParseTargets.
  /// </summary>
  private int targets_count;
  private float interval = 0.1f;
  private float nextTime;
  private Coroutine place_cor;

  private void Awake()
  {
    this.window = this.transform.GetComponentInChildren<UIWindow>();
    this.window.callHideEnd = new Action(this.Remove);
    EventDispatcher.SendEvent(EventName.LoadingShow);
    MainModel.instance.GetUserData();
  }

  public void CreateNewTarget()
  {
    // The selected target is cleared first, so the target info opens with no target selected.
    MainModel.instance.current_selected_user_target = null;
    MainController.ShowTargetInfo();
  }

  public void ShowTargetInfo()
  {
  }

  public void Show(params object[] args)
  {
    UIPage_TargetList.close = false;
    Messenger.AddListener("on_targets_list_loaded", new Callback(this.ParseTargets));
    this.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    this.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    this.window.IsOpen(true, args);
  }

  private void ParseTargets()
  {
    this.targets_count = MainModel.instance.user_base_info.userTargets.Count;
    this.ClearTargetsContainer();
    for (int index = 0; index < MainModel.instance.user_base_info.userTargets.Count; ++index)
    {
      // Each row is a pooled element looked up by TARGET_NODE, moved under the container with the
      // container's scale, then filled with its index and target.
      GameObject freeBufferElement = DynamicElementPool.instance.getFreeBufferElement(UIElementID.TARGET_NODE.ToString());
      freeBufferElement.transform.SetParent(this.targets_container.transform);
      freeBufferElement.transform.localScale = this.targets_container.transform.localScale;
      freeBufferElement.GetComponent<UITargetNode>().SetData(index, MainModel.instance.user_base_info.userTargets[index]);
    }
    for (int index = 0; index < this.targets_container.transform.childCount; ++index)
    {
      Transform child = this.targets_container.transform.GetChild(index);
      // Rows are stacked 30 units apart downward in world space: child 0 sits at y 0 and child 2
      // at y -60.
      child.position = new Vector3(0.0f, -index * 30, 0.0f);
    }
    // The template node is hidden, since the rows come from the pool and not from it.
    this.target_node.gameObject.SetActive(false);
    EventDispatcher.SendEvent(EventName.LoadingHide);
  }

  private void ClearTargetsContainer()
  {
    if (this.targets_container == null)
      RomanStaticInfo.ErrorLog("---targets_container is null---");
    if (this.targets_container.transform == null)
      RomanStaticInfo.ErrorLog("---targets_container.transform is null---");
    // Every child of the container is destroyed, pooled rows included.
    foreach (Transform transform in this.targets_container.transform)
      UnityEngine.Object.Destroy(transform.gameObject);
  }

  private IEnumerator PlaceTargetsToScene()
  {
    for (int i = 0; i < MainModel.instance.user_base_info.userTargets.Count; ++i)
    {
      yield return new WaitForSeconds(0.5f);
      UITargetNode node = Lib.AddObject<UITargetNode>(this.target_node, this.targets_container.transform);
      // The index passed is the number of targets added since the last ParseTargets, not i; if the
      // count has not changed it is 0 for every node.
      node.SetData(MainModel.instance.user_base_info.userTargets.Count - this.targets_count, MainModel.instance.user_base_info.userTargets[i]);
      node.transform.position = new Vector3(0.0f, -i * 30, 0.0f);
    }
    this.target_node.gameObject.SetActive(false);
  }

  public void Hide(params object[] args)
  {
    Messenger.RemoveListener("on_targets_list_loaded", new Callback(this.ParseTargets));
    this.ClearTargetsContainer();
    UIPage_TargetList.close = true;
    this.window.IsOpen(false, args);
    MainController.ClearAllBottomCustomButtons();
  }

  private void Remove()
  {
    UnityEngine.Object.Destroy(this.gameObject);
  }
}
