using UnityEngine;

/// <summary>
/// The game's log.
/// </summary>
public static class ConsoleApp
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
