/*
 * Empty MonoBehaviour with no fields and empty Start and Update methods.
 */
using UnityEngine;

public class MarketItemAboutGroup : MonoBehaviour
{
    public MarketItemAboutGroup()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
