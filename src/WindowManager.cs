/*
 * Opens the friend messages view on the first bottom-menu page found in the scene.
 */
using UnityEngine;

public class WindowManager : MonoBehaviour
{
    public static void Show_FriendMessages2()
    {
    	FindObjectOfType<UIPage_3D_BottomMenu> ().ShowFriendMessages ();
    }
}
