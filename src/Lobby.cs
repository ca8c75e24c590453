using Ixvirex.Tank.UI.V3;
using UnityEngine;

/// <summary>
/// The lobby scene: its menu, info bar, side bars and the roots that panels open under. When it
/// starts it asks for the mode carousel.
/// </summary>
public class Lobby : UGUISingleton<Lobby>
{
    public enum LobbyAction
    {
        NONE,
        OPEN_PREPARE_BATTLE
    }

    public LobbyPart MainMenu;
    public LobbyInfo Info;
    public LobbySideBar SideBar_Right;
    public LobbyPart SideBar_Left;
    public RectTransform UIRoot;
    public RectTransform UITop;
    /// <summary>Set by a screen that returns to the lobby wanting the battle preparation at once.</summary>
    public LobbyAction ActionWhenOpenPrepareBattle;

    private void Start()
    {
        GameModeUI.OpenAfterRemoveAll();
    }
}

/// <summary>A part of the lobby shown or hidden as a whole.</summary>
public class LobbyPart : UGUIContainer
{
    public void Show(bool show)
    {
        if (show) Show(); else Hide();
    }
}

/// <summary>A side bar; its notice mark shows while a daily mission waits to be collected.</summary>
public class LobbySideBar : LobbyPart
{
    public GameObject m_Notify;

    public void CheckNotify()
    {
        m_Notify.SetActive(Client.Instance.RandomMission.Exists(m => m.Flag == (int)MissionFlag.Complete));
    }
}

/// <summary>The lobby's info bar: its buttons and the top information.</summary>
public class LobbyInfo : MonoBehaviour
{
    public TopInfoManager TopInfo;
    public GameObject m_HomeBtn, m_AnnounceBtn, m_NewbieGiftpackBtn, m_LevelReward, m_NewUserBonusBtn, m_PettyGiftpackBtn, m_VipBonusBtn;

    public void ShowHomeBtn(bool show) { m_HomeBtn.SetActive(show); }
    public void ShowAnnounceBtn(bool show) { m_AnnounceBtn.SetActive(show); }
    public void ShowNewbieGiftpackBtn(bool show) { m_NewbieGiftpackBtn.SetActive(show); }
    public void SetLevelRewardVisible(bool show) { m_LevelReward.SetActive(show); }
    public void ShowNewUserBonusBtn(bool show) { m_NewUserBonusBtn.SetActive(show); }
    public void ShowPettyGiftpackBtn(bool show) { m_PettyGiftpackBtn.SetActive(show); }
    public void ShowVipBonusBtn(bool show) { m_VipBonusBtn.SetActive(show); }
}

/// <summary>The information over the lobby: the top bar of a kind (none hides it) and the right one.</summary>
public class TopInfoManager : MonoBehaviour
{
    public enum TopInfoType
    {
        None,
        Currency
    }

    public TopInfoType InfoType;
    public GameObject m_TopInfo, m_RightInfo;

    public void ShowTopInfo(TopInfoType type)
    {
        InfoType = type;
        m_TopInfo.SetActive(type != TopInfoType.None);
    }

    public void ShowRightInfo(bool show)
    {
        m_RightInfo.SetActive(show);
    }
}

/// <summary>The lobby's 3D view; RootScene turns it back to its first shot.</summary>
public class LobbySceneAnimator : MonoSingleton<LobbySceneAnimator>
{
    public string NowScene = string.Empty;

    public void RootScene()
    {
        NowScene = "Root";
    }
}
