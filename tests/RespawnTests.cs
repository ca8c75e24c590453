/*
 * Tests the respawn screen shown after the player's tank is destroyed. Open builds the battle
 * scene by hand. A GameServer then plays a session, a two-player match and the test's messages,
 * and it answers each named client command with the replies listed in answers. The shared ui,
 * server and controls fields hold that run for the helpers and for Dispose. LaterDeath uses the
 * answer to the first confirm to bring a second death, and Respawns waits on the
 * C2S_ConfirmRespawn commands the server has received.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RespawnTests : IDisposable
{
    const string Weapons = "{\"id\":\"spw001\",\"amount\":2},{\"id\":\"spw002\",\"amount\":1}";
    /// <summary>
    /// The killer is rex, so the screen shows Rex's legion, his nickname and the declared line.
    /// </summary>
    const string Death = "{\"cmd\":\"tank_destroyed\",\"killer\":\"rex\",\"declare_victory\":\"Too slow!\"}";
    U_RespawnUI ui;
    GameServer server;
    /// <summary>
    /// The tank controls object, which stays inactive until a respawn turns it on.
    /// </summary>
    GameObject controls;

    /// <summary>
    /// The battle scene (GameFlowMgr, the closed tank controls, the respawn screen with three slots)
    /// and the match server playing a session, the players and then the given messages.
    /// </summary>
    void Open(string messages, string answers = "{}", string weapons = Weapons, int gameType = 0, int cash = 100)
    {
        Engine.Reset();
        Engine.Load<GameFlowMgr>();
        Engine.Load<U_TankInput>();
        controls = new GameObject("ControlPanel");
        controls.transform.SetParent(U_TankInput.Instance.transform, false);
        // Starts inactive, so a test can see the respawn switch the controls on.
        controls.SetActive(false);
        var item = Engine.Prefab<U_RespawnItem>("UI/RespawnItem").gameObject;
        ui = Engine.Load<U_RespawnUI>(null, r =>
        {
            var slots = new UGUIContainer[3];
            // Three slots sit under the screen; with two weapons, the third slot stays without a
            // count.
            for (int i = 0; i < 3; i++) (slots[i] = new GameObject("Slot").AddComponent<UGUIContainer>()).transform.SetParent(r.transform, false);
            Field("m_SlotList").SetValue(r, slots);
            Field("m_ItemPrefab").SetValue(r, item);
        });
        // network_id 7 is the id that every C2S command carries; cash defaults to 100, the figure
        // the pay cases compare against.
        server = new GameServer("{\"opening\":[{\"cmd\":\"session\",\"account\":\"me\",\"cash\":" + cash + "},{\"cmd\":\"match_players\",\"game_mode\":0,\"game_type\":" + gameType
            + ",\"players\":[{\"account\":\"me\",\"team\":1,\"network_id\":7,\"sub_weapons\":[" + weapons + "]},{\"account\":\"rex\",\"team\":2,\"nickname\":\"Rex\",\"legion_short_name\":\"[IRN]\"}]},"
            + messages + "],\"answers\":" + answers + "}");
        new GameObject("Socket").AddComponent<Socket>();
        // Open returns only after the first death has filled the killer name.
        Assert.True(Engine.RunUntil(() => Get<Text>("m_KillerName").text != ""));
    }

    /// <summary>Respawns with slot 1; the server's answer to it is the next death.</summary>
    void LaterDeath()
    {
        // Picks slot 0, so the first confirm carries spw001.
        EventSystem.Click(Slot(0).gameObject);
        Assert.True(Engine.RunUntil(() => ui.IsVisible && WaitPanel));
    }

    /// <summary>
    /// xUnit calls Dispose after each test; server is null if Open never got that far.
    /// </summary>
    public void Dispose()
    {
        Engine.Reset();
        server?.Dispose();
    }

    static FieldInfo Field(string name) { return typeof(U_RespawnUI).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic); }
    T Get<T>(string name) { return (T)Field(name).GetValue(ui); }
    UGUIContainer Slot(int i) { return Get<UGUIContainer[]>("m_SlotList")[i]; }
    /// <summary>
    /// Takes the last U_RespawnItem in the slot when several are found.
    /// </summary>
    U_RespawnItem Item(int i) { var items = Slot(i).GetComponentsInChildren<U_RespawnItem>(); return items[items.Length - 1]; }
    bool WaitPanel { get { return Get<RectTransform>("m_WaitRespawnPanel").gameObject.activeSelf; } }
    bool PayButton { get { return Get<Button>("m_RevivalBtn").gameObject.activeSelf; } }
    /// <summary>Runs until the server has the given number of respawns (the screen may open again at its answer).</summary>
    bool Respawns(int n) { return Engine.RunUntil(() => server.ReceivedCommands("C2S_ConfirmRespawn").Count == n, 6); }
    /// <summary>
    /// The expected command text: network id 7 and the chosen sub-weapon id.
    /// </summary>
    string Confirmed(string subId) { return "{\"cmd\":\"C2S_ConfirmRespawn\",\"args\":[7,\"" + subId + "\"]}"; }

    [Fact]
    public void FirstDeathOffersTheWeaponsForFiveSecondsAndSlotTwoRespawnsWithItsWeapon()
    {
        Open(Death);
        Engine.Frame();
        Assert.True(ui.IsVisible && Get<UGUIContainer>("m_SelectWeaponPanel").IsVisible && !WaitPanel);
        Assert.Equal("[IRN]Rex:", Get<Text>("m_KillerName").text);
        Assert.Equal("Too slow!", Get<Text>("m_KillerSendMsg").text);
        // The choice opens with a 5 on its timer.
        Assert.Equal("5", Get<Text>("m_TimerLabel").text);
        // Counts read left over total; slot 1's spw002 shows 1 / 1 in green.
        Assert.Equal(new[] { "2 / 2", "1 / 1" }, new[] { Item(0).SpWeapoNum.text, Item(1).SpWeapoNum.text });
        Assert.Equal(Color.green, Item(1).SpWeapoNum.color);
        // There are only two weapons, so the third slot's count is disabled.
        Assert.False(Item(2).SpWeapoNum.enabled);

        EventSystem.Click(Slot(1).gameObject);
        // The click picks the weapon, hides the screen and turns the controls back on in the same
        // call.
        Assert.Equal("spw002", ui.SubId);
        Assert.True(Item(1).ItemToggle.isOn && !Item(0).ItemToggle.isOn);
        Assert.False(ui.IsVisible);
        Assert.True(controls.activeSelf);
        Assert.True(Respawns(1));
        Assert.Equal(new[] { Confirmed("spw002") }, server.ReceivedCommands("C2S_ConfirmRespawn"));
    }

    [Theory]
    [InlineData(0, 20, 1, 120, true)]   // 100 + 20 - 120 = 0: covered
    [InlineData(0, 0, 1, 120, false)]   // 100 - 120 < 0
    [InlineData(0, 0, 2, 50, true)]
    [InlineData(1, 500, 0, 10, false)]  // TeamFive
    [InlineData(2, 500, 0, 10, false)]  // Legion
    public void PayButtonShowsOnALaterDeathOnlyWhenCashCoversItOutsideTeamGamesAndNotInTheLastSecond(int gameType, int robbed, int count, int payment, bool shown)
    {
        // The first confirm is answered with reborn_info and then the second death, so the pay
        // data is in place when the later death opens the screen.
        string info = "{\"cmd\":\"reborn_info\",\"robbed_cash\":" + robbed + ",\"pay_count\":" + count + ",\"payment\":" + payment + "}";
        Open(Death, "{\"C2S_ConfirmRespawn\":[" + info + "," + Death + "]}", gameType: gameType);
        Engine.Frame();
        // On the first death, pay is never offered.
        Assert.False(PayButton); // never while choosing
        LaterDeath();
        Engine.Frame();
        // The price text is set from payment whether or not the button shows.
        Assert.Equal(payment.ToString(), Get<Text>("m_RevivalCashText").text);
        Assert.Equal(shown, PayButton);
        // 9.1 seconds into the ten-second wait, the panel is still open but the pay button is
        // gone.
        Engine.RunSeconds(9.1f);
        Assert.True(WaitPanel);
        Assert.False(PayButton);
    }

    [Fact]
    public void LaterDeathWaitsTenSecondsOnItsBarThenOffersTheWeaponsOnceMore()
    {
        // The answer to the first confirm is the second death alone.
        Open(Death, "{\"C2S_ConfirmRespawn\":[" + Death + "]}");
        LaterDeath();
        float opened = Time.realtimeSinceStartup;
        Engine.Frame();
        Assert.False(Get<UGUIContainer>("m_SelectWeaponPanel").IsVisible);
        // The later death opens the wait panel with 10 on its counter instead of the weapon
        // choice.
        Assert.Equal("10", Get<Text>("m_RevivalTime_NumText").text);
        Engine.RunSeconds(5);
        // Halfway through the wait, the bar stands near 0.5.
        Assert.InRange(Get<Image>("m_Revival_Timerbar").fillAmount, 0.49f, 0.5f);
        Assert.True(Engine.RunUntil(() => !WaitPanel, 6));
        // The wait ends between 10 and 10.05 seconds after it opened.
        Assert.InRange(Time.realtimeSinceStartup - opened, 10f, 10.05f);
        Assert.True(Get<UGUIContainer>("m_SelectWeaponPanel").IsVisible);
        Engine.Frame();
        // After the wait, the usual five-second choice starts.
        Assert.Equal("5", Get<Text>("m_TimerLabel").text);
        EventSystem.Click(Slot(1).gameObject);
        Assert.True(Respawns(2));
        Engine.Frames(3);
        // There are two confirms: spw001 from LaterDeath's slot 0, then spw002 from this click.
        Assert.Equal(new[] { Confirmed("spw001"), Confirmed("spw002") }, server.ReceivedCommands("C2S_ConfirmRespawn"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void PayingSendsTheRequestAYesOpensTheFiveSecondChoiceANoShowsTheSocketError(int result)
    {
        // Cash of 500; the PayToReborn reply carries the tested result and the msg key pay001.
        Open(Death, "{\"C2S_ConfirmRespawn\":[" + Death + "],\"C2S_PayToReborn\":[{\"cmd\":\"pay_to_reborn_result\",\"result\":" + result + ",\"msg\":\"pay001\"}]}", cash: 500);
        LaterDeath();
        Engine.Frame();
        int alerts = LobbyAlertUI.Messages.Count;
        EventSystem.Click(Get<Button>("m_RevivalBtn").gameObject);
        // Waits for either outcome: the wait panel closing or a new alert.
        Assert.True(Engine.RunUntil(() => !WaitPanel || LobbyAlertUI.Messages.Count > alerts));
        Assert.Equal(new[] { "{\"cmd\":\"C2S_PayToReborn\",\"args\":[7]}" }, server.ReceivedCommands("C2S_PayToReborn"));
        // Result 0 keeps the wait panel open and shows the localized pay001; result 1 closes it
        // and opens the weapon choice.
        Assert.Equal(result == 0, WaitPanel);
        if (result == 0) Assert.Equal(Localization2.Localize("pay001"), LobbyAlertUI.Messages[alerts]);
        else
        {
            Assert.True(Get<UGUIContainer>("m_SelectWeaponPanel").IsVisible);
            float paid = Time.realtimeSinceStartup;
            Assert.True(Respawns(2));
            // No weapon is clicked, so the second respawn comes when the five-second choice runs
            // out.
            Assert.InRange(Time.realtimeSinceStartup - paid, 4.9f, 5.05f);
        }
    }

    [Theory]
    [InlineData(Weapons, "{\"cmd\":\"sub_weapon_amount\",\"id\":\"spw001\",\"amount\":0}", "spw002", 5f)]
    [InlineData("{\"id\":\"spw001\",\"amount\":0},{\"id\":\"spw002\",\"amount\":0}", "{\"cmd\":\"sub_weapon_amount\",\"id\":\"spw002\",\"amount\":0}", "spw001", 0.05f)]
    public void WhenTheChoiceRunsOutTheFirstWeaponWithUsesIsTakenAndWithNoneLeftTheCurrentOneAtOnce(string weapons, string then, string taken, float after)
    {
        // In the first case, spw001 drops to 0 during the choice, so spw002 is taken at five
        // seconds. In the second case, both weapons start at 0, and spw001 is taken within 0.05
        // seconds.
        Open(Death + "," + then, weapons: weapons);
        float opened = Time.realtimeSinceStartup;
        Assert.True(Respawns(1));
        Assert.InRange(Time.realtimeSinceStartup - opened, after - 0.05f, after + 0.05f);
        Assert.Equal(taken, ui.SubId);
        // Slot one keeps its starting total, 2 or 0, with 0 left, shown in red.
        Assert.Equal("0 / " + (taken == "spw002" ? 2 : 0), Item(0).SpWeapoNum.text);
        Assert.Equal(Color.red, Item(0).SpWeapoNum.color);
        Assert.False(ui.IsVisible);
        Assert.Equal(new[] { Confirmed(taken) }, server.ReceivedCommands("C2S_ConfirmRespawn"));
    }

    [Fact]
    public void WithNoWeaponsTheRespawnComesAtOnceWithNone()
    {
        // An empty sub_weapons list sends the confirm at once with an empty id.
        Open(Death, weapons: "");
        Assert.True(Respawns(1));
        Assert.Equal(new[] { Confirmed("") }, server.ReceivedCommands("C2S_ConfirmRespawn"));
        Assert.False(ui.IsVisible);
    }

    [Fact]
    public void GameEndHidesTheOpenScreen()
    {
        Open(Death + ",{\"cmd\":\"game_end\"}");
        Engine.Frames(2);
        // GameEnded is static, so it is set back to false for the tests that follow.
        Assert.True(MainGame.GameEnded);
        Assert.False(ui.IsVisible || ui.ObjectEnable);
        MainGame.GameEnded = false;
    }
}
