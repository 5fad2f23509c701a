/*
 * Manages the cube's mesh tree under its first child. Awake turns marked children into hidden
 * trigger colliders, GetModelMesh maps an id to a child transform, and the selection events swap
 * the material on the chosen item's linkMesh.
 */
using UnityEngine;

public class CubeModel : MonoBehaviour {

    public Material matDefault;
    public Material matSelect;
    [HideInInspector]
    public DC_CubeModel data;

	private void Awake()  {
        EventDispatcher.Add(EventName.CubeItemSelected, CubeItemSelected);
        EventDispatcher.Add(EventName.CubeItemUnselected, CubeItemUnselected);
        SetColliders();
	}

    private void SetColliders() {
        Transform parent = transform.GetChild(0);//model
        foreach (Transform child in parent) {
            // Children whose names start with "Collider" get a MeshCollider; convex is set because
            // Unity only lets a MeshCollider be a trigger when convex, and the renderer is hidden
            // so only the collision shape remains.
            if (child.name.Length >= 8 && child.name.Substring(0, 8) == "Collider") {
                child.gameObject.AddComponent<MeshCollider>();
                MeshCollider mc = child.GetComponent<MeshCollider>();
                mc.convex = true;
                mc.isTrigger = true;
                child.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    public Transform GetModelMesh(int id, bool menuMode = false) {
        Transform parent = transform.GetChild(0);//model
        foreach (Transform child in parent) {
            // Children whose names start with "v" are skipped, except in menuMode, where four
            // fixed ids resolve to named "v" children.
            if (child.name.Substring(0, 1) == "v") {//если это левая сторона
                if (menuMode) {
                    if (id == 31 && child.name == "v id (1)") {
                        return child;
                    }
                    if (id == 41 && child.name == "v id (4)") {
                        return child;
                    }
                    if (id == 43 && child.name == "v id (5)") {
                        return child;
                    }
                    if (id == 51 && child.name == "v id (8)") {
                        return child;
                    }
                }
                continue;
            }
            // Other children match by exact name, e.g. id 7 finds "id (7)"; if nothing matches,
            // the model root itself is returned.
            if (child.name == "id (" + id + ")") {
                return child;
            }
        }
        return parent;//по умолчанию параент
    }

    private void CubeItemSelected(object[] args) {
        CubeItem item = (CubeItem)args[0];
        MeshRenderer mr = item.linkMesh.GetComponent<MeshRenderer>();
        if (mr == null) {
            return;
        }
        // Each call assigns a fresh copy of the material rather than the asset itself; an item
        // without a MeshRenderer is ignored.
        mr.material = new Material(matSelect);
    }

    private void CubeItemUnselected(object[] args) {
        CubeItem item = (CubeItem)args[0];
        MeshRenderer mr = item.linkMesh.GetComponent<MeshRenderer>();
        if (mr == null) {
            return;
        }
        mr.material = new Material(matDefault);
    }
}
