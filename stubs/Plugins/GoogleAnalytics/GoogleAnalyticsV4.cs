// Stand-in of the Google Analytics plugin's tracker component: the app only declares a field of this type.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
}
