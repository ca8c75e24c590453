/*
 * Accumulates one player's match statistics and derives score, experience and rank from them.
 * Counters live in two Report buckets, a previous and a current one, and nearly every public
 * property returns their sum, while MaxHitCombo takes the larger. Event methods such as Kill,
 * AssistKill, RevengeKill and MarkFirstKill bump a counter in the current bucket and add the
 * matching constant to the shared TeamReport, so team score grows along with the player's in-game
 * score. Kill-combo experience is tracked per life and banked into the current bucket on Dead. The
 * static UpdateRank sorts a list of reports and writes each one's rank.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerReport
{
    public const int KILL_SCORE = 10;
    public const int FIRST_KILL_SCORE = 10;
    public const int REVENGE_KILL_SCORE = 5;
    public const int SUBWEAPON_KILL_SCORE = 2;
    public const int ASSIST_KILL_SCORE = 1;
    /// <summary>
    /// Cumulative experience per combo tier, indexed through ComboCountToIndex; while it stays
    /// empty the index never rises above -1, so no combo experience is awarded.
    /// </summary>
    public static int[] COMBO_EXP = new int[] { };
    /// <summary>
    /// Experience per kill; at 0, KillExp stays 0 whatever the kill count.
    /// </summary>
    public static int KILL_ONE_EXP = 0;

    #region 内部クラス Report
    /// <summary>
    /// One bucket of counters; each derived score multiplies a counter by the matching constant
    /// above.
    /// </summary>
    class Report
    {
        public int Score;
        public int TotalLifeComboExp;
        public int KillComboCount;
        public int KillCount;
        public int AssistKillCount;
        public int Revenge;
        public int SubWeaponKill;
        public int FirstKill;
        public int RobScore;
        public int RobCash;
        public int RobCoin;
        public int Dead;
        public int GaveDamage;
        public int ReceivedDamage;
        public int MainFireCount;
        public int MainFireHitCount;
        public int WeaknessHitCount;
        public int MaxHitCombo;
        public int RobCount;
        public int PeriscopeUseCount;
        public int PayToRebornCount;
        public int RobFuel;

        public Report()
        {
            TotalLifeComboExp = 0;
            KillComboCount = 0;
            KillCount = 0;
            Revenge = 0;
            SubWeaponKill = 0;
            AssistKillCount = 0;
            FirstKill = 0;
            RobScore = 0;
            RobCash = 0;
            RobCoin = 0;
            Dead = 0;
            PayToRebornCount = 0;
        }

        public int KillExp { get { return this.KillCount * KILL_ONE_EXP; } }
        public int KillScore { get { return this.KillCount * KILL_SCORE; } }
        public int RevengeScore { get { return this.Revenge * REVENGE_KILL_SCORE; } }
        public int SubWeaponKillScore { get { return this.SubWeaponKill * SUBWEAPON_KILL_SCORE; } }
        public int AssistKillScore { get { return this.AssistKillCount * ASSIST_KILL_SCORE; } }
        public int FirstKillScore { get { return this.FirstKill * FIRST_KILL_SCORE; } }
        public int InGameScore
        {
            get
            {
                // In-game score is the weighted counters plus RobScore, e.g. 2 kills, one of them
                // by subweapon, and 1 assist give 20 + 2 + 1 = 23.
                return this.KillScore + this.RevengeScore + this.SubWeaponKillScore + this.AssistKillScore + this.FirstKillScore + this.RobScore;
            }
        }
        /// <summary>
        /// Returns the stored Score field instead of recomputing from counters; the outer Score
        /// uses this for the previous bucket.
        /// </summary>
        public int RecordScore
        {
            get { return this.Score; }
        }
    }
    #endregion


	string mAccount;
	int mTeamId;
	int mRobRest;
	int mRobbed;	// 奪われた
    /// <summary>
    /// Combo experience earned in the current life and not yet banked; Dead moves it into the
    /// current bucket's TotalLifeComboExp.
    /// </summary>
    int mCurrentLifeComboExp;

    /// <summary>
    /// Tier index last used to compute mCurrentLifeComboExp; -1 means no tier reached, and the sum
    /// is recomputed only when the tier changes.
    /// </summary>
    int mCurrentComboExpIndex = -1;

    int mMaxCombo;

    int mHP;
    /// <summary>
    /// Stays int.MinValue until UpdateRank assigns a rank.
    /// </summary>
    int mRank = int.MinValue;

	readonly Report mPrevReport;
	Report mCurrReport;
	readonly TeamReport mTeamReport;
	
    readonly Dictionary<string, int> mSubWeaponUseCount;
    readonly Dictionary<string, int> mItemTakeCount;

    private PlayerReport()
    {
		mAccount = string.Empty;
		mTeamId = -1;
        mHP = 9999;
		mMaxCombo = 0;
		mRobbed = 0;
		mRobRest = 0;

		mPrevReport = new Report();
		mCurrReport = new Report();
        mSubWeaponUseCount = new Dictionary<string, int>();
        mItemTakeCount = new Dictionary<string, int>();
    }

	/// <summary>
	/// Chains to the private constructor so both buckets and both dictionaries exist before they
	/// are filled; each subweapon id is seeded with a use count of 0, and a duplicate id makes
	/// Dictionary.Add throw.
	/// </summary>
	public PlayerReport(PlayerInfo2 info , TeamReport team_report) : this()
	{
		mAccount = info.Account;
		mTeamId = info.Team;
		mRobRest = info.Rob;
		mTeamReport = team_report;

        foreach( var subweapon in info.SubWeapons )
        {
            mSubWeaponUseCount.Add(subweapon.Id, 0);
        }
    }
	
	/// <summary>アカウント名</summary>
	public string Account { get { return this.mAccount; } }
	public int Team { get { return this.mTeamId; } }
	/// <summary>
	/// Kill experience plus combo experience banked from ended lives plus the unbanked amount of
	/// the current life.
	/// </summary>
	public int TotalExp { get { return this.KillExp + (this.TotalComboExpWithoutCurrentLife + this.mCurrentLifeComboExp); } }
    public int KillExp { get { return this.mPrevReport.KillExp + this.mCurrReport.KillExp; } }
    public int TotalComboExpWithoutCurrentLife { get { return this.mPrevReport.TotalLifeComboExp + this.mCurrReport.TotalLifeComboExp; } }
    /// <summary>残り体力</summary>
    public int HP { get { return this.mHP; } }
	
	/// <summary>連続キル数</summary>
	public int KillComboCount { get { return this.mPrevReport.KillComboCount + this.mCurrReport.KillComboCount; } }
	public int MaxKillCombo { get { return this.mMaxCombo; } private set { mMaxCombo = value; } }
	/// <summary>2回以上連続キルを継続中かどうか</summary>
	public bool IsCombo { get { return (this.mPrevReport.KillComboCount + this.mCurrReport.KillComboCount) > 1; } }
	
	/// <summary>ファーストキル数</summary>
	public int FirstKill { get { return this.mPrevReport.FirstKill + this.mCurrReport.FirstKill; } }
	/// <summary>倒した敵の数</summary>
	public int KillCount { get { return this.mPrevReport.KillCount + this.mCurrReport.KillCount; } }
	public int AssistKillCount { get { return this.mPrevReport.AssistKillCount + this.mCurrReport.AssistKillCount; } }
	/// <summary>リベンジキル数</summary>
	public int RevengeCount { get { return this.mPrevReport.Revenge + this.mCurrReport.Revenge; } }
	/// <summary>サブウェポン撃墜数</summary>
	public int SubWeaponKillCount { get { return this.mPrevReport.SubWeaponKill + this.mCurrReport.SubWeaponKill; } }
	/// <summary>死んだ数</summary>
	public int DeadCount { get { return this.mPrevReport.Dead + this.mCurrReport.Dead; } }
	/// <summary>幽霊HITしたスコア量</summary>
	public int RobScore { get { return this.mPrevReport.RobScore + this.mCurrReport.RobScore; } }
	public int RobCash { get { return this.mPrevReport.RobCash + this.mCurrReport.RobCash; } }
	public int RobCoin { get { return this.mPrevReport.RobCoin + this.mCurrReport.RobCoin; } }
	public int RobFuel { get { return this.mPrevReport.RobFuel + this.mCurrReport.RobFuel; } }
	/// <summary>プレイヤーに与えたダメージ量</summary>
	public int GaveDamage { get { return this.mPrevReport.GaveDamage + this.mCurrReport.GaveDamage; } }
	/// <summary>プレイヤーから受けたダメージ量</summary>
	public int ReceivedDamage { get { return this.mPrevReport.ReceivedDamage + this.mCurrReport.ReceivedDamage; } }
	/// <summary>メインファイア攻撃回数</summary>
	public int MainFireCount { get { return this.mPrevReport.MainFireCount + this.mCurrReport.MainFireCount; } }
	/// <summary>メインファイアヒット回数</summary>
	public int MainFireHitCount { get { return this.mPrevReport.MainFireHitCount + this.mCurrReport.MainFireHitCount; } }
	public int WeaknessHitCount { get { return this.mPrevReport.WeaknessHitCount + this.mCurrReport.WeaknessHitCount; } }
	/// <summary>ヒットコンボ数</summary>
	public int MaxHitCombo { get { return Mathf.Max(this.mPrevReport.MaxHitCombo, this.mCurrReport.MaxHitCombo); } }
	/// <summary>幽霊がRobCash,RobCoin,RobFuelを奪った数</summary>
	public int RobCount { get { return this.mPrevReport.RobCount + this.mCurrReport.RobCount; } }
	/// <summary>周辺の敵を表示した回数</summary>
	public int PeriscopeUseCount { get { return this.mPrevReport.PeriscopeUseCount + this.mCurrReport.PeriscopeUseCount; } }
	/// <summary>スコア</summary>
	public int Score { get { return this.mPrevReport.RecordScore + this.mCurrReport.InGameScore; } }
	/// <summary>チームのスコア</summary>
	public int TeamScore { get { return this.mTeamReport.Score; } }
	/// <summary>順位</summary>
	public int Rank { get { return this.mRank; } }

	/// <summary>残り幽霊化できる回数</summary>
	public int RobRest { get { return this.mRobRest; } }




	/// <summary>アシストキルを行った時に呼び出し</summary>
	public void AssistKill()
	{
        // Assists neither count nor score in Melee mode.
        if (Judge.Instance.InGameMode != GameMode.Melee)
        {
            ++this.mCurrReport.AssistKillCount;
            this.mTeamReport.AddScore(ASSIST_KILL_SCORE);
        }
	}


	/// <summary>リベンジキルを行なった時に呼ばれます。</summary>
	public void RevengeKill()
	{
		++this.mCurrReport.Revenge;
        this.mTeamReport.AddScore(REVENGE_KILL_SCORE);
    }


	/// <summary>敵を倒した場合に呼ばれます。</summary>
	/// <param name="type">倒された敵の種類</param>
	/// <param name="subweapon">サブ武器による倒したかどうか</param>
	public void Kill(ManagedObject.ManagedType type, bool subweapon = false, string subWeaponId = "")
	{
		// A subweapon kill adds SUBWEAPON_KILL_SCORE on top of the KILL_SCORE below, so the team
		// gains 12 for it.
		if( subweapon ) {
			++this.mCurrReport.SubWeaponKill;
            this.mTeamReport.AddScore(SUBWEAPON_KILL_SCORE);
        }

		++this.mCurrReport.KillCount;
        this.mTeamReport.AddScore(KILL_SCORE);

        ++this.mCurrReport.KillComboCount;
		// The streak compared here is the combined count of both buckets; CancelCombo clears the
		// streak but never lowers this maximum.
		if( this.KillComboCount > this.mMaxCombo ) {
			this.mMaxCombo = this.KillComboCount;
		}

        // Runs after the combo counter is incremented so the new streak length decides the tier.
        UpdateCurrentLifeComboExp();
	}

	/// <summary>プレイヤーの弱点にヒットした時に呼ばれます</summary>
	public void HitWeakness()
	{
		++this.mCurrReport.WeaknessHitCount;
	}
	/// <summary>プレイヤーにダメージを与えた時に呼ばれる</summary>
	public void GiveDamage(int value, DamageBehaviour damageBehaviour)
	{
		this.mCurrReport.GaveDamage += value;
	}
	/// <summary>プレイヤーからダメージを受けた時に呼ばれる</summary>
	public void ReceiveDamage(int value)
	{
		this.mCurrReport.ReceivedDamage += value;
    }

	/// <summary>死んだ時に呼ばれる</summary>
	public void Dead(string tid)
	{
		++this.mCurrReport.Dead;

        // Refreshing the tier before banking, and before CancelCombo zeroes the streak, makes the
        // final streak of this life count toward the banked experience.
        UpdateCurrentLifeComboExp();
        this.mCurrReport.TotalLifeComboExp += this.mCurrentLifeComboExp;

        this.CancelCombo();

        // Both are reset so the next life starts with no combo experience at tier -1.
        this.mCurrentLifeComboExp = 0;
        this.mCurrentComboExpIndex = -1;
	}

	public void MarkFirstKill()
	{
		// Sets the count to 1 instead of incrementing, while each call still adds FIRST_KILL_SCORE
		// to the team.
		this.mCurrReport.FirstKill = 1;
        this.mTeamReport.AddScore(FIRST_KILL_SCORE);
	}


	
	/// <summary>キル数のコンボを解除する</summary>
	public void CancelCombo()
	{
		this.mPrevReport.KillComboCount = 0;
		this.mCurrReport.KillComboCount = 0;
	}

    /// <summary>サブウェポンを使用する</summary>
    public void UseSubWeapon(string id)
    {
        int current;
        // TryGetValue leaves current at 0 for an unknown id, so ids not seeded in the constructor
        // start counting at 1.
        mSubWeaponUseCount.TryGetValue(id, out current);

        ++current;
        mSubWeaponUseCount[id] = current;
    }

    public void TakeItem(string id)
    {
        int current;
        // Same counting pattern as UseSubWeapon; item ids need no seeding.
        mItemTakeCount.TryGetValue(id, out current);

        ++current;
        mItemTakeCount[id] = current;
    }

    /// <summary>ゲーム開始する時に呼び出されます</summary>
    public void GameStart()
	{
	}

	/// <summary>ゲーム終了する時に呼び出されます</summary>
	public void GameEnd()
	{
	}
	
	

    void UpdateCurrentLifeComboExp()
    {
        // Combo experience is updated only in these three game types; in any other type
        // mCurrentLifeComboExp keeps its value.
        if (Judge.Instance.GameType == (int)eGameType.RevengeBR || Judge.Instance.GameType == (int)eGameType.RevengeTopGun
            || Judge.Instance.GameType == (int)eGameType.RecoveryRun)
        {
            int comboInd = ComboCountToIndex(ref COMBO_EXP, this.KillComboCount);
            if (this.mCurrentComboExpIndex != comboInd)
            {
                this.mCurrentComboExpIndex = comboInd;
                if (mCurrentComboExpIndex >= 0)
                {
                    this.mCurrentLifeComboExp = 0;
                    // Tiers are cumulative: with COMBO_EXP {3, 5}, reaching tier 1 gives 3 + 5 = 8
                    // for this life.
                    for (int i = 0; i <= this.mCurrentComboExpIndex; ++i)
                    {
                        this.mCurrentLifeComboExp += COMBO_EXP[i];
                    }
                }
            }
        }
    }

    public static int ComboCountToIndex(ref int[] comboExpArray, int comboCount)
    {
        // Each 5 combo kills make one tier, with integer division before FloorToInt: 4 kills give
        // 0 - 1 = -1 (no tier), 12 kills give 2 - 1 = 1, and the result is then clamped to the
        // last array index.
        int index = Mathf.FloorToInt(comboCount / 5);
        --index;
        index = Mathf.Min(index, comboExpArray.Length - 1);
        return index;
    }

    public static int GetComboExp(ref int[] comboExpArray, int comboCount)
    {
        int index = ComboCountToIndex(ref comboExpArray, comboCount);
        // A negative index means fewer than 5 combo kills or an empty array, worth 0.
        if (index >= 0)
        {
            return comboExpArray[index];
        }
        else
        {
            return 0;
        }
    }

	/// <summary>順位を更新し、最下位の順位を返す。</summary>
	public static int UpdateRank(List<PlayerReport> list)
	{
		// Sorts the caller's list in place, highest score first.
		list.Sort(new System.Comparison<PlayerReport>(ComparePlayerReportByScore));

		int rank = 0;
		int prevScore = int.MaxValue;
		for (int i = 0; i < list.Count; ++i) {
			// Dense ranking: equal scores share a rank and the next lower score takes the next
			// number, e.g. scores 50, 50, 30 give ranks 1, 1, 2 and return 2; an empty list
			// returns 0.
			if( list[i].Score < prevScore ) {
				++rank;
				prevScore = list[i].Score;
			}
			list[i].mRank = rank;
		}
		return rank;
	}
	
	private static int ComparePlayerReportByScore(PlayerReport x, PlayerReport y)
	{
		// Negating CompareTo orders scores descending; null entries sort after non-null ones.
		return (x == null) ? ((y == null) ? 0 : 1) : ((y == null) ? -1 : -x.Score.CompareTo(y.Score));
	}

}
