/*
 * Screen-size helpers and angle normalizers; gWidth keeps its default 2340 until Init runs.
 */
using UnityEngine;

public static class Common
{
    public static int gWidth = 2340;
    public static int gHeight = 1080;

    public static int ScreenWidth { get { return Screen.width; } }
    public static int ScreenHeight { get { return Screen.height; } }

    public static void Init()
    {
        // Scales the width to keep gHeight at 1080 with the real aspect ratio: a 2400x1080 screen
        // gives 2400, and 1280x720 gives 1920.
        gWidth = Mathf.RoundToInt(1f * ScreenWidth / ScreenHeight * gHeight);
    }

    /// <summary>
    /// Shifts z by 360 until it lies in [-180, 180], leaving x and y alone: 370 becomes 10.
    /// </summary>
    public static Vector3 Parse180(Vector3 angle)
    {
        while (true)
        {
            if (angle.z < -180f)
                angle.z += 360f;
            else if (angle.z > 180f)
                angle.z -= 360f;
            else
                break;
        }
        return angle;
    }
    /// <summary>
    /// Same loop with the range [0, 360]: -30 becomes 330.
    /// </summary>
    public static Vector3 Parse360(Vector3 angle)
    {
        while (true)
        {
            if (angle.z < 0)
                angle.z += 360f;
            else if (angle.z > 360f)
                angle.z -= 360f;
            else
                break;
        }
        return angle;
    }

    public static float ParseCenter0(float angle)
    {
        while (true)
        {
            if (angle > 180f)
                angle -= 360f;
            else if (angle < -180f)
                angle += 360f;
            else
                break;
        }
        return angle;
    }
}
