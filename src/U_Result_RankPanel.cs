/*
 * Shows the end-of-match player list and lets the player re-sort it by tapping column buttons.
 * Start wires the buttons to OnSortClick, which plays a click and calls SortData. SortData takes
 * the shared battle list once, orders it, moves the highlight from the old button to the new one
 * and calls RefreshUI. RefreshUI writes each entry into a row widget, creating rows as needed.
 * Tapping the same column again flips the direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class U_Result_RankPanel : UGUIContainer
{


 #region
    public enum SortType
    {
        None,
        Rank,
        TeamName,
        Score,
        Kill,
        Dead,
    }

    #region Inspector

    [SerializeField]
    U_Result_SortBtn m_RankBtn;
    [SerializeField]
    U_Result_SortBtn m_TeamBtn;
    [SerializeField]
    U_Result_SortBtn m_ScoreBtn;
    [SerializeField]
    U_Result_SortBtn m_KillBtn;
    [SerializeField]
    U_Result_SortBtn m_DeadBtn;

    [SerializeField]
    RectTransform m_PVP_InfoPanel;

    [SerializeField]
    RectTransform m_TVT_InfoPanel;

    [SerializeField]
    GameObject m_Result_PlayerInfo;


    #endregion

    /// <summary>
    /// Row widgets in display order. The list only grows, and after each RefreshUI row i shows
    /// entry i of mSortData.
    /// </summary>
    List<U_Result_PlayerInfo> m_PlayerInfoList;
    List<BattleData> mSortData;
    U_Result_SortBtn mSelectBtn;

    bool mIsReverse;
    /// <summary>
    /// Set to true the first time TotalList has entries. After that, mSortData is never reassigned
    /// and keeps pointing at that same list object.
    /// </summary>
    bool mGetDataComplete;
    SortType mSelectType;



    void Start()
    {
        m_PlayerInfoList = new List<U_Result_PlayerInfo>();
        mGetDataComplete = false;
        BtnAddListener();
    }

    void BtnAddListener()
    {
        m_KillBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Kill); });
        m_ScoreBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Score); });
        m_TeamBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.TeamName); });
        m_RankBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Rank); });
        m_DeadBtn.Btn.onClick.AddListener(() => { OnSortClick(SortType.Dead); });
    }

    void OnSortClick(SortType type)
    {
        SoundMgr.ClickSound();
        SortData(type);
    }

    public void SortData(SortType sortType)
    {
        // Until data arrives, the call only logs an error. mSortData refers to the same List as
        // TotalList, so the sorts below also reorder TotalList.
        if (!mGetDataComplete && U_BattleInfoBase.TotalList.Count > 0)
        {
            mGetDataComplete = true;
            mSortData = U_BattleInfoBase.TotalList;
        }

        if (mSortData != null)
        {
            BattleSort.Sort(mSortData);

            U_Result_SortBtn sortBtn = null;

            // Tapping the same column again while a button is selected toggles the direction. Any
            // other column, or the first tap, starts with reverse false.
            if (mSelectBtn != null && sortType == mSelectType)
                mIsReverse = !mIsReverse;
            else
                mIsReverse = false;


            mSelectType = sortType;
            // Default order per column is Rank and Dead ascending, and TeamName, Score and Kill
            // descending; reverse flips it. Example with Kills 3, 7, 5: Kill gives 7, 5, 3, and
            // tapping Kill again gives 3, 5, 7. List.Sort is unstable, so tied entries may swap.
            switch (sortType)
            {
                case SortType.Rank:
                    mSortData.Sort(delegate (BattleData a, BattleData b)
                    {
                        return mIsReverse ? b.Rank.CompareTo(a.Rank) : a.Rank.CompareTo(b.Rank);
                    });
                    sortBtn = m_RankBtn;
                    break;
                case SortType.TeamName:
                    mSortData.Sort(delegate (BattleData a, BattleData b)
                    {
                        return mIsReverse ? a.Nickname.CompareTo(b.Nickname) : b.Nickname.CompareTo(a.Nickname);
                    });
                    sortBtn = m_TeamBtn;
                    break;
                case SortType.Score:
                    mSortData.Sort(delegate (BattleData a, BattleData b)
                    {
                        return mIsReverse ? a.Score.CompareTo(b.Score) : b.Score.CompareTo(a.Score);
                    });
                    sortBtn = m_ScoreBtn;

                    break;
                case SortType.Kill:
                    mSortData.Sort(delegate (BattleData a, BattleData b)
                    {
                        return mIsReverse ? a.Kills.CompareTo(b.Kills) : b.Kills.CompareTo(a.Kills);
                    });
                    sortBtn = m_KillBtn;
                    break;
                case SortType.Dead:
                    mSortData.Sort(delegate (BattleData a, BattleData b)
                    {
                        return mIsReverse ? b.Deaths.CompareTo(a.Deaths) : a.Deaths.CompareTo(b.Deaths);
                    });
                    sortBtn = m_DeadBtn;
                    break;
            }

            // The old button is cleared before the new one is marked, so only one button shows the
            // sort state.
            if (mSelectBtn != null)
                mSelectBtn.ClearStats();

            mSelectBtn = sortBtn;
            sortBtn.RefreshBtnStats(true, mIsReverse);

            RefreshUI();
        }
        else
        {
            Debug.LogError("List<BattleData> IS NULL");
        }
    }





    #endregion
    void RefreshUI()
    {
        if (mSortData != null)
        {
            int index = 0;
            foreach (BattleData item in mSortData)
            {
                // Existing rows are reused. For example, with 3 rows and 5 entries, rows 0-2 are
                // refreshed and two new prefab rows are added.
                if (m_PlayerInfoList.Count > index)
                {
                    m_PlayerInfoList[index].Refresh(item);
                }
                else
                {
                    // In Melee mode new rows go under the PVP panel and the TVT panel is hidden;
                    // other modes do the reverse. This runs only when a row is created.
                    var IsPVP = MainGame.InGameMode == GameMode.Melee;

                    RectTransform parent = null;

                    if (IsPVP)
                        parent = m_PVP_InfoPanel;
                    else
                        parent = m_TVT_InfoPanel;

                    uGUITools.SetActive(m_PVP_InfoPanel, IsPVP);
                    uGUITools.SetActive(m_TVT_InfoPanel, !IsPVP);

                    GameObject playerInfoObj = uGUITools.AddPrefab(parent, m_Result_PlayerInfo);
                    U_Result_PlayerInfo playerInfo = playerInfoObj.GetComponent<U_Result_PlayerInfo>();
                    playerInfoObj.SetActive(true);
                    playerInfo.Refresh(item);
                    m_PlayerInfoList.Add(playerInfo);
                }
                index++;
            }
        }
        else
        {
            Debug.LogError("List<BattleData> IS NULL");
        }
    }
    List<BattleData> GetTestData()
    {

        return new List<BattleData>();
    }
}
