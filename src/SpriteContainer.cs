/*
 * Gives a UI GameObject x, y, width, height and alpha properties plus an ordered list of child
 * objects. Instances come from GetContainer, which adds a CanvasGroup and this component and
 * caches the RectTransform in trans; every position and size member reads that cached transform.
 * Adding a child parents it to the container and copies the container's placement onto it, and
 * removing one unparents and deactivates it. The childs list is created on the first add and keeps
 * insertion order, except that addChildToZeroDepth puts a child at the front.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;

public class SpriteContainer : MonoBehaviour
{
    private List<GameObject> childs;
    private RectTransform trans;
    /// <summary>
    /// Looks up the CanvasGroup on every access; GetContainer adds one when it creates the
    /// component.
    /// </summary>
    public float alpha
    {
        get { return this.gameObject.GetComponent<CanvasGroup>().alpha; }
        set { this.gameObject.GetComponent<CanvasGroup>().alpha = value; }
    }
    /// <summary>
    /// x and y work in anchored-position space, measured from the anchors rather than from the
    /// parent's origin.
    /// </summary>
    public float x 
    { 
        get { return trans.anchoredPosition.x; } 
        set { SetPosition(new Vector2(value, trans.anchoredPosition.y));} 
    }
    public float y 
    { 
        get { return trans.anchoredPosition.y; }
        set { SetPosition(new Vector2(trans.anchoredPosition.x, value));} 
    }
    public float width 
    { 
        get { return GetWidth();}
        // Setting width or height resizes around the pivot through SetSize and keeps the other
        // dimension.
        set { SetWidth(value);}
    }
    public float height 
    { 
        get { return GetHeight();}
        set { SetHeight(value);}
    }
    
    public void addChild(GameObject child)
    {
        if (childs == null)
        {
            childs = new List<GameObject>();
        }


        childs.Add(child);
        setChild(child);
    }
    
    public void addChildToZeroDepth(SpriteContainer child)
    {
        if (childs == null)
        {
            childs = new List<GameObject>();
        }
        
        GameObject try_go = child.gameObject;
        
        // An empty list just takes the child; otherwise a new list is built with the child first
        // and the old entries after it, so every existing index shifts up by one.
        if(childs.Count == 0)
        {
            childs.Add(try_go);
            setChild(try_go);
            return;
        }

        var list = new List<GameObject>();
        list.Add(try_go);

        for(int i = 0; i < childs.Count; i++)
        {
            list.Add(childs[i]);
        }
        childs = list;

        setChild(try_go);
    }

    public void addChild(SpriteContainer child)
    {
        if (childs == null)
        {
            childs = new List<GameObject>();
        }

        GameObject try_go = child.gameObject;

        childs.Add(try_go);
        setChild(try_go);
    }

    public GameObject removeChildAt(int pos)
    {
        // Returns null when nothing was added yet or the list is empty; a pos outside the list
        // throws from the indexer.
        if (childs != null && childs.Count>0)
        {
            resetChild(childs[pos]);

            GameObject g = childs[pos];
            childs.RemoveAt(pos);

            return g;
        }

        return null;
    }

    private void resetChild(GameObject child)
    {
        // Setting parent to null keeps the world position, and the returned object stays hidden
        // until the caller activates it again.
        child.transform.parent = null;
        child.SetActive(false);
    }

    private void setChild(GameObject child)
    {
        // The parent is set first, and then world position and rotation are copied; the
        // container's local scale goes into the child's local scale, which then multiplies with
        // the container's own scale.
        child.transform.parent = base.transform;
        child.transform.position = base.transform.position;
        child.transform.rotation = base.transform.rotation;
        child.transform.localScale = base.transform.localScale;
    }


    public int numChildren
    {
        get { return childs == null ? 0 : childs.Count; }
    }

    public static SpriteContainer GetContainer(GameObject _object)
    {
        SpriteContainer sprite = _object.GetComponent<SpriteContainer>();

        if (sprite == null)
        {
            CanvasGroup group = _object.AddComponent<CanvasGroup>();
            sprite = _object.AddComponent<SpriteContainer>();
            sprite.trans = _object.GetComponent<RectTransform>();

        }

        return sprite;
    }

    private void SetPosition(Vector2 position)
    {
        trans.anchoredPosition = position;
    }

    private void SetDefaultScale()
    {
        trans.localScale = new Vector3(1,1,1);
    }

    private void SetPivotAndAnchors(Vector2 aVec)
    {
        trans.pivot = aVec;
        trans.anchorMin = aVec;
        trans.anchorMax = aVec;
    }

    private Vector2 GetSize()
    {
        return trans.rect.size;
    }

    private float GetWidth()
    {
        return trans.rect.width;
    }

    private float GetHeight()
    {
        return trans.rect.height;
    }

    private void SetPositionOfPivot(Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x, newPos.y, trans.localPosition.z);
    }

    private void SetLeftBottomPosition(Vector2 newPos)
    {
        // Places the bottom-left corner at newPos by adding the pivot's share of the size: with
        // pivot (0.5, 0.5), size 100x40 and newPos (10, 10), localPosition becomes (60, 30).
        trans.localPosition = new Vector3(newPos.x + trans.pivot.x * trans.rect.width, newPos.y + trans.pivot.y * trans.rect.height, trans.localPosition.z);
    }

    private void SetLeftTopPosition(Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x + trans.pivot.x * trans.rect.width, newPos.y - (1f - trans.pivot.y) * trans.rect.height, trans.localPosition.z);
    }

    private void SetRightBottomPosition(Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x - (1f - trans.pivot.x) * trans.rect.width, newPos.y + trans.pivot.y * trans.rect.height, trans.localPosition.z);
    }

    private void SetRightTopPosition(Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x - (1f - trans.pivot.x) * trans.rect.width, newPos.y - (1f - trans.pivot.y) * trans.rect.height, trans.localPosition.z);
    }

    private void SetSize(Vector2 newSize)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = newSize - oldSize;
        // Splits the size change by the pivot: growing from 100 to 140 with pivot x 0.5 moves
        // offsetMin.x by -20 and offsetMax.x by +20, while pivot x 0 puts all 40 on the right.
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }

    private void SetWidth(float newSize)
    {
        SetSize(new Vector2(newSize, trans.rect.size.y));
    }

    private void SetHeight(float newSize)
    {
        SetSize(new Vector2(trans.rect.size.x, newSize));
    }
}
