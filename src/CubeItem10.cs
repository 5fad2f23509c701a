/*
 * Makes one copy of ps under the same parent, position and rotation, then turns the copy half a
 * turn about its vertical axis.
 */
using UnityEngine;

public class CubeItem10 : MonoBehaviour
{
    public GameObject ps;

    void Awake ()
    {
        var obj = Instantiate<GameObject>(ps);
        obj.transform.parent = ps.transform.parent;
        obj.transform.position = ps.transform.position;
        obj.transform.rotation = ps.transform.rotation;
        obj.transform.localScale = Vector3.one;

        obj.transform.Rotate(0, 180, 0);
    }

}
