// The "respawn" screen: the battle scene's respawn screen (U_RespawnUI with three weapon slots)
// beside GameFlowMgr and the tank controls, with the match server stand-in playing the input's
// scenario. The input's steps run frames or click as the EventSystem would:
// {"scenario": {...}, "steps": [{"seconds": 1}, {"click": "slot", "index": 1}, {"click": "pay"}, ...]}
// ("slot" with its index from 0, printed from 1; "pay" the pay-to-respawn button; "background" the
// no-weapon button).
// It prints the killer labels, panels, countdowns, slots and what the server received as they change.
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class RespawnExample
{
    public static void Run(JsonData input)
    {
        Engine.Load<GameFlowMgr>();
        var controls = Engine.Load<U_TankInput>("TankInput", SetUpControls);
        var ui = Engine.Load<U_RespawnUI>("RespawnUI", SetUpScene);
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
                    Program.Seconds(step["seconds"], server, () => Print(ui, controls, shown));
                    continue;
                }
                string click = (string)step["click"];
                Console.WriteLine("t={0:F2}s > click {1}{2}", Time.time, click, step.ContainsKey("index") ? " " + ((int)step["index"] + 1) : "");
                GameObject target = click == "slot" ? Field<UGUIContainer[]>(ui, "m_SlotList")[(int)step["index"]].gameObject
                    : Field<Button>(ui, click == "pay" ? "m_RevivalBtn" : "m_BackGroupBtn").gameObject;
                EventSystem.Click(target);
            }
        }
        finally
        {
            Engine.Reset();
            server.Dispose();
        }
    }

    /// <summary>The tank's control panel, closed while its tank is destroyed.</summary>
    public static void SetUpControls(U_TankInput input)
    {
        var panel = new GameObject("ControlPanel");
        panel.transform.SetParent(input.transform, false);
        panel.SetActive(false);
    }

    /// <summary>What the scene holds as data: three slot containers and the weapon item prefab.</summary>
    public static void SetUpScene(U_RespawnUI ui)
    {
        var slots = new UGUIContainer[3];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = new GameObject("Slot" + (i + 1)).AddComponent<UGUIContainer>();
            slots[i].transform.SetParent(ui.transform, false);
        }
        Serialized("m_SlotList").SetValue(ui, slots);
        Serialized("m_ItemPrefab").SetValue(ui, Engine.Prefab<U_RespawnItem>("UI/RespawnItem").gameObject);
    }

    /// <summary>A private serialized field of the screen, which the scene sets and the example reads.</summary>
    static FieldInfo Serialized(string name)
    {
        return typeof(U_RespawnUI).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    static T Field<T>(U_RespawnUI ui, string name)
    {
        return (T)Serialized(name).GetValue(ui);
    }

    static void Print(U_RespawnUI ui, U_TankInput controls, Dictionary<string, string> shown)
    {
        Show(shown, "killer", Field<Text>(ui, "m_KillerName").text + " \"" + Field<Text>(ui, "m_KillerSendMsg").text + "\"");
        Show(shown, "screen", string.Format("visible={0} weapon choice={1} wait panel={2} tip \"{3}\" win condition \"{4}\"", ui.IsVisible,
            Field<UGUIContainer>(ui, "m_SelectWeaponPanel").IsVisible, Field<RectTransform>(ui, "m_WaitRespawnPanel").gameObject.activeSelf,
            Field<Text>(ui, "m_TipLabel").text, Field<Text>(ui, "m_WinningConditionLabel").text));
        Show(shown, "weapon countdown", Field<Text>(ui, "m_TimerLabel").text);
        Show(shown, "wait countdown", string.Format("{0} bar={1:F1}", Field<Text>(ui, "m_RevivalTime_NumText").text, Field<Image>(ui, "m_Revival_Timerbar").fillAmount));
        Show(shown, "pay button", string.Format("shown={0} price {1}", Field<Button>(ui, "m_RevivalBtn").gameObject.activeSelf, Field<Text>(ui, "m_RevivalCashText").text));
        Show(shown, "no-weapon button", Field<Button>(ui, "m_BackGroupBtn").gameObject.activeSelf.ToString());
        var slots = Field<UGUIContainer[]>(ui, "m_SlotList");
        for (int i = 0; i < slots.Length; i++)
        {
            var items = slots[i].GetComponentsInChildren<U_RespawnItem>(true);
            if (items.Length == 0) continue;
            var item = items[items.Length - 1];
            var c = item.SpWeapoNum.color;
            Show(shown, "slot " + (i + 1), !item.SpWeapoNum.enabled ? "empty" : string.Format("{0} {1} ({2}) alpha={3:F1} selected={4}", item.SpWeaponName.text, item.SpWeapoNum.text,
                c == Color.green ? "green" : c == Color.red ? "red" : c == Color.white ? "white" : c.ToString(), slots[i].GroupContainer.alpha, item.ItemToggle.isOn));
        }
        Show(shown, "SubId", ui.SubId ?? "(none)");
        Show(shown, "tank controls", controls.transform.GetChild(0).gameObject.activeSelf ? "open" : "closed");
        Show(shown, "alert", LobbyAlertUI.Messages.Count > 0 ? LobbyAlertUI.Messages[LobbyAlertUI.Messages.Count - 1] : "");
    }

    static void Show(Dictionary<string, string> shown, string what, string value)
    {
        string before;
        if (shown.TryGetValue(what, out before) && before == value) return;
        shown[what] = value;
        Console.WriteLine("t={0:F2}s {1}: {2}", Time.time, what, string.IsNullOrEmpty(value) ? "(empty)" : value);
    }
}
