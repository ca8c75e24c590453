using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound being played: its clip and whether it loops.
/// </summary>
public class SoundUnit
{
    public class Setting
    {
        public enum SoundType
        {
            Bgm,
            Sfx
        }
    }

    public string Clip;
    public bool Loop;

    public void StopAudio()
    {
        SoundMgr.Playing.Remove(this);
    }
}

/// <summary>
/// Plays the interface's sounds when the player's option allows them; looping sounds play until
/// stopped.
/// </summary>
public static class SoundMgr
{
    public static readonly List<SoundUnit> Playing = new List<SoundUnit>();

    public static void ClickSound()
    {
        PlaySfx2D("ui_click_effect");
    }

    public static SoundUnit PlaySfx2D(string clipPath)
    {
        return Play(clipPath, false);
    }

    public static SoundUnit PlayLoopSfx2D(string clipPath, SoundUnit.Setting.SoundType type, bool fromStart, float volume)
    {
        return Play(clipPath, true);
    }

    private static SoundUnit Play(string clipPath, bool loop)
    {
        if (!Option.SfxEnable)
        {
            return null;
        }
        var unit = new SoundUnit { Clip = clipPath, Loop = loop };
        if (loop)
        {
            Playing.Add(unit);
        }
        return unit;
    }
}

/// <summary>The player's options, kept on the device.</summary>
public static class Option
{
    public static bool SfxEnable
    {
        get { return PlayerPrefs.GetInt("SfxEnable", 1) == 1; }
    }
}

/// <summary>Options kept per account on the device.</summary>
public static class AccountPrefs
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(Client.Instance.SessionInfo.Account + "_" + key, defaultValue);
    }
}

public static class SceneMgr
{
    public static void LoadLevel(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }
}
