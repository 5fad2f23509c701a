/*
 * Pools inactive copies of sample GameObjects under string keys so elements can be reused instead
 * of recreated. Awake registers every child as a sample, getFreeBufferElement hands out a pooled
 * copy or a fresh instance, and setFreeBufferElement takes one back. The three dictionaries are
 * created by the first registration, so lookups need one to have happened.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicElementPool : MonoBehaviour 
{
    Dictionary<string, List<GameObject>> dictionary;
    Dictionary<string, int> current_elements_count;
    Dictionary<string, GameObject> element_sample;
    public static DynamicElementPool instance;
    SpriteContainer container;

    void Awake()
    {
        container = SpriteContainer.GetContainer(this.gameObject);
        instance = this;
        // The samples stand as children named by their UIElementID.
        foreach (Transform sample in transform)
            createBufferElement(sample.gameObject, sample.name, 0);
    }

    /// <summary>
    /// Re-registering a key replaces its sample and starts an empty list, leaving earlier pooled
    /// copies untracked. A count of 3 pre-creates three inactive copies parented to the pool.
    /// </summary>
    public void createBufferElement(GameObject node,string key,int count)
    {
        if (dictionary == null)
        {
            dictionary = new Dictionary<string, List<GameObject>>();
            current_elements_count = new Dictionary<string, int>();
            element_sample = new Dictionary<string, GameObject>();
        }
        current_elements_count[key] = 0;
        dictionary[key] = new List<GameObject>();
        element_sample[key] = node;
        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(node);
            go.transform.SetParent(this.transform);
            go.SetActive(false);
            dictionary[key].Add(go);
        }
    }

    /// <summary>
    /// The key must already be registered, or the lookup throws. The object is hidden, parked far
    /// off-screen and handed to the container.
    /// </summary>
    public void setFreeBufferElement(string key, GameObject obj)
    {
        obj.SetActive(false);
        dictionary[key].Add(obj);
        obj.transform.position = new Vector3(10000, 10000, 0);
        container.addChild(obj);
        obj.SetActive(false);
    }

    /// <summary>
    /// Unknown keys return null. Pooled copies are taken from the front, and an empty pool
    /// instantiates the sample anew without parenting it. Either way the object comes back active.
    /// </summary>
    public GameObject getFreeBufferElement(string key)
    {
        if(dictionary.ContainsKey(key))
        {
            GameObject go = null;
            int current_count = current_elements_count[key];
            if (dictionary[key].Count == 0)
            {
                go = Instantiate(element_sample[key]);
            }
            else
            {
                current_elements_count[key]++;
                go = dictionary[key][0];
                dictionary[key].RemoveAt(0);
            }
            go.SetActive(true);
            return go;
        }
        return null;
    }
}
