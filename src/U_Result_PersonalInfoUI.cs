/*
 * Fills a post-match panel for one player from a PlayerInfo2: name, badge and level, tank stats
 * and icon, crew slots, sub-weapon slots and a colored list of crew buffs. The class implements
 * the table interfaces by returning the static GameDataDownloader tables, so it can pass itself as
 * every data source of the TankCalculator built in Awake. Refresh must call GetTank on that
 * calculator before UpdateDriverFigure, because the buff list is read from the calculator's
 * DriverCombo and Buffs afterwards. Crew slot views are pooled in mDriverList and reused across
 * calls.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using KopiLua;
using System.Collections.Generic;
using System;
using LitJson;
using System.Text;
public class U_Result_PersonalInfoUI : UGUISingleton<U_Result_PersonalInfoUI>,IDriverComboCsv,IDriverCsv,IDriverEffectCsv,IGrowDriverCsv,IBuffCsv,IDecalCsv,IGrowCsv,ITankCsv
{
    [SerializeField]
    private Text m_NickNameText;
    [SerializeField]
    private Text m_BadgeText;
    [SerializeField]
    private Image m_BadgeIcon;
    [SerializeField]
    private Text m_RankText;

    [SerializeField]
    private RawImage m_TankIcon;
    [SerializeField]
    private Text m_TankName;
    [SerializeField] private Text m_TankArmor;
    [SerializeField] private Text m_TankPower;
    [SerializeField] private Text m_Reload;
    [SerializeField] private Text m_TankSpeed;
    [SerializeField]
    private List<U_Reslut_Personal_SPInfo> m_WeaponList = new List<U_Reslut_Personal_SPInfo>();

    [SerializeField] private U_DriverSimpleInfo m_DriverSimple;

    [SerializeField]
    private RectTransform m_DriverList;
    private List<U_DriverSimpleInfo> mDriverList;

    [SerializeField]
    private Text m_DriverBuffInfo;

    [SerializeField]
    private Button m_CloseBtn;

    protected override void Awake()
    {
        base.Awake();
        mDriverList = new List<U_DriverSimpleInfo>();
        m_CloseBtn.onClick.AddListener(OnCloseClick);

        // Every argument is this object, one for each table interface the calculator takes, so it
        // reads the GameDataDownloader tables through the properties below.
        mCalculator = new TankCalculator(this, this, this, this, this, this, this, this);
    }

    private TankCalculator mCalculator;

    public Dictionary<string, TankDataElement> TankData { get { return GameDataDownloader.TankData; } }
    public Dictionary<string, GrowElement> GrowData { get { return GameDataDownloader.GrowData; } }
    public Dictionary<string, DecalElement> DecalData { get { return GameDataDownloader.DecalData; } }
    public Dictionary<string, DriverElement> DriverData { get { return GameDataDownloader.DriverData; } }
    public Dictionary<string, GrowElement> GrowDriverData { get { return GameDataDownloader.GrowDriverData; } }
    public Dictionary<string, DriverComboElement> DriverComboData { get { return GameDataDownloader.DriverComboData; } }
    public Dictionary<string, DriverEffectElement> DriverEffectData { get { return GameDataDownloader.DriverEffectData; } }
    public Dictionary<string, BuffElement> BuffData { get { return GameDataDownloader.BuffData; } }

    /// <summary>
    /// Shows the panel and fills it from info; info and its TankInfo must be non-null because they
    /// are read before any check.
    /// </summary>
    public void Refresh(PlayerInfo2 info)
    {
        Show();

        m_NickNameText.text = info.LegionShortName + info.Nickname;
        UGUISpriteTool.ChangerSprite(m_BadgeIcon, Ixvirex.CommonTools.GetBadgeIcon(info.Level, string.Empty) + ".png");
        m_BadgeIcon.SetNativeSize();
        m_BadgeText.text = Ixvirex.CommonTools.GetBadgeLang(info.Level);
        m_RankText.text = info.Level.ToString();

        m_TankArmor.text = info.TankInfo.Armor.ToString();
        m_TankPower.text = info.TankInfo.Power.ToString();
        m_TankSpeed.text = info.TankInfo.Speed + " km/h";
        m_Reload.text = info.TankInfo.Reload + " s";

        uGUITools.UGuiLoadingIcon(m_TankIcon, info.TankInfo.Id, Vector2.one * 230, null);

        // Recomputes the tank with the player's skin, paint and drivers, with zeros and the empty
        // string for the remaining arguments.
        mCalculator.GetTank(info.TankInfo.Id, 0, 0, 0, 0, info.TankInfo.SkinId, string.Empty, info.TankInfo.PaintId, info.Drivers, 0);

        UpdateDriverFigure();

        RefreshDriverList(info);

        RefreshGun2DesignateUI(info.SubWeapons);
    }

    private void OnCloseClick()
    {
        SoundMgr.ClickSound();
        Hide();
    }

    /// <summary>
    /// One slot is filled for each crew seat of the tank, with the seat count taken from TankData
    /// by TankInfo.Id.
    /// </summary>
    private void RefreshDriverList(PlayerInfo2 info)
    {
        if (info == null)
        { DebugHelper.LogError("沒有取得 PlayerInfo2"); return; }
        // Hides and frees every pooled slot first, so slots left over from a tank with more seats
        // stay hidden.
        for (int i = 0; i < mDriverList.Count; i++)
        {
            uGUITools.SetActive(mDriverList[i].Container, false);
            mDriverList[i].IsOpen = false;
        }
        for (int i = 0; i < GameDataDownloader.TankData[info.TankInfo.Id].DriverNum; i++)
        {
            // Reuses the first slot whose IsOpen is false and instantiates one from the
            // m_DriverSimple prefab only when none is found.
            var driverInfo = mDriverList.Find(d => d.IsOpen == false);

            if (driverInfo == null)
            {
                driverInfo = uGUITools.AddPrefab(m_DriverList, m_DriverSimple.gameObject).GetComponent<U_DriverSimpleInfo>();
                mDriverList.Add(driverInfo);
            }

            // Seats beyond the player's driver list get null. For example, 4 seats and 2 drivers
            // call Refresh(null) for seats 3 and 4, and those slots keep their previous GameObject
            // name.
            var driverData = (info.Drivers.Count > i) ? info.Drivers[i] : null;
            if (driverData != null)
            {
                driverInfo.name = driverData.Id;
            }
            driverInfo.transform.localScale = Vector3.one;
            driverInfo.Refresh(driverData);
        }
    }

    /// <summary>
    /// Fills the fixed m_WeaponList slots in order. Slot i shows sub-weapon i only if the array
    /// reaches index i and that Id is not "0"; otherwise the slot is blanked. With 3 slots and 2
    /// weapons, slot 3 is cleared.
    /// </summary>
    private void RefreshGun2DesignateUI(SubWeaponInfo2[] subWeapons)
    {
        for (int i = 0; i < m_WeaponList.Count; i++)
        {
            U_Reslut_Personal_SPInfo info = m_WeaponList[i];
            if (subWeapons.Length > i && subWeapons[i].Id != "0")
            {
                info.SPIcon.enabled = true;
                // The small icon is loaded by the weapon Id with "_s" appended, at 72 by 72.
                uGUITools.UGuiLoadingIcon(info.SPIcon, subWeapons[i].Id+"_s",Vector2.one*72, null);
                info.SPAtk.text = subWeapons[i].Power.ToString();
                info.SPName.text = Localization2.GetLang(subWeapons[i].Id);
            }
            else
            {
                info.SPIcon.enabled = false;
                info.SPAtk.text = string.Empty;
                info.SPName.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Writes one rich-text line for each crew combo with a non-empty ComboBuff, always in green.
    /// It then writes one line for each entry in mCalculator.Buffs, green when the value is above
    /// zero and red for zero or below.
    /// </summary>
    private void UpdateDriverFigure()
    {
        StringBuilder builder = new StringBuilder();

        string ColorString_On = "<color=#00ff00>{0}</color>";
        string ColorString_Off = "<color=#ff0000>{0}</color>";

        foreach (var data in mCalculator.DriverCombo)
        {
            if (!string.IsNullOrEmpty(data.ComboBuff))
            {
                builder.AppendLine(string.Format( ColorString_On, Localization2.GetLang(data.ComboBuff)));
            }
        }

        foreach (var buff in mCalculator.Buffs)
        {
            string ColorString = (buff.Value > 0) ? ColorString_On : ColorString_Off;
            builder.AppendLine(string.Format(ColorString, Localization2.GetLang(buff.Key)));
        }


        m_DriverBuffInfo.text = builder.ToString();
    }
}
