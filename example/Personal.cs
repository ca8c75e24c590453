// The "personal" screen: the player detail popup (U_Result_PersonalInfoUI) of the result's detail
// tab, in its scene with four weapon slots and the driver-row prefab. The server stand-in plays
// the input's scenario (the session and the match's players); each step opens a player's detail
// the way the detail row's view button does, or clicks the close button:
// {"scenario": {...}, "steps": [{"open": "<nickname>"}, {"close": true}, ...]}
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Reaches the popup's and the rows' private fields by reflection, through Field and Get. It prints
/// the popup's contents after each open.
/// </summary>
static class PersonalExample
{
    public static void Run(JsonData input)
    {
        // GameFlowMgr is loaded before the popup and the server. The wait below reads the tank
        // list from its NetworkFooBehaviour.
        Engine.Load<GameFlowMgr>();
        var popup = LoadPopup();
        var server = Program.StartServer(input);
        try
        {
            var tanks = GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks();
            // The list is fetched once, and the lambda rereads its Count on every check. If
            // RunUntil gives false, the run ends with an error line, and the finally block still
            // resets the engine and disposes the server.
            if (!Engine.RunUntil(() => tanks.Count > 0))
            {
                Console.Error.WriteLine("no players arrived");
                return;
            }
            Console.WriteLine("popup visible: {0}", popup.ObjectEnable && popup.IsVisible);
            JsonData steps = input["steps"];
            for (int i = 0; i < steps.Count; i++)
            {
                // A close step clicks the popup's close button. It prints the visibility straight
                // away, without running a frame.
                if (steps[i].ContainsKey("close"))
                {
                    Console.WriteLine("> close");
                    EventSystem.Click(Get<Button>(popup, "m_CloseBtn").gameObject);
                    Console.WriteLine("popup visible: {0}", popup.ObjectEnable && popup.IsVisible);
                    continue;
                }
                string name = (string)steps[i]["open"];
                // A detail-tab row showing that name, and its view button.
                var row = UnityEngine.Object.Instantiate(Engine.Prefab<U_Result_DetailTeamName>("DetailTeamName"));
                row.RefreshName(name, 0, Color.white);
                // The highlight is read after RefreshName has run, and its state decides whether
                // the local-player note is printed.
                Console.WriteLine("> open {0}{1}", name, Get<Image>(row, "m_HighLight").enabled ? " (local player, highlighted)" : "");
                EventSystem.Click(Get<Button>(row, "m_ViewDetailBtn").gameObject);
                // One frame runs between the click and the print.
                Engine.Frame();
                Print(popup);
            }
        }
        finally
        {
            Engine.Reset();
            server.Dispose();
        }
    }

    /// <summary>The popup's scene: hidden at first, four weapon slots and the driver-row prefab.</summary>
    public static U_Result_PersonalInfoUI LoadPopup()
    {
        return Engine.Load<U_Result_PersonalInfoUI>("PersonalInfo", p =>
        {
            // The popup starts invisible, so the first line of Run prints false until a view click
            // opens it.
            p.IsVisible = false;
            var slots = Get<List<U_Reslut_Personal_SPInfo>>(p, "m_WeaponList");
            // Weapon1 to Weapon4 are loaded under the popup and appended to m_WeaponList, giving
            // Print four slots.
            for (int i = 1; i <= 4; i++) slots.Add(Engine.Load<U_Reslut_Personal_SPInfo>("Weapon" + i, null, p.transform));
            // The scene's own m_DriverSimple object is destroyed, and the field is then pointed at
            // the UI/DriverSimpleInfo prefab.
            UnityEngine.Object.DestroyImmediate(Get<U_DriverSimpleInfo>(p, "m_DriverSimple").gameObject);
            Field(p, "m_DriverSimple").SetValue(p, Engine.Prefab<U_DriverSimpleInfo>("UI/DriverSimpleInfo"));
        });
    }

    static FieldInfo Field(object o, string name)
    {
        // Looks up instance non-public fields on the object's runtime type only. An unknown name
        // yields null, and Get then throws.
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    static T Get<T>(object o, string name)
    {
        // The cast to T throws if the field holds another type.
        return (T)Field(o, name).GetValue(o);
    }

    static void Print(U_Result_PersonalInfoUI p)
    {
        // Counts as visible only when both ObjectEnable and IsVisible are true.
        Console.WriteLine("  popup visible: {0}", p.ObjectEnable && p.IsVisible);
        Console.WriteLine("  nickname: {0}", Get<Text>(p, "m_NickNameText").text);
        Console.WriteLine("  badge: icon {0}, text {1}, rank {2}", Get<Image>(p, "m_BadgeIcon").sprite.name,
            Get<Text>(p, "m_BadgeText").text, Get<Text>(p, "m_RankText").text);
        Console.WriteLine("  tank: icon {0}, armour {1}, power {2}, reload {3}, speed {4}", Get<RawImage>(p, "m_TankIcon").texture.name,
            Get<Text>(p, "m_TankArmor").text, Get<Text>(p, "m_TankPower").text, Get<Text>(p, "m_Reload").text, Get<Text>(p, "m_TankSpeed").text);
        var rows = Get<RectTransform>(p, "m_DriverList");
        for (int i = 0; i < rows.childCount; i++)
        {
            var row = rows.GetChild(i).GetComponent<U_DriverSimpleInfo>();
            var icon = Get<RawImage>(row, "m_Icon");
            // An inactive row prints as hidden. An active row with its icon disabled prints as an
            // empty slot, and otherwise the name and icon texture are printed.
            Console.WriteLine("  driver row {0}: {1}", i + 1, !row.gameObject.activeSelf ? "hidden"
                : icon.enabled ? Get<Text>(row, "m_Name").text + " (icon " + icon.texture.name + ")" : "(empty slot)");
        }
        // Empty pieces are dropped and a trailing carriage return is trimmed. Text with CRLF and
        // text with LF therefore print the same lines.
        foreach (string line in Get<Text>(p, "m_DriverBuffInfo").text.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            Console.WriteLine("  buff line: {0}", line.TrimEnd('\r'));
        }
        var slots = Get<List<U_Reslut_Personal_SPInfo>>(p, "m_WeaponList");
        for (int i = 0; i < slots.Count; i++)
        {
            // A slot whose icon is disabled prints as blank. Otherwise its name, attack and icon
            // texture are printed.
            Console.WriteLine("  weapon slot {0}: {1}", i + 1, slots[i].SPIcon.enabled
                ? slots[i].SPName.text + ", attack " + slots[i].SPAtk.text + " (icon " + slots[i].SPIcon.texture.name + ")" : "(blank)");
        }
    }
}
