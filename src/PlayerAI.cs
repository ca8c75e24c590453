/*
 * Switches the player's own tank between manual input and AI control. It attaches a TankAI
 * component to the tank and enables either the AI or the tank input component, never both. The
 * static Auto entry point attaches this component to the player tank when no instance exists, then
 * calls SetAuto, which stores the flag and configures the AI. EnabelAIUI applies the same
 * configuration again from the stored flag, and EnabelAIWait runs it one second later through a
 * coroutine.
 */
using Ixvirex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAI : MonoSingleton<PlayerAI>
{
    bool mIsAuto;
    Tank mRefTank;
    TankAI mRefAI;

    public static bool IsAuto
    {
        get
        {
            // Returns false when no instance exists, so callers can query it before Auto has ever
            // run.
            return Instance != null && Instance.mIsAuto;
        }
    }

    /// <summary>
    /// 設定是否自動
    /// </summary>
    public void SetAuto(bool enable)
    {
        // With no player tank there is nothing to control, so the stored flag is left unchanged.
        if (MainGame.RefTank == null)
            return;
        mIsAuto = enable;
        // The tank reference is cached on the first call only, so later calls keep configuring
        // that first tank.
        if (mRefTank == null)
        {
            mRefTank = MainGame.RefTank;
        }
        if (mRefAI == null)
        {
            mRefAI = mRefTank.GetComponent<TankAI>();

        }
        if (mRefAI == null)
        {
            mRefAI = mRefTank.gameObject.AddComponent<TankAI>();
        }
        // mIsAuto is already set above, so IsAuto here reflects the new value and input is turned
        // off exactly when the AI is turned on.
        if (U_TankInput.Instance != null)
            U_TankInput.Instance.enabled = !IsAuto;
        mRefAI.enabled = enable;
        mRefAI.SetNavAgent(false);
        mRefAI.UseNewControl(true);
        mRefAI.LockAtkPlayerDistance = 999;
        mRefAI.AutoAttack = true;
        mRefAI.SetTankAILevel("80011");
    }

    /// <summary>
    /// 設定是否自動
    /// </summary>
    public static void Auto(bool enable)
    {
        // Adding the component is what creates Instance, so with no tank yet there is nothing to
        // set, as in SetAuto.
        if (MainGame.RefTank == null)
            return;
        if (Instance == null)
        {
            MainGame.RefTank.gameObject.AddComponent<PlayerAI>();
        }
        Instance.SetAuto(enable);
    }


    /// <summary>
    /// 自動戰鬥開關,ui介面控制 ->> 新開 PlayerAi 控端
    /// </summary>
    public void EnabelAIWait()
    {
        StartCoroutine(CreateForNewAI());
    }

    IEnumerator CreateForNewAI()
    {
        yield return new WaitForSeconds(1);//延遲一下
        EnabelAIUI(IsAuto);//使用原戰鬥中UI控制
    }

    /// <summary>
    /// 以玩家死亡方式,復活自己
    /// </summary>
    public void AiRevial()
    {
        // mRefAI is assigned only by SetAuto or EnabelAIUI, so one of them must have run with a
        // tank present before this is called.
        mRefAI.Revival();
    }


    /// <summary>
    /// 自動戰鬥ui&戰鬥操作開關
    /// </summary>
    public void EnabelAIUI(bool isOn)
    {
        if (MainGame.RefTank != null)
        {
            GameObject go = MainGame.RefTank.gameObject;
            // The AI is looked up on the current player tank each time instead of reusing the
            // cached reference, so it follows a tank that replaced the one SetAuto cached.
            mRefAI = go.GetComponent<TankAI>();
            if (mRefAI == null)
            {
                mRefAI = go.AddComponent<TankAI>();
            }
            if (U_TankInput.Instance != null)
                U_TankInput.Instance.enabled = !IsAuto;
            mRefAI.UseNewControl(true);
            mRefAI.Behaviour = AIBehaviour.Idle;
            // Unlike SetAuto, the enabled state comes from the stored flag rather than a
            // parameter, and the behaviour is reset to Idle first.
            mRefAI.enabled = IsAuto;
            mRefAI.LockAtkPlayerDistance = 999;
            mRefAI.AutoAttack = true;
            mRefAI.SetTankAILevel("80011");
        }
    }
}
