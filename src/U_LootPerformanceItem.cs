/*
 * Shows one loot-game mission row: Refresh sets the icon sprite, the text and the text colour from
 * the mission's completion, and plays the row's tween group for completed missions, whose end
 * notifies the result screen's performance panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

public class U_LootPerformanceItem : UGUIContainer
{
    private const string FINISHED_IMG = "LootGame-icon_MissionClear_1";
    private const string UNFINISHED_IMG = "LootGame-icon_MissionClear_0";

    public RectTransform BonusTargetTrans;

    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private Text m_Text;
    [SerializeField]
    private TweenComponentGroup m_TweenGroup;

    /// <summary>
    /// Channels are byte values divided by 255 into Color's 0 to 1 range, e.g. 168/255 is about
    /// 0.66.
    /// </summary>
    private Color FINISHED_COLOR = new Color(168/255f, 255/255f, 0/255f);
    private Color UNFINISHED_COLOR = new Color(112/255f, 112/255f, 112/255f);
    protected override void Awake()
    {
        base.Awake();
        m_TweenGroup.TweenCompleted += M_TweenGroup_TweenCompleted;
    }

    void OnDestroy()
    {
        m_TweenGroup.TweenCompleted -= M_TweenGroup_TweenCompleted;
    }

    void M_TweenGroup_TweenCompleted(TweenPlayableComponent sender)
    {
        if(UGUISingleton<U_ResultComplete>.Instance != null)
        {
            UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePerformanceTweenCompleted();
        }
    }

    public void Refresh(LootGameBattleMission mission)
    {        
        UGUISpriteTool.ChangerSprite(m_Icon, mission.Completed ? FINISHED_IMG : UNFINISHED_IMG);
        // With a positive Num the localized message is a format string taking it as {0}, e.g. Num
        // 3; otherwise the text is used as is.
        m_Text.text = mission.Num > 0 ? string.Format(Localization2.GetLang(mission.Msg), mission.Num) : Localization2.GetLang(mission.Msg);
        m_Text.color = mission.Completed ? FINISHED_COLOR : UNFINISHED_COLOR;
        if(mission.Completed)
        {
            m_TweenGroup.Play();
        }
    }
}
