/*
 * Global-namespace fader. Hide closes the linked window, or animates the fader closed when there
 * is none. An animation start while closed repeats Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFader : MonoBehaviour
{
    public Caltevex.UIWindow window;

    bool open;
    void Awake()
    {		
        open = true;
        GetComponent<Animator>().SetBool("IsOpen", open);
    }

    public void Hide()
    {		
        if (window != null)
            window.IsOpen(false);
        else
        {
            open = false;
            GetComponent<Animator>().SetBool("IsOpen", open);
        }
    }
    void AnimBegin()
    {
        // With no window, this sets the animator's IsOpen bool false again.
        if (!open) Hide();
    }
    void AnimEnd()
    {		
    }
}
