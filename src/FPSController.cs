/*
 * Samples frame rate over updateInterval windows and reports to analytics after six consecutive
 * windows average under 25 FPS.
 */
using UnityEngine;

public class FPSController : MonoBehaviour {
    private const int LOW_FPS_METER = 25;
    public float updateInterval = 0.5f;
    private float accum;
    private int frames;
    private float timeleft;
    private int lowFPSCounter;

    #region public methods

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        this.timeleft = this.updateInterval;
    }

    private void Update()
    {
        // A paused frame (time scale 0) has no delta and gives no frame rate.
        if (Time.deltaTime <= 0f) return;
        timeleft -= Time.deltaTime;
        // Sums timeScale / deltaTime per frame, so a window averages per-frame rates; deltaTime
        // 0.05 at scale 1 adds 20.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            lowFPSCounter = (fps >= LOW_FPS_METER) ? 0 : lowFPSCounter + 1;
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
            if (lowFPSCounter > 5)
            {
                AnalyticController.logLowFPS(fps);
                // Resets after reporting, so the next report needs another six low windows.
                lowFPSCounter = 0;
            }
        }
    }

    #endregion
}
