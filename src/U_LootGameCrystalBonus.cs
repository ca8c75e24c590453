/*
 * Animates a floating +N crystal bonus from one RectTransform to another: MoveToTarget places the
 * singleton at the source, points its move tween from the source to the target world position,
 * writes the count and plays the tween group, whose completion is forwarded to OnTweenCompleted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

public class U_LootGameCrystalBonus : UGUISingleton<U_LootGameCrystalBonus>
{
    private const string PREFAB_PATH = "Prefab/UGUIPrefab/UI/U_LootGameCrystalBonusItem";
    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private Text m_Num;
    [SerializeField]
    private TweenVector3Property m_TweenMove;
    [SerializeField]
    private TweenFloatProperty m_TweenFloat;
    [SerializeField]
    private TweenComponentGroup m_TweenGroup;

    public Action OnTweenCompleted;

    protected override void Awake()
    {
        base.Awake();
        m_TweenGroup.TweenCompleted += delegate(TweenPlayableComponent tween)
        {
            if(OnTweenCompleted != null)
            {
                OnTweenCompleted();
            }
        };
    }

    public void MoveToTarget(RectTransform from, RectTransform to, int num)
    {
        if(UGUISingleton<U_LootGameCrystalBonus>.Instance == null)
        {
            // When no instance exists, the prefab is added under the result screen's performance
            // panel.
            uGUITools.AddPrefab(UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.RectTrans, Resources.Load(PREFAB_PATH) as GameObject);
        }

        UGUISingleton<U_LootGameCrystalBonus>.Instance.RectTrans.position = from.position;
        UGUISingleton<U_LootGameCrystalBonus>.Instance.m_TweenMove.StartValue = from.position;
        UGUISingleton<U_LootGameCrystalBonus>.Instance.m_TweenMove.EndValue = to.position;
        // Prefixes the count, so 5 shows as +5.
        UGUISingleton<U_LootGameCrystalBonus>.Instance.m_Num.text = "+" + num;
        UGUISingleton<U_LootGameCrystalBonus>.Instance.m_TweenGroup.Play();
    }
}
