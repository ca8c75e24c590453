// The "lobby" screen: the lobby scene with its mode carousel (GameModeUI) against the server
// stand-in, driven by the input's steps: {"scenario": {...}, "steps": [{"drag": 1}, {"click": 4},
// {"choose": "ok"}, {"open": 5}, ...]}: a drag to the right (1) or left (-1) on the carousel, a click
// on the button of a mode id, a choice on the check box (ok, cancel), a mode opened from outside
// (DirectOpenTargetMode). After each step it runs one second of frames and prints what shows.
using System;
using System.Collections.Generic;
using System.Linq;
using DaikonForge.Tween.Components;
using Ixvirex.Tank.UI.V3;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Keeps static state for the steps of one Run. It holds the panel list, which panels were last
/// printed open, and how far the server's and the alerts' lists have been printed.
/// </summary>
static class LobbyExample
{
    // The scene's mode buttons: id, tip key, unlock level.
    static readonly (GameModeUI.GameMode, string, int)[] BUTTONS =
    {
        (GameModeUI.GameMode.DeathMatchMode, "mod003", 1), (GameModeUI.GameMode.MutliMode, "lob002", 5),
        (GameModeUI.GameMode.RealTime, "lob003", 1), (GameModeUI.GameMode.UnRealTime, "lob004", 1)
    };
    /// <summary>
    /// Filled once by LoadScene. Print compares each panel's ObjectEnable with its membership in
    /// mOpen so that only openings and closings are reported.
    /// </summary>
    static readonly List<UGUIContainer> mPanels = new List<UGUIContainer>();
    static readonly HashSet<UGUIContainer> mOpen = new HashSet<UGUIContainer>();
    /// <summary>
    /// Indexes of the next unprinted entry in server.Received and LobbyAlertUI.Messages. They only
    /// grow, so each entry prints exactly once.
    /// </summary>
    static int mSent, mAlerts;

    public static void Run(JsonData input)
    {
        // The server starts before the scene loads and sits in a using block, so it is disposed
        // when the steps end, even if a step throws.
        using (GameServer server = Program.StartServer(input))
        {
            GameModeUI ui = LoadScene();
            // One Settle before the first print lets the scene's opening frames and the server's
            // first answers land.
            Settle();
            Print(ui, server, "lobby start");
            JsonData steps = input["steps"];
            for (int i = 0; i < steps.Count; i++)
            {
                JsonData step = steps[i];
                // A step may hold several keys. They run in the fixed order drag, click, choose,
                // open, and only one Settle follows them all.
                if (step.ContainsKey("drag")) EventSystem.Drag(ui.gameObject, new Vector2((int)step["drag"], 0));
                // Find returns null when no button has the given id, and reading gameObject on it
                // then throws.
                if (step.ContainsKey("click")) EventSystem.Click(ui.OriginButtonScriptList.Find(b => (int)b.Id == (int)step["click"]).gameObject);
                // Any value other than ok clicks the cancel button.
                if (step.ContainsKey("choose")) EventSystem.Click((string)step["choose"] == "ok" ? CheckBoxUI.Instance.m_OkBtn.gameObject : CheckBoxUI.Instance.m_CancelBtn.gameObject);
                if (step.ContainsKey("open")) GameModeUI.DirectOpenTargetMode((GameModeUI.GameMode)(int)step["open"]);
                Settle();
                Print(ui, server, step.ToJson());
            }
        }
    }

    static GameModeUI LoadScene()
    {
        Lobby lobby = Engine.Load<Lobby>("Lobby");
        mPanels.AddRange(new UGUIContainer[]
        {
            Panel<RealTimeModeUI>(lobby.UIRoot), Panel<UnRealTimeModeUI>(lobby.UIRoot), Panel<BattlePrepare>(lobby.UIRoot),
            Panel<LootGame>(lobby.UITop), Panel<ExperienceModeUI>(lobby.UIRoot), Panel<DriverListUI>(lobby.UIRoot),
            Panel<IapManagerUGUI>(lobby.UITop), Panel<CheckBoxUI>(lobby.UITop), Panel<ProcessUI>(lobby.UITop), Panel<LobbyAlertUI>(lobby.UITop)
        });
        // The setup callback adds one MainModeObj per BUTTONS entry, named Mode followed by its
        // numeric id, under the UICanvasGroup child. It then wires that button into the carousel.
        return Engine.Load<GameModeUI>("GameModeUI", ui =>
        {
            var group = ui.GetComponentInChildren<TweenComponentGroup>();
            foreach (var (id, tip, level) in BUTTONS)
            {
                // The inner callback writes the id, tip key and unlock level from BUTTONS onto the
                // button.
                MainModeObj button = Engine.Load<MainModeObj>("Mode" + (int)id, b => { b.Id = id; b.TipsId = tip; b.UnlockLevel = level; }, ui.transform.Find("UICanvasGroup"));
                // The button's position tween animates its rect's anchoredPosition3D over half a
                // second. It is added to the carousel's tween group.
                var tween = button.GetComponentInChildren<TweenVector3Property>();
                tween.Target = button.Rect;
                tween.MemberName = "anchoredPosition3D";
                tween.Duration = 0.5f;
                group.Tweens.Add(tween);
                // The button goes into the three Origin lists in the same order, so index i in
                // each list refers to one button.
                ui.OriginButtonList.Add(button.gameObject);
                ui.OriginButtonRectList.Add(button.Rect);
                ui.OriginButtonScriptList.Add(button);
            }
        }, lobby.UIRoot);
    }

