// Stand-in of Graph Maker's link between two nodes: only named by the app's path-finding interface.
using UnityEngine;

public class WMG_Link : MonoBehaviour
{
}
