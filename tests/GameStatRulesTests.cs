/*
 * Builds TeamGameStat and UserGameStat from hand-made dictionaries shaped like decoded JSON and
 * checks how each field is read, including short, missing and wrongly typed entries. It also
 * checks the tracker report for a revival purchase and the language keys ModeManager gives each
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameStatRulesTests
{
    /// <summary>
    /// Takes alternating keys and values; a repeated key keeps the later value, and an odd count
    /// makes kv[i + 1] run past the end and throw.
    /// </summary>
    static Dictionary<string, object> D(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }
    static List<object> L(params object[] items) { return new List<object>(items); }

    [Fact]
    public void TeamGameStatReadsScoresPlayersAndInvites()
    {
        // team_score keys are strings but are read as ints, and "B" holds a string where a
        // dictionary is expected.
        var stat = new TeamGameStat(D(
            "team_score", D("1", 3, "2", 1),
            "detail", D("A", D("stat1", 4, "score", L(100, 20, 1)), "B", "broken"),
            "show_button_again", 1,
            "cant_Invite", "full",
            "can_invite", D("C", "muid-c")), GameMode.Destroy);

        Assert.Equal(3, stat.TeamScore[1]);
        Assert.Equal(1, stat.TeamScore[2]);
        // The score list [100, 20, 1] gives Score 120 (100 + 20), RobScore 20, and IsBestScore
        // from the 1.
        Assert.Equal(120, stat.Details["A"].Score);
        Assert.Equal(20, stat.Details["A"].RobScore);
        Assert.True(stat.Details["A"].IsBestScore);
        // The broken entry still yields a detail, with Score 0.
        Assert.Equal(0, stat.Details["B"].Score);
        Assert.True(stat.ShowBattleAgain);
        Assert.Equal("full", stat.CantInviteMsg);
        Assert.True(stat.InviteEnable);
        Assert.Equal("muid-c", stat.CanInviteList[0].MUID);

        // show_button_again 2 gives false. With no can_invite, inviting stays off; with no
        // team_score, the scores stay empty.
        var plain = new TeamGameStat(D("show_button_again", 2), GameMode.Destroy);
        Assert.False(plain.ShowBattleAgain);
        Assert.False(plain.InviteEnable);
        Assert.Empty(plain.TeamScore);
    }

    [Fact]
    public void UserGameStatReadsMoneyExpAndRankData()
    {
        // With three gmoney items the third is the bonus and the exp-mode bonus stays 0; a fourth
        // item fills it, as 7 does below.
        var three = new UserGameStat(D("gmoney", L(10, 5, 2)), GameMode.Destroy);
        Assert.Equal(2, three.GBonusMoney);
        Assert.Equal(0, three.GExpModeBonusMoney);
        var four = new UserGameStat(D("gmoney", L(10, 5, 2, 7),
            "exp_info", L(300, 50, 900, 12, 0, L(L(500, 0), L(600, 700), L(800, 0)), 30),
            "durability_arr", L(80, 60),
            "self_rank_data", D("high_score", 900, "new_high_score", 1)), GameMode.Destroy);
        Assert.Equal(7, four.GExpModeBonusMoney);
        // The fourth exp_info item is 12, yet OldLevel is 10 while the row list is present; with
        // only four items, as below, OldLevel is 12.
        Assert.Equal(10, four.OldLevel);
        Assert.Equal(500, four.Exp[0, 1]);
        Assert.Equal(700, four.Exp[1, 1]);
        Assert.Equal(30, four.ExpModeBonus);
        // NowDurability takes the second durability item, 60, and ExpModeBonus the seventh
        // exp_info item, 30.
        Assert.Equal(60, four.NowDurability);
        Assert.Equal(900, four.HighScore);
        Assert.True(four.IsNewHighScroe);

        var noRows = new UserGameStat(D("exp_info", L(300, 0, 900, 12)), GameMode.Destroy);
        Assert.Equal(12, noRows.OldLevel);
        // A self_rank_data that is not a dictionary leaves HighScore at 0.
        var wrongRank = new UserGameStat(D("self_rank_data", "none"), GameMode.Destroy);
        Assert.Equal(0, wrongRank.HighScore);

        // Null data gives a zero score and an Exp table with no rows.
        var empty = new UserGameStat(null, GameMode.Destroy);
        Assert.Equal(0, empty.Score);
        Assert.Equal(0, empty.Exp.GetLength(0));
    }

    [Fact]
    public void LootMissionsAreKeyedAndKeptInOrder()
    {
        // The row ["", 1] is dropped, and the list keeps the other three missions in order. Miss,
        // keyed by mission id, keeps the later "m1" over the earlier one.
        var stat = new UserGameStat(D("mode_type_data", D(
            "glory", L(40, 10), "ticket", L(6, 2),
            "mission", L(L("m1", 1, 3, "kill {0}", 5), L("", 1), L("m2", 0, 0, "win", 0), L("m1", 0, 9, "again", 1)))), GameMode.LootGame);
        var loot = stat.LootMode;
        // The glory and crystal bonuses are the second items of their lists.
        Assert.Equal(10, loot.BonusGlory);
        Assert.Equal(2, loot.BonusCrystal);
        Assert.Equal(new[] { "kill {0}", "win", "again" }, loot.LootGameMissionList.ConvertAll(m => m.Msg));
        Assert.True(loot.LootGameMissionList[0].Completed);
        Assert.Equal(2, loot.Miss.Count);
        Assert.Equal("again", loot.Miss["m1"].Msg);
    }

    [Fact]
    public void RevivalPurchaseIsReportedToTheTracker()
    {
        // The session message sets the account "A" that starts each transaction line.
        Client.Instance.Receive("{\"cmd\":\"session\",\"account\":\"A\"}");
        GoogleTracker.Sent.Clear();
        // A cost under key "1" reports nothing; under key "3", the amount 4 is reported as two
        // entries, the transaction and one ending "x4 Gold".
        new UserGameStat(D("cost", D("1", 9)), GameMode.Destroy);
        Assert.Empty(GoogleTracker.Sent);
        new UserGameStat(D("cost", D("3", 4)), GameMode.Destroy);
        Assert.Equal(2, GoogleTracker.Sent.Count);
        Assert.StartsWith("transaction A_[加速復活]_", GoogleTracker.Sent[0]);
        Assert.EndsWith("4 Gold", GoogleTracker.Sent[0]);
        Assert.EndsWith("x4 Gold", GoogleTracker.Sent[1]);
    }

    [Fact]
    public void ModeManagerGivesEachModesKeys()
    {
        Client.Instance.IsExpMode = false;
        Client.Instance.InGameMode = GameMode.BloodyBattle;
        Assert.Equal("mod008", ModeManager.GetModeData().DescriptionLangKey);
        Assert.Equal(Localization2.GetLang("mod006"), ModeManager.GetModeTitle());
        // Exp mode sets the title to mod014 whatever the game mode.
        Client.Instance.IsExpMode = true;
        Assert.Equal(Localization2.GetLang("mod014"), ModeManager.GetModeTitle());
        Client.Instance.IsExpMode = false;
        // Mode 42 is no known mode: GetModeData returns null and logs exactly one error.
        Client.Instance.InGameMode = (GameMode)42;
        Debug.Errors.Clear();
        Assert.Null(ModeManager.GetModeData());
        Assert.Single(Debug.Errors);
    }
}
