/*
 * Keeps a list of drawn streams and redraws them from event data. A draw event starts two
 * coroutines at once: RemoveLine destroys the objects of listed streams that are not in the
 * request, and AddLine builds requested streams that are not listed yet, one every 0.01 s. AddItem
 * builds each stream from the segment or sphere prefab, with its width scaled by the item's value,
 * and Play shows each particle system after a short delay. A clear event starts an empty list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PS_Manager : MonoBehaviour
{

    public bool update = false;
    public PS_Item prefSeg;
    public PS_Sphere prefSphere;

    public float segLength = 2;
    public float density = 10;
    public float valMin = 2;
    public float valMax = 20;
    public float speed = 2;
    public float size = 10;

    /// <summary>
    /// Streams currently drawn; a stream matches a request item when both root and value are equal,
    /// and its objs hold the spawned transforms.
    /// </summary>
    public List<DC_PS_Item> lines;

    public Transform pivot, target;

    // The AddLine of the last draw event, stopped when a newer event replaces its request.
    Coroutine adding;

    void Awake()
    {
       EventDispatcher.Add(EventName.JarvisShowLinesClear, JarvisShowLinesClear);
       EventDispatcher.Add<object[]>(EventName.JarvisShowLinesDraw, JarvisShowLinesDraw);
    }

    private void JarvisShowLinesClear()
    {
        // A fresh list makes the next draw event treat every request as new; streams still pending
        // from the last draw event are not built.
        if (adding != null) StopCoroutine(adding);
        lines = new List<DC_PS_Item>();

        Caltevex.Lib.RemoveObjects(transform);
    }

    private void JarvisShowLinesDraw(object[] args)
    {
        // args[0] must be a List<DC_PS_Item>, or the cast throws.
        var items = (List<DC_PS_Item>)args[0];

        // Both coroutines start in the same frame, so AddLine decides what is new against lines as
        // it stands now, before RemoveLine has pruned anything. The last event's AddLine stops
        // first, so its streams not built yet are built only if this request holds them too.
        StartCoroutine(RemoveLine(items));
        if (adding != null) StopCoroutine(adding);
        adding = StartCoroutine(AddLine(items));
    }

    IEnumerator RemoveLine(List<DC_PS_Item> items)
    {
        if(lines == null)
        {
            lines = new List<DC_PS_Item>();
        }

        for (int i = 0; i < lines.Count; i++)
        {

            var line = lines[i];
            // The wait comes before the check, so the first removal happens after 0.01 s and then
            // one line is handled per wait.
            yield return new WaitForSeconds(0.01f);

            bool find = false;
            foreach (var item in items)
            {
                if (line.root == item.root && line.value == item.value)
                {
                    find = true;
                    break;
                }

            }

            // A null objs marks a line as removed, and the RemoveAll after the loop drops every
            // such entry from lines.
            if(!find && line.objs != null)
            {
                foreach (var obj in line.objs)
                {
                    Destroy(obj.gameObject);
                }
                
                line.objs = null;

            }
        }

        lines.RemoveAll((item) => { return item.objs == null; });
    }

    IEnumerator AddLine(List<DC_PS_Item> items)
    {
        if (lines == null)
        {
            lines = new List<DC_PS_Item>();
        }

        var newLines = new List<DC_PS_Item>();

        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];

            bool find = false;
            foreach (var line in lines)
            {
                if (line.root == item.root && line.value == item.value)
                {
                    find = true;
                    break;
                }
            }

            if(!find)
            {
                // Requests whose two points are less than 0.1 apart are skipped unless they are
                // spheres.
                if ((item.point1 - item.point2).magnitude < 0.1f && item.type != PS_Type.Sphere)
                {
                    continue;
                }

                newLines.Add(item);
            }
        }


        // Each new stream is added to lines just before it is built, so a later draw event already
        // treats it as present.
        foreach (var item in newLines)
        {
            yield return new WaitForSeconds(0.01f);

            lines.Add(item);

            AddItem(item);
        }
    }

    private void AddItem(DC_PS_Item item)
    {
        // objs collects every transform spawned for this item, so RemoveLine can destroy them
        // together.
        item.objs = new List<Transform>();

        switch (item.type)
        {
            case PS_Type.Line:
                var seg = Instantiate<PS_Item>(prefSeg);
                seg.transform.parent = transform;

                seg.density = density;
                seg.speed = speed;
                seg.size = size;
                // value works as a percentage between valMin and valMax: with the defaults 2 and
                // 20, value 50 gives 2 + 0.5 * 18 = 11.
                seg.segWidth = valMin + item.value/100 * ( valMax - valMin);
                
                seg.transform.position = item.point1;
                seg.segLength = (item.point1 - item.point2).magnitude;
                // The segment starts at point1, faces point2 and is as long as their distance, so
                // its particles stop at point2.
                seg.transform.LookAt(item.point2);

                seg.Init(0);
                seg.ps1.gameObject.SetActive(false);
                StartCoroutine( Play(seg.ps1.gameObject) );
                item.objs.Add(seg.transform);
                break;
            case PS_Type.Curve:
                // The arc keeps point1's distance from the origin as its radius, and target is
                // placed that far along pivot's forward axis.
                target.localPosition = new Vector3(0, 0, item.point1.magnitude);

                float angle = Vector3.Angle(item.point1, item.point2);
                // Arc length is radius times the angle in radians: radius 5 and 90 degrees give
                // about 7.85, which with segLength 2 makes 3 segments of 30 degrees and about 2.62
                // units each; an arc shorter than segLength is one segment.
                float l = Mathf.PI * item.point1.magnitude * angle / 180;
                int segCount = Mathf.Max(1, (int)(l / segLength));
                float da = angle / segCount;
                float dl = l / segCount;
                // pivot faces point1 with point2 as its up direction, so each Rotate by -da turns
                // its forward axis further toward point2 in the plane of both points.
                pivot.LookAt(item.point1, item.point2);

                Vector3 posParent = target.position;
                for (int i = 1; i <= segCount; i++)
                {
                    var seg2 = Instantiate<PS_Item>(prefSeg);
                    seg2.transform.parent = transform;

                    seg2.density = density;
                    seg2.speed = speed;
                    seg2.size = size;
                    seg2.segWidth = valMin + item.value / 100 * (valMax - valMin);
                    seg2.segLength = dl;

                    
                    // Each segment starts where the previous one ended and is aimed at target's
                    // position after one more rotation step.
                    seg2.transform.position = posParent;

                    pivot.Rotate(-da, 0, 0);
                    posParent = target.position;
                    seg2.transform.LookAt(posParent);


                    seg2.Init(0);
                    seg2.ps1.gameObject.SetActive(false);
                    StartCoroutine(Play(seg2.ps1.gameObject));
                    item.objs.Add(seg2.transform);
                }


                break;
            case PS_Type.Sphere:
                var seg3 = Instantiate<PS_Sphere>(prefSphere);
                seg3.transform.parent = transform;

                // Spheres emit at twenty times the configured density.
                seg3.density = density*20;
                seg3.speed = speed;
                seg3.size = size;
                seg3.segWidth = valMin + item.value / 100 * (valMax - valMin);

                seg3.transform.position = item.point1;
                seg3.transform.LookAt(item.point2);

                seg3.Init(0);
                seg3.ps1.gameObject.SetActive(false);
                StartCoroutine(Play(seg3.ps1.gameObject));
                item.objs.Add(seg3.transform);
                break;
            default:
                break;
        }

        
    }

    IEnumerator Play(GameObject obj)
    {
        // The particle object was deactivated right after Init and is switched on only after this
        // short wait.
        yield return new WaitForSeconds(0.005f);
        obj.SetActive(true);
    }
}

[System.Serializable]
public class DC_PS_Item
{
    /// <summary>
    /// Together with value, root identifies a stream when a request is compared with lines.
    /// </summary>
    public string root;
    public string letter;
    public PS_Type type;
    public Vector3 point1, point2;
    public float value;
    public bool remove;

    /// <summary>
    /// Null when the stream has no spawned objects, including after RemoveLine has destroyed them.
    /// </summary>
    public List<Transform> objs;
}