    // One second of frames, slow enough in real time for the server's answers to arrive.
    static void Settle()
    {
        // Thirty frames make the one second per step. The 5 ms sleep before each frame is real
        // time for the server's answers.
        for (int f = 0; f < 30; f++)
        {
            System.Threading.Thread.Sleep(5);
            Engine.Frame();
        }
    }

    static T Panel<T>(Transform parent) where T : UGUIContainer
    {
        T panel = Engine.Load<T>(null, null, parent);
        // Hidden right after loading, so every panel starts closed and Print reports it only once
        // something opens it.
        panel.Hide();
        return panel;
    }

    static void Print(GameModeUI ui, GameServer server, string title)
    {
        Console.WriteLine("> {0} (level {1}, cash {2})", title, Client.Instance.SessionInfo.Level, Client.Instance.SessionInfo.Cash);
        // Buttons with PosId 999 or an inactive object are left out. The rest are ordered by
        // ascending z of their anchored position, not by list order.
        var buttons = ui.OriginButtonScriptList.Where(b => b.PosId != 999 && b.gameObject.activeSelf).OrderBy(b => b.Rect.anchoredPosition3D.z);
        Console.WriteLine("  carousel {0}: {1}", ui.IsOpen ? "open" : "closed", string.Join("  ", buttons.Select(b =>
            string.Format("{0}{1} {2}", (int)b.Id, b.transform.Find("m_LockIcon").gameObject.activeSelf ? "(locked)" : "", b.Rect.anchoredPosition3D))));
        Console.WriteLine("  tip: " + ui.transform.Find("m_TipsText").GetComponent<Text>().text);
        var countdown = ui.GetComponentInChildren<CountdownText>();
        // The countdown line prints only when the text isn't empty.
        if (countdown.text != string.Empty) Console.WriteLine("  loot game ends in " + countdown.text);
        for (; mSent < server.Received.Count; mSent++) Console.WriteLine("  sent " + server.Received[mSent]);
        for (; mAlerts < LobbyAlertUI.Messages.Count; mAlerts++) Console.WriteLine("  alert: " + LobbyAlertUI.Messages[mAlerts]);
        // LobbyAlertUI is skipped because its messages print through mAlerts. Any other panel is
        // reported only when its ObjectEnable differs from its membership in mOpen.
        foreach (UGUIContainer panel in mPanels.Where(p => !(p is LobbyAlertUI) && p.ObjectEnable != mOpen.Contains(p)))
        {
            if (!panel.ObjectEnable) { mOpen.Remove(panel); Console.WriteLine("  closed " + panel.GetType().Name); continue; }
            mOpen.Add(panel);
            // BattlePrepare shows its mode and IapManagerUGUI its tab. Any other panel joins its
            // non-empty Text values with " | ", turning line breaks into " / ".
            string shows = panel is BattlePrepare ? "mode " + BattlePrepare.Instance.Mode : panel is IapManagerUGUI ? "tab " + IapManagerUGUI.Instance.Tab
                : string.Join(" | ", panel.GetComponentsInChildren<Text>().Select(t => t.text.Replace("\n", " / ")).Where(t => t != string.Empty));
            Console.WriteLine("  opened {0}{1}", panel.GetType().Name, shows == string.Empty ? "" : ": " + shows);
        }
        foreach (string line in GoogleTracker.Sent) Console.WriteLine("  tracker: " + line);
        // Cleared after printing so that each tracker line prints once.
        GoogleTracker.Sent.Clear();
    }
}
