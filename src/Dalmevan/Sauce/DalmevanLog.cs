using UnityEngine;

/// <summary>
/// The SDK's log: every line carries the tag of the part that wrote it.
/// </summary>
public static class DalmevanLog
{
    public static void Log(string tag, string message)
    {
        Debug.Log($"[{tag}] {message}");
    }

    public static void LogW(string tag, string message)
    {
        Debug.LogWarning($"[{tag}] {message}");
    }
}
