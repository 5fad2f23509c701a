/*
 * Loads the per-user sound and notification switches and the shared quality level from PlayerPrefs
 * into the controls, and writes them back when they change. The sound and notification keys are
 * prefixed with the owner user's id, while setup_quality is the same for every user. OnValueChange
 * runs once at the end of Awake, so opening the page already saves the loaded values, pushes an
 * update, reapplies the volume and sends the launcher data.
 */
using Caltevex;
using UnityEngine;
using UnityEngine.UI;

public class UIPage_Setup : MonoBehaviour
{
  public string title;
  public UICheckbox checkSound;
  public Dropdown selQuality;
  public UICheckbox checkSetup1;
  public UICheckbox checkSetup2;
  public UICheckbox checkSetup3;
  public UICheckbox checkSetup4;
  public UICheckbox checkSetup5;
  private UIWindow window;

  private void Awake()
  {
    this.window = this.transform.GetComponentInChildren<UIWindow>();
    this.window.callHideEnd = this.Remove;
    this.checkSound.check = PlayerPrefs.GetInt(UserData.ownerUser.id + "setup_sound", 1) == 1;
    // The stored level maps to a dropdown index: 6 to 0, 7 to 1 and 8 to 2. A missing key reads as
    // 8, which gives index 2; any other value leaves the dropdown as it was.
    switch (PlayerPrefs.GetInt("setup_quality", 8))
    {
      case 6:
        this.selQuality.value = 0;
        break;
      case 7:
        this.selQuality.value = 1;
        break;
      case 8:
        this.selQuality.value = 2;
        break;
    }
    this.checkSetup1.check = PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.OFFLINE_NOTIFICATION.ToString(), 1) == 1;
    this.checkSetup2.check = PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.ONLINE_NOTIFICATION.ToString(), 1) == 1;
    this.checkSetup3.check = PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.TYPING_NOTIFICATION.ToString(), 1) == 1;
    this.OnValueChange();
  }

  public void Show(params object[] args)
  {
    this.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    this.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    this.window.IsOpen(true, args);
    EventDispatcher.SendEvent(EventName.Page3DTitleShow, this.title);
  }

  public void Hide(params object[] args)
  {
    this.window.IsOpen(false, args);
    EventDispatcher.SendEvent(EventName.Page3DTitleHide);
  }

  private void Remove()
  {
    UnityEngine.Object.Destroy(this.gameObject);
  }

  public void QualityChange(Dropdown dd)
  {
    // This is the inverse of the Awake mapping: index 1 sets and saves level 7. Other indices
    // change nothing, but Save is still called.
    switch (dd.value)
    {
      case 0:
        QualitySettings.SetQualityLevel(6);
        PlayerPrefs.SetInt("setup_quality", 6);
        DebugLog.Write("setup_quality 6");
        break;
      case 1:
        QualitySettings.SetQualityLevel(7);
        PlayerPrefs.SetInt("setup_quality", 7);
        DebugLog.Write("setup_quality 7");
        break;
      case 2:
        QualitySettings.SetQualityLevel(8);
        PlayerPrefs.SetInt("setup_quality", 8);
        DebugLog.Write("setup_quality 8");
        break;
    }
    PlayerPrefs.Save();
  }

  public void OnValueChange()
  {
    PlayerPrefs.SetInt(UserData.ownerUser.id + "setup_sound", this.checkSound.check ? 1 : 0);
    PlayerPrefs.SetInt(UserData.ownerUser.id + MainModel.SetupFlags.OFFLINE_NOTIFICATION.ToString(), this.checkSetup1.check ? 1 : 0);
    PlayerPrefs.SetInt(UserData.ownerUser.id + MainModel.SetupFlags.TYPING_NOTIFICATION.ToString(), this.checkSetup3.check ? 1 : 0);
    PlayerPrefs.SetInt(UserData.ownerUser.id + MainModel.SetupFlags.ONLINE_NOTIFICATION.ToString(), this.checkSetup2.check ? 1 : 0);
    PlayerPrefs.Save();
    // The push update is sent after saving, so it follows the new flags.
    MainModel.instance.push_model.SendUpdate();
    // Sound is only on or off: a checked box gives volume 1 and an unchecked one gives 0.
    float volume = this.checkSound.check ? 1f : 0.0f;
    EventDispatcher.SendEvent(EventName.SoundVolume, volume);
    // With checkSetup1 (OFFLINE_NOTIFICATION) off, the launcher gets the login with an empty
    // password and server; with it on, the stored password and server are sent.
    if (!this.checkSetup1.check)
      LauncherConnector.instance.SendUserDataToLauncher(Login.login, string.Empty, string.Empty);
    else
      LauncherConnector.instance.SendUserDataToLauncher(Login.login, Login.pass, Login.server);
  }
}
