/*
 * Once InitCall is made, Update runs CallAction on nine consecutive frames and then stops.
 * Subclasses override CallAction, and another InitCall restarts the count.
 */
using UnityEngine;

public class UpdateCycleAction : MonoBehaviour
{
    private const int EXEC_CYCLE_COUNT = 9;

    private int exec_count = 0;

    private bool is_exec = false;


    void Update()
    {
        if (is_exec)
        {
            if (exec_count < EXEC_CYCLE_COUNT)
            {
                CallAction();
            }
            else
            {
                is_exec = false;
                exec_count = 0;
            }

            // After the stop frame the count ends at 1, but InitCall resets it to 0 before the
            // next run.
            exec_count++;
        }
    }

    protected virtual void CallAction() 
    {
    }

    protected void InitCall()
    {
        exec_count = 0;
        is_exec = true;
    }
}
