using System;
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;

public class UIWaitingOpenManager : MonoSingleton<UIWaitingOpenManager>
{
    /// <summary>
    /// 每一種UI必須事先綁定決定好排行
    /// </summary>
    /// <value>The WaitingOpenList</value>
    private List<KeyValuePair<Type, Action>> mWaitingOpenList = new List<KeyValuePair<Type, Action>>();
    private bool mIsUIOpenning;
    private Type mOpenningUIType;
    private bool mStartCheck;
    public bool isUIOpenning { get { return mIsUIOpenning; } }
    protected override void Awake()
    {
        base.Awake();
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(CheckBoxUI), null));
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(TeachManager), null));
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(AnnounceUI), null));
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(QuestionnaireUI), null));
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(CouponUGUI), null));
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(ContentUnlockUI), null));
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        mWaitingOpenList.Clear();
    }

    /// <summary>
    /// 加入等待清單
    /// </summary>
    /// <param name="pair">優先排序 ui type, action </param>
    public static void AddWaitingUI(KeyValuePair<Type, Action> pair)
    {
        // An empty list means Awake has not run or OnDestroy has cleared it, so the request is
        // dropped.
        if (MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count <= 0)
        {
            DebugHelper.LogError("WaitingOpenList is null or empty!!!");
            return;
        }

        for (int i = 0; i < MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count; i++)
        {
            // An unregistered type is silently ignored; a new action for the same type replaces
            // any pending one.
            if (MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i].Key == pair.Key)
            {
                MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i] = pair;
                MonoSingleton<UIWaitingOpenManager>.Instance.CheckUIOpen();
                break;
            }
        }
    }

    /// <summary>
    /// 依照 WaitingOpenList 排列優先順序 依序開啟 UI
    /// </summary>
    private void CheckUIOpen()
    {
        // Nothing opens before the start signal, and only one popup is open at a time; the next
        // one is picked only after OnCloseUI.
        if (mIsUIOpenning || !mStartCheck)
        {
            return;
        }
        foreach (var pair in mWaitingOpenList)
        {
            if (pair.Value != null)
            {
                mIsUIOpenning = true;
                mOpenningUIType = pair.Key;
                pair.Value.Invoke();
                break;
            }
        }
    }


    /// <summary>
    /// 必須要 ui 本體出發
    /// </summary>
    public static void OnCloseUI()
    {
        for (int i = 0; i < MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count; i++)
        {
            if (MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i].Key == MonoSingleton<UIWaitingOpenManager>.Instance.mOpenningUIType)
            {
                MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i] = new KeyValuePair<Type, Action>(MonoSingleton<UIWaitingOpenManager>.Instance.mOpenningUIType, null);
                MonoSingleton<UIWaitingOpenManager>.Instance.mIsUIOpenning = false;
                MonoSingleton<UIWaitingOpenManager>.Instance.mOpenningUIType = null;
                MonoSingleton<UIWaitingOpenManager>.Instance.CheckUIOpen();
                break;
            }
        }
    }

    /// <summary>
    /// Drops all pending actions but keeps the priority slots; the popup already open stays marked
    /// as open.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count; i++)
        {
            MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i] = new KeyValuePair<Type, Action>(MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i].Key, null);
        }
    }

    public void SetStartCheck()
    {
        mStartCheck = true;
        CheckUIOpen();
    }

    /// <summary>The processes that can hold the waiting slot, named as their UI types.</summary>
    public enum ProcessType { TeachManager }

    /// <summary>Gives the start signal and opens the next waiting UI, if none is open.</summary>
    public void StartCheck()
    {
        SetStartCheck();
    }

    /// <summary>Whether the UI open now is the given process.</summary>
    public bool IsProcessExecuting(ProcessType type)
    {
        return mIsUIOpenning && mOpenningUIType.Name == type.ToString();
    }
}
