using UnityEngine;

public static class DebugHelper
{
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void FormatLogError(string format, params object[] args)
    {
        // args fill format's {0}-style placeholders, as in string.Format.
        Debug.LogError(string.Format(format, args));
    }
}
