/*
 * Stacks count clones of seg under seg's parent, at local heights 2, 4, and so on up to 2*count.
 */
using UnityEngine;

public class Liner : MonoBehaviour
{
    public GameObject seg;
    public int count = 5;

    void Start ()
    {
        // Deactivating the template first makes each clone start inactive; a clone is switched on
        // only after it has been placed.
        seg.SetActive(false);
        for (int i = 1; i <= count; i++)
        {
            var obj = Instantiate<GameObject>(seg);
            obj.transform.parent = seg.transform.parent;
            obj.transform.position = seg.transform.position;
            obj.transform.rotation = seg.transform.rotation;
            obj.transform.localScale = Vector3.one;

            obj.transform.localPosition = new Vector3(0,2*i,0);
            obj.SetActive(true);
        }

        seg.SetActive(true);
    }

}
