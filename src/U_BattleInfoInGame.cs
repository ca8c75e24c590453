/*
 * Holds the battle stats the match server reports: PlayerData parses one player's keyed
 * dictionary, and BATTLE_DATA_LIST is what U_BattleInfoBase.UpdateNow turns into board rows. The
 * static calls act on the scene's instance, if there is one, and change only its visibility.
 * PlayBestScore reaches the local player's row through U_BattleInfoBase.TotalList.
 */
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// The in-match score panel and the players' battle stats that the match server reports.
/// </summary>
public class U_BattleInfoInGame : UGUISingleton<U_BattleInfoInGame>
{
    public class PlayerData
    {
        public string Account;
        public int Team;
        public int Score;
        public int FirstKill;
        public int Kills;
        public int RevengeCount;
        public int AssistKillCount;
        public int RobCount;
        public int SubWeaponKillCount;
        public int GaveDamage;
        public int ReceivedDamage;
        public int Deaths;
        public float HitRate;
        public int MaxHitCombo;
        public int PeriscopeUseCount;
        public int WeaknessHitCount;

        public PlayerData(Dictionary<string, object> dict)
        {
            Account = dict.GetStringValue("account");
            Team = dict.GetIntValue("team");
            Score = dict.GetIntValue("score");
            FirstKill = dict.GetIntValue("first_kill");
            Kills = dict.GetIntValue("kills");
            RevengeCount = dict.GetIntValue("revenge");
            AssistKillCount = dict.GetIntValue("assist");
            RobCount = dict.GetIntValue("rob");
            SubWeaponKillCount = dict.GetIntValue("sub_weapon_kills");
            GaveDamage = dict.GetIntValue("gave_damage");
            ReceivedDamage = dict.GetIntValue("received_damage");
            Deaths = dict.GetIntValue("deaths");
            // hit_rate arrives as text and is parsed with the invariant culture, so "0.75" reads
            // as 0.75 whatever the device's locale is.
            HitRate = (float)System.Convert.ToDouble(dict.GetStringValue("hit_rate", "0"), System.Globalization.CultureInfo.InvariantCulture);
            MaxHitCombo = dict.GetIntValue("max_hit_combo");
            PeriscopeUseCount = dict.GetIntValue("periscope");
            WeaknessHitCount = dict.GetIntValue("weakness_hits");
        }
    }

    /// <summary>
    /// Static, so it outlives the panel; UpdateNow matches each entry to its tank by Account.
    /// </summary>
    public static List<PlayerData> BATTLE_DATA_LIST = new List<PlayerData>();

    public void ClosePanel()
    {
        // Only fades the group and drops input; unlike Hide, it leaves the object active.
        IsVisible = false;
    }

    /// <summary>The board comes back over the result, and goes again when the result moves on.</summary>
    public static void FadeIn()
    {
        // Does nothing when the scene has no instance.
        if (Instance != null) Instance.IsVisible = true;
    }

    public static void FadeOut()
    {
        if (Instance != null) Instance.IsVisible = false;
    }

    /// <summary>The local player's row shows its best-score mark.</summary>
    public static void PlayBestScore()
    {
        // The highlighted row is the local player's; with no such row, or no callback, nothing
        // happens.
        var mine = U_BattleInfoBase.TotalList.Find(d => d.IsHighLight);
        if (mine != null && mine.Callback != null) mine.Callback();
    }
}
