/*
 * Averages the per-frame rate over each interval, writes it to a label with two decimals, and
 * colours it red below 10, yellow below 30, green otherwise.
 */
using UnityEngine;

public class FPSShow : MonoBehaviour
{
    public UILabel label;
    public float updateInterval = 0.3f;

    private float accum = 0; 
    private int frames = 0; 
    private float timeleft;

    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds timeScale / deltaTime, so a 0.02 s frame at timeScale 1 adds 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
 
        // timeleft starts at 0, so the first frame reports at once; later reports come every
        // updateInterval seconds.
        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            label.text = string.Format("{0:F2} FPS", fps);

            if (fps < 10) label.color = Color.red;
            else if (fps < 30) label.color = Color.yellow;
            else label.color = Color.green;
 
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
