/*
 * Turns one player's end-of-match payload into read-only statistics. The payload is a dictionary
 * of loosely typed values keyed by server field names. It yields combat counts, score, currency,
 * experience and level progress, tank durability and personal ranking figures. When mode_type_data
 * is present, it also yields a nested LootGameModeStat. All parsing happens in the constructor:
 * each field stays at its default unless its key is present, and a null dictionary runs Clear
 * instead. Two keys also cause side effects during parsing: level-up reward data is handed to
 * NewLevelUpUI, and a positive speed-up revival cost is reported to the tracker.
 */
using System;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Moba;
using Ixvirex.TorteLio;

public class UserGameStat
{
    private int mKillCount;						// 殺死敵數
    private int mFirstBloodPointCount;		// 奪旗
    private int mRevengeCount;					// 殲滅關底
    private int mSpKillCount;					// 怪物銀隊
    private int mAssistCount;					// 助攻
    private int mDead;							// 死亡
    private int mScore;							// 分數
    private int mGMoney;						// 擊殺賺幣
    private int mGRoBMoney;						// 打劫賺幣
	private int mGBonusMoney;					// 加贈現金
    private int mGExpModeBonusMoney;					// 體驗模式加贈現金
    private int mGFuel;							// 賺取燃料
    /// <summary>
    /// Read from have_rob and exposed as HaveRob.
    /// </summary>
    private int mHaveRob;
	/// <summary>
	/// Read from the cash key and exposed as GGold.
	/// </summary>
	private int mGold;//購買象牙塔增加的金幣
    private int mExpGain;						// 你獲得的 Exp
    private int mExpBonus;                      // GP本身倍率所獲得的經驗
    private int mExpModeBonus;                  // 體驗模式倍率所獲得的經驗
    private int mLegionExpBonus;                // 公會技能倍率所獲得的經驗
    private int mOldLevel;                      // 原本等級，計算升級需要
    private int mCurrentExp;						// 你 Exp 的累計
    private int mCurrentLevel;					// 你現在的等級
    private bool mIsMaxLevel;						// 是否已達成等級上限
    /// <summary>
    /// Holds one row per level step, taken from element 5 of exp_info. Column 1 is copied from
    /// column 0 when it arrives as zero, so neither column is left at 0 for a step whose first
    /// number is set.
    /// </summary>
    private int[,] mExp;
    /// <summary>
    /// Second element of the score list; the same amount is also included in mScore.
    /// </summary>
    private int mRobScore;

    /// <summary>
    /// True only when the third element of the score list is 1.
    /// </summary>
    private bool mIsBestScore;//是否破紀錄

    private int mNowDurability;//現在戰車耐久度
    private int mOldDurability;//原本戰車耐久度
	//宣告自己的排行數據
	private int mHighScore;//歷史最高分
	private int mSelf_7_Score;//個人近 7 場平均分
    private int mGlobal_Score;//全服 7 場平均分

	/// <summary>
	/// These two flags come from self_rank_data and are true only for the value 1.
	/// </summary>
	private bool mIsNewHighScroe;//是否創下個人歷史最高分
    private bool mIsRankRecord;//是否破了全服最高分

   

    /// <summary>
    /// 你擊殺的敵數
    /// </summary>
    public int KillCount
    {
        get { return mKillCount; }
    }

    /// <summary>
    /// 你奪旗數
    /// </summary>
    public int FirstBloodPointCount
    {
        get { return mFirstBloodPointCount; }
    }

    /// <summary>
    /// 你殲滅關底
    /// </summary>
    public int RevengeCount
    {
        get { return mRevengeCount; }
    }

    /// <summary>
    /// 你擊屌怪獸的次數
    /// </summary>
    public int SpKillCount
    {
        get { return mSpKillCount; }
    }

    /// <summary>
    /// 你協助的次數
    /// </summary>
    public int AssistCount
    {
        get { return mAssistCount; }
    }

    /// <summary>
    /// 你死的次數
    /// </summary>
    public int Dead
    {
        get { return mDead; }
    }

    /// <summary>
    /// 你賺多少分
    /// </summary>
    public int Score
    {
        get { return mScore; }
    }
    /// <summary>
    /// 打劫取得的分數
    /// </summary>
    public int RobScore
    {
        get { return mRobScore; }
    }

