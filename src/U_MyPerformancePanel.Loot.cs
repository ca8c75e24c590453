using System.Collections;

/// <summary>
/// The loot game's part of the performance panel: the match's mission rows and their crystal bonuses.
/// </summary>
public partial class U_MyPerformancePanel
{
    /// <summary>
    /// Adds one row per mission, in the server's order. A completed row plays its tween and reports
    /// back (LootGamePerformanceTweenCompleted); its crystal bonus then flies from the row to the
    /// crystal zone, and once it lands the bonus counter counts up by it before the next row comes.
    /// The bonus total shows last.
    /// </summary>
    private IEnumerator ShowAddCrystalBonus(UserGameStat.LootGameModeStat loot)
    {
        int total = 0;
        mCrystalBonusShow = false;
        uGUITools.SetActive(LootGamePanel.CrystalBonusNum, false);
        foreach (var mission in loot.LootGameMissionList)
        {
            var item = uGUITools.AddPrefab(LootGamePanel.LootGameFormanceContent, LootGamePanel.LootGamePreformanceItem).GetComponent<U_LootPerformanceItem>();
            item.ObjectEnable = true;
            mShowLootGamePerformance = false;
            item.Refresh(mission);
            if (!mission.Completed)
            {
                continue;
            }
            while (!mShowLootGamePerformance)
            {
                yield return null;
            }

            if (UGUISingleton<U_LootGameCrystalBonus>.Instance == null)
            {
                uGUITools.AddPrefab(RectTrans, LootGamePanel.CrystalBonusPrefab);
            }
            mShowAddNumEffectFinal = false;
            UGUISingleton<U_LootGameCrystalBonus>.Instance.OnTweenCompleted = () => mShowAddNumEffectFinal = true;
            UGUISingleton<U_LootGameCrystalBonus>.Instance.MoveToTarget(item.BonusTargetTrans, LootGamePanel.CrystalZone.RectTrans, mission.Score);
            while (!mShowAddNumEffectFinal)
            {
                yield return null;
            }

            if (!mCrystalBonusShow)
            {
                mCrystalBonusShow = true;
                uGUITools.SetActive(LootGamePanel.CrystalBonusNum, true);
            }
            yield return ShowAddEffect(LootGamePanel.CrystalBonusNum, total, total + mission.Score, true, true);
            total += mission.Score;
        }

        // The server's total, counted on from the missions' sum.
        if (loot.BonusCrystal > 0)
        {
            uGUITools.SetActive(LootGamePanel.CrystalBonusNum, true);
            Get(LootGamePanel.CrystalBonusNum, total, loot.BonusCrystal)();
        }
    }
}
