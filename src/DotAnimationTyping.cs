/*
 * Shows main_text followed by a growing run of dots, adding one dot per tick up to max_dot_count
 * and then clearing them.
 */
using UnityEngine;

public class DotAnimationTyping : MonoBehaviour
{
    public Caltevex.UILabel label;
    public string main_text;
    public int max_dot_count = 4;

    private float dot_anim_timeout = 0.3f;
    private float current_time = 1f;

    private string dots = string.Empty;

    void Start()
    {

    }

    void Update()
    {
        if(current_time <= 0)
        {
            // The first tick comes after about one second because current_time starts at 1; later
            // ticks follow every 0.3 seconds.
            current_time = dot_anim_timeout;

            if (dots.Length < max_dot_count)
            {
                dots += ".";
            }
            else
            {
                dots = string.Empty;
            }

            label.text = main_text + dots;
        }
        else
        {
            current_time -= Time.deltaTime;
        }
    }
}