    /// <summary>
    /// 是否破了自己得紀錄
    /// </summary>
    public bool IsBestScore
    {
        get { return mIsBestScore; }
    }

    /// <summary>
    /// 你賺多少G幣
    /// </summary>
    public int GGold
    {
        get { return mGold; }
    }
    public int GMoney
    {
        get { return mGMoney; }
    }

    public int GRobMoney
    {
        get { return mGRoBMoney; }
    }

	/// <summary>
	/// 加贈現金
	/// </summary>
	public int GBonusMoney
	{
		get { return mGBonusMoney; }
	}

    /// <summary>
    /// 體驗模式加贈現金
    /// </summary>
    public int GExpModeBonusMoney
    {
        get { return mGExpModeBonusMoney; }
    }

    /// <summary>
    /// 你賺多少燃料
    /// </summary>
    public int GFuel
    {
        get { return mGFuel; }
    }

    /// <summary>
    /// 你賺多少E幣
    /// </summary>
    public int HaveRob
    {
        get { return mHaveRob; }
    }

    /// <summary>
    /// 你獲得的 Exp
    /// </summary>
    public int ExpGain
    {
        get { return mExpGain; }
    }

    /// <summary>
    /// 原本等級，計算升級需要
    /// </summary>
    public int OldLevel
    {
        get { return mOldLevel; }
    }

    /// <summary>
    /// Exp倍率經驗
    /// </summary>
    public int ExpBonus
    {
        get { return mExpBonus; }
    }

    /// <summary>
    /// 體驗模式倍率所獲得的經驗
    /// </summary>
    public int ExpModeBonus
    {
        get { return mExpModeBonus; }
    }

    /// <summary>
    /// 公會技能倍率所獲得的經驗
    /// </summary>
    public int LegionExpBonus
    {
        get { return mLegionExpBonus; }
    }

    /// <summary>
    /// 你 Exp 的累計
    /// </summary>
    public int CurrentExp
    {
        get { return mCurrentExp; }
    }

    /// <summary>
    /// 你現在的等級
    /// </summary>
    public int CurrentLevel
    {
        get { return mCurrentLevel; }
    }

    /// <summary>
    /// 是否已最高等級
    /// </summary>
    public bool IsMaxLevel
    {
        get { return mIsMaxLevel; }
    }

    /// <summary>
    /// 升級需求
    /// </summary>
    public int[,] Exp
    {
        // Returns the array itself rather than a copy, so callers share it with this object.
        get { return mExp; }
    }


    /// <summary>
    /// 現在戰車耐久度
    /// </summary>
    public int NowDurability
    {
        get { return mNowDurability; }
    }

    /// <summary>
    /// 原本戰車耐久度
    /// </summary>
    public int OldDurability
    {
        get { return mOldDurability; }
    }

	/// <summary>
	/// 歷史最高分
	/// </summary>
	public int HighScore
	{
		get { return mHighScore; }
	}

    /// <summary>
    /// 是否創下個人歷史最高分
    /// </summary>
    public bool IsNewHighScroe
    {
        get { return mIsNewHighScroe; }
    }

	/// <summary>
	/// 個人近 7 場平均分
	/// </summary>
	public int Self_7_Score
	{
		get { return mSelf_7_Score; }
	}

    /// <summary>
    /// 全服 7 場平均分
    /// </summary>
    public int Global_Score
    {
        get { return mGlobal_Score; }
    }

    /// <summary>
    /// 是否破同章節最高分,用於訪井圖示,如有破記錄則為True,反之
    /// </summary>
    public bool IsRankRecord
    {
        get
      { return mIsRankRecord; }
    }
    
    /// <summary>
    /// 軍備競賽遊戲統計
    /// </summary>
    public LootGameModeStat LootMode;
    /// <summary>
    /// 軍備競賽遊戲統計
    /// </summary>
	public class LootGameModeStat
	{
		/// <summary>
		/// 軍備競賽遊戲統計
		/// </summary>
		public int Glory;
        /// <summary>
        /// 軍備競賽遊戲統計
        /// </summary>
		public int BonusGlory;
		/// <summary>
		/// 軍備競賽遊戲統計
		/// </summary>
		public int Crystal;
        /// <summary>
        /// 軍備競賽遊戲統計
        /// </summary>
		public int BonusCrystal;

		/// <summary>
		/// 任務表用: Dictionary[key] -> List< Msg, Num, Completed, score >
		/// </summary>
		public Dictionary<string, LootGameBattleMission> Miss;

