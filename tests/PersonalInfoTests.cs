/*
 * Tests the result screen's player-detail popup and the tank buff sums behind it. LoadScene builds
 * a hidden popup with four weapon slots and points its driver-row field at the prefab. Players
 * then arrive as match_players messages, through a GameServer or straight into Client.Instance,
 * and Open clicks the view button of a detail-tab row named after one of them to fill and show the
 * popup. Rows and Weapons read the popup back through private fields found by reflection. The last
 * test drives TankCalculator directly, with one in-memory Tables object passed as all eight data
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PersonalInfoTests
{
    /// <summary>
    /// Builds one match_players entry. Every player is on team 1 with legion "[L]", so nicknames
    /// read "[L]" plus the nickname, and armour, power, speed and reload are the same for all.
    /// </summary>
    static string Player(string account, string nickname, int level, string tank, string paint, string drivers, string weapons)
    {
        return "{\"account\":\"" + account + "\",\"team\":1,\"nickname\":\"" + nickname + "\",\"legion_short_name\":\"[L]\",\"level\":" + level
            + ",\"tank\":{\"id\":\"" + tank + "\",\"armor\":800,\"power\":300,\"speed\":50,\"reload\":2.5,\"skin_id\":\"skn01\",\"paint_id\":\"" + paint + "\"}"
            + ",\"drivers\":[" + drivers + "],\"sub_weapons\":[" + weapons + "]}";
    }
    static string Match(params string[] players) { return "{\"cmd\":\"match_players\",\"game_mode\":0,\"players\":[" + string.Join(",", players) + "]}"; }
    /// <summary>
    /// Account "A" is the local player, which is why Vex's row is highlighted and Kestrel's is not.
    /// </summary>
    const string Session = "{\"cmd\":\"session\",\"account\":\"A\"}";
    /// <summary>
    /// Two real weapons are followed by an id "0" entry, which the popup leaves blank, like the
    /// missing fourth slot.
    /// </summary>
    const string TwoWeapons = "{\"id\":\"spw01\",\"power\":120},{\"id\":\"spw04\",\"power\":80},{\"id\":\"0\"}";

    /// <summary>
    /// Reads a private instance field by name. GetField returns null for a wrong name, so a
    /// misspelt field fails with a NullReferenceException.
    /// </summary>
    static T Get<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }
    static string Text(object o, string name) { return Get<Text>(o, name).text; }

    /// <summary>The popup's scene: hidden at first, four weapon slots and the driver-row prefab.</summary>
    static U_Result_PersonalInfoUI LoadScene()
    {
        Engine.Reset();
        Engine.Load<GameFlowMgr>();
        return Engine.Load<U_Result_PersonalInfoUI>("PersonalInfo", p =>
        {
            p.IsVisible = false;
            // The slots are added to the popup's own m_WeaponList in order, so slot i shows the
            // i-th entry of the player's sub_weapons.
            for (int i = 0; i < 4; i++) Get<List<U_Reslut_Personal_SPInfo>>(p, "m_WeaponList").Add(Engine.Load<U_Reslut_Personal_SPInfo>("Weapon", null, p.transform));
            // DestroyImmediate removes the scene's row at once, before the field is pointed at the
            // prefab asset.
            Object.DestroyImmediate(Get<U_DriverSimpleInfo>(p, "m_DriverSimple").gameObject);
            p.GetType().GetField("m_DriverSimple", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p, Engine.Prefab<U_DriverSimpleInfo>("UI/DriverSimpleInfo"));
        });
    }

    /// <summary>Opens the player's detail through a detail-tab row named after them: its view button.</summary>
    static U_Result_DetailTeamName Open(string name)
    {
        var row = Object.Instantiate(Engine.Prefab<U_Result_DetailTeamName>("DetailTeamName"));
        // Open passes the bare nickname; the popup then shows it with the legion prefix.
        row.RefreshName(name, 0, Color.white);
        EventSystem.Click(Get<Button>(row, "m_ViewDetailBtn").gameObject);
        return row;
    }

    /// <summary>Each driver row: its name, "" for an empty slot, null when hidden.</summary>
    static List<string> Rows(U_Result_PersonalInfoUI p)
    {
        var list = Get<RectTransform>(p, "m_DriverList");
        // Walks every child of m_DriverList, including rows that a previous player left hidden.
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject)
            .Select(row => row.activeSelf ? Text(row.GetComponent<U_DriverSimpleInfo>(), "m_Name") : null).ToList();
    }

    /// <summary>Each weapon slot: its name and attack, or "" when blank.</summary>
    static List<string> Weapons(U_Result_PersonalInfoUI p)
    {
        // A slot counts as filled only when its icon is enabled, whatever its name and attack
        // texts still hold.
        return Get<List<U_Reslut_Personal_SPInfo>>(p, "m_WeaponList").Select(s => s.SPIcon.enabled ? s.SPName.text + " " + s.SPAtk.text : "").ToList();
    }

    [Fact]
    public void PlayersFromTheMatchServerFillThePopupAndClosingHidesIt()
    {
        var popup = LoadScene();
        var scenario = "{\"opening\":[" + Session + "," + Match(Player("A", "Vex", 23, "T101", "pnt01", "\"drv011\",\"drv012\"", TwoWeapons),
            Player("B", "Kestrel", 7, "T205", "pnt07", "\"drv020\"", "{\"id\":\"spw02\",\"power\":150}")) + "]}";
        using (new GameServer(scenario))
        {
            new GameObject("Socket").AddComponent<Socket>();
            // The popup is opened only after the server is disposed, from the player data already
            // received.
            Assert.True(Engine.RunUntil(() => GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks().Count == 2));
        }
        // Receiving the players leaves the popup hidden; only the view click opens it.
        Assert.False(popup.IsVisible);
        // Vex is account A, the session's own player, so that row's highlight is on.
        Assert.True(Get<Image>(Open("Vex"), "m_HighLight").enabled);
        Assert.True(popup.ObjectEnable && popup.IsVisible);
        Assert.Equal("[L]Vex", Text(popup, "m_NickNameText"));
        Assert.Equal("badge_02", Get<Image>(popup, "m_BadgeIcon").sprite.name);
        Assert.Equal("Sergeant", Text(popup, "m_BadgeText"));
        Assert.Equal("23", Text(popup, "m_RankText"));
        // The numbers come straight from the tank entry, with " s" added to reload and " km/h"
        // added to speed.
        Assert.Equal(new[] { "800", "300", "2.5 s", "50 km/h" }, new[] { "m_TankArmor", "m_TankPower", "m_Reload", "m_TankSpeed" }.Select(f => Text(popup, f)));
        Assert.Equal("T101", Get<RawImage>(popup, "m_TankIcon").texture.name);
        // T101 shows three driver rows: two named drivers and one empty slot.
        Assert.Equal(new List<string> { "Mira Holt", "Jonas Reed", "" }, Rows(popup));
        // Carriage returns are stripped, so only the \n line breaks are compared.
        Assert.Equal("<color=#00ff00>Old Comrades: armour +3</color>\n<color=#00ff00>Armour</color>\n<color=#ff0000>Speed</color>\n",
            Text(popup, "m_DriverBuffInfo").Replace("\r", ""));
        // spw01 and spw04 fill slots one and two; the id "0" entry and the absent fourth entry
        // stay blank.
        Assert.Equal(new List<string> { "Rocket Pod 120", "Mine Layer 80", "", "" }, Weapons(popup));

        EventSystem.Click(Get<Button>(popup, "m_CloseBtn").gameObject);
        // Close disables the popup object, and the next Open enables it again.
        Assert.False(popup.ObjectEnable);

        Assert.False(Get<Image>(Open("Kestrel"), "m_HighLight").enabled);
        Assert.True(popup.ObjectEnable && popup.IsVisible);
        Assert.Equal("[L]Kestrel", Text(popup, "m_NickNameText"));
        Assert.Equal("Recruit", Text(popup, "m_BadgeText"));
        Assert.Equal("T205", Get<RawImage>(popup, "m_TankIcon").texture.name);
        // Kestrel's T205 shows two rows, one filled and one empty; the third row, left over from
        // Vex, is hidden rather than removed.
        Assert.Equal(new List<string> { "Ada Brandt", "", null }, Rows(popup));
        // Only Kestrel's single line remains, so the buff text is rebuilt for each player rather
        // than appended to.
        Assert.Equal("<color=#00ff00>Reload rate</color>\n", Text(popup, "m_DriverBuffInfo").Replace("\r", ""));
        Assert.Equal(new List<string> { "Smoke Mortar 150", "", "", "" }, Weapons(popup));
        Engine.Reset();
    }

    [Fact]
    public void EmptyCrewSlotsAndBlankWeaponSlots()
    {
        var popup = LoadScene();
        // Without a server, the messages are fed straight into the client.
        Client.Instance.Receive(Session);
        Client.Instance.Receive(Match(Player("A", "NoCrew", 1, "T101", "", "", "{\"id\":\"0\",\"power\":9},{\"id\":\"spw02\",\"power\":150}"),
            Player("B", "Crowded", 40, "T205", "", "\"drv012\",\"drv011\",\"drv020\"", ""), Player("C", "Full", 99, "T101", "", "\"drv020\",\"drv011\",\"drv012\"", TwoWeapons)));

        // Every slot of the tank shows, empty ones blank; id "0" and slots past the list are blank.
        Open("NoCrew");
        // NoCrew's tank still shows all three rows, each one blank, and gives no buff text.
        Assert.Equal(new List<string> { "", "", "" }, Rows(popup));
        Assert.Equal("", Text(popup, "m_DriverBuffInfo"));
        // The id "0" entry is blank even with power 9, and spw02 keeps its list position, slot
        // two.
        Assert.Equal(new List<string> { "", "Smoke Mortar 150", "", "" }, Weapons(popup));
        // Level 1 gives Recruit, as level 7 does; levels 23, 40 and 99 give Sergeant, badge_04 and
        // Captain.
        Assert.Equal("Recruit", Text(popup, "m_BadgeText"));

        // Only DriverNum drivers seat: the third row is hidden, not shown, and is reused next.
        Open("Crowded");
        // Crowded's tank seats two, so drv020 is dropped and the third row is hidden.
        Assert.Equal(new List<string> { "Jonas Reed", "Mira Holt", null }, Rows(popup));
        // An empty sub_weapons list blanks all four slots, clearing NoCrew's spw02.
        Assert.Equal(new List<string> { "", "", "", "" }, Weapons(popup));
        Assert.Equal("badge_04", Get<Image>(popup, "m_BadgeIcon").sprite.name);
        Open("Full");
        // The row that Crowded hid is shown again for Full's third driver.
        Assert.Equal(new List<string> { "Ada Brandt", "Mira Holt", "Jonas Reed" }, Rows(popup));
        Assert.Equal("Captain", Text(popup, "m_BadgeText"));
        Engine.Reset();
    }

    /// <summary>
    /// One object serves all eight table interfaces. It has a tank "t" with three seats, decals
    /// "skin" (Speed +2) and "paint" (Armour -1), drivers a to c with the tough effect (Armour +2)
    /// and d with slow (Speed -3), and three combos.
    /// </summary>
    class Tables : ITankCsv, IGrowCsv, IDecalCsv, IDriverCsv, IGrowDriverCsv, IDriverComboCsv, IDriverEffectCsv, IBuffCsv
    {
        public Dictionary<string, TankDataElement> TankData { get; } = new Dictionary<string, TankDataElement> { { "t", new TankDataElement { DriverNum = 3 } } };
        public Dictionary<string, GrowElement> GrowData { get; } = new Dictionary<string, GrowElement>();
        public Dictionary<string, DecalElement> DecalData { get; } = new Dictionary<string, DecalElement>
        { { "skin", new DecalElement { BuffId = "spd", Value = 2 } }, { "paint", new DecalElement { BuffId = "arm", Value = -1 } } };
        public Dictionary<string, DriverElement> DriverData { get; } = "abcd".ToDictionary(c => c.ToString(), c => new DriverElement { EffectId = c == 'd' ? "slow" : "tough" });
        public Dictionary<string, GrowElement> GrowDriverData { get; } = new Dictionary<string, GrowElement>();
        /// <summary>
        /// Worked case b, c, d: two tough effects give Armour 4, and BCD adds 10 for 14; slow's -3
        /// and combo d's +3 leave Speed 0. Combo d has no ComboBuff, so Show prints "-" for it.
        /// </summary>
        public Dictionary<string, DriverComboElement> DriverComboData { get; } = new Dictionary<string, DriverComboElement>
        {
            { "ab", new DriverComboElement { Drivers = new[] { "a", "b" }, ComboBuff = "AB", BuffId = "spd", Value = 1 } },
            { "bcd", new DriverComboElement { Drivers = new[] { "b", "c", "d" }, ComboBuff = "BCD", BuffId = "arm", Value = 10 } },
            { "d", new DriverComboElement { Drivers = new[] { "d" }, BuffId = "spd", Value = 3 } },
        };
        public Dictionary<string, DriverEffectElement> DriverEffectData { get; } = new Dictionary<string, DriverEffectElement>
        { { "tough", new DriverEffectElement { BuffId = "arm", Value = 2 } }, { "slow", new DriverEffectElement { BuffId = "spd", Value = -3 } } };
        public Dictionary<string, BuffElement> BuffData { get; } = new Dictionary<string, BuffElement>
        { { "arm", new BuffElement { Lang = "Armour" } }, { "spd", new BuffElement { Lang = "Speed" } } };
    }

    static TankCalculator Calc(string skin, string paint, params string[] drivers)
    {
        var t = new Tables();
        // The same Tables instance is passed for all eight table parameters.
        var calc = new TankCalculator(t, t, t, t, t, t, t, t);
        // Only the skin, paint and driver ids vary; the tank id is always "t", and each driver is
        // a DriverInfo2 holding just its id.
        calc.GetTank("t", 0, 0, 0, 0, skin, string.Empty, paint, drivers.Select(d => new PlayerInfo2.DriverInfo2 { Id = d }).ToList(), 0);
        return calc;
    }
    static string Show(TankCalculator c)
    {
        // Completed combos are shown by their text, or "-" if they have none, then each buff as
        // its Lang text followed by its summed value; the expected strings fix the order of the
        // buffs.
        return string.Join(",", c.DriverCombo.Select(x => x.ComboBuff ?? "-")) + " | " + string.Join(",", c.Buffs.Select(b => b.Key + b.Value));
    }

    [Fact]
    public void CombosNeedAllTheirDriversSeatedAndBuffsSumPerText()
    {
        // a and b seated: combo AB; two "tough" effects and the combo add up per buff.
        Assert.Equal("AB | Armour4,Speed1", Show(Calc("", "", "a", "b")));
        // d is past the tank's three seats: neither its effect nor its combos count.
        Assert.Equal("AB | Armour6,Speed1", Show(Calc("", "", "a", "b", "c", "d")));
        // b, c and d seated: BCD and the text-less combo d complete; AB lacks a.
        Assert.Equal("BCD,- | Armour14,Speed0", Show(Calc("", "", "b", "c", "d")));
        // Skin and paint listed in the decal table add their buffs; ids not listed add nothing.
        Assert.Equal(" | Speed2,Armour-1", Show(Calc("skin", "paint")));
        // skn99 and "0" are not decal keys, so only c's tough effect counts.
        Assert.Equal(" | Armour2", Show(Calc("skn99", "0", "c")));
        // A second call starts afresh.
        var calc = Calc("", "", "a", "b");
        // With empty ids and no drivers, the expected " | " shows that neither AB nor its Armour
        // and Speed survive from the first call.
        calc.GetTank("t", 0, 0, 0, 0, "", "", "", new List<PlayerInfo2.DriverInfo2>(), 0);
        Assert.Equal(" | ", Show(calc));
    }
}
