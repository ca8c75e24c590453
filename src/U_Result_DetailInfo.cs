/*
 * One row of the detailed result table, showing a player's match statistics in thirteen text cells
 * and highlighting the row that belongs to the reference tank's account. The panel that creates a
 * row calls SetZoneSize once, so each cell is as wide as its column header, and then calls
 * Refresh. Refresh runs again whenever the table is re-sorted, and each time it may fill the same
 * row with a different player's data.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_Result_DetailInfo : UGUIContainer
{
    /// <summary>
    /// Layout cells, one per statistic column; SetZoneSize sets their minWidth so the cells line up
    /// under the header buttons.
    /// </summary>
    [SerializeField]
    private LayoutElement m_FristBloodZone;
    [SerializeField]
    private LayoutElement m_KillZone;
    [SerializeField]
    private LayoutElement m_RevengeZone;
    [SerializeField]
    private LayoutElement m_AssistsZone;
    [SerializeField]
    private LayoutElement m_RobZone;
    [SerializeField]
    private LayoutElement m_SPKillZone;
    [SerializeField]
    private LayoutElement m_GaveDamageZone;
    [SerializeField]
    private LayoutElement m_ReceivedDamageZone;
    [SerializeField]
    private LayoutElement m_RevivalZone;
    [SerializeField]
    private LayoutElement m_HitRateZone;
    [SerializeField]
    private LayoutElement m_HitComboZone;
    [SerializeField]
    private LayoutElement m_PerisZone;
    [SerializeField]
    private LayoutElement m_PrecisionZone;

    /// <summary>
    /// Text labels that match the zones above one for one; Refresh writes all of them.
    /// </summary>
    [SerializeField]
    private Text m_FristBlood;
    [SerializeField]
    private Text m_KillNum;
    [SerializeField]
    private Text m_Revenge;
    [SerializeField]
    private Text m_AssistsNum;
    [SerializeField]
    private Text m_RobNum;
    [SerializeField]
    private Text m_SPKillNum;
    [SerializeField]
    private Text m_GaveDamage;
    [SerializeField]
    private Text m_ReceivedDamage;
    [SerializeField]
    private Text m_RevivalNum;
    [SerializeField]
    private Text m_HitRate;
    [SerializeField]
    private Text m_HitCombo;
    [SerializeField]
    private Text m_Peris;
    [SerializeField]
    private Text m_Precision;

    [SerializeField]
    private Image m_HighLight;

    /// <summary>
    /// Only minWidth is set, so a cell is never narrower than its header. The parameters follow the
    /// same column order as the fields, so swapping two arguments would swap those two columns'
    /// widths.
    /// </summary>
    public void SetZoneSize(float fristblood_W, float kill_W, float revenge_W, float assists_W, float rob_W, float spkill_W,
        float gaveDamage_W, float receivedDamage_W, float revival_W, float hitRate_W, float hitCombo_W, float peris_W, float precision_W)
    {
        m_FristBloodZone.minWidth = fristblood_W;
        m_KillZone.minWidth = kill_W;
        m_RevengeZone.minWidth = revenge_W;
        m_AssistsZone.minWidth = assists_W;
        m_RobZone.minWidth = rob_W;
        m_SPKillZone.minWidth = spkill_W;
        m_GaveDamageZone.minWidth = gaveDamage_W;
        m_ReceivedDamageZone.minWidth = receivedDamage_W;
        m_RevivalZone.minWidth = revival_W;
        m_HitRateZone.minWidth = hitRate_W;
        m_HitComboZone.minWidth = hitCombo_W;
        m_PerisZone.minWidth = peris_W;
        m_PrecisionZone.minWidth = precision_W;
    }

    /// <summary>
    /// Every label is overwritten, so a reused row keeps no text from the player it showed before.
    /// </summary>
    public void Refresh(U_BattleInfoInGame.PlayerData data)
    {
        m_FristBlood.text = data.FirstKill.ToString();
        m_KillNum.text = data.Kills.ToString();
        m_Revenge.text = data.RevengeCount.ToString();
        m_AssistsNum.text = data.AssistKillCount.ToString();
        m_RobNum.text = data.RobCount.ToString();
        m_SPKillNum.text = data.SubWeaponKillCount.ToString();
        m_GaveDamage.text = data.GaveDamage.ToString();
        m_ReceivedDamage.text = data.ReceivedDamage.ToString();
        m_RevivalNum.text = data.Deaths.ToString();

        // HitRate is a fraction. For example, 0.4567 becomes 45.67, which "F1" formats as "45.7"
        // before the percent sign is added.
        var hitRate = data.HitRate * 100;
        m_HitRate.text = hitRate.ToString("F1") + "%";

        m_HitCombo.text = data.MaxHitCombo.ToString();
        m_Peris.text = data.PeriscopeUseCount.ToString();
        m_Precision.text = data.WeaknessHitCount.ToString();

        // When MainGame.RefTank is null the highlight is left as it was. Otherwise it is on only
        // for the row whose Account equals that tank's Account.
        if (MainGame.RefTank != null)
        {
            m_HighLight.enabled = MainGame.RefTank.Account == data.Account;
        }
    }
}
