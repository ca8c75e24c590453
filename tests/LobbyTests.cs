using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DaikonForge.Tween.Components;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Mode = Ixvirex.Tank.UI.V3.GameModeUI.GameMode;

public class LobbyTests
{
    /// <summary>
    /// Set by Start and read by the helpers below, so one lobby is live at a time.
    /// </summary>
    static GameModeUI mUI;

    // The lobby scene against the server stand-in; the scenario is JSON written with ' for ".
    static GameServer Start(string session, string answers)
    {
        // The reset and the cleared alert and tracker logs keep earlier tests out of the
        // assertions.
        Engine.Reset();
        LobbyAlertUI.Messages.Clear();
        GoogleTracker.Sent.Clear();
        // session adds fields to the opening session message; answers maps each command to the
        // messages the server sends back.
        var server = new GameServer(("{'opening':[{'cmd':'session'," + session + "}],'answers':{" + answers + "}}").Replace('\'', '"'));
        new GameObject("Socket").AddComponent<Socket>();
        Lobby lobby = Engine.Load<Lobby>();
        // Each panel is hidden as soon as it loads, so a test can tell from ObjectEnable which one
        // a click opened.
        foreach (var load in new Func<Transform, UGUIContainer>[] { Panel<RealTimeModeUI>, Panel<UnRealTimeModeUI>, Panel<BattlePrepare>, Panel<LootGame>,
            Panel<ExperienceModeUI>, Panel<DriverListUI>, Panel<IapManagerUGUI>, Panel<CheckBoxUI>, Panel<ProcessUI>, Panel<LobbyAlertUI> })
            load(lobby.UITop);
        mUI = Engine.Load<GameModeUI>(null, ui =>
        {
            // Only MutliMode needs level 5, above the level 3 every test logs in with.
            foreach (var (id, level) in new[] { (Mode.DeathMatchMode, 1), (Mode.MutliMode, 5), (Mode.RealTime, 1), (Mode.UnRealTime, 1) })
            {
                // The tip id is "tip" plus the mode's number, giving tip0, tip4, tip99 and tip100.
                var b = Engine.Load<MainModeObj>(null, m => { m.Id = id; m.TipsId = "tip" + (int)id; m.UnlockLevel = level; }, ui.transform.Find("UICanvasGroup"));
                // Each button's position tween animates its own Rect's anchoredPosition3D and
                // joins the shared group that plays the intro.
                var tween = b.GetComponentInChildren<TweenVector3Property>();
                tween.Target = b.Rect;
                tween.MemberName = "anchoredPosition3D";
                ui.GetComponentInChildren<TweenComponentGroup>().Tweens.Add(tween);
                // The three lists get each button at the same index, which AtFront's index relies
                // on.
                ui.OriginButtonList.Add(b.gameObject);
                ui.OriginButtonRectList.Add(b.Rect);
                ui.OriginButtonScriptList.Add(b);
            }
        }, lobby.UIRoot);
        Assert.True(Engine.RunUntil(() => mUI.IsOpen && !mUI.ShowAnimation));
        return server;
    }

    static UGUIContainer Panel<T>(Transform parent) where T : UGUIContainer
    {
        T panel = Engine.Load<T>(null, null, parent);
        panel.Hide();
        return panel;
    }

