/*
 * Sends the typed text out as a ParsingAsk event and fills the page from the DC_Parsing reply that
 * comes back through the ParsingAnswer event. Awake must run first: it hides the pair template,
 * subscribes the answer handler and makes the window's hide-end destroy the page. The stored reply
 * decides each frame whether the tree button is enabled, and TreeWindow passes it on to Page_Tree.
 */
using Caltevex;
using System;
using UnityEngine;

public class UIPage_Parsing : MonoBehaviour
{
  public UIInputField labelInput;
  public UILabel labelTarget;
  public UILabel labelTheme;
  public UILabel labelRema;
  public UILabel labelTime;
  public UIParsingPair prefPair;
  public Transform rootPairs;
  public UIButton buttonTree;
  /// <summary>
  /// Null until the first answer arrives; while it is null the tree button stays disabled and
  /// TreeWindow does nothing.
  /// </summary>
  private DC_Parsing dataParsing;
  private bool clear;
  private UIWindow window;

  private void Awake()
  {
    // The template row stays inactive; ParsingAnswer makes one copy of it for each pair.
    this.prefPair.gameObject.SetActive(false);
    this.window = this.transform.GetComponentInChildren<UIWindow>();
    this.window.callHideEnd = new Action(this.Remove);
    EventDispatcher.Add(EventName.ParsingAnswer, new Action<object[]>(this.ParsingAnswer));
  }

  public void Show(params object[] args)
  {
    // Zeroing the position and the size delta snaps the rect to its anchors.
    this.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    this.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    this.window.IsOpen(true, args);
    EventDispatcher.SendEvent(EventName.SplitterSetIndex, 1);
    EventDispatcher.SendEvent(EventName.SplitterOn);
  }

  public void Hide(params object[] args)
  {
    this.window.IsOpen(false, args);
  }

  private void Remove()
  {
    UnityEngine.Object.Destroy(this.gameObject);
  }

  public void ParsingAsk()
  {
    // Empty input sends nothing, so the loading indicator is not shown.
    if (this.labelInput.text == string.Empty)
      return;
    EventDispatcher.SendEvent(EventName.LoadingShow);
    EventDispatcher.SendEvent(EventName.ParsingAsk, this.labelInput.text);
  }

  private void ParsingAnswer(params object[] args)
  {
    EventDispatcher.SendEvent(EventName.LoadingHide);
    // The reply is the first argument, and the current input text is stored on it as its source
    // string.
    this.dataParsing = (DC_Parsing) args[0];
    this.dataParsing.sourceString = this.labelInput.text;
    this.labelTarget.text = this.dataParsing.objective;
    this.labelTheme.text = this.dataParsing.subject;
    this.labelRema.text = this.dataParsing.rheme;
    this.labelTime.text = this.dataParsing.tense;
    // Old pair rows are removed first so that repeated answers don't pile up rows; each pair then
    // gets one row, with dom in the first label and dep in the second.
    Lib.RemoveObjects(this.rootPairs);
    foreach (DC_ParsingPair dcParsingPair in this.dataParsing.all_pairs.pair_array)
    {
      UIParsingPair parsingPair = Lib.AddObject<UIParsingPair>(this.prefPair, this.rootPairs, true);
      parsingPair.labelText1.text = dcParsingPair.dom;
      parsingPair.labelText2.text = dcParsingPair.dep;
    }
  }

  public void TreeWindow()
  {
    if (this.dataParsing == null)
      return;
    EventDispatcher.SendEvent(EventName.WindowShow, "Page_Tree", 0, this.dataParsing);
  }

  public void ClearText()
  {
    this.labelInput.text = string.Empty;
  }

  public void SendText()
  {
    this.ParsingAsk();
  }

  private void Update()
  {
    // This is checked every frame, so the button follows dataParsing.
    this.buttonTree.disabled = this.dataParsing == null;
    if (!Input.GetKeyUp(KeyCode.F4))
      return;
    // F4 fills the input with a fixed sample sentence without sending it.
    this.labelInput.text = "Я точно не уверен в том, что каждый человек имеет собственное представление об устройстве тех структур мироздания, которые видны невооружённым глазом";
  }
}
