// Stand-in of Graph Maker's graph node: only named by the app's path-finding interface.
using UnityEngine;

public class WMG_Node : MonoBehaviour
{
}
