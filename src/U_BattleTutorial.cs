/*
 * Runs a step-by-step tutorial overlay. A singleton panel, added from a Resources prefab on first
 * use, shows one U_BattleTutorialItem at a time by copying its target's RectTransform layout onto
 * a highlight image, setting the localized message and optionally an animated arrow. The
 * full-screen button advances mIndex, and a step flagged IsButtonCheck hides that button and lets
 * clicks reach the highlighted control. Completion is stored in PlayerPrefs under SaveInEnd plus
 * the account, and U_LootGameTutorialData builds the loot-game steps from the result screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

public class U_BattleTutorialManager : UGUISingleton<U_BattleTutorialManager>
{
    /// <summary>
    /// PlayerPrefs key prefix; the account is appended, so each account keeps its own flag.
    /// </summary>
    public const string SAVE_TUTORIAL_LOOTGAME_BATTLE = "SaveTutorialLootGameBattle";
    private const string PREFAB_PATH = "UGUIPrefab/UI/U_BattleTutorial";

    private List<U_BattleTutorialItem> mLootGameTutorialItems;

    [SerializeField]
    private Image m_LightImg;
    [SerializeField]
    private Button m_FullNextStepBtn;
    [SerializeField]
    private Text m_Msg;
    [SerializeField]
    private RectTransform m_Arrow;
    [SerializeField]
    private TweenVector3Property m_ArrowTween;

    /// <summary>
    /// Index of the step on screen in mLootGameTutorialItems; nothing here resets it, so
    /// StartTutorial and Next resume from its current value.
    /// </summary>
    private int mIndex;
    private bool mIsButtonCheck;

    public static Action OnNextStep;

    protected override void Awake()
    {
        base.Awake();
        m_FullNextStepBtn.onClick.AddListener(NextStep);
    }

    public static void StartTutorial(List<U_BattleTutorialItem> list)
    {
        if(UGUISingleton<U_BattleTutorialManager>.Instance == null)
        {
            // The lines after this rely on the added prefab giving Instance a value.
            uGUITools.AddPrefab(UGUISingleton<U_TankUIManager>.Instance.OtherPanel, Resources.Load(PREFAB_PATH) as GameObject);
        }
        UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems = list;
        SetLight(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex]);
    }

    public static void Next()
    {
        SetLight(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex]);
    }

    /// <summary>
    /// Marks the current step's SaveInEnd flag as 1 for this account, skipping steps whose key is
    /// empty.
    /// </summary>
    public static void TutorialFinal()
    {
        if(!string.IsNullOrEmpty(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex].SaveInEnd))
        {
            PlayerPrefs.SetInt(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex].SaveInEnd + Client.Instance.SessionInfo.Account, 1);
        }
    }

    public static void SetLight(U_BattleTutorialItem data)
    {
        if (data == null)
            return;

        uGUITools.BringToFront(UGUISingleton<U_BattleTutorialManager>.Instance.RectTrans);
        UGUISingleton<U_BattleTutorialManager>.Instance.ObjectEnable = true;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_Msg.text = Localization2.GetLang(data.Msg);
        // For button-check steps the full-screen button is hidden and the panel stops blocking
        // raycasts, so the real highlighted control takes the click.
        uGUITools.SetActive(UGUISingleton<U_BattleTutorialManager>.Instance.m_FullNextStepBtn, !data.IsButtonCheck);
        UGUISingleton<U_BattleTutorialManager>.Instance.GroupContainer.blocksRaycasts = !data.IsButtonCheck;
        // Anchors and pivot are copied before position, because position places the pivot, so the
        // highlight gets the target's layout.
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.anchorMax = data.RectTrans.anchorMax;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.anchorMin = data.RectTrans.anchorMin;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.pivot = data.RectTrans.pivot;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.position = data.RectTrans.position;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.sizeDelta = data.RectTrans.sizeDelta;
        uGUITools.SetActive(UGUISingleton<U_BattleTutorialManager>.Instance.m_Arrow, data.HasArrow);
        if (data.HasArrow)
        {
            UGUISingleton<U_BattleTutorialManager>.Instance.m_Arrow.eulerAngles = new Vector3(0, 0, data.ArrowRotate);
            // Places the arrow from the target's position along its up axis by half its sizeDelta
            // height, e.g. a height of 80 shifts it 40 units.
            UGUISingleton<U_BattleTutorialManager>.Instance.m_Arrow.position = data.RectTrans.position + data.RectTrans.up * data.RectTrans.sizeDelta.y / 2;
            UGUISingleton<U_BattleTutorialManager>.Instance.m_ArrowTween.Play();
        }
    }

    public static void Close()
    {
        UGUISingleton<U_BattleTutorialManager>.Instance.ObjectEnable = false;
    }

    void NextStep()
    {
        mIndex++;

        if (!mIsButtonCheck)
        {
            if(mIndex >= mLootGameTutorialItems.Count)
            {
                Close();
            }
            else
            {
                SetLight(mLootGameTutorialItems[mIndex]);
            }

            // The flag is written when the step carrying it is shown: in the loot list, clicking
            // from step 0 reaches index 3, the quit-button step, which stores its key then.
            if (mIndex < mLootGameTutorialItems.Count && !string.IsNullOrEmpty(mLootGameTutorialItems[mIndex].SaveInEnd))
            {
                PlayerPrefs.SetInt(mLootGameTutorialItems[mIndex].SaveInEnd + Client.Instance.SessionInfo.Account, 1);
            }
        }
        else if(mIsButtonCheck && OnNextStep != null)
        {
            OnNextStep();
        }
    }
}

public class U_LootGameTutorialData
{
    public static List<U_BattleTutorialItem> GetLootGameTutorialData()
    {
        List<U_BattleTutorialItem> list = new List<U_BattleTutorialItem>();

        // Without a result screen the list comes back empty.
        if (UGUISingleton<U_ResultComplete>.Instance != null)
        {
            list.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePanel.CrystalZone.RectTrans,
                Msg = "tour018",
            });
            list.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePanel.PointZone.RectTrans,
                Msg = "tour019",
            });
            list.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePanel.LeftZone,
                Msg = "tour020",
            });
            // The last step waits on the real quit button, shows the arrow and carries the save
            // key.
            list.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.QuitBattleBtn.transform as RectTransform,
                Msg = "tour021",
                IsButtonCheck = true,
                SaveInEnd = U_BattleTutorialManager.SAVE_TUTORIAL_LOOTGAME_BATTLE,
                HasArrow = true
            });
        }
        return list;
    }
}

/// <summary>
/// One tutorial step: the target to highlight, a language key for the message, and how the step
/// advances and is saved; ArrowRotate is the arrow's z rotation in degrees.
/// </summary>
public class U_BattleTutorialItem
{
    public RectTransform RectTrans;
    public string Msg = string.Empty;
    public bool IsButtonCheck;
    public string SaveInEnd = string.Empty;
    public bool HasArrow;
    public float ArrowRotate;
}
