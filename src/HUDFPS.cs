using UnityEngine;

public class HUDFPS : MonoBehaviour
{

    // It calculates frames/second over each updateInterval,
    // so the value does not keep changing wildly.
    //
    // It is also fairly accurate at very low FPS counts (<10).
    // We do this not by simply counting frames per interval, but
    // by accumulating FPS for each frame. This way we end up with
    // correct overall FPS even if the interval renders something like
    // 5.5 frames.

    public float updateInterval = 0.5f;

    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval
    /// <summary>
    /// Static so other scripts can read the last finished interval's value; stays 0 until the first
    /// interval ends.
    /// </summary>
    public static float curFPS = 0;
    void Start()
    {
        timeleft = updateInterval;
    }
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds its instantaneous rate scaled by timeScale, so a paused game (timeScale
        // 0) adds 0; averaging per frame keeps 5.5-frame intervals accurate.
        accum += Time.timeScale == 0 ? 0 : Time.timeScale / Time.deltaTime;
        ++frames;
        // Interval ended - store the result and start new interval
        if (timeleft <= 0.0)
        {
            // Example: three frames at 20, 30 and 40 give accum 90, frames 3, so 90 / 3 = 30 FPS.
            float fps = accum / frames;
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
            curFPS = fps;
        }
    }
}
