/*
 * Drives a full-screen loading overlay and an error window through dispatcher events registered in
 * Awake. Show raises the overlay and starts a countdown. Update ticks it down and, on expiry,
 * clears the server wait state and raises the error event with "Time Out". The static showError
 * flag is set by ShowError and cleared only by HideError, and while it is set Hide does nothing,
 * so the error stays on screen until dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can read whether the overlay is up; it is true from Show until a Hide
    /// that is not blocked by showError.
    /// </summary>
    public static bool hold;
    public static bool showError;
    public GameObject loading;
    public GameObject connectError;
    public Text labelTimer;
    public Caltevex.UIWindow windowError;
    public Caltevex.UILabel labelError;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Seconds left before the timeout fires; zero or below means no countdown is running and
    /// Update returns at once.
    /// </summary>
    private float timer;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        Hide();
        EventDispatcher.Add(EventName.LoadingShow, Show);
        EventDispatcher.Add(EventName.LoadingHide, Hide);
        EventDispatcher.Add(EventName.LoadingErrorShow, ShowError);
        EventDispatcher.Add(EventName.LoadingErrorHide, HideError);
        EventDispatcher.Add(EventName.ConnectError, ConnectError);
        EventDispatcher.Add(EventName.ConnectSuccess, ConnectSuccess);
        // Dismissing the connection error runs the same handler as a successful connect.
        EventDispatcher.Add(EventName.ConnectErrorHide, ConnectSuccess);
    }

    void Show()
    {
        hold = true;
        // 3600 seconds, so the overlay waits one hour before Update reports a timeout.
        timer = 3600.0f;
        canvasGroup.alpha = 1.0f;
        canvasGroup.blocksRaycasts = true;
        loading.SetActive(true);
    }

    public void Hide()
    {
        if (showError)
        {
            return;
        }
        hold = false;
        timer = 0.0f;
        canvasGroup.alpha = 0.0f;
        canvasGroup.blocksRaycasts = false;
        loading.SetActive(false);
        Server.waitJob = false;
    }

    void ConnectError()
    {
        connectError.SetActive(true);
    }

    void ConnectSuccess()
    {
        connectError.SetActive(false);
        UIPage_3D_BottomMenu.ready = true;
        UIPage_3D_BottomMenu.sendReady = false;
        EventDispatcher.SendEvent(EventName.PageDescHide);
    }

    void ShowError(params object[] args) {
        if ((UserData.accessLevel != null && UserData.accessLevel.Contains(Role.ROOT.ToString())) || UserData.ownerUser.name=="devuser") {
            showError = true;
            var msg = (string)args[0];
            labelError.text = msg;
            canvasGroup.alpha = 1.0f;
            canvasGroup.blocksRaycasts = true;
            timer = 0.0f;
            loading.SetActive(false);
            windowError.IsOpen(true, 0.0f);
        } else {
            DebugLog.Write("Недостаточный уровень доступа для детального анализа ошибки!!!");
        }

        // Sent after showError is set, so in the detailed case Hide returns early and the overlay
        // stays behind the error window; otherwise the overlay is hidden.
        EventDispatcher.SendEvent(EventName.LoadingHide);

        if (args.Length > 1)
        {
            var type = (TypeError)(int)args[1];
        }
    }

    public void HideError()
    {
        showError = false;
        windowError.IsOpen(false, 0.0f);
        Hide();
    }

    void Update()
    {
        if (timer <= 0.0f)
        {
            return;
        }

        timer -= Time.deltaTime;

        if (timer <= 0.0f)
        {
            Server.waitJob = false;
            Server.lastUID = string.Empty;
            loading.SetActive(false);
            EventDispatcher.SendEvent(EventName.LoadingErrorShow, "Time Out");
        }
        labelTimer.text = string.Empty;
    }
}
