/*
 * Runs the respawn screen as a singleton with two timed phases. In the wait phase, a 10 s
 * countdown runs with an optional pay-to-revive button. In the select phase, a 5 s countdown runs
 * while the player picks a sub weapon. Show(true) chooses the starting phase and Countdown, called
 * from Update, moves from wait to select and finally auto-picks a weapon. SelectSub ends the
 * screen by recording SubId and asking GameFlowMgr to confirm the respawn. Remaining uses per
 * weapon id live in mRespawnCurrentAmount, which each U_RespawnItem reads every frame.
 * InitRespawnItems must run before RespawnIndex or SelectSub are used, since it builds mItemList.
 */
using Ixvirex.Tank.UI.V3;

using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class U_RespawnUI : UGUISingleton<U_RespawnUI>
{
    public const float WAIT_COUNT_DOWN = 10f;
    private const float SELECT_SP_COUNT_DOWN = 5f;
    private const string DEFAULT_DECLARE_VICTORY = "inf201";
    public static int TankChooseCount = 0;

    [SerializeField]
    private Button m_BackGroupBtn;
    [SerializeField]
    private GameObject m_ItemPrefab;
    [SerializeField]
    private UGUIContainer[] m_SlotList;

    [SerializeField]
    private Text m_TimerLabel;
    [SerializeField]
    private Text m_TipLabel;
    [SerializeField]
    private UGUIContainer m_WinningConditionPanel;
    [SerializeField]
    private Text m_WinningConditionLabel;
    [SerializeField]
    private UGUIContainer m_SelectWeaponPanel;

    [SerializeField]
    private RectTransform m_PanelSlots;
    [SerializeField]
    private Image m_BackGroupImg;

    [SerializeField]
    private RectTransform m_WaitRespawnPanel;
    [SerializeField]
    private Image m_Revival_Timerbar;
    [SerializeField]
    private Text m_RevivalTime_NumText;
    [SerializeField]
    private Button m_RevivalBtn;
    [SerializeField]
    private Text m_RevivalCashText;

    [SerializeField]
    private Text m_KillerName;
    [SerializeField]
    private Text m_KillerSendMsg;

    /// <summary>
    /// Holds one item per entry of m_SlotList, in the same order, so an item's index is its slot
    /// index.
    /// </summary>
    private System.Collections.Generic.List<U_RespawnItem> mItemList;

    /// <summary>
    /// True during the select phase and false during the wait phase.
    /// </summary>
    private bool IsSelectSpWeaponTime;
    private bool IsGameEnd;

    /// <summary>
    /// Holds the realtimeSinceStartup at phase start, so the countdown ignores Time.timeScale.
    /// </summary>
    private float mTimer;
    private float mCountdownTime;

    private int mRobbedCash;
    private int mPayToRebornCount;
    private int mRebornPayment;
    #region properity
    private int mRespawnIndex;
    /// <summary>
    /// Holds the remaining uses per sub-weapon id. Each id is seeded only once from its Amount and
    /// afterwards changes only through SetCurrentAmount.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, int> mRespawnCurrentAmount = new System.Collections.Generic.Dictionary<string, int>();
    public bool IsFristRespawn = true;
    /// <summary>
    /// Makes Show refresh the winning-condition panel only on its first call.
    /// </summary>
    private bool IsSetDoneWinningCondition = true;
    public System.Collections.Generic.Dictionary<string, int> RespqwnCurrentAmount
    {
        get
        {
            return this.mRespawnCurrentAmount;
        }
    }
    /// <summary>
    /// Also returns true when the dictionary is empty.
    /// </summary>
    public bool IsAllAmountUseUp
    {
        get
        {
            foreach (System.Collections.Generic.KeyValuePair<string, int> current in this.RespqwnCurrentAmount)
            {
                if (current.Value > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        TankChooseCount = 1;
        if (GameFlowMgr.Instance && GameFlowMgr.Instance.NetworkFooBehaviour)
        { GameFlowMgr.Instance.NetworkFooBehaviour.OnGameEnd += GameEnd; }
        m_BackGroupBtn.onClick.AddListener(NoSubWeaponSelect);
        m_RevivalBtn.onClick.AddListener(RevivalBtn);
        IsSetDoneWinningCondition = true;
        // Hiding here goes through Show(false), which also uses up the one-time winning-condition
        // refresh.
        CloseRespawnUI();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (GameFlowMgr.Instance && GameFlowMgr.Instance.NetworkFooBehaviour)
        { GameFlowMgr.Instance.NetworkFooBehaviour.OnGameEnd -= GameEnd; }
        RemoveListenerForSelectTank();
    }
    #endregion
    private void Update()
    {
        this.Countdown();
    }
    private void RemoveListenerForSelectTank()
    {
        for (int i = 0; i < m_SlotList.Length; i++)
        {
            PointerEventExtension.AddListener(m_SlotList[i].RectTrans).OnClick -= OnSelectUseSub;
        }
    }
    public void InitRespawnItems()
    {
        // Pairs with the += below so that repeated calls do not stack click handlers on the slots.
        RemoveListenerForSelectTank();
        this.mItemList = new System.Collections.Generic.List<U_RespawnItem>();
        SubWeaponInfo2[] subWeapons = Client.Instance.PlayerInfo.SubWeapons;
        int weaponCount = subWeapons.Length;
        m_TipLabel.text = string.Format(Localization2.Localize("wpn004"), weaponCount);
        int noAmountCount = 0;
        for (int i = 0; i < m_SlotList.Length; i++)
        {
            GameObject itemObject = null;
            UGUIContainer UI = m_SlotList[i];

            PointerEventExtension.AddListener(UI.RectTrans).OnClick += OnSelectUseSub;
            // Removes items created by an earlier call before adding a fresh prefab.
            foreach (U_RespawnItem old in UI.GetComponentsInChildren<U_RespawnItem>()) Destroy(old.gameObject);
            itemObject = uGUITools.AddPrefab(UI.RectTrans, m_ItemPrefab);
            U_RespawnItem item = itemObject.GetComponent<U_RespawnItem>();
            if (item != null && Client.Instance != null)
            {
                // With 2 weapons and 4 slots, slots 0 and 1 take clicks, while slots 2 and 3 are
                // disabled and get SetEmpty.
                UI.GroupContainer.blocksRaycasts = m_SlotList[i].enabled = i < weaponCount;
                if (i < weaponCount)
                {
                    SubWeaponInfo2 subWeaponInfo = subWeapons.ElementAt(i);
                    // Existing counts are kept on re-init, so uses spent in earlier respawns stay
                    // spent.
                    if (!mRespawnCurrentAmount.ContainsKey(subWeaponInfo.Id))
                        mRespawnCurrentAmount[subWeaponInfo.Id] = subWeaponInfo.Amount;
                    // Counts weapons whose base Amount is 0 or less, not their current count.
                    noAmountCount = (subWeaponInfo.Amount <= 0) ? noAmountCount + 1 : noAmountCount;
                    item.SetParam(subWeaponInfo, mRespawnCurrentAmount[subWeaponInfo.Id], m_SlotList[i]);
                }
                else
                {
                    item.SetEmpty();
                }
            }
            this.mItemList.Add(item);
        }
        // The background button appears only when no weapon has a base amount, which includes
        // having no weapons at all (0 >= 0).
        uGUITools.SetActive(m_BackGroupBtn, noAmountCount >= weaponCount);
        this.GameWinningCondition();
        // Set after mItemList is filled, because the setter clamps against its Count and
        // highlights the first slot.
        this.RespawnIndex = 0;
    }
    private void OnSelectUseSub(UnityEngine.EventSystems.PointerEventData e)
    {
        for (int i = 0; i < m_SlotList.Length; i++)
        {
            // The pressed object is matched to a slot by its UGUIContainer component.
            if (e.pointerPress != null && m_SlotList[i] == e.pointerPress.GetComponent<UGUIContainer>())
            {
                this.SelectSub(i);
                break;
            }
        }
    }
    public void OpenRespawnUI()
    {
        Show(true);
        if (BattleTutorialPanel.isOpen)
        {
            BattleTutorialPanel.Instance.ShowUI(false, false);
        }
    }
    public void CloseRespawnUI()
    {
        Show(false);
        if (BattleTutorialPanel.isOpen)
        {
            BattleTutorialPanel.Instance.ShowUI(true, false);
        }
    }
    public void SetKillerInfo(Tank killer)
    {
        m_KillerName.text = killer.LegionName + killer.PlayerName + ":";
        // With no victory message of its own, the killer shows the default localized line.
        m_KillerSendMsg.text = string.IsNullOrEmpty(killer.DeclareVictory) ? Localization2.GetLang(DEFAULT_DECLARE_VICTORY) : killer.DeclareVictory;
    }
    private void GameWinningCondition()
    {
        // Game modes without a condition key leave the panel hidden.
        m_WinningConditionPanel.Hide();
        string conditionKey = string.Empty;
        switch (MainGame.InGameMode)
        {
            case GameMode.Destroy:
                conditionKey = "btl034";
                break;
            case GameMode.Melee:
                conditionKey = "btl035";
                break;
            case GameMode.LootGame:
                conditionKey = "tour017";
                break;
            case GameMode.BloodyBattle:
                conditionKey = "btl026";
                break;
            default:
                break;
        }
        if (!string.IsNullOrEmpty(conditionKey))
        {
            m_WinningConditionPanel.Show();
            m_WinningConditionLabel.text = Localization2.Localize(conditionKey);
        }
    }
    private void Show(bool _visible)
    {
        if (_visible)
        {
            this.mTimer = Time.realtimeSinceStartup;
            // The first respawn gets 5 s and later ones get 10 s. The flag is cleared below, so
            // only the first Show skips the wait phase, except in exp mode.
            this.mCountdownTime = this.IsFristRespawn ? SELECT_SP_COUNT_DOWN : WAIT_COUNT_DOWN;
            // In exp mode the wait phase is skipped, but a non-first respawn still counts down 10
            // s in the select phase.
            bool selectWeapon = IsFristRespawn || Client.Instance.IsExpMode;
            m_SelectWeaponPanel.IsVisible = selectWeapon;
            uGUITools.SetActive(m_WaitRespawnPanel, !selectWeapon);
            this.IsSelectSpWeaponTime = selectWeapon;
            this.IsFristRespawn = false;
        }
        // Disabling the component stops Update, so the countdown runs only while the screen is
        // shown.
        base.enabled = _visible;
        IsVisible = _visible;
        if (UGUISingleton<U_BattleInfoInGame>.Instance != null)
        {
            UGUISingleton<U_BattleInfoInGame>.Instance.ClosePanel();
        }
        if (IsSetDoneWinningCondition)
        {
            IsSetDoneWinningCondition = false;
            GameWinningCondition();
        }
    }
    private void SetLight(int _index)
    {
        for (int i = 0; i < this.mItemList.Count; i++)
        {
            this.mItemList[i].Select(i == _index);
        }
    }
    private void NoSubWeaponSelect()
    {
        SetLight(RespawnIndex);
        SelectSub(RespawnIndex);
    }

    private void RevivalBtn()
    {
        GameFlowMgr.Instance.NetworkFooBehaviour.GetComponent<NetworkView>().RPC("C2S_PayToReborn", RPCMode.Server, new object[] { MainGame.NetworkID });
        GoogleTracker.ImmediatelyReviveEvent("立即復活", string.Empty);
    }
    private bool mCanPayToReborn
    {
        get
        {
            // Applies the formula cash + robbed - payCount * payment >= 0. For example, 100 + 50 -
            // 1 * 120 = 30 gives true.
            return Client.Instance.SessionInfo.Cash + mRobbedCash - (mPayToRebornCount * mRebornPayment) >= 0;
        }
    }
    public int RespawnIndex
    {
        get
        {
            return mRespawnIndex;
        }
        set
        {
            // With 4 items, a value of 7 becomes 3 and a value of -1 becomes 0.
            mRespawnIndex = Mathf.Clamp(value, 0, mItemList.Count - 1);
            SetLight(mRespawnIndex);
        }
    }
    public string SubId
    {
        get;
        private set;
    }
    public void RefreshRebornInfo(int robbedCash, int payToRebornCount, int rebornPayment)
    {
        this.mRobbedCash = robbedCash;
        this.mPayToRebornCount = payToRebornCount;
        this.mRebornPayment = rebornPayment;
        m_RevivalCashText.text = this.mRebornPayment.ToString();
    }
    /// <summary>
    /// On success, the screen jumps straight to the select phase with a fresh 5 s countdown. The
    /// count is raised so mCanPayToReborn includes this payment.
    /// </summary>
    public void PayToRebornResult(bool result, string msgKey)
    {
        if (result)
        {
            mPayToRebornCount++;
            m_SelectWeaponPanel.IsVisible = result;
            uGUITools.SetActive(m_WaitRespawnPanel, !result);
            IsSelectSpWeaponTime = true;
            mTimer = Time.realtimeSinceStartup;
            mCountdownTime = result ? SELECT_SP_COUNT_DOWN : mCountdownTime;
        }
        else
        {
            LobbyAlertUI.AddSocketError(msgKey);
        }
    }
    public void SelectSub(int _itemIndex)
    {
        this.RespawnIndex = _itemIndex;
        // An empty slot (SubInfo null) respawns with no weapon. Throws if the index is past the
        // list, since RespawnIndex clamps but _itemIndex is used as given.
        this.SubId = this.mItemList[_itemIndex].SubInfo != null ? this.mItemList[_itemIndex].SubInfo.Id : string.Empty;
        // Tank controls are reopened before the respawn is confirmed, and SubId is already set by
        // then.
        this.CloseRespawnUI();
        UGUISingleton<U_TankInput>.Instance.OpenAllControlPanel();
        GameFlowMgr.Instance.ConfirmRespawn();
    }
    public void SetCurrentAmount(string id, int amount)
    {
        // Ids that were never seeded by InitRespawnItems are ignored.
        if (this.mRespawnCurrentAmount.ContainsKey(id))
        {
            this.mRespawnCurrentAmount[id] = amount;
        }
    }
    private void Countdown()
    {
        // Once the game has ended, the screen hides and disables itself, which also stops further
        // Update calls.
        if (IsGameEnd && IsVisible)
        {
            Hide();
            base.enabled = false;
            return;
        }
        float countdown = this.mCountdownTime - (Time.realtimeSinceStartup - this.mTimer);
        if (this.IsSelectSpWeaponTime)
        {
            // When no uses remain, the current slot is picked on the first select-phase frame.
            if (this.IsAllAmountUseUp)
            {
                this.SelectSub(this.RespawnIndex);
            }
            else
            {
                m_TimerLabel.text = countdown.ToString("N0");
            }
        }
        else
        {
            m_RevivalTime_NumText.text = countdown.ToString("N0");
            // The bar drains from 1 to 0 over the wait phase; 7.5 s left gives 0.75.
            m_Revival_Timerbar.fillAmount = countdown / WAIT_COUNT_DOWN;
        }

        // The revival button is hidden in TeamFive and Legion games, when the player can't afford
        // it, during the select phase, and in the final second.
        uGUITools.SetActive(m_RevivalBtn, Client.Instance.InGameType != GameType.TeamFive 
                                          && Client.Instance.InGameType != GameType.Legion 
                                          && mCanPayToReborn 
                                          && !IsSelectSpWeaponTime && countdown >= 1);
        if (countdown <= 0)
        {
            // When the wait phase expires, a 5 s select phase starts.
            if (!this.IsSelectSpWeaponTime)
            {
                this.mTimer = Time.realtimeSinceStartup;
                this.mCountdownTime = SELECT_SP_COUNT_DOWN;
                m_SelectWeaponPanel.IsVisible = true;
                uGUITools.SetActive(m_WaitRespawnPanel, false);
                this.IsSelectSpWeaponTime = true;
                GoogleTracker.ImmediatelyReviveEvent("等待復活", string.Empty);
            }
            else
            {
                // The index counts dictionary entries in enumeration order and is then passed to
                // SelectSub as a slot index. If no entry has uses left, RespawnIndex is used
                // instead.
                int index = 0;
                foreach (System.Collections.Generic.KeyValuePair<string, int> current in this.mRespawnCurrentAmount)
                {
                    if (current.Value > 0)
                    {
                        this.SelectSub(index);
                        return;
                    }
                    index++;
                }
                this.SelectSub(this.RespawnIndex);
            }
        }
    }
    private void GameEnd()
    {
        // This only sets the flag; Countdown acts on it on a later frame while the screen is
        // visible.
        IsGameEnd = true;
    }
}
