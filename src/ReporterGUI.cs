/*
 * Forwards each Unity OnGUI call to the Reporter on the same object, found once in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    private Reporter reporter;

    private void Awake()
    {
        this.reporter = this.gameObject.GetComponent<Reporter>();   
    }

    private void OnGUI()
    {
        this.reporter.OnGUIDraw();
    }
}