		/// <summary>
		/// 任務表用: List< Msg, Num, Completed, score >
		/// </summary>
		public List<LootGameBattleMission> LootGameMissionList;

		/// <summary>
		/// 軍備競賽遊戲統計
		/// </summary>
		public LootGameModeStat(Dictionary<string, object> dic)
		{
			// 榮譽
			var glory = dic.GetListValue("glory");
			// glory and ticket are each a pair, with the base amount first and the bonus second. A
			// missing list leaves both amounts at 0.
			if (glory != null)
			{
				Glory = glory.GetIntValue(0);
				BonusGlory = glory.GetIntValue(1);
			}

			// 水晶
			var crystal = dic.GetListValue("ticket");
			if (crystal != null)
			{
				Crystal = crystal.GetIntValue(0);
				BonusCrystal = crystal.GetIntValue(1);
			}

			// 軍備競賽結算-任務列表
			List<object> missionList = dic.GetListValue("mission");
			if (missionList != null)
			{
				// 任務表
				Miss = new Dictionary<string, LootGameBattleMission>();
				foreach (var missCellObj in missionList)
				{
					// Each mission row is laid out as key, completed flag, count, message, score.
					// For example, a row of "m1", 1, 3, a text and 50 gives a completed mission
					// with Num 3 and Score 50.
					var missCellList = missCellObj as System.Collections.Generic.List<object>;
					// 壞掉的任務
					string missKey = missCellList.GetStringValue(0);
					// Rows without a key are skipped in both passes, so Miss and
					// LootGameMissionList hold the same set of missions.
					if (string.IsNullOrEmpty(missKey))
					{
						continue;
					}
					// Assigning by indexer means a repeated key keeps only its last row in Miss,
					// while the list below keeps every row in arrival order.
					Miss[missKey] = new LootGameBattleMission()
					{
						Completed = missCellList.GetIntValue(1) == 1,
						Num = missCellList.GetIntValue(2),
						Msg = missCellList.GetStringValue(3),
						Score = missCellList.GetIntValue(4),
					};
				}


				// 任務表
				LootGameMissionList = new List<LootGameBattleMission>();
				// The second pass builds separate mission objects for the ordered list, so
				// changing an entry in one collection does not change the other. Both collections
				// stay null when no mission key is present.
				foreach (var missCellObj in missionList)
				{
					var missCellList = missCellObj as System.Collections.Generic.List<object>;
					// 壞掉的任務
					string missKey = missCellList.GetStringValue(0);
					if (string.IsNullOrEmpty(missKey))
					{
						continue;
					}
					LootGameBattleMission miss = new LootGameBattleMission()
					{
						Completed = missCellList.GetIntValue(1) == 1,
						Num = missCellList.GetIntValue(2),
						Msg = missCellList.GetStringValue(3),
						Score = missCellList.GetIntValue(4),
					};
					LootGameMissionList.Add(miss);
				}
			}
		}
	}

    /// <summary>
    /// 清除資料
    /// </summary>
    private void Clear()
    {
        // Resets the core counters and level data and leaves mExp as an empty zero-row table, so
        // Exp is not null after clearing. Bonus amounts, durability and ranking fields are not
        // touched and keep their defaults.
        mKillCount = 0;
        mFirstBloodPointCount = 0;
        mRevengeCount = 0;
        mSpKillCount = 0;
        mAssistCount = 0;
        mDead = 0;
        mScore = 0;
        mGMoney = 0;
        mExpGain = 0;
        mCurrentExp = 0;
        mCurrentLevel = 0;
        mIsMaxLevel = false;
        mExp = new int[0, 2];
    }

    /// <summary>
    /// 文字化
    /// </summary>
    public override string ToString()
    {
        // The labels map as follows: cap prints mFirstBloodPointCount, dmg prints mRevengeCount
        // and base prints mSpKillCount.
        return string.Format("kill: {0}, assist: {1}, cap: {2}, dmg: {3}, base: {4}, score: {5}, G-Money: {6}, expGain: {7}, curExp: {8}, curLv.: {9}",
            mKillCount, mAssistCount, mFirstBloodPointCount, mRevengeCount, mSpKillCount, mScore, mGMoney, mExpGain, mCurrentExp, mCurrentLevel);
    }

