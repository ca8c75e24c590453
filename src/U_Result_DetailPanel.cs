/*
 * Builds the sortable end-of-match table: a column of name and score entries beside a column of
 * statistic rows, with one pair per player. Each header button calls OnSortClick, which sorts the
 * battle data list in place by that column and then redraws; clicking the selected header again
 * flips the order. RefreshUI walks the sorted list and finds each player's nickname, score and
 * colour in U_BattleInfoBase.TotalList by Account. It fills existing entries by index and creates
 * new ones from the prefabs only when more players need a slot. Awake wires the buttons and
 * creates the entry lists before Start runs the first sort, by team.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class U_Result_DetailPanel : UGUIContainer
{
    public ScrollRect DetailDragPanel;

    /// <summary>
    /// Prefabs for one name entry and one statistic row, plus the containers that new instances are
    /// parented to.
    /// </summary>
    [SerializeField]
    private U_Result_DetailTeamName m_TeamNamePrefab;
    [SerializeField]
    private RectTransform m_TeamNameList;
    [SerializeField]
    private U_Result_DetailInfo m_DetailInfoPrefab;
    [SerializeField]
    private RectTransform m_InfoList;
    /// <summary>
    /// Header buttons, one per SortType except None. Each is wired in BtnListener, and its rect
    /// width also sets the matching column width of newly created rows.
    /// </summary>
    [SerializeField]
    private U_Result_SortBtn m_TeamNameBtn;
    [SerializeField]
    private U_Result_SortBtn m_FirstBloodBtn;
    [SerializeField]
    private U_Result_SortBtn m_KillBtn;
    [SerializeField]
    private U_Result_SortBtn m_RevengeBtn;
    [SerializeField]
    private U_Result_SortBtn m_AssistsBtn;
    [SerializeField]
    private U_Result_SortBtn m_RobBtn;
    [SerializeField]
    private U_Result_SortBtn m_SPKillBtn;
    [SerializeField]
    private U_Result_SortBtn m_GaveDamageBtn;
    [SerializeField]
    private U_Result_SortBtn m_ReceivedDamageBtn;
    [SerializeField]
    private U_Result_SortBtn m_RevivalBtn;
    [SerializeField]
    private U_Result_SortBtn m_HitBtn;
    [SerializeField]
    private U_Result_SortBtn m_ComboBtn;
    [SerializeField]
    private U_Result_SortBtn m_PerisBtn;
    [SerializeField]
    private U_Result_SortBtn m_PrecisionBtn;

    /// <summary>
    /// Entries created so far, reused by index on later redraws. Only RefreshUI adds to these
    /// lists.
    /// </summary>
    private List<U_Result_DetailTeamName> mTeamNameLists;
    private List<U_Result_DetailInfo> mInfoLists;
    /// <summary>
    /// Holds the same list object as BATTLE_DATA_LIST once assigned, so sorting it reorders the
    /// shared list. If the static list later becomes null, this field keeps the last list and
    /// sorting still works on it.
    /// </summary>
    private List<U_BattleInfoInGame.PlayerData> mSortData;
    /// <summary>
    /// The header that currently shows the sort state, plus the column and direction last used.
    /// Together they decide whether the next click reverses the order.
    /// </summary>
    private U_Result_SortBtn mSelectBtn;
    private bool mIsReverse;
    private SortType mSelectType;

    private List<U_BattleInfoInGame.PlayerData> TestList = new List<U_BattleInfoInGame.PlayerData>();

    private void Awake()
    {
        BtnListener();
        // These lists must exist before Start triggers the first RefreshUI, which reads their
        // Count.
        mTeamNameLists = new List<U_Result_DetailTeamName>();
        mInfoLists = new List<U_Result_DetailInfo>();
    }

    private void Start()
    { 
        // Marks the team header as selected and ascending. SortData then marks it again with the
        // direction it computes, which on this first call is always ascending.
        m_TeamNameBtn.RefreshBtnStats(true, false);
        SortData(SortType.TeamName);
    }

    private void BtnListener()
    {
        m_TeamNameBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.TeamName); });
        m_FirstBloodBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.FristBlood); });
        m_KillBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Kill); });
        m_RevengeBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Revenge); });
        m_AssistsBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Assists); });
        m_RobBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Rob); });
        m_SPKillBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.SPKill); });
        m_GaveDamageBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.GaveDamage); });
        m_ReceivedDamageBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.ReceivedDamage); });
        m_RevivalBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Revival); });
        m_HitBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.HitRate); });
        m_ComboBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Combo); });
        m_PerisBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Peris); });
        m_PrecisionBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Precision); });
    }

    private void OnSortClick(SortType type)
    {
        // The click sound plays even when SortData then returns early because there is no data.
        SoundMgr.ClickSound();
        SortData(type);
    }

    public void SortData(SortType sortType)
    {
        // The static list is re-read on every sort, so newly arrived battle data is picked up.
        // With neither that list nor a held list available, the call does nothing and all header
        // states stay as they were.
        if (U_BattleInfoInGame.BATTLE_DATA_LIST != null)
        {
            mSortData = U_BattleInfoInGame.BATTLE_DATA_LIST;
        }

        if (mSortData == null)
            return;

        // The old header's indicator is cleared first. If the same column is chosen again, that
        // button is marked again below.
        if (mSelectBtn != null)
        {
            mSelectBtn.ClearStats();
        }

        U_Result_SortBtn tempBtn = null;
        // The order reverses only on a repeat click of the current column. For example, Kill then
        // Kill gives reverse true, a third Kill gives false, and any other column resets it to
        // false. The first sort has no selected button, so it is never reversed.
        var isReverseClick = mSelectBtn != null && sortType == mSelectType;
        mIsReverse = isReverseClick == true && mIsReverse == false;

        mSelectType = sortType;

        // Unreversed, every statistic sorts descending except Deaths, which sorts ascending so
        // fewer deaths come first. The team sort is ascending by Team, and ties go to the higher
        // Score in either direction. List.Sort is not stable, so players with equal values may
        // swap places between sorts.
        switch (sortType)
        {
            case SortType.TeamName:
                mSortData.Sort((a, b) =>
                {
                    var result = mIsReverse == false ? a.Team.CompareTo(b.Team) : b.Team.CompareTo(a.Team);
                    if (result != 0)
                        return result;

                    return b.Score.CompareTo(a.Score);
                });
                tempBtn = m_TeamNameBtn;
                break;
            case SortType.FristBlood:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.FirstKill.CompareTo(a.FirstKill) : a.FirstKill.CompareTo(b.FirstKill);
                });
                tempBtn = m_FirstBloodBtn;
                break;
            case SortType.Kill:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.Kills.CompareTo(a.Kills) : a.Kills.CompareTo(b.Kills);
                });
                tempBtn = m_KillBtn;
                break;
            case SortType.Revenge:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.RevengeCount.CompareTo(a.RevengeCount) : a.RevengeCount.CompareTo(b.RevengeCount);
                });
                tempBtn = m_RevengeBtn;
                break;
            case SortType.Assists:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.AssistKillCount.CompareTo(a.AssistKillCount) : a.AssistKillCount.CompareTo(b.AssistKillCount);
                });
                tempBtn = m_AssistsBtn;
                break;
            case SortType.Rob:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.RobCount.CompareTo(a.RobCount) : a.RobCount.CompareTo(b.RobCount);
                });
                tempBtn = m_RobBtn;
                break;
            case SortType.SPKill:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.SubWeaponKillCount.CompareTo(a.SubWeaponKillCount) : a.SubWeaponKillCount.CompareTo(b.SubWeaponKillCount);
                });
                tempBtn = m_SPKillBtn;
                break;
            case SortType.GaveDamage:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.GaveDamage.CompareTo(a.GaveDamage) : a.GaveDamage.CompareTo(b.GaveDamage);
                });
                tempBtn = m_GaveDamageBtn;
                break;
            case SortType.ReceivedDamage:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.ReceivedDamage.CompareTo(a.ReceivedDamage) : a.ReceivedDamage.CompareTo(b.ReceivedDamage);
                });
                tempBtn = m_ReceivedDamageBtn;
                break;
            case SortType.Revival:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? a.Deaths.CompareTo(b.Deaths) : b.Deaths.CompareTo(a.Deaths);
                });
                tempBtn = m_RevivalBtn;
                break;
            case SortType.HitRate:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.HitRate.CompareTo(a.HitRate) : a.HitRate.CompareTo(b.HitRate);
                });
                tempBtn = m_HitBtn;
                break;
            case SortType.Combo:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.MaxHitCombo.CompareTo(a.MaxHitCombo) : a.MaxHitCombo.CompareTo(b.MaxHitCombo);
                });
                tempBtn = m_ComboBtn;
                break;
            case SortType.Peris:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.PeriscopeUseCount.CompareTo(a.PeriscopeUseCount) : a.PeriscopeUseCount.CompareTo(b.PeriscopeUseCount);
                });
                tempBtn = m_PerisBtn;
                break;
            case SortType.Precision:
                mSortData.Sort((a, b) =>
                {
                    return mIsReverse == false ? b.WeaknessHitCount.CompareTo(a.WeaknessHitCount) : a.WeaknessHitCount.CompareTo(b.WeaknessHitCount);
                });
                tempBtn = m_PrecisionBtn;
                break;
        }

        // sortType must be a column that has a case above. None matches no case and leaves no
        // button to mark.
        mSelectBtn = tempBtn;
        mSelectBtn.RefreshBtnStats(true, mIsReverse);

        RefreshUI();
    }

    /// <summary>
    /// Does nothing when there is no sorted data, no U_BattleInfoBase instance or an empty
    /// TotalList.
    /// </summary>
    private void RefreshUI()
    {
        if (mSortData == null)
            return;

        if (UGUISingleton<U_BattleInfoBase>.Instance == null || U_BattleInfoBase.TotalList.Count <= 0)
            return;

        // i only advances for players whose battle data was found, so a skipped player leaves no
        // gap and entries stay packed from index 0.
        var i = 0;
        foreach (var item in mSortData)
        {
            // Account links the sorted statistics to the BattleData that carries the display name,
            // score and text colour. A player with no match is logged and gets no entry.
            var btlData = U_BattleInfoBase.TotalList.Find((BattleData data) => { return data.Account == item.Account; });

            if (btlData == null)
            {
                Debug.LogError("U_Result_DetailPanel, RefreshUI error, battle data is not found, account : " + item.Account);
                continue;
            }

            // Name entries and statistic rows share index i, so the name at position i always sits
            // beside the statistics at position i.
            if (mTeamNameLists.Count > i)
            {
                mTeamNameLists[i].RefreshName(btlData.Nickname, btlData.Score, btlData.TextColor);
            }
            else
            {
                // Each new entry is activated and filled immediately, and then kept for reuse;
                // statistic rows below follow the same steps.
                var newName = uGUITools.AddPrefab(m_TeamNameList, m_TeamNamePrefab.gameObject).GetComponent<U_Result_DetailTeamName>();
                newName.gameObject.SetActive(true);
                newName.RefreshName(btlData.Nickname, btlData.Score, btlData.TextColor);
                mTeamNameLists.Add(newName);
            }

            if (mInfoLists.Count > i)
            {
                mInfoLists[i].Refresh(item);
            }
            else
            {
                var newInfo = uGUITools.AddPrefab(m_InfoList, m_DetailInfoPrefab.gameObject).GetComponent<U_Result_DetailInfo>();
                newInfo.SetActive(true);
                // Column widths come from the header buttons' current rect widths, read only when
                // a row is created. Rows built earlier keep the widths from the time they were
                // made.
                newInfo.SetZoneSize(m_FirstBloodBtn.RectTrans.rect.width, m_KillBtn.RectTrans.rect.width, m_RevengeBtn.RectTrans.rect.width, m_AssistsBtn.RectTrans.rect.width, m_RobBtn.RectTrans.rect.width, m_SPKillBtn.RectTrans.rect.width,
                    m_GaveDamageBtn.RectTrans.rect.width, m_ReceivedDamageBtn.RectTrans.rect.width, m_RevivalBtn.RectTrans.rect.width, m_HitBtn.RectTrans.rect.width, m_ComboBtn.RectTrans.rect.width, m_PerisBtn.RectTrans.rect.width,
                    m_PrecisionBtn.RectTrans.rect.width);
                newInfo.Refresh(item);
                mInfoLists.Add(newInfo);
            }

            ++i;
        }
    }

    /// <summary>
    /// Every value except None maps to exactly one header button and one case in SortData.
    /// </summary>
    public enum SortType
    {
        None, TeamName, FristBlood, Kill, Revenge, Assists, Rob, SPKill,
        GaveDamage, ReceivedDamage, Revival, HitRate, Combo, Peris, Precision
    }
}
