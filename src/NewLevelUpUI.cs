/*
 * PrepareData parses the reward array into the static RewardData and OpenUI renders it later, so
 * the data must be prepared before the panel opens; an empty or missing array clears it and OpenUI
 * then does nothing.
 */
using System.Collections.Generic;
using Ixvirex;
using UnityEngine.UI;

/// <summary>
/// The level-up panel. The end-of-match result hands it the rewards of the level reached
/// (lv_up_reward_arr: [level, [[item key, count], ...]]); OpenUI shows them.
/// </summary>
public class NewLevelUpUI : UGUISingleton<NewLevelUpUI>
{
    public class LevelUpReward
    {
        public int Level;
        public List<KeyValuePair<string, int>> Rewards = new List<KeyValuePair<string, int>>();
    }

    public static LevelUpReward RewardData;

    public Text LevelText;
    public Text RewardText;

    public static void PrepareData(object value)
    {
        var list = value as List<object>;
        if (list == null || list.Count == 0)
        {
            RewardData = null;
            return;
        }
        // Example: [5, [["gold", 100]]] gives Level 5 and one reward, gold with count 100; a cell
        // that is not a list yields an empty key and count 0.
        RewardData = new LevelUpReward { Level = list.GetIntValue(0) };
        var rewards = list.GetListValue(1);
        for (int i = 0; rewards != null && i < rewards.Count; i++)
        {
            var cell = rewards.GetListValue(i);
            RewardData.Rewards.Add(new KeyValuePair<string, int>(cell.GetStringValue(0), cell.GetIntValue(1)));
        }
    }

    public static void OpenUI()
    {
        if (Instance == null || RewardData == null)
        {
            return;
        }
        Instance.LevelText.text = RewardData.Level.ToString();
        // Each key is looked up in the string table, so the example shows the text for gold, or
        // gold itself if absent, followed by " x100".
        var lines = RewardData.Rewards.ConvertAll(r => Localization2.Localize(r.Key) + " x" + r.Value);
        Instance.RewardText.text = string.Join("\n", lines);
        Instance.Show();
    }
}
