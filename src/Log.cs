/*
 * Wraps Unity's Debug logging in Debug, Warn and Error methods, each with a plain-message overload
 * and a format-string overload. The Conditional attributes make the compiler remove every call
 * unless DEVELOPMENT_BUILD or UNITY_EDITOR is defined, so in other builds the argument expressions
 * are not evaluated either.
 */
using System.Diagnostics;

public static class Log
{
    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Debug(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    /// <summary>
    /// args go straight to LogFormat, so placeholders follow string.Format rules.
    /// </summary>
    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Debug(string format, params object[] args)
    {
        UnityEngine.Debug.LogFormat(format, args);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Warn(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Warn(string format, params object[] args)
    {
        UnityEngine.Debug.LogWarningFormat(format, args);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Error(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Error(string format, params object[] args)
    {
        UnityEngine.Debug.LogErrorFormat(format, args);
    }
}