    /// <summary>
    /// 把所有的資料包成物件
    /// </summary>
    public UserGameStat(Dictionary<string, object> dict, GameMode mode)
    {
        // Each scalar stat gets 0 both when its key is missing and when conversion fails, because
        // 0 is passed as the fallback to ConvertToInt32.
        if (dict != null)
        {
            object value;
            // stat1 殺死敵數 => kill
            mKillCount = Utility.ConvertToInt32(dict.TryGetValue("stat1", out value) ? value : 0, 0);
            // stat2 取得旗子次數 => goal
            mFirstBloodPointCount = Utility.ConvertToInt32(dict.TryGetValue("stat2", out value) ? value : 0, 0);
            // stat3 殲滅敵旗 => destroy_enemy_destination
            mRevengeCount = Utility.ConvertToInt32(dict.TryGetValue("stat3", out value) ? value : 0, 0);
            // stat4 討伐關底 => defeat_enemy_mob
            mSpKillCount = Utility.ConvertToInt32(dict.TryGetValue("stat4", out value) ? value : 0, 0);
            // stat5 coop 助攻次數 合作攻擊獲得積分次數 coop_assist
            mAssistCount = Utility.ConvertToInt32(dict.TryGetValue("stat5", out value) ? value : 0, 0);
            // dead 死亡 => dead 死了幾次
            mDead = Utility.ConvertToInt32(dict.TryGetValue("dead", out value) ? value : 0, 0);
            mGold = Utility.ConvertToInt32(dict.TryGetValue("cash", out value) ? value : 0, 0);
            // fuel 賺取燃料 => fuel 賺多少燃料  
            mGFuel = Utility.ConvertToInt32(dict.TryGetValue("fuel", out value) ? value : 0, 0);
            // have_rob 打劫獲得E幣 (有可能因為組隊而沒有分配到) => got_money
            mHaveRob = Utility.ConvertToInt32(dict.TryGetValue("have_rob", out value) ? value : 0, 0);
            // score 取得分數 => score 取得分數
            if (dict.TryGetValue("score", out value))
            {
                var score = value as List<object>;
                if (score != null && score.Count > 0)
                {
                    // 加總 我的分數 + 打劫的分數
                    mScore = Utility.ConvertToInt32(score[0], 0) + Utility.ConvertToInt32(score[1], 0);
                    //打劫的分數
                    mRobScore = Utility.ConvertToInt32(score[1], 0);
                    //如果破記錄
                    mIsBestScore = Utility.ConvertToInt32(score[2], 0) == 1;
                }
            }

            // request to update 
            if (dict.TryGetValue("lv_up_reward_arr", out value))
            {
                // The raw reward value is passed on as received, before the remaining keys are
                // read.
                NewLevelUpUI.PrepareData(value);
            }
            // gmoney 取得G幣 => gmoney
			if (dict.TryGetValue("gmoney", out value))
			{
				var gmoney = value as List<object>;
				if (gmoney != null && gmoney.Count > 0)
				{
					mGMoney      = Utility.ConvertToInt32(gmoney[0], 0);		        // 遊戲內的G幣
					mGRoBMoney   = Utility.ConvertToInt32(gmoney[1], 0);               // 打劫的G幣
					mGBonusMoney = Utility.ConvertToInt32(gmoney[2], 0);               // 加贈G幣
                    // Elements 0 to 2 are read directly, and element 3 only when the list has one,
                    // so a three-element list gives an experience-mode bonus of 0.
                    mGExpModeBonusMoney = gmoney.Count > 3 ? Utility.ConvertToInt32(gmoney[3], 0) : 0; // 體驗模式加贈G幣
				}
			}
            // legion_bonus 公會技能影響
            if (dict.TryGetValue("legion_bonus", out value))
            {
                var legionBonus = value as List<object>;
                if (legionBonus != null && legionBonus.Count > 0)
                {
                    // Only the first element of legion_bonus is used.
                    mLegionExpBonus = Utility.ConvertToInt32(legionBonus[0], 0);
                }
            }
            // exp_info 經驗資訊 => exp_num 經驗數量
            if (dict.TryGetValue("exp_info", out value))
            {
                var expInfo = value as List<object>;
                if (expInfo != null && expInfo.Count > 0)
                {
                    mExpGain = expInfo.GetIntValue(0);  // 你獲得的 Exp
                    mExpBonus = expInfo.GetIntValue(1); // Exp倍率所獲得的經驗
                    mCurrentExp = expInfo.GetIntValue(2); // 你 Exp 的累計
                    mCurrentLevel = expInfo.GetIntValue(3); // 你現在的等級
                    mIsMaxLevel = expInfo.GetIntValue(4) == 1; // 是否已達成等級上限
                    // The experience-mode bonus comes from element 6, which sits after the
                    // level-step list at element 5.
                    mExpModeBonus = expInfo.GetIntValue(6); // 體驗模式倍率所獲得的經驗
                    var expData = expInfo.GetListValue(5); // 升級需求
                    if (expData != null)
                    {
                        mExp = new int[expData.Count, 2];
                        for (int i = 0; i < expData.Count; i++)
                        {
                            var expCell = expData.GetListValue(i);
                            mExp[i, 0] = expCell != null ? expCell.GetIntValue(0) : 0;
                            mExp[i, 1] = expCell != null ? expCell.GetIntValue(1) : 0;
                            // A step whose second number is 0 takes its first number, so 500, 0 is
                            // stored as 500, 500.
                            if (mExp[i, 1] == 0)
                            {
                                mExp[i, 1] = mExp[i, 0];
                            }
                        }
                        // Each step row beyond the first counts as one level gained. Three rows
                        // with CurrentLevel 12 give OldLevel 10, and a single row gives OldLevel
                        // equal to CurrentLevel.
                        mOldLevel = mCurrentLevel - (expData.Count - 1);
                    }
                    else
                    {
                        // Without a step list, Exp is an empty table and no level change is
                        // recorded.
                        mExp = new int[0, 2];
                        mOldLevel = mCurrentLevel;
                    }
                }
            }
            // request to update 
            if (dict.TryGetValue("mode_type_data", out value))
            {
                LootMode = new LootGameModeStat(value as Dictionary<string, object>);
            }
            // 購買加速復活
            if (dict.TryGetValue("cost", out value))
            {
                Dictionary<string, object> costDict = value as Dictionary<string, object>;
                int SpeedAccess = 0;
                // Only the amount under key 3 is read, and it is what gets reported below as the
                // speed-up revival purchase. A missing key or a value of 0 reports nothing.
                if (costDict.ContainsKey("3"))
                {
                    SpeedAccess = costDict.GetIntValue("3", 0);
                }
                if (SpeedAccess > 0)
                {
                    // The transaction id joins the account, a fixed bracketed label and the
                    // current Unix time, so repeated reports for one account differ only by time.
                    String Txid = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[加速復活]", Ixvirex.Utility.GetUnixTime(DateTime.UtcNow));
                    Valdara.Tracker.GoogleTracker.TransactionAction(Txid, "遊戲中", SpeedAccess, "Gold", 0, 0);

                    // The item line is recorded under the same id as the transaction above, with
                    // quantity 1 and the same amount.
                    Valdara.Tracker.GoogleTracker.TransactionItem(Txid, "[加速復活]", "遊戲內加速復活", "加速復活", 1, SpeedAccess, "Gold");
                }
            }

            // 殲滅敵方基地-耐久度
            if (dict.TryGetValue("durability_arr", out value))
            {
                var durabilityArr = value as List<object>;
                // durability_arr holds the previous durability first and the current one second.
                mOldDurability = Utility.ConvertToInt32(durabilityArr[0], 0);
                mNowDurability = Utility.ConvertToInt32(durabilityArr[1], 0);
            }
			// 個人高/最高分數
        if (dict.TryGetValue("self_rank_data", out value))
            {
                var selfRankData = value as Dictionary<string, object>;
                // Each ranking figure falls back to 0 when its key is absent.
                mHighScore = selfRankData.GetIntValue("high_score", 0);
                mSelf_7_Score = selfRankData.GetIntValue("self_7_score", 0);
                mGlobal_Score = selfRankData.GetIntValue("global_score", 0);
                mIsNewHighScroe = selfRankData.GetIntValue("new_high_score", 0) == 1;
                mIsRankRecord = selfRankData.GetIntValue("rank_record", 0) == 1;
            }
        }
        else
        {
            // 若找不到資料，則清除
            Clear();
        }
    }
}

/// <summary>
/// One mission row from the loot game result, filled field by field by LootGameModeStat.
/// </summary>
public class LootGameBattleMission
{
	public bool Completed;
	public int Num;
	public string Msg;
	public int Score;
}
