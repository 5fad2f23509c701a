/*
 * Debug helpers. Test turns off vsync and, on each button click, switches the target frame rate
 * between 1 and 60. TestEye holds six tuning values. TestText splits rawInput on whitespace and
 * logs each piece followed by "@".
 */
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;

public class Test : MonoBehaviour
{
    public bool slowed;

    private void Awake()
    {
        QualitySettings.vSyncCount = 0;
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.F8))
        {
        }
    }

    public void ButtonClick()
    {
        slowed = !slowed;
        if (slowed)
            Application.targetFrameRate = 1;
        else
        {
            Application.targetFrameRate = 60;
        }
    }
}

public class TestEye : MonoBehaviour {
	public float aX;
	public float aY;
	public float aZ;
	public float tX;
	public float tY;
	public float tZ;
}

public class TestText : MonoBehaviour {
    public string rawInput;

    private void Start() {
        // Leading whitespace produces an empty first element, which the "@" suffix makes visible
        // in the log.
        string[] arrLines = Regex.Split(rawInput, "\\s+");
        for( int i = 0; i < arrLines.Length; ++i )
        {
            DebugLog.Write( arrLines[i] + "@" );
        }
    }

    private void Update() {
		
	}
}
