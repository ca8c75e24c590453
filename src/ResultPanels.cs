using System;
using UnityEngine;

/// <summary>The panel that explains how the battle score is counted.</summary>
public class BattleScoreInfoPanel : UGUIContainer
{
    public void OpenUI()
    {
        Show();
    }
}

/// <summary>The in-match pause menu; the result screen hides it.</summary>
public class U_GamePauseUI : UGUISingleton<U_GamePauseUI>
{
}

/// <summary>The tank's screen; panels of its own (the battle tutorial) go under OtherPanel.</summary>
public class U_TankUIManager : UGUISingleton<U_TankUIManager>
{
    public RectTransform OtherPanel;
}

/// <summary>How the player came into the match: a match made in a friend's room offers no rematch.</summary>
public static class ClientObserver
{
    public static bool IsFriendRoomMatch;
}

/// <summary>
/// The match's screen recording: the device records and sets LastRecording when a clip is done;
/// the result offers to watch it and share it once.
/// </summary>
public static class RecordVideoMgr
{
    public static event Action ShareNotify;

    public static string LastRecording;
    public static bool IsShare;

    public static bool IsButtonVisible
    {
        get { return !string.IsNullOrEmpty(LastRecording); }
    }

    public static void PlayLastRecording()
    {
        Debug.Log("play recording " + LastRecording);
    }

    public static void ShareVideo()
    {
        IsShare = true;
        if (ShareNotify != null)
        {
            ShareNotify();
        }
    }
}
