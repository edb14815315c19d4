using UnityEngine;

/// <summary>
/// Small helpers shared by gameplay, UI and data code.
/// </summary>
public static class Utilities {

    // Math

    public static float DistanceFloat (float a, float b) {
        return Mathf.Abs(a - b);
    }

    public static float InterpolateFloat (float current, float target, float speed) {
        // Steps by speed per unscaled second and stops at the target instead of passing it
        float step = speed * Time.unscaledDeltaTime;
        if(current < target)
            return Mathf.Min(current + step, target);
        return Mathf.Max(current - step, target);
    }

    public static float MultipleLarger (float value, float unit) {
        // Smallest multiple of unit not below value, e.g. 25 with unit 10 gives 30
        return Mathf.Ceil(value / unit) * unit;
    }

    // Screen size in world units, as seen by the main camera

    public static float screenWidth {
        get { return Camera.main.orthographicSize * 2 * Camera.main.aspect; }
    }

    public static float screenHeight {
        get { return Camera.main.orthographicSize * 2; }
    }

    public static float screenHalfWidth {
        get { return screenWidth / 2; }
    }

    public static float screenHalfHeight {
        get { return screenHeight / 2; }
    }

    // Input

    public static bool GetTouchByID (int id, ref Touch touch) {
        // Looks the finger up among the current touches; false when it has been lifted
        for(int i = 0; i < Input.touchCount; i++) {
            if(Input.GetTouch(i).fingerId == id) {
                touch = Input.GetTouch(i);
                return true;
            }
        }
        return false;
    }

    // Data

    public static string GetRandomChar () {
        // A random lowercase letter or digit
        string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        return chars[Random.Range(0, chars.Length)].ToString();
    }

    public static int GetCurrentUnixTime () {
        // Whole seconds since 1970 UTC
        return (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
