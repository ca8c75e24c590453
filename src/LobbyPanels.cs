using System;
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The panel of the real-time modes (Melee, Bloody Battle).</summary>
public class RealTimeModeUI : LobbyPanel<RealTimeModeUI>
{
    /// <summary>Cleared when the carousel has already turned the lobby's 3D view back.</summary>
    public bool NeedRefresh3DCamera;
}

/// <summary>The panel of the single-player modes (Experience Battle, Campaign, Arms Race).</summary>
public class UnRealTimeModeUI : LobbyPanel<UnRealTimeModeUI>
{
    public bool NeedRefresh3DCamera;
}

/// <summary>The battle preparation of a mode, opened under the given root.</summary>
public class BattlePrepare : LobbyPanel<BattlePrepare>
{
    public GameModeUI.GameMode Mode = GameModeUI.GameMode.None;

    public static void Initial(Transform parent, GameModeUI.GameMode mode)
    {
        Instance.transform.SetParent(parent, false);
        Instance.Mode = mode;
        UIPanelManager.Open(Instance);
    }
}

/// <summary>The loot game's panel, opened under the given root.</summary>
public class LootGame : LobbyPanel<LootGame>
{
    public static void Initial(Transform parent)
    {
        Instance.transform.SetParent(parent, false);
        UIPanelManager.Open(Instance);
    }
}

/// <summary>The Experience Battle's stages and the cost of resetting them.</summary>
public class ExperienceModeUI : LobbyPanel<ExperienceModeUI>
{
    public static bool EXPERIENCE_MODE_CHECK;
    public Text m_StageText;
    public Text m_ResetText;

    /// <summary>One line per stage: its exp and gold rewards and the cards held against those it needs.</summary>
    public static void OpenUI(string[] exp, string[] gmoney, string[] openNeed, string[] isClear, string cashCost)
    {
        var lines = new List<string>();
        for (int i = 0; i < exp.Length; i++)
        {
            lines.Add(string.Format(Localization2.GetLang("lob005"), i + 1, exp[i], gmoney[i], isClear[i], openNeed[i]));
        }
        Instance.m_StageText.text = string.Join("\n", lines);
        Instance.m_ResetText.text = string.Format(Localization2.GetLang("lob006"), cashCost);
        UIPanelManager.Open(Instance);
    }
}

public static class MultiRoomUI
{
    public static bool MULTI_MODE_CHECK;
}

/// <summary>The shop, opened at a tab (-1: its first).</summary>
public class IapManagerUGUI : LobbyPanel<IapManagerUGUI>
{
    public int Tab;

    public static void Open(int tab)
    {
        Instance.Tab = tab;
        UIPanelManager.Open(Instance);
    }
}

/// <summary>The missions panel, opened at a tab.</summary>
public class U_Mission : LobbyPanel<U_Mission>
{
    public int Tab;

    public static void Open(int tab)
    {
        Instance.Tab = tab;
        UIPanelManager.Open(Instance);
    }
}

/// <summary>The player's drivers, one per line.</summary>
public class DriverListUI : LobbyPanel<DriverListUI>
{
    public Text m_ListText;

    public override void OpenPopUI(bool isPush, params object[] args)
    {
        m_ListText.text = string.Join("\n", Client.Instance.PlayerInfo.Drivers.ConvertAll(d => d.Id));
        base.OpenPopUI(isPush, args);
    }
}

/// <summary>The campaign mode, made from its prefab: it shows its loading panel, and Begin loads its scene.</summary>
public class Tactics : UGUISingleton<Tactics>
{
    [Serializable]
    public class ModalPanels
    {
        public LoadingPanel LoadingPanel;
    }

    public class LoadingPanel : UGUIContainer
    {
        public Text m_Text;

        public void Show(string text)
        {
            m_Text.text = text;
            Show();
        }
    }

    public ModalPanels Modal;

    public void Begin()
    {
        SceneMgr.LoadLevel("Tactics");
    }
}

// The other popups that wait their turn in UIWaitingOpenManager.
public class AnnounceUI : LobbyPanel<AnnounceUI> { }
public class QuestionnaireUI : LobbyPanel<QuestionnaireUI> { }
public class CouponUGUI : LobbyPanel<CouponUGUI> { }
public class ContentUnlockUI : LobbyPanel<ContentUnlockUI> { }
