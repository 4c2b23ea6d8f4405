/*
 * Each frame compares the frame time with the period of Application.targetFrameRate, counting up
 * when the frame is faster and down otherwise.
 */
using UnityEngine;

public class FpsLimiter : VoSingleton<FpsLimiter>
{
    float millisecondsToWait = 0;

    public float goalFps = 60;

    void Update()
    {
        goalFps = Application.targetFrameRate;
        float frameRate = (1.0f / goalFps) - Time.deltaTime;

        if(frameRate > 0)
        {
            millisecondsToWait += 1;
        }
        else
        {
            millisecondsToWait--;
        }
    }
}