    /// <summary>
    /// Buttons at PosId 999 are off the carousel; the rest are listed by slot.
    /// </summary>
    static List<Mode> Carousel() { return mUI.OriginButtonScriptList.Where(b => b.PosId != 999).OrderBy(b => b.PosId).Select(b => b.Id).ToList(); }
    static Mode Front() { return mUI.OriginButtonScriptList.Where(b => b.PosId != 999).OrderBy(b => b.Rect.anchoredPosition3D.z).First().Id; }
    /// <summary>
    /// The front slot is (0, -140, -700), and a button within 0.01 of it counts as there.
    /// </summary>
    static bool AtFront(int i) { return Vector3.Distance(new Vector3(0, -140, -700), mUI.OriginButtonScriptList[i].Rect.anchoredPosition3D) < 0.01f; }
    static string Tip() { return mUI.transform.Find("m_TipsText").GetComponent<Text>().text; }
    static void Click(Mode id) { EventSystem.Click(mUI.OriginButtonScriptList.Find(b => b.Id == id).gameObject); }
    static bool Wait(Func<bool> condition) { return Engine.RunUntil(condition); }
    static int IntroHandlers()
    {
        // Reads the private TweenCompleted event field of the intro group and counts its
        // subscribers, or 0 when it is null.
        var handlers = (Delegate)typeof(TweenPlayableComponent).GetField("TweenCompleted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mUI.GetComponentInChildren<TweenComponentGroup>());
        return handlers == null ? 0 : handlers.GetInvocationList().Length;
    }

    /// <summary>
    /// This list leaves all four buttons on the carousel.
    /// </summary>
    const string OPEN = "'lobby_battle_open':[{'cmd':'lobby_battle_open','modes':[0,2,4,6,3,1,5]}]";
    const string BAG_OK = "'check_driver_bag_overflow':[{'cmd':'check_driver_bag_overflow','result':1}]";
    const string BAG_FULL = "'check_driver_bag_overflow':[{'cmd':'check_driver_bag_overflow','result':0}]";

    [Fact]
    public void ModeListDragAndFrontClickOpenTheModeThroughTheServer()
    {
        using (GameServer server = Start("'level':3", OPEN + "," + BAG_OK))
        {
            Assert.Equal(new[] { Mode.DeathMatchMode, Mode.MutliMode, Mode.RealTime, Mode.UnRealTime }, Carousel());
            Assert.True(AtFront(0));
            Assert.Equal(Mode.DeathMatchMode, Front());
            Assert.Equal("tip0", Tip());
            Assert.Single(server.ReceivedCommands("lobby_battle_open"));
            Assert.Equal(1, IntroHandlers());

            // A right drag of 30 turns the carousel back one step, bringing the last button,
            // UnRealTime, to the front; the turn takes five frames.
            EventSystem.Drag(mUI.gameObject, new Vector2(30, 0));
            Engine.Frames(4);
            Assert.False(AtFront(3));
            Engine.Frame();
            Assert.True(AtFront(3));
            Assert.Equal(Mode.UnRealTime, Front());
            Assert.Equal("tip100", Tip());

            // Clicking the front button sends one bag check and opens only its own panel.
            Click(Mode.UnRealTime);
            Assert.True(Wait(() => UnRealTimeModeUI.Instance.ObjectEnable));
            Assert.Single(server.ReceivedCommands("check_driver_bag_overflow"));
            Assert.False(RealTimeModeUI.Instance.ObjectEnable);
            // Hiding the view removes the intro handler.
            mUI.Show(false);
            Assert.Equal(0, IntroHandlers());
        }
    }

    [Theory]
    [InlineData("[]", "0,4,99,100", true)]
    [InlineData("[1,0,3]", "0,99", false)]
    [InlineData("[5,6,4,2]", "4,100", true)]
    public void ModeListGroupsRealTimeAndSinglePlayerModesAndCountsDownTheLootGame(string modes, string carousel, bool lootCountdown)
    {
        // An empty modes list keeps all four buttons, [1,0,3] keeps 0 and 99, and [5,6,4,2] keeps
        // 4 and 100. The loot countdown from end_time 3600 shows "00:59:" only in the cases marked
        // true.
        string answer = "'lobby_battle_open':[{'cmd':'lobby_battle_open','modes':" + modes + "},{'cmd':'loot_game_status','result':1,'data':{'end_time':3600}}]";
        using (Start("'level':3", answer))
        {
            Assert.Equal(carousel, string.Join(",", Carousel().Select(m => (int)m)));
            var countdown = mUI.GetComponentInChildren<CountdownText>();
            Assert.Equal(lootCountdown, Wait(() => countdown.text != string.Empty));
            if (lootCountdown) Assert.StartsWith("00:59:", countdown.text);
        }
    }

    [Fact]
    public void DragsAndSideClicksTurnTheirWayAndALockedFrontButtonTellsWhy()
    {
        using (GameServer server = Start("'level':3", OPEN + "," + BAG_OK))
        {
            // A left drag turns one step forward to MutliMode, and the right drag after it turns
            // back.
            EventSystem.Drag(mUI.gameObject, new Vector2(-30, 0));
            Engine.Frames(5);
            Assert.Equal(Mode.MutliMode, Front());
            EventSystem.Drag(mUI.gameObject, new Vector2(30, 0));
            Engine.Frames(5);
            Assert.Equal(Mode.DeathMatchMode, Front());
            // Clicking a side button turns it to the front instead of opening it; RealTime,
            // opposite the front, does not move the front.
            Click(Mode.UnRealTime);
            Engine.Frames(5);
            Assert.Equal(Mode.UnRealTime, Front());
            Click(Mode.DeathMatchMode);
            Engine.Frames(5);
            Assert.Equal(Mode.DeathMatchMode, Front());
            Click(Mode.RealTime);
            Engine.Frames(5);
            Assert.Equal(Mode.DeathMatchMode, Front());

            // The locked MutliMode still turns to the front and shows its tip. A second click, now
            // at the front, shows the level alert and sends no bag check.
            Click(Mode.MutliMode);
            Engine.Frames(5);
            Assert.Equal("tip4", Tip());
            Click(Mode.MutliMode);
            Assert.Equal("Unlocks at level 5.", LobbyAlertUI.Messages.Single());
            Engine.RunSeconds(1);
            Assert.Empty(server.ReceivedCommands("check_driver_bag_overflow"));
        }
    }

    [Fact]
    public void DriverBagAnswersOpenTheModeOrOfferToExtendOrOrganize()
    {
        // The stage line is built from exp 100, gmoney 50, Ecard_num 2 and open_need_num_arr 3,
        // and the reset line from cash_cost "20".
        string exp = ",'exp_battle_info':[{'cmd':'exp_battle_info','result':1,'data':{'exp':[100],'gmoney':[50],'cash_cost':'20','reset_num':'1','Ecard_num':[2],'open_need_num_arr':[3]}}]";
        using (GameServer server = Start("'level':3", OPEN + "," + BAG_OK + exp))
        {
            Click(Mode.DeathMatchMode);
            Assert.True(Wait(() => BattlePrepare.Instance.ObjectEnable));
            Assert.Equal(Mode.DeathMatchMode, BattlePrepare.Instance.Mode);
            // DirectOpenTargetMode goes through the same bag check, making four checks with the
            // click.
            GameModeUI.DirectOpenTargetMode(Mode.RealTime);
            Assert.True(Wait(() => RealTimeModeUI.Instance.ObjectEnable));
            GameModeUI.DirectOpenTargetMode(Mode.LootMode);
            Assert.True(Wait(() => LootGame.Instance.ObjectEnable));
            GameModeUI.DirectOpenTargetMode(Mode.ExperienceMode);
            Assert.True(Wait(() => ExperienceModeUI.Instance.ObjectEnable));
            Assert.Equal("Stage 1: +100 exp, +50 gold, cards 2/3", ExperienceModeUI.Instance.m_StageText.text);
            Assert.Equal("Reset: 20 cash", ExperienceModeUI.Instance.m_ResetText.text);
            Assert.Equal(4, server.ReceivedCommands("check_driver_bag_overflow").Count);
        }
        // With a full bag the click opens CheckBoxUI instead; Extend with only 5 cash shows an
        // alert and opens the store at tab -1.
        using (GameServer server = Start("'level':3,'cash':5,'player':{'drivers':['d1','d2']}", OPEN + "," + BAG_FULL))
        {
            Click(Mode.DeathMatchMode);
            Assert.True(Wait(() => CheckBoxUI.Instance.ObjectEnable));
            Assert.Equal(Localization2.GetLang("drv014"), CheckBoxUI.Instance.m_ContentText.text);
            Assert.Equal("Extend|Organize", CheckBoxUI.Instance.m_OkText.text + "|" + CheckBoxUI.Instance.m_CancelText.text);
            EventSystem.Click(CheckBoxUI.Instance.m_OkBtn.gameObject);
            Assert.False(CheckBoxUI.Instance.ObjectEnable);
            Assert.Equal("Not enough cash.", LobbyAlertUI.Messages.Single());
            Assert.Equal(-1, IapManagerUGUI.Instance.Tab);
            Assert.True(IapManagerUGUI.Instance.ObjectEnable);

            Click(Mode.DeathMatchMode);
            Assert.True(Wait(() => CheckBoxUI.Instance.ObjectEnable));
            // Organize lists the session's drivers one per line, without opening the mode or
            // buying space.
            EventSystem.Click(CheckBoxUI.Instance.m_CancelBtn.gameObject);
            Assert.Equal("d1\nd2", DriverListUI.Instance.m_ListText.text);
            Assert.True(DriverListUI.Instance.ObjectEnable);
            Assert.False(BattlePrepare.Instance.ObjectEnable);
            Engine.RunSeconds(1);
            Assert.Empty(server.ReceivedCommands("buy_driver_space"));
        }
        // With 50 cash, Extend buys space. ProcessUI shows until the answer arrives, the answer's
        // cash 40 replaces the session's, and the purchase reaches the tracker once.
        using (GameServer server = Start("'account':'tanker','level':3,'cash':50", OPEN + "," + BAG_FULL + ",'buy_driver_space':[{'cmd':'buy_driver_space','result':1,'driver_space':41,'cash':40}]"))
        {
            Click(Mode.DeathMatchMode);
            Assert.True(Wait(() => CheckBoxUI.Instance.ObjectEnable));
            EventSystem.Click(CheckBoxUI.Instance.m_OkBtn.gameObject);
            Assert.Equal("Purchasing...", ProcessUI.Instance.m_MessageText.text);
            Assert.True(ProcessUI.Instance.ObjectEnable);
            Assert.True(Wait(() => !ProcessUI.Instance.ObjectEnable));
            Assert.Equal(40, Client.Instance.SessionInfo.Cash);
            Assert.StartsWith("transaction tanker_[駕駛員倉庫]_", GoogleTracker.Sent.Single(s => s.StartsWith("transaction")));
            Assert.Empty(LobbyAlertUI.Messages);
        }
    }

    [Fact]
    public void WaitingPopupsWaitForTheStartThenOpenOneAtATimeInTheirPriorityOrder()
    {
        Engine.Reset();
        // Loading CheckBoxUI with no parent is enough for OpenUI below.
        Panel<CheckBoxUI>(null);
        var opened = new List<string>();
        Action<Type> wait = t => UIWaitingOpenManager.AddWaitingUI(new KeyValuePair<Type, Action>(t, () => opened.Add(t.Name)));
        wait(typeof(ContentUnlockUI));
        wait(typeof(CouponUGUI));
        wait(typeof(AnnounceUI));
        // OpenUI also waits in the queue until the start check.
        CheckBoxUI.OpenUI("title", "text", () => opened.Add("ok"), null, "yes", "no");
        wait(typeof(TeachManager));
        Assert.Empty(opened);
        Assert.False(CheckBoxUI.Instance.ObjectEnable);

        // SetStartCheck opens the check box first, though three popups were queued before it.
        MonoSingleton<UIWaitingOpenManager>.Instance.SetStartCheck();
        Assert.True(CheckBoxUI.Instance.ObjectEnable);
        Assert.Equal("title", CheckBoxUI.Instance.m_TitleText.text);
        // The OK click opens TeachManager before the ok callback runs, and TeachManager then
        // counts as executing.
        EventSystem.Click(CheckBoxUI.Instance.m_OkBtn.gameObject);
        Assert.Equal(new[] { "TeachManager", "ok" }, opened);
        Assert.True(MonoSingleton<UIWaitingOpenManager>.Instance.IsProcessExecuting(UIWaitingOpenManager.ProcessType.TeachManager));
        // Each close opens the next popup, AnnounceUI then CouponUGUI. ContentUnlockUI stays
        // unopened, and TeachManager stops counting as executing.
        UIWaitingOpenManager.OnCloseUI();
        UIWaitingOpenManager.OnCloseUI();
        Assert.Equal(new[] { "TeachManager", "ok", "AnnounceUI", "CouponUGUI" }, opened);
        Assert.False(MonoSingleton<UIWaitingOpenManager>.Instance.IsProcessExecuting(UIWaitingOpenManager.ProcessType.TeachManager));
    }
}
