// The "result" screen: the battle scene's result objects (ResultScene) with the match server
// stand-in playing the input's scenario (the players, their stats, the game end and the result).
// The input's steps run frames or click as the EventSystem would:
// {"scenario": {...}, "saved_mode": 0, "steps": [{"seconds": 2}, {"click": "NewResult.m_ContinueBtn"}, ...]}
// A click names a button by its fields from Result (U_ResultComplete), NewResult
// (U_NewResultComplete) or Tutorial (the battle tutorial), or "Invite:<nickname>" for a row's
// invite button. "saved_mode" is the mode the device keeps for the account (Battle again).
// It prints the banner, the scores, each tab's rows, the stats, the buttons shown, the tutorial
// and what the server received as they change.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives ResultScene's objects through the steps. It reads their fields by name via
/// ResultScene.Get, and prints each labelled line only when it changes.
/// </summary>
static class ResultExample
{
    public static void Run(JsonData input)
    {
        // Cleared first so that the invite list does not start with entries from outside this run.
        MainGame.InviteFriends.Clear();
        ResultScene.Load();
        var server = Program.StartServer(input);
        var shown = new Dictionary<string, string>();
        try
        {
            JsonData steps = input["steps"];
            for (int i = 0; i < steps.Count; i++)
            {
                JsonData step = steps[i];
                if (step.ContainsKey("seconds"))
                {
                    Program.Seconds(step["seconds"], server, () =>
                    {
                        // Checked after every frame. The value is first written on the first frame
                        // where the session has a non-empty account, then rewritten on each later
                        // frame. The key is the account followed by _GAME_MODE.
                        if (input.ContainsKey("saved_mode") && Client.Instance.SessionInfo.Account != "")
                            PlayerPrefs.SetInt(Client.Instance.SessionInfo.Account + "_GAME_MODE", (int)input["saved_mode"]);
                        Print(shown);
                    });
                    continue;
                }
                string click = (string)step["click"];
                Console.WriteLine("t={0:F2}s > click {1}", Time.time, click);
                EventSystem.Click(Target(click));
            }
        }
        finally
        {
            Engine.Reset();
            server.Dispose();
        }
    }

    static GameObject Target(string click)
    {
        // The text after the seven-character prefix is matched with EndsWith against each row's
        // nickname. For example, Invite:Bob picks the first row whose nickname text ends in Bob.
        // First throws if no row matches.
        if (click.StartsWith("Invite:"))
            return Rows().First(r => r.NickNameText.text.EndsWith(click.Substring(7))).InviteBtn.gameObject;
        // For a dotted path, the first segment picks the root object. Result and NewResult pick
        // those scene objects, and anything else picks the tutorial manager. Each later segment is
        // read as a field of the object before it.
        var path = click.Split('.');
        object owner = path[0] == "Result" ? ResultScene.Result : path[0] == "NewResult" ? (object)ResultScene.NewResult : U_BattleTutorialManager.Instance;
        for (int i = 1; i < path.Length; i++) owner = ResultScene.Get<object>(owner, path[i]);
        // The last value reached must be a Component. For example, NewResult.m_ContinueBtn ends at
        // that button, and its gameObject is clicked.
        return ((Component)owner).gameObject;
    }

    static U_Result_PlayerInfo[] Rows()
    {
        // GetComponentsInChildren without the includeInactive flag skips inactive rows, so hidden
        // rows are neither printed nor matched for invites.
        return ResultScene.NewResult.GetComponentsInChildren<U_Result_PlayerInfo>();
    }

    static T F<T>(object owner, string name) { return ResultScene.Get<T>(owner, name); }

