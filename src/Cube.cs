/*
 * Drives a cube view that other code controls through EventDispatcher events registered in Awake.
 * Show and hide toggle the cube camera and move the object, while the interface events load a
 * CubeInterface prefab under rootInterface after an optional delay. The static active flag records
 * whether the cube is in use. Private helpers find model child meshes by an "_id" suffix, convert
 * between one-character roots and 1-based ids, and choose a mesh-name prefix for a root.
 */
using UnityEngine;
using UnityEngine.Assertions;

using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using Caltevex;

public class Cube : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every Cube. Show and InterfaceShow set it, and Hide and
    /// InterfaceHide clear it.
    /// </summary>
    public static bool active;
    public static string typeJob;
    public Camera camCube;
    public static bool readyMove;

    private bool inited = false;
    private bool selectChar = false;

    public CubeModel cubeModel;
    private Animator anim;
    public Transform rootItems;
    public Transform rootInterface;
    private CubeInterface cubeInterface;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        Lib.RemoveObjects(rootItems);
        Lib.RemoveObjects(rootInterface);
        EventDispatcher.Add(EventName.CubeShow, Show);
        EventDispatcher.Add(EventName.CubeHide, Hide);
        EventDispatcher.Add(EventName.CubeInterfaceShow, InterfaceShow);
        EventDispatcher.Add(EventName.CubeInterfaceHide, InterfaceHide);
        EventDispatcher.Add(EventName.CubeColliderSelect, CubeColliderSelect);
        // The cube starts hidden and stays off until a CubeShow or CubeInterfaceShow event
        // arrives.
        Hide();
    }
    private void Show()
    {
        active = true;
        camCube.enabled = true;
        transform.localPosition = new Vector3(0, 0, 0);
    }
    private void Hide()
    {
        active = false;
        camCube.enabled = false;
        // Hiding moves the object 1000 units along local x instead of deactivating it. Show moves
        // it back to the local origin.
        transform.localPosition = new Vector3(1000, 0, 0);
    }
    private void InterfaceShow(object[] args)
    {
        camCube.enabled = true;

        string nameMenuItems = (string)args[0];
        float animationDelay = 0f;
        if (args.Length > 1)
        {
            // The cast needs a boxed float. A boxed double or int here throws
            // InvalidCastException.
            animationDelay = (float)args[1];
        }

        // The prefab loads only after the delay, so when this method returns, cubeInterface may
        // still be null or still hold the previous interface.
        StartCoroutine(ShowCubeInterface(nameMenuItems, animationDelay, args));

        if (!inited)
        {
            inited = true;
        }
        active = true;
        string request = "{\"jsonBody\":{\"type\":\"COMMAND\",\"value\":\"DELETE_SUBSCRIPTION|agentsInfo\"},\"jsonType\":\"message\"}";
    }
    private void InterfaceHide()
    {
        active = false;
        // cubeInterface stays null until the first delayed load has run.
        if (cubeInterface != null)
        {
            cubeInterface.Hide();
        }
    }
    private void AnimBegin()
    {
    }
    private void AnimEnd()
    {
    }
    IEnumerator ShowCubeInterface(string interfaceName, float delay, object[] args)
    {
        yield return new WaitForSeconds(delay);

        Lib.RemoveObjects(rootInterface);
        cubeInterface = Lib.AddObject(Resources.Load<CubeInterface>("Cube/Interface/" + interfaceName), rootInterface);
    }
    private void CubeColliderSelect(object[] args)
    {
        if (selectChar) return;
    }
    private Transform GetModelMesh(int id, bool collider)
    {
        Transform cur = cubeModel.transform.GetChild(0);
        foreach (Transform child in cur)
        {
            if (collider)
            {
                // Collider mode keeps only names starting with Collider. The other mode skips
                // those names only when they are longer than eight characters, so a child named
                // exactly Collider still passes.
                if (child.name.Length < 8 || child.name.Substring(0, 8) != "Collider") continue;
            }
            else
            {
                if (child.name.Length > 8 && child.name.Substring(0, 8) == "Collider") continue;
            }
            int digitIndex = child.name.IndexOf("_id" + id);
            // The first "_id"+id match must run to the end of the name. For id 1, Edge_X_id1
            // matches but Edge_X_id12 does not, and a name starting with _id never matches.
            if (digitIndex > 0 && child.name.Substring(digitIndex) == "_id" + id)
            {
                return child;
            }
        }
        // With no match, the container child itself is returned rather than null.
        return cur;
    }
    private int GetIDByRoot(string root)
    {
        string roots = "абгдеузхтйКлмнсНпцкршТ";
        // Ids are 1-based: the first character gives 1, and a root not in the string gives 0.
        return roots.IndexOf(root) + 1;
    }
    private string GetRootByID(int id)
    {
        string roots = "абгдеузхтйКлмнсНпцкршТ";
        // id must lie between 1 and the string length, or Substring throws.
        return roots.Substring(id - 1, 1);
    }
    private int GetMeshID(string meshName)
    {
        string[] parts = Lib.ParseStr(meshName, "_id");
        if (parts.Length < 2)
        {
            return 0;
        }
        // Convert.ToInt32 throws FormatException if this piece is not a plain integer.
        return Convert.ToInt32(parts[1]);
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
        }
    }

    private string GetModelName(string root)
    {
        // Any root not listed below keeps the Vertex prefix.
        string pref = "Vertex";
        switch (root)
        {
            case "ш": pref = "Edge_X1"; break;
            case "м": pref = "Edge_Y1"; break;
            case "а": pref = "Edge_Z1"; break;
            case "с":
            case "Н":
            case "з":
            case "х": pref = "Edge_X"; break;
            case "ц":
            case "к":
            case "й":
            case "т": pref = "Edge_Y"; break;
            case "л":
            case "у":
            case "е":
            case "н": pref = "Edge_Z"; break;
        }
        return pref;
    }
}

internal class DC_GetRoots3D
{
    public List<DC_Root3DParents> response;
}
