/*
 * Static Debug class that shadows UnityEngine.Debug and forwards each log, draw and break call
 * only when isDebugBuild is true. isDebugBuild returns false, so every wrapper here does nothing,
 * and messages are not even converted to text.
 */
using UnityEngine;

// Wraping static class to prevent code from Debug.X() method.
// https://forum.unity3d.com/threads/disable-and-enable-console-messages-without-removing-them-from-the-script.85649/#post-3090916
public static class Debug
{
    /// <summary>
    /// Every method checks this getter, so changing its return value turns all forwarding back on
    /// at once.
    /// </summary>
    public static bool isDebugBuild
    {
        get { return false; }
    }

    public static void Log(object message)
    {
        if (isDebugBuild) UnityEngine.Debug.Log(message.ToString());
    }

    /// <summary>
    /// Object here is UnityEngine.Object, the context passed along with the message, not
    /// System.Object.
    /// </summary>
    public static void Log(object message, Object context)
    {
        if (isDebugBuild) UnityEngine.Debug.Log(message.ToString(), context);
    }

    public static void LogError(object message)
    {
        if (isDebugBuild) UnityEngine.Debug.LogError(message.ToString());
    }

    public static void LogError(object message, Object context)
    {
        if (isDebugBuild) UnityEngine.Debug.LogError(message.ToString(), context);
    }

    public static void LogWarning(object message)
    {
        if (isDebugBuild) UnityEngine.Debug.LogWarning(message.ToString());
    }

    public static void LogWarning(object message, Object context)
    {
        if (isDebugBuild) UnityEngine.Debug.LogWarning(message.ToString(), context);
    }

    public static void Break()
    {
        if (isDebugBuild) UnityEngine.Debug.Break();
    }

    internal static void Assert(bool condition)
    {
        // Assert does nothing in either case, and its condition is never used.
        if (isDebugBuild) { }
    }

    public static void DrawLine(Vector3 p0, Vector3 p1, Color color)
    {
        if (isDebugBuild) UnityEngine.Debug.DrawLine(p0, p1, color);
    }

    public static void DrawRay(Vector3 startPos, Vector3 value, Color color)
    {
        // DrawRay forwards to DrawLine, drawn from startPos along the direction value.
        if (isDebugBuild) UnityEngine.Debug.DrawLine(startPos, startPos + value, color);
    }

    public static void LogWarningFormat(string format, string name)
    {
        if (isDebugBuild) UnityEngine.Debug.LogWarningFormat(format, name);
    }

    public static void LogException(System.Exception exception)
    {
        if (isDebugBuild) UnityEngine.Debug.LogException(exception);
    }
}