    /// <summary>
    /// Every line goes through Show, so a label prints only when its text differs from the last one
    /// printed.
    /// </summary>
    static void Print(Dictionary<string, string> shown)
    {
        var r = ResultScene.Result;
        var n = ResultScene.NewResult;
        Show(shown, "scene", Application.loadedLevelName);
        // A destroyed or missing Result converts to false, and the loot lines are built only for
        // LootGame mode.
        if (r && MainGame.InGameMode == GameMode.LootGame)
        {
            Show(shown, "loot result", !r.IsVisible ? "hidden" : string.Format("badge {0}, numbers {1}",
                r.ResultMsgImage.sprite ? r.ResultMsgImage.sprite.name : "(none)", r.MScoreText.enabled ? r.MScoreText.text + " : " + r.EScoreText.text : "hidden"));
            Show(shown, "KO animation", r.BattleKOShowControl.IsVisible ? "playing" : "no");
            Show(shown, "buttons (loot)", Buttons(r.DoneBtn, r.ContinueBtn, r.QuitBattleBtn, r.BattleAgainBtn));
            PrintPerformance(r.MyPerformancePanel, shown);
        }
        if (n)
        {
            // The active Victory, Defeat or Draw objects give their field names without the m_
            // prefix. These are followed by the names of the active objects in m_No.
            string banner = string.Join(" ", new[] { "m_Victory", "m_Defeat", "m_Draw" }.Where(b => F<GameObject>(n, b).activeSelf).Select(b => b.Substring(2))
                .Concat(F<List<GameObject>>(n, "m_No").Where(o => o.activeSelf).Select(o => o.name)));
            if (F<GameObject>(n, "m_Score").activeSelf) banner += string.Format(" {0} : {1}", F<Text>(n, "m_MyTeamScore").text, F<Text>(n, "m_EnemyTeamScore").text);
            Show(shown, "result", !n.IsVisible ? "hidden" : F<Text>(n, "m_GameModeTitle").text + ": " + banner);
            Show(shown, "buttons", Buttons(F<Button>(n, "m_DoneBtn"), F<Button>(n, "m_ContinueBtn"), F<Button>(n, "m_QuitBattleBtn"), F<Button>(n, "m_BattleAgainBtn")));
            // A panel counts as on screen when it is enabled and its anchored position is exactly
            // zero.
            Show(shown, "tabs", string.Format("buttons alpha {0}, on screen: {1}", F<CanvasGroup>(n, "m_TabPanel").alpha, string.Join(" ", new[] { "m_RankPanel", "m_StatsPanel", "m_DetailPanel" }
                .Where(p => F<UGUIContainer>(n, p).ObjectEnable && F<UGUIContainer>(n, p).RectTrans.anchoredPosition == Vector2.zero).Select(p => p.Substring(2)))));
            // RankIcon's sprite name is used when the icon is enabled, and otherwise the rank
            // text. The row shows (me) when its highlight is on, and [invite] only when the invite
            // button is both interactable and enabled.
            Show(shown, "rank tab", Header(F<UGUIContainer>(n, "m_RankPanel"), "m_RankBtn", "m_TeamBtn", "m_ScoreBtn", "m_KillBtn", "m_DeadBtn") + string.Concat(Rows().Select(p =>
                string.Format("\n  {0} {1} score {2} kills {3} deaths {4}{5}{6}", p.RankIcon.enabled ? p.RankIcon.sprite.name : p.RankText.text, p.NickNameText.text, p.ScoreText.text, p.KillsText.text, p.DeathsText.text,
                    p.HighLight.enabled ? " (me)" : "", p.InviteFriendPanel.gameObject.activeSelf ? (p.InviteBtn.interactable && p.InviteBtn.enabled ? " [invite]" : " [no invite]") : ""))));
            var detail = F<U_Result_DetailPanel>(n, "m_DetailPanel");
            var names = F<RectTransform>(detail, "m_TeamNameList").GetComponentsInChildren<U_Result_DetailTeamName>();
            var infos = F<RectTransform>(detail, "m_InfoList").GetComponentsInChildren<U_Result_DetailInfo>();
            // Name rows and info rows are paired by index. infos[i] throws if there are fewer info
            // rows than name rows.
            Show(shown, "detail tab", Header(detail, "m_TeamNameBtn", "m_FirstBloodBtn", "m_KillBtn", "m_RevengeBtn", "m_AssistsBtn", "m_RobBtn", "m_SPKillBtn", "m_GaveDamageBtn",
                "m_ReceivedDamageBtn", "m_RevivalBtn", "m_HitBtn", "m_ComboBtn", "m_PerisBtn", "m_PrecisionBtn") + string.Concat(names.Select((t, i) => string.Format("\n  {0} {1} | {2}",
                F<Text>(t, "m_TeamName").text, F<Text>(t, "m_Score").text, string.Join(" ", new[] { "m_FristBlood", "m_KillNum", "m_Revenge", "m_AssistsNum", "m_RobNum", "m_SPKillNum",
                "m_GaveDamage", "m_ReceivedDamage", "m_RevivalNum", "m_HitRate", "m_HitCombo", "m_Peris", "m_Precision" }.Select(f => F<Text>(infos[i], f).text))))));
            var stats = F<U_Result_StatsPanel>(n, "m_StatsPanel");
            // Field names become labels: m_Coin_Text becomes Coin, and m_RankText becomes Rank.
            // Inactive or empty texts are skipped, but the level bar's fill is always appended.
            Show(shown, "stats", string.Join(", ", new[] { "m_Coin_Text", "m_Bonus_Coin_Text", "m_Exp_Text", "m_Bonus_Exp_Text", "m_Legion_Bonus_Exp_Text", "m_RankText",
                "m_DurabilityText", "m_TankNameText", "m_WorldScoreText", "m_7DayScoreText", "m_SoloTopScoreText", "m_LastRobNum" }
                .Where(f => F<Text>(stats, f).gameObject.activeSelf && F<Text>(stats, f).text != "").Select(f => f.Substring(2).Replace("_Text", "").Replace("Text", "") + " " + F<Text>(stats, f).text)
                .Concat(new[] { "m_MeritText", "m_FuelText", "m_RobGlodText" }.Where(f => F<U_RewardBonusItem>(stats, f).ObjectEnable && F<U_RewardBonusItem>(stats, f).Text.text != "")
                    .Select(f => f.Substring(2).Replace("Text", "") + " " + F<U_RewardBonusItem>(stats, f).Text.text))
                .Concat(new[] { string.Format("level bar {0:F2}", F<Image>(stats, "m_RankBar").fillAmount) })));
        }
        var levelUp = NewLevelUpUI.Instance;
        Show(shown, "level-up panel", levelUp.IsVisible ? "level " + levelUp.LevelText.text + ": " + levelUp.RewardText.text : "hidden");
        var tutorial = U_BattleTutorialManager.Instance;
        Show(shown, "tutorial", tutorial == null || !tutorial.ObjectEnable ? "none" : string.Format("\"{0}\" full-screen button {1}",
            F<Text>(tutorial, "m_Msg").text, F<Button>(tutorial, "m_FullNextStepBtn").gameObject.activeSelf ? "shown" : "hidden"));
        // The key is the tutorial constant followed by the account. It reads 0 until something
        // saves it.
        Show(shown, "tutorial saved", PlayerPrefs.GetInt(U_BattleTutorialManager.SAVE_TUTORIAL_LOOTGAME_BATTLE + Client.Instance.SessionInfo.Account, 0).ToString());
        // Lists every child of the tank input object by name, marked open or closed by activeSelf.
        Show(shown, "tank controls", string.Join(" ", Enumerable.Range(0, ResultScene.TankInput.transform.childCount).Select(i => ResultScene.TankInput.transform.GetChild(i))
            .Select(c => c.name + (c.gameObject.activeSelf ? " open" : " closed"))));
        // The latest alert only. When there is none, the empty string prints as (empty).
        Show(shown, "alert", LobbyAlertUI.Messages.Count > 0 ? LobbyAlertUI.Messages[LobbyAlertUI.Messages.Count - 1] : "");
    }

