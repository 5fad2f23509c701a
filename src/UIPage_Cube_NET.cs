/*
 * Empty MonoBehaviour: its constructor, Start and Update all have empty bodies.
 */
using UnityEngine;

public class UIPage_Cube_NET : MonoBehaviour
{
    public UIPage_Cube_NET()
    {
    }

    void Start()
    {

    }

    void Update()
    {
    }
}
