/*
 * Drives the loot-mode result screen end to end: each test resets the engine, loads the result
 * scene and feeds it match messages, either straight into Client.Instance or through a GameServer
 * that the Socket component connects to. Result builds a full victory-or-defeat sequence in which
 * only the two teams' HP vary, and Mine holds account A's game_stat detail, which the loot panel
 * counts up and the leaver case reuses. Private fields are read through ResultScene.Get, and the
 * result object returned by Open is what every assertion inspects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LootResultTests
{
    /// <summary>
    /// The session's account "A" is the suffix of the tutorial flag key that the third test checks.
    /// </summary>
    const string Session = @"{""cmd"":""session"",""account"":""A"",""level"":9}";
    const string Players = @"{""cmd"":""match_players"",""game_mode"":6,""players"":[{""account"":""A"",""team"":1,""nickname"":""Ace""},{""account"":""C"",""team"":2,""nickname"":""Crow""}]}";
    /// <summary>
    /// Each mission entry's second field decides its state: m1 and m3 carry 1 and get the _1 icon
    /// and green text, while m2 carries 0 and gets _0 and grey. Only the last fields of the 1
    /// entries, 10 and 15, fly into the crystal bonus.
    /// </summary>
    const string Mine = @"""A"":{""score"":[300,0,0],""exp_info"":[180,20,700,9,0,[[600,900]],0],""mode_type_data"":{""glory"":[120,30],""ticket"":[45,25],"
        + @"""mission"":[[""m1"",1,3,""mis001"",10],[""m2"",0,0,""mis002"",5],[""m3"",1,2000,""mis003"",15]]}}";

    static string[] Result(int myHp, int enemyHp)
    {
        // team_score in game_stat is always 1:0, so any change in the badge between calls comes
        // from the team_hp pair alone.
        return new[] { Session, Players, @"{""cmd"":""battle_stats"",""players"":[{""account"":""A"",""team"":1},{""account"":""C"",""team"":2}]}",
            string.Format(@"{{""cmd"":""team_hp"",""1"":{0},""2"":{1}}}", myHp, enemyHp), @"{""cmd"":""game_end""}", @"{""cmd"":""session_status"",""result"":1}",
            @"{""cmd"":""game_stat"",""team_score"":{""1"":1,""2"":0},""show_button_again"":1,""detail"":{" + Mine + "}}" };
    }

    static U_ResultComplete Open(params string[] messages)
    {
        // Reset comes first, so each call, including the several calls in one test, starts from a
        // fresh scene.
        Engine.Reset();
        ResultScene.Load();
        Engine.Frame();
        // With no messages, as in the server test, the screen waits for the socket to deliver
        // them.
        foreach (var m in messages) Client.Instance.Receive(m);
        return ResultScene.Result;
    }

    static T F<T>(object owner, string name) { return ResultScene.Get<T>(owner, name); }
    /// <summary>
    /// A button counts as shown only when it is active and sits at anchored zero, so a button that
    /// is still sliding in fails the check.
    /// </summary>
    static bool Shown(Button b) { return b.gameObject.activeSelf && b.transform.anchoredPosition == Vector2.zero; }
    static string Badge(U_ResultComplete r) { return r.ResultMsgImage.sprite.name; }

    [Fact]
    public void LootResultThroughTheServerCountsUpAndFliesEachMissionsCrystalBonus()
    {
        using (new GameServer(@"{""opening"":[" + string.Join(",", Result(800, 0)) + "]}"))
        {
            // Open is called with no messages; the opening sequence arrives once the Socket below
            // connects to the server.
            var r = Open();
            new GameObject("Socket").AddComponent<Socket>();
            Assert.True(Engine.RunUntil(() => r.IsVisible));
            Assert.Equal("resault_victory", Badge(r));
            // Loot mode (game_mode 6) hides both score texts and the colon between them.
            Assert.False(r.MScoreText.enabled || r.EScoreText.enabled || r.ColonText.enabled);
            Assert.True(Engine.RunUntil(() => Shown(r.ContinueBtn), 1));

            EventSystem.Click(r.ContinueBtn.gameObject);
            var loot = r.MyPerformancePanel.LootGamePanel;
            Assert.True(Engine.RunUntil(() => loot.Content.ObjectEnable, 1));
            Engine.Frame();
            // One frame after the panel opens, the crystal text has not reached +45 yet, which
            // shows that it counts up.
            Assert.NotEqual("+45", loot.CrystalNum.text);
            Assert.False(loot.CrystalBonusNum.gameObject.activeSelf);
            // flying is null if no crystal bonus appears within the limit, and the next line then
            // fails.
            var flying = Engine.RunUntil(() => U_LootGameCrystalBonus.Instance != null, 2) ? U_LootGameCrystalBonus.Instance : null;
            Assert.Equal("+10", F<Text>(flying, "m_Num").text);
            Assert.True(Engine.RunUntil(() => loot.CrystalBonusNum.gameObject.activeSelf, 1));
            // The bonus number switches on once the flying bonus stands at the crystal zone's
            // position.
            Assert.Equal(loot.CrystalZone.transform.position, flying.transform.position);
            Assert.True(Engine.RunUntil(() => loot.CrystalBonusNum.text == "BONUS +10", 1));
            Assert.True(Engine.RunUntil(() => F<Text>(flying, "m_Num").text == "+15", 2));
            // The 10 from m1 and the 15 from m3 sum to BONUS +25; m2's 5 never joins.
            Assert.True(Engine.RunUntil(() => loot.CrystalBonusNum.text == "BONUS +25", 2));

            Assert.Equal("+180", loot.Exp.text);
            Assert.Equal("BONUS +20", loot.BonusExp.text);
            Assert.Equal("+120", loot.PointNum.text);
            Assert.Equal("BONUS +30", loot.PointBonus.text);
            Assert.Equal("+45", loot.CrystalNum.text);
            // 2/3 matches the ratio 600/900 of the pair inside Mine's exp_info.
            Assert.Equal(2f / 3f, loot.LevelBar.fillAmount, 3);
            var rows = loot.LootGameFormanceContent.GetComponentsInChildren<U_LootPerformanceItem>();
            Assert.Equal(new[] { "Destroy 3 enemy tanks", "Capture the enemy's supply crate", "Deal 2000 damage" }, rows.Select(i => F<Text>(i, "m_Text").text));
            // Only the part of each icon's sprite name from index 26 on is compared.
            Assert.Equal(new[] { "_1", "_0", "_1" }, rows.Select(i => F<Image>(i, "m_Icon").sprite.name.Substring(26)));
            Assert.Equal(new Color(168 / 255f, 1f, 0f), F<Text>(rows[0], "m_Text").color);
            Assert.Equal(new Color(112 / 255f, 112 / 255f, 112 / 255f), F<Text>(rows[1], "m_Text").color);
            Assert.True(Shown(r.QuitBattleBtn) && Shown(r.BattleAgainBtn));

            EventSystem.Click(r.QuitBattleBtn.gameObject);
            Engine.Frame();
            Assert.Equal("Transition", Application.loadedLevelName);
            Engine.Reset();
        }
    }

    [Fact]
    public void TheLootGameIsWonOnlyWhenTheEnemysHpIsGone()
    {
        // Victory needs only the enemy team at 0: my own HP of 0 still wins, and an enemy left
        // with 1 HP means defeat.
        Assert.Equal("resault_victory", Badge(Open(Result(0, 0))));
        Assert.Equal("resault_defeat", Badge(Open(Result(900, 1))));
        Assert.Equal("resault_defeat", Badge(Open(Result(0, 300))));

        // The leaver's own result: the performance panel after the background tween, and Done.
        var r = Open(Session, Players, @"{""cmd"":""user_game_stat""," + Mine.Substring(5));
        // Substring(5) drops the leading "A":{ from Mine, so A's fields sit at the top level of
        // the user_game_stat message, and Mine's last brace closes it.
        Assert.False(r.MyPerformancePanel.LootGamePanel.Content.ObjectEnable);
        Assert.True(Engine.RunUntil(() => r.MyPerformancePanel.LootGamePanel.Content.ObjectEnable, 1));
        Assert.True(Engine.RunUntil(() => Shown(r.DoneBtn), 1));
        Assert.False(Shown(r.ContinueBtn));
        // The leaver's path starts no tutorial, even though no flag has been saved.
        Assert.Null(U_BattleTutorialManager.Instance);
    }

    [Fact]
    public void TheTutorialWalksFourStepsOnceAndSavesTheAccountsFlag()
    {
        var r = Open(Result(800, 0));
        Engine.Frames(2);
        EventSystem.Click(r.ContinueBtn.gameObject);
        // The tutorial appears only after Continue, and it is parented under the tank UI's
        // OtherPanel.
        Assert.True(Engine.RunUntil(() => U_BattleTutorialManager.Instance != null, 1));
        var tutorial = U_BattleTutorialManager.Instance;
        Assert.Same(U_TankUIManager.Instance.OtherPanel, tutorial.transform.parent);
        var next = F<Button>(tutorial, "m_FullNextStepBtn");
        var steps = new[] { r.MyPerformancePanel.LootGamePanel.CrystalZone.RectTrans, r.MyPerformancePanel.LootGamePanel.PointZone.RectTrans,
            r.MyPerformancePanel.LootGamePanel.LeftZone, r.QuitBattleBtn.transform };
        // Step i shows text tour018 to tour021 and lights the crystal zone, the point zone, the
        // left zone and the Quit button, in that order. The first step needs no click.
        for (int i = 0; i < 4; i++)
        {
            if (i > 0) EventSystem.Click(next.gameObject);
            Assert.Equal(Localization2.GetLang("tour0" + (18 + i)), F<Text>(tutorial, "m_Msg").text);
            Assert.Equal(steps[i].position, F<Image>(tutorial, "m_LightImg").rectTransform.position);
            // The flag stays 0 through steps 0 to 2 and becomes 1 only on the fourth step.
            Assert.Equal(i == 3 ? 1 : 0, PlayerPrefs.GetInt("SaveTutorialLootGameBattleA"));
        }
        // After the last step, the full-screen Next button is gone and the overlay stops blocking
        // raycasts, so only the arrow remains.
        Assert.False(next.gameObject.activeSelf);
        Assert.False(tutorial.GroupContainer.blocksRaycasts);
        Assert.True(F<RectTransform>(tutorial, "m_Arrow").gameObject.activeSelf);

        // The account's flag kept on the device: the next result starts no tutorial.
        r = Open(Result(800, 0));
        // The flag is set after Open but before any frame runs or Continue is clicked, so it is in
        // place before the panel opens.
        PlayerPrefs.SetInt("SaveTutorialLootGameBattleA", 1);
        Engine.Frames(2);
        EventSystem.Click(r.ContinueBtn.gameObject);
        Assert.True(Engine.RunUntil(() => r.MyPerformancePanel.LootGamePanel.Content.ObjectEnable, 1));
        // Five extra frames give a late tutorial time to appear before its absence is checked.
        Engine.Frames(5);
        Assert.Null(U_BattleTutorialManager.Instance);
    }
}
