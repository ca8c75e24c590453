using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle board's data: one row per player of the match server's battle stats, named from the
/// player's tank and ranked by BattleSort. The result screens read and sort TotalList in place.
/// </summary>
public class U_BattleInfoBase : UGUISingleton<U_BattleInfoBase>
{
    public static readonly List<BattleData> TotalList = new List<BattleData>();

    /// <summary>
    /// Rebuilds TotalList (the same list object) from U_BattleInfoInGame.BATTLE_DATA_LIST and the
    /// match's tanks; the board itself shows only when showPanel is set.
    /// </summary>
    public void UpdateNow(bool showPanel)
    {
        var tanks = GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks();
        bool melee = MainGame.InGameMode == GameMode.Melee;
        TotalList.Clear();
        foreach (var stat in U_BattleInfoInGame.BATTLE_DATA_LIST)
        {
            var tank = tanks.Find(t => t.Account == stat.Account);
            var info = tank != null ? tank.PlayerInfo : new PlayerInfo2(null);
            bool mine = MainGame.RefTank != null && MainGame.RefTank.Account == stat.Account;
            TotalList.Add(new BattleData
            {
                Account = stat.Account,
                Nickname = tank != null ? tank.PlayerName : stat.Account,
                LegionName = info.LegionShortName,
                Score = stat.Score,
                Kills = stat.Kills,
                Deaths = stat.Deaths,
                Flag = "icon_flag_team" + stat.Team,
                Badge = Ixvirex.CommonTools.GetBadgeIcon(info.Level, string.Empty),
                // Melee has no teams: only the local player is a friend.
                TextColor = (melee ? mine : stat.Team == MainGame.TeamID) ? Color.green : Color.red,
                IsHighLight = mine,
            });
        }
        BattleSort.Sort(TotalList);
        for (int i = 0; i < TotalList.Count; i++)
        {
            TotalList[i].Rank = i + 1;
        }
        if (showPanel)
        {
            IsVisible = true;
        }
    }
}

/// <summary>One player's row on the battle board and the result's rank list.</summary>
public class BattleData
{
    public string Account;
    public string Nickname;
    public string LegionName;
    public int Score;
    public int Kills;
    public int Deaths;
    public int Rank;
    public string Flag;
    public string Badge;
    public Color TextColor;
    public bool IsHighLight;
    /// <summary>Set by the row showing this player; called when the player's best score shows.</summary>
    public Action Callback;
}

/// <summary>The board's order: score, then kills (both highest first), then deaths (fewest first), then name.</summary>
public static class BattleSort
{
    public static void Sort(List<BattleData> list)
    {
        list.Sort((a, b) =>
        {
            int result = b.Score.CompareTo(a.Score);
            if (result == 0) result = b.Kills.CompareTo(a.Kills);
            if (result == 0) result = a.Deaths.CompareTo(b.Deaths);
            return result != 0 ? result : string.CompareOrdinal(a.Nickname, b.Nickname);
        });
    }
}
