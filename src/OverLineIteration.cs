/*
 * Holds the day index LineGraphCore assigns to a hover column and DelimOver reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OverLineIteration : MonoBehaviour
{
    public int category;
}
