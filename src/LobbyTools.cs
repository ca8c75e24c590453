using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;

/// <summary>
/// The tutorial's state: while a guide runs the carousel ignores drags, and finishing the step the
/// guide waits for moves it to the next.
/// </summary>
public static class TeachManager
{
    public static bool Guideing;
    public static int Step;

    public static void StepEndGoNext(int step)
    {
        if (Guideing && Step == step)
        {
            Step++;
        }
    }
}

/// <summary>The places that achievements link to; OpenLink opens the one of a link number.</summary>
public static class AchievementLink
{
    public enum Link
    {
        DriverList = 1
    }

    public static void OpenLink(Link link)
    {
        OpenLink((int)link);
    }

    public static void OpenLink(int link)
    {
        if (link == (int)Link.DriverList)
        {
            UIPanelManager.Open(DriverListUI.Instance);
        }
    }
}

/// <summary>What the player's level unlocks is checked against PlayerLevel, the session's level.</summary>
public static class CheckUIUnlock
{
    public static int PlayerLevel
    {
        get { return Client.Instance.SessionInfo.Level; }
        set { Client.Instance.SessionInfo.Level = value; }
    }
}

/// <summary>The hidden debug window's unlock code: each carousel swipe enters a number.</summary>
public static class DebugWindow
{
    public static readonly List<int> Cmds = new List<int>();

    public static void UnLockCmd(int cmd)
    {
        Cmds.Add(cmd);
    }
}

/// <summary>The lobby's analytics events, sent to the tracker.</summary>
public static class EventTriggerLog
{
    public static void GameModeClickEvent(GameModeUI.GameMode mode)
    {
        GoogleTracker.PlayModeEvent("GameModeClick", mode.ToString());
    }
}

/// <summary>The device's side: events go to the Android bridge's event log.</summary>
public static class Platform
{
    public static void logEvent(string name)
    {
        AndroidFunction.logEvent(name, false);
    }
}
