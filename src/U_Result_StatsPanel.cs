/*
 * Fills the post-match stats panel for the local player from Client.Instance.MyGameStat. RefreshUI
 * sets the static texts directly and starts one coroutine per counter. ShowAddEffect counts a
 * label up to its value while a looping sound plays, and ShowAddRatio fills the level bar segment
 * by segment. Bonus and reward lines are shown only when their value is above zero. When the bar
 * animation ends, it may open the level-up UI and then shows the result screen's tab button.
 */
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

public class U_Result_StatsPanel : UGUIContainer
{
 #region
    [SerializeField]
    Text m_RankText;
    [SerializeField]
    Image m_RankBar;
    [SerializeField]
    Text m_Exp_Text;
    [SerializeField]
    Text m_Bonus_Exp_Text;
    [SerializeField]
    Text m_Legion_Bonus_Exp_Text;
    [SerializeField]
    Text m_EXPMode_Bonus_Exp_Text;


    [SerializeField]
    Text m_Coin_Text;
    [SerializeField]
    Text m_Bonus_Coin_Text;
    [SerializeField]
    Text m_EXPMode_Bonus_CoinText;

    [SerializeField]
    U_RewardBonusItem m_RobGlodText;
    [SerializeField]
    U_RewardBonusItem m_FuelText;
    [SerializeField]
    U_RewardBonusItem m_MeritText;

    [SerializeField]
    Text m_LastRobNum;
    [SerializeField]
    Text m_TankNameText;
    [SerializeField]
    Image m_DurabilityBar;
    [SerializeField]
    Image m_DurabilityDamageBar;
    [SerializeField]
    Text m_DurabilityText;
    [SerializeField]
    RawImage m_TankIcon;

    [SerializeField]
    Text m_WorldScoreText;
    [SerializeField]
    Text m_7DayScoreText;
    [SerializeField]
    Text m_SoloTopScoreText;

    [SerializeField]
    Text m_WorldScorePlus;
    [SerializeField]
    Text m_7DayScorePlus;

    [SerializeField]
    RectTransform m_BestScroePanel;



    #endregion

    /// <summary>
    /// These properties are read on each access, so values reflect whatever the client holds at
    /// that moment.
    /// </summary>
    UserGameStat mUserGameStat { get { return Client.Instance.MyGameStat; } }
    TeamGameStat mGameStat { get { return Client.Instance.TeamGameStat; } }


