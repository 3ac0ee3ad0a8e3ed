/*
 * Measures the seconds elapsed since StartTime was last called, in scaled game time.
 */
using UnityEngine;

public class PlayerData
{
    private static float startTime;

    public static void StartTime()
    {
        startTime = Time.time;
    }

    public static float FinishTime()
    {
        return Time.time - startTime;
    }
}
