using System.Diagnostics;

/// <summary>
/// Debug.Log is stripped out from all devices accept Editor.
/// </summary>
public static class Debug
{
    static bool _isDebugBuild = false;

    /// <summary>
    /// Interface to Debug.isDebugBuild
    /// </summary>
    public static bool isDebugBuild
    {
        get
        {
            return UnityEngine.Debug.isDebugBuild;
        }
        set
        {

        }
    }

    /// <summary>
    /// Interface to Debug.developerConsoleVisible
    /// </summary>
    public static bool developerConsoleVisible
    {
        get
        {
            return UnityEngine.Debug.developerConsoleVisible;
        }
        set
        {
            UnityEngine.Debug.developerConsoleVisible = value;
        }
    }

    /// <summary>
    /// Logs message to the Unity Console (only if in debug mode).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void Log(object message)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    /// <summary>
    /// Logs message to the Unity Console (only if in debug mode).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="context">Object to which the message applies.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void Log(object message, UnityEngine.Object context)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log(message, context);
        }
    }

    /// <summary>
    /// Logs error message to the Unity console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void LogError(object message)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    /// <summary>
    /// Logs error message to the Unity console (only if in debug mode).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="context">Object to which the message applies.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void LogError(object message, UnityEngine.Object context)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }

    /// <summary>
    /// Logs a warning message to the Unity console (only if in debug mode).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void LogWarning(object message)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogWarning(message.ToString());
        }
    }

    /// <summary>
    /// Logs a warning message to the Unity console (only if in debug mode).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="context">Object to which the message applies.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogWarning(message.ToString(), context);
        }
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color = default(UnityEngine.Color), float duration = 0.0f, bool depthTest = true)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
        }
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEV")]
    public static void Break()
    {
        UnityEngine.Debug.Break();
    }
}
