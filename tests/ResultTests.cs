/*
 * Tests the team and melee result screen, ResultScene.NewResult. Match(mode) builds the shared
 * lead-in of session, four players with their battle stats, game_end and session_status, and Stat
 * adds the game_stat with team scores, invite data and account A's detail. Open clears the static
 * invite and alert lists, loads the scene and feeds the messages to the client; one test lets a
 * GameServer deliver them instead. The helpers read private fields by name and turn the banner,
 * the scores and the row order into strings for the asserts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ResultTests
{
    const string Session = @"{""cmd"":""session"",""account"":""A"",""level"":12}";
    /// <summary>
    /// Account A's detail. Substring(5) drops the leading "A":{, so the leaver test can send these
    /// fields at the top level of user_game_stat, closed by MyStat's own last brace.
    /// </summary>
    const string MyStat = @"""A"":{""stat1"":4,""score"":[300,20,0],""gmoney"":[480,20,60],""fuel"":5,""have_rob"":3,""exp_info"":[260,40,900,13,0,[[1000,1000],[150,1200]],0],""lv_up_reward_arr"":[13,[[""inf010"",5]]]}";

    /// <summary>A, B on team 1 and C, D on team 2 (or each alone in melee), with their battle stats.</summary>
    static string[] Match(int mode)
    {
        string[] names = { "Ace", "Bolt", "Crow", "Dune" };
        // Kills fall and deaths rise from A to D, damage runs from 4000 down to 1000, and the
        // scores put Ace 320, Crow 280, Bolt 250 and Dune 90 in that order.
        int[] score = { 320, 250, 280, 90 }, kills = { 4, 3, 2, 0 }, deaths = { 1, 2, 3, 4 };
        // Mode 1 puts each player alone on teams 1 to 4; any other mode gives i / 2 + 1, so A and
        // B are on team 1 and C and D on team 2.
        var players = Enumerable.Range(0, 4).Select(i => string.Format(@"{{""account"":""{0}"",""team"":{1},""nickname"":""{2}"",""tank"":{{""id"":""T{3}""}}}}",
            (char)('A' + i), mode == 1 ? i + 1 : i / 2 + 1, names[i], i));
        var stats = Enumerable.Range(0, 4).Select(i => string.Format(@"{{""account"":""{0}"",""team"":{1},""score"":{2},""kills"":{3},""deaths"":{4},""gave_damage"":{5}}}",
            (char)('A' + i), mode == 1 ? i + 1 : i / 2 + 1, score[i], kills[i], deaths[i], 1000 * (4 - i)));
        return new[] { Session, @"{""cmd"":""match_players"",""game_mode"":" + mode + @",""players"":[" + string.Join(",", players) + "]}",
            @"{""cmd"":""battle_stats"",""players"":[" + string.Join(",", stats) + "]}",
            @"{""cmd"":""game_end""}", @"{""cmd"":""session_status"",""result"":1}" };
    }

    static string Stat(string scores, string extra = @",""can_invite"":{}")
    {
        // B, C and D get empty detail objects, so only A's values reach the stats tab.
        return @"{""cmd"":""game_stat"",""show_button_again"":1" + scores + extra + @",""detail"":{" + MyStat + @",""B"":{},""C"":{},""D"":{}}}";
    }

    static void Open(params string[] messages)
    {
        Engine.Reset();
        // Both lists are static, and the tests read their contents or last entry, so they are
        // cleared before each screen.
        MainGame.InviteFriends.Clear();
        LobbyAlertUI.Messages.Clear();
        ResultScene.Load();
        Engine.Frame();
        foreach (var m in messages) Client.Instance.Receive(m);
    }

    static T F<T>(object owner, string name) { return ResultScene.Get<T>(owner, name); }
    static T N<T>(string name) { return F<T>(ResultScene.NewResult, name); }
    static bool Shown(string button) { var b = N<Button>(button); return b.gameObject.activeSelf && b.transform.anchoredPosition == Vector2.zero; }
    static string Banner()
    {
        // The banner names are the active objects with "m_" cut off, followed by the names of any
        // active place markers in m_No; the result is empty when none is on.
        return string.Join(" ", new[] { "m_Victory", "m_Defeat", "m_Draw" }.Where(b => N<GameObject>(b).activeSelf).Select(b => b.Substring(2))
            .Concat(N<List<GameObject>>("m_No").Where(o => o.activeSelf).Select(o => o.name)));
    }
    static string Scores() { return N<Text>("m_MyTeamScore").text + ":" + N<Text>("m_EnemyTeamScore").text; }
    static U_Result_PlayerInfo[] RankRows() { return ResultScene.NewResult.GetComponentsInChildren<U_Result_PlayerInfo>(); }
    static string RankOrder() { return string.Join(",", RankRows().Select(r => r.NickNameText.text)); }
    static string DetailOrder()
    {
        var list = F<RectTransform>(N<U_Result_DetailPanel>("m_DetailPanel"), "m_TeamNameList");
        return string.Join(",", list.GetComponentsInChildren<U_Result_DetailTeamName>().Select(r => F<Text>(r, "m_TeamName").text));
    }
    /// <summary>
    /// Clicks one column's sort button on the rank panel or the detail panel.
    /// </summary>
    static void Sort(string panel, string column) { EventSystem.Click(F<U_Result_SortBtn>(N<object>(panel), column).Btn.gameObject); }

    [Fact]
    public void TeamResultThroughTheServerShowsTheTablesThenTheStatsAndRejoins()
    {
        var opening = Match(0).Concat(new[] { Stat(@",""team_score"":{""1"":3,""2"":1}") });
        using (var server = new GameServer(@"{""opening"":[" + string.Join(",", opening) + @"],""answers"":{""auto_join"":[{""cmd"":""auto_join"",""result"":1}]}}"))
        {
            Open();
            new GameObject("Socket").AddComponent<Socket>();
            Assert.True(Engine.RunUntil(() => ResultScene.NewResult.IsVisible));
            Assert.Equal("Victory", Banner());
            Assert.Equal("3:1", Scores());
            Assert.Equal("Ace,Crow,Bolt,Dune", RankOrder());
            Assert.Equal(new[] { "1", "2", "3", "4" }, RankRows().Select(r => r.RankText.text));
            // The first row, Ace, is account A, the session's own player.
            Assert.True(RankRows()[0].HighLight.enabled);
            Assert.False(ResultScene.TankInput.transform.GetChild(0).gameObject.activeSelf);
            // Continue slides in within half a second.
            Engine.RunSeconds(0.5f);
            Assert.True(Shown("m_ContinueBtn"));

            EventSystem.Click(N<Button>("m_ContinueBtn").gameObject);
            var stats = N<U_Result_StatsPanel>("m_StatsPanel");
            Engine.Frame();
            // One frame after Continue, the coin text is still counting up.
            Assert.NotEqual("+480", F<Text>(stats, "m_Coin_Text").text);
            Assert.True(Engine.RunUntil(() => Shown("m_BattleAgainBtn"), 4));
            // +480 and BONUS +60 match the first and last values of gmoney, and +260 matches the
            // first value of exp_info.
            Assert.Equal("+480", F<Text>(stats, "m_Coin_Text").text);
            Assert.Equal("BONUS +60", F<Text>(stats, "m_Bonus_Coin_Text").text);
            Assert.Equal("+260", F<Text>(stats, "m_Exp_Text").text);
            Assert.Equal("+20", F<U_RewardBonusItem>(stats, "m_MeritText").Text.text);
            Assert.False(F<U_RewardBonusItem>(stats, "m_RobGlodText").ObjectEnable);
            Assert.Equal("13", F<Text>(stats, "m_RankText").text);
            // 0.125 matches 150/1200, the last pair in exp_info.
            Assert.Equal(0.125f, F<Image>(stats, "m_RankBar").fillAmount);
            // lv_up_reward_arr in the detail brings up the level-up screen.
            Assert.True(NewLevelUpUI.Instance.IsVisible);
            Assert.True(Shown("m_QuitBattleBtn"));
            Assert.Equal(1f, N<CanvasGroup>("m_TabPanel").alpha);

            PlayerPrefs.SetInt("A_GAME_MODE", 3);
            EventSystem.Click(N<Button>("m_BattleAgainBtn").gameObject);
            Assert.True(Engine.RunUntil(() => server.ReceivedCommands("auto_join").Count == 1));
            // The saved A_GAME_MODE of 3 becomes the first auto_join argument.
            Assert.Equal(@"{""cmd"":""auto_join"",""args"":[3,-99]}", server.ReceivedCommands("auto_join")[0]);
            EventSystem.Click(N<Button>("m_QuitBattleBtn").gameObject);
            Engine.Frame();
            Assert.Equal("Transition", Application.loadedLevelName);
            // Unity's null check turns false once the result object is destroyed on leaving.
            Assert.False(ResultScene.NewResult);
            Engine.Reset();
        }
    }

    [Fact]
    public void TheBannerFollowsTheScoresOrTheMeleePlaceAndBloodyBattleKnocksOutFirst()
    {
        // Each scores fragment completes {"1":...}; removing ,"2" from it gives the expected x:y
        // text.
        foreach (var (scores, banner) in new[] { ("3,\"2\":1", "Victory"), ("1,\"2\":3", "Defeat"), ("2,\"2\":2", "Draw") })
        {
            Open(Match(0).Concat(new[] { Stat(@",""team_score"":{""1"":" + scores + "}") }).ToArray());
            Assert.Equal(banner, Banner());
            Assert.Equal(scores.Replace(",\"2\"", ""), Scores());
            Assert.True(N<GameObject>("m_Score").activeSelf);
        }

        // Melee: the place marker instead of the scores; status 2 offers Done at once.
        Open(Match(1).Concat(new[] { @"{""cmd"":""session_status"",""result"":2}", Stat("") }).ToArray());
        // Melee is mode 1, with no team_score, and session_status 2 is sent before game_stat.
        Assert.Equal("No.1", Banner());
        Assert.False(N<GameObject>("m_Score").activeSelf);
        // The second row gets the rank_02 icon, and the fourth row gets no icon.
        Assert.Equal("LootGame-icon_rank_02", RankRows()[1].RankIcon.sprite.name);
        Assert.False(RankRows()[3].RankIcon.enabled);
        Engine.RunSeconds(0.5f);
        Assert.True(Shown("m_DoneBtn"));
        Assert.False(Shown("m_ContinueBtn"));

        // Bloody battle: the teams' HP are the scores; my team at 0 plays the KO before the result.
        Open(Match(3).Concat(new[] { @"{""cmd"":""team_hp"",""1"":0,""2"":1500}", Stat(@",""team_score"":{""1"":9,""2"":9}") }).ToArray());
        // In mode 3, team_hp gives 0 to my team and 1500 to the other, and it overrides the 9:9
        // team_score; the KO show plays while the result is still hidden.
        Assert.True(ResultScene.Result.BattleKOShowControl.IsVisible);
        Assert.False(ResultScene.NewResult.IsVisible);
        Assert.True(Engine.RunUntil(() => ResultScene.NewResult.IsVisible, 2));
        Assert.Equal("Defeat", Banner());
        Assert.Equal("0:1500", Scores());
    }

    [Fact]
    public void ColumnsSortOneWayThenTheOtherOnASecondClick()
    {
        Open(Match(0).Concat(new[] { Stat(@",""team_score"":{""1"":3,""2"":1}") }).ToArray());
        Sort("m_RankPanel", "m_ScoreBtn");
        Assert.Equal("Ace,Crow,Bolt,Dune", RankOrder());
        // Clicking the same column again reverses it, so the scores run low first.
        Sort("m_RankPanel", "m_ScoreBtn");
        Assert.Equal("Dune,Bolt,Crow,Ace", RankOrder());
        Sort("m_RankPanel", "m_KillBtn");
        // Kills 4, 3, 2, 0 sort high first.
        Assert.Equal("Ace,Bolt,Crow,Dune", RankOrder());
        Sort("m_RankPanel", "m_DeadBtn");
        // Deaths 1 to 4 sort low first on the first click, then high first on the second.
        Assert.Equal("Ace,Bolt,Crow,Dune", RankOrder());
        Sort("m_RankPanel", "m_DeadBtn");
        Assert.Equal("Dune,Crow,Bolt,Ace", RankOrder());
        Sort("m_RankPanel", "m_RankBtn");
        Assert.Equal("Ace,Crow,Bolt,Dune", RankOrder());
        // Returning to rank leaves its arrow at scale one.
        Assert.Equal(Vector3.one, F<Image>(F<U_Result_SortBtn>(N<object>("m_RankPanel"), "m_RankBtn"), "m_ArrowImage").rectTransform.localScale);

        // The detail tab is grouped by team, highest score first (Start and Open both sort by team:
        // the second sort reverses the teams' order).
        Assert.Equal("Crow,Dune,Ace,Bolt", DetailOrder());
        // Each detail column toggles on its own: kills go high first, then low first, then high
        // first again.
        Sort("m_DetailPanel", "m_KillBtn");
        Assert.Equal("Ace,Bolt,Crow,Dune", DetailOrder());
        Sort("m_DetailPanel", "m_KillBtn");
        Assert.Equal("Dune,Crow,Bolt,Ace", DetailOrder());
        Sort("m_DetailPanel", "m_KillBtn");
        Assert.Equal("Ace,Bolt,Crow,Dune", DetailOrder());
        // Revival, damage and team-name sorts all give A to D here, and damage falls from 4000 to
        // 1000 from A to D.
        Sort("m_DetailPanel", "m_RevivalBtn");
        Assert.Equal("Ace,Bolt,Crow,Dune", DetailOrder());
        Sort("m_DetailPanel", "m_GaveDamageBtn");
        Assert.Equal("Ace,Bolt,Crow,Dune", DetailOrder());
        Sort("m_DetailPanel", "m_TeamNameBtn");
        Assert.Equal("Ace,Bolt,Crow,Dune", DetailOrder());
    }

    [Fact]
    public void InvitesGoToInvitablePlayersOnceOrShowTheServersRefusal()
    {
        Open(Match(0).Concat(new[] { Stat(@",""team_score"":{""1"":3,""2"":1}", @",""can_invite"":{""C"":""muid-c""}") }).ToArray());
        // Crow is row 1 by score and the only player listed in can_invite.
        var crow = RankRows()[1];
        Assert.True(crow.InviteFriendPanel.gameObject.activeSelf);
        Assert.True(crow.InviteBtn.interactable && crow.FriendIcon.enabled);
        // Ace is not listed, so Ace cannot be invited.
        Assert.False(RankRows()[0].InviteBtn.interactable);
        EventSystem.Click(crow.InviteBtn.gameObject);
        // The muid from can_invite is what goes into InviteFriends, and the click adds alert
        // F10026.
        Assert.Equal(new[] { "muid-c" }, MainGame.InviteFriends);
        Assert.Equal(Localization2.GetLang("F10026"), LobbyAlertUI.Messages.Last());
        Assert.False(crow.FriendIcon.enabled);
        Sort("m_RankPanel", "m_KillBtn");
        // The invite stays used after a re-sort reorders the rows.
        Assert.False(RankRows().First(r => r.NickNameText.text == "Crow").InviteBtn.interactable);

        // A cant_Invite code makes the click add nobody and show that code's text instead.
        Open(Match(0).Concat(new[] { Stat(@",""team_score"":{""1"":3,""2"":1}", @",""can_invite"":{""C"":""muid-c""},""cant_Invite"":""F10030""") }).ToArray());
        EventSystem.Click(RankRows()[1].InviteBtn.gameObject);
        Assert.Empty(MainGame.InviteFriends);
        Assert.Equal(Localization2.GetLang("F10030"), LobbyAlertUI.Messages.Last());

        // An empty can_invite string still shows the invite panel with its button off; leaving the
        // key out hides the panel.
        foreach (string none in new[] { @",""can_invite"":""""", "" })
        {
            Open(Match(0).Concat(new[] { Stat(@",""team_score"":{""1"":3,""2"":1}", none) }).ToArray());
            Assert.Equal(none != "", RankRows()[1].InviteFriendPanel.gameObject.activeSelf);
            Assert.False(RankRows()[1].InviteBtn.interactable);
        }
    }

    [Fact]
    public void TheLeaversOwnResultOpensTheStatsTabAloneThenDone()
    {
        // Only the leaver's own stats arrive, with no game_stat, so there is no banner and there
        // are no rank rows.
        Open(Match(0).Concat(new[] { @"{""cmd"":""user_game_stat""," + MyStat.Substring(5) }).ToArray());
        Assert.True(ResultScene.NewResult.IsVisible);
        Assert.Equal("", Banner());
        Assert.Empty(RankRows());
        Assert.True(Engine.RunUntil(() => Shown("m_DoneBtn"), 4));
        Assert.Equal("+480", F<Text>(N<U_Result_StatsPanel>("m_StatsPanel"), "m_Coin_Text").text);
        Assert.False(Shown("m_QuitBattleBtn"));
        // The tab panel stays transparent, since the stats tab is the only one.
        Assert.Equal(0f, N<CanvasGroup>("m_TabPanel").alpha);
    }
}