    public void RefreshUI()
    {
        StartCoroutine(ShowAddEffect(m_Coin_Text, 0, mUserGameStat.GMoney, true));
        StartCoroutine(ShowAddEffect(m_Exp_Text, 0, mUserGameStat.ExpGain, true));
        StartCoroutine(ShowAddRatio(m_RankBar, mUserGameStat.OldLevel, mUserGameStat.Exp));

        uGUITools.SetActive(m_Bonus_Coin_Text, mUserGameStat.GBonusMoney > 0);
        // isActiveAndEnabled also requires the parents to be active, so no coroutine starts for a
        // bonus text inside an inactive hierarchy.
        if (m_Bonus_Coin_Text.isActiveAndEnabled)
        {
            StartCoroutine(ShowAddEffect(m_Bonus_Coin_Text, 0, mUserGameStat.GBonusMoney, true, true));
        }
        uGUITools.SetActive(m_Bonus_Exp_Text, mUserGameStat.ExpBonus > 0);
        if (m_Bonus_Exp_Text.isActiveAndEnabled)
        {
            StartCoroutine(ShowAddEffect(m_Bonus_Exp_Text, 0, mUserGameStat.ExpBonus, true, true));
        }

        uGUITools.SetActive(m_Legion_Bonus_Exp_Text, mUserGameStat.LegionExpBonus > 0);
        if (m_Legion_Bonus_Exp_Text.isActiveAndEnabled)
        {
            StartCoroutine(ShowAddEffect(m_Legion_Bonus_Exp_Text, 0, mUserGameStat.LegionExpBonus, true, false, true));
        }

        //200310 EXP模式獎勵加成
        uGUITools.SetActive(m_EXPMode_Bonus_Exp_Text, mUserGameStat.ExpModeBonus > 0);
        // These two lines test the value itself rather than isActiveAndEnabled. They pass showadd
        // false and expMode true, which gives a localized prefix and no plus sign.
        if (mUserGameStat.ExpModeBonus > 0)
        {
            StartCoroutine(ShowAddEffect(m_EXPMode_Bonus_Exp_Text, 0, mUserGameStat.ExpModeBonus, false, false, false, true));
        }
        uGUITools.SetActive(m_EXPMode_Bonus_CoinText, mUserGameStat.GExpModeBonusMoney > 0);
        if (mUserGameStat.GExpModeBonusMoney > 0)
        {
            StartCoroutine(ShowAddEffect(m_EXPMode_Bonus_CoinText, 0, mUserGameStat.GExpModeBonusMoney, false, false, false, true));
        }

        ShowRobEffect(m_MeritText, mUserGameStat.RobScore);
        ShowRobEffect(m_FuelText, mUserGameStat.GFuel);
        ShowRobEffect(m_RobGlodText, mUserGameStat.GGold);

        //是否創造新紀錄
        var newScore = mUserGameStat.IsRankRecord ? mUserGameStat.Score : 0;

        var global7 = mUserGameStat.Global_Score;
        var self7 = mUserGameStat.Self_7_Score;

        // Negative totals are shown as 0.
        m_WorldScoreText.text = (global7 < 0 ? 0 : global7).ToString();
        m_7DayScoreText.text = (self7 < 0 ? 0 : self7).ToString();

        m_SoloTopScoreText.text = mUserGameStat.HighScore.ToString();

        m_WorldScorePlus.text = "+" + newScore;
        m_7DayScorePlus.text = "+" + newScore;

        uGUITools.SetActive(m_BestScroePanel, mUserGameStat.IsNewHighScroe);
        // TankId is used both as the localization key and as the icon name. Without a reference
        // tank, both use an empty string.
        string tankName = MainGame.RefTank != null ? MainGame.RefTank.TankId : string.Empty;
        m_TankNameText.text = Localization2.GetLang(tankName);
        uGUITools.UGuiLoadingIcon(m_TankIcon, tankName, Vector2.one * 200f, null);
        m_DurabilityText.text = string.Format("{0}%", mUserGameStat.NowDurability);
        // The bar is 200 units wide at 100 durability; for example, 75 gives 200 * 0.75 = 150.
        m_DurabilityBar.rectTransform.sizeDelta = new Vector2(200f * (mUserGameStat.NowDurability * 0.01f), m_DurabilityBar.rectTransform.sizeDelta.y);

        m_LastRobNum.text = string.Format(Localization2.Localize("inf019"), mUserGameStat.HaveRob);//inf019{0}
    }
    public void ShowRobEffect(U_RewardBonusItem item, int num)
    {
        if (num > 0)
        {
            item.Show();
            StartCoroutine(ShowAddEffect(item.Text, 0, num, true));
        }
        else
        {
            item.ObjectEnable = false;
        }
    }
    public IEnumerator ShowAddEffect(Text label, int startNum, int finalNum, bool showadd = false, bool showBonus = false,bool legionBouns = false,bool expMode =false)
    {
        // The sign is set aside and the count runs on the absolute value.
        bool minus = finalNum < 0;
        finalNum = Mathf.Abs(finalNum);
        var mAddSound = PlayLoopAudio("exp_gain_new");
        if (finalNum >= 0)
        {
            float n = startNum != 0 ? startNum : 0;
            // The step size makes the count take about 12 ticks of at least 0.01 s each. Example
            // with finalNum 100: add = ceil(8.33) = 9, so the label shows 0, 9, ..., 99 (12
            // values) and then exactly 100. A final value of 0 skips the loop and shows only the
            // closing text.
            float add = Mathf.Ceil(finalNum / 12f);
            while (n < finalNum)
            {
                label.text = string.Empty;
                label.text += expMode ? Localization2.GetLang("mod014") : string.Empty;
                label.text += legionBouns ? Localization2.GetLang("inf141") : string.Empty; //"軍團成員加成"
                label.text += showBonus ? "BONUS " : string.Empty;
                // Assigning the minus sign replaces any prefix built above, so a negative value
                // shows only the minus sign and the number.
                if (minus)
                {
                    label.text = "-";
                }
                else
                {
                    label.text += showadd ? "+" : string.Empty;
                }

                label.text += n.ToString("N0");

                yield return new WaitForSeconds(0.01f);
                n += add;
            }

            label.text = string.Empty;
            label.text += expMode ? Localization2.GetLang("mod014") : string.Empty;
            label.text += legionBouns ? Localization2.GetLang("inf141") : string.Empty; 
            label.text += showBonus ? "BONUS " : string.Empty;
            if (minus)
            {
                label.text = "-";
            }
            else
            {
                label.text += showadd ? "+" : string.Empty;
            }
            label.text += finalNum.ToString("N0");
        }

        // The sound is null when SFX are off, because PlayLoopAudio then plays nothing.
        if (mAddSound != null)
        {
            mAddSound.StopAudio();
        }
    }

    /// <summary>
    /// Each row of expPair is one level segment: [i,0] is the exp reached and [i,1] is the exp
    /// needed for that level. Row 0 continues the current level. Every later row raises the shown
    /// level by one, empties the bar and marks a level-up.
    /// </summary>
    IEnumerator ShowAddRatio(Image slider, int level, int[,] expPair)
    {
        int pairCount = expPair.GetLength(0);
        bool mShowLevelUp = false;

        for (int i = 0; i < pairCount; i++)
        {
            int target = expPair[i, 0];
            int total = expPair[i, 1];
            if (i != 0)
            {
                level++;
                mShowLevelUp = true;
                slider.fillAmount = 0;
            }
            m_RankText.text = level.ToString();
            float ratio = 0;

            float targetRatio = Mathf.Clamp01((float)target / total);
            // About 30 ticks of 0.03 s are split across all segments; with 2 rows, each segment
            // fills in 15 steps of targetRatio / 15.
            float addRatio = targetRatio / (30f / pairCount);

            while (ratio < targetRatio)
            {
                // At level 30 the stepwise fill is skipped and the bar jumps straight to the
                // target.
                if (level == 30)
                    break;
                slider.fillAmount = ratio;
                ratio += addRatio;
                yield return new WaitForSeconds(0.03f);
            }
            slider.fillAmount = targetRatio;
        }

        // The level-up UI opens only after every segment has finished animating.
        if (mShowLevelUp)
        {
            NewLevelUpUI.OpenUI();
        }

        if (U_NewResultComplete.isOpen)
        {
            UGUISingleton<U_NewResultComplete>.Instance.ShowTabButton();
        }
    }

    SoundUnit PlayLoopAudio(string clipPath)
    {
        if (!Option.SfxEnable)
        {
            return null;
        }
        return SoundMgr.PlayLoopSfx2D(clipPath, SoundUnit.Setting.SoundType.Sfx, false, 2);
    }


}