    static void PrintPerformance(U_MyPerformancePanel panel, Dictionary<string, string> shown)
    {
        var loot = panel.LootGamePanel;
        // Returns before any Show, so while the loot content is off, the performance, missions and
        // crystal lines keep their last printed values.
        if (!loot.Content.ObjectEnable) return;
        Show(shown, "performance", string.Format("level {0} bar {1:F2}, exp {2}, bonus exp {3}, glory {4} {5}, crystals {6} {7}", loot.Level.text, loot.LevelBar.fillAmount, loot.Exp.text,
            Shown(loot.BonusExp), loot.PointNum.text, Shown(loot.PointBonus), loot.CrystalNum.text, Shown(loot.CrystalBonusNum)));
        Show(shown, "missions", string.Concat(loot.LootGameFormanceContent.GetComponentsInChildren<U_LootPerformanceItem>().Select(item =>
        {
            var c = F<Text>(item, "m_Text").color;
            // A text colour with a green channel of exactly 1 prints as green-yellow, and any
            // other as grey.
            return string.Format("\n  {0} \"{1}\" {2}", F<Image>(item, "m_Icon").sprite.name, F<Text>(item, "m_Text").text, c.g == 1f ? "green-yellow" : "grey");
        })));
        var flying = U_LootGameCrystalBonus.Instance;
        Show(shown, "crystal bonus flying", flying == null ? "none" : string.Format("{0} at {1} alpha {2:F1}", F<Text>(flying, "m_Num").text, flying.transform.position, flying.GroupContainer.alpha));
    }

    /// <summary>
    /// An inactive bonus text prints as (-), so a hidden bonus and a shown one stay distinct.
    /// </summary>
    static string Shown(Text text) { return text.gameObject.activeSelf ? "(" + text.text + ")" : "(-)"; }

    static string Buttons(params Button[] buttons)
    {
        // A button is listed only when it exists, is active and its anchored position is zero. Its
        // name loses the m_ prefix, and an empty result gives none.
        var names = buttons.Where(b => b && b.gameObject.activeSelf && b.transform.anchoredPosition == Vector2.zero).Select(b => b.name.Replace("m_", ""));
        return names.Any() ? string.Join(" ", names) : "none";
    }

    static string Header(Component panel, params string[] columns)
    {
        // Takes the first column, in the given order, whose arrow image is enabled. For example,
        // m_KillBtn shows as sorted by Kill.
        var on = columns.Select(c => F<U_Result_SortBtn>(panel, c)).FirstOrDefault(b => F<Image>(b, "m_ArrowImage").enabled);
        // A negative y scale on the arrow adds reversed.
        return on == null ? "(unsorted)" : "sorted by " + on.name.Replace("m_", "").Replace("Btn", "") + (F<Image>(on, "m_ArrowImage").rectTransform.localScale.y < 0 ? " reversed" : "");
    }

    static void Show(Dictionary<string, string> shown, string what, string value)
    {
        string before;
        // The first value under a label always prints, because nothing is stored for it yet.
        if (shown.TryGetValue(what, out before) && before == value) return;
        // The value is stored even when it is null or empty; such a value then prints as (empty).
        shown[what] = value;
        Console.WriteLine("t={0:F2}s {1}: {2}", Time.time, what, string.IsNullOrEmpty(value) ? "(empty)" : value);
    }
}
