/*
 * Fans out count clones of seg under seg's parent, each copying seg's pose and then turned 10
 * degrees further about its local z axis than the one before.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    public GameObject seg;
    public int count = 5;
    public float speed = 1;
    public float speedX = 1;
    public float speedY;
    public float speedZ;
    public float distX = 1;
    public float distY;
    public float distZ;
    public float radius = 1;

    void Start ()
    {
        seg.SetActive(false);
        for (int i = 1; i <= count; i++)
        {
            var obj = Instantiate<GameObject>(seg);
            obj.transform.parent = seg.transform.parent;
            obj.transform.position = seg.transform.position;
            obj.transform.rotation = seg.transform.rotation;
            obj.transform.localScale = Vector3.one;

            // Rotate adds to the copied rotation, so with count 5 the clones sit 10, 20, 30, 40
            // and 50 degrees from seg.
            obj.transform.Rotate(0, 0, 10 * i);
            obj.SetActive(true);
        }
        
        seg.SetActive(true);
    }

}
