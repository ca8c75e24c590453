/*
 * Shows the player's end-of-match results in one of two layouts: a loot-mode panel when the client
 * is in LootGame mode with loot stats present, and a normal panel otherwise. RefreshUIData fills
 * the static values, and the slide-in tween's completion handler starts the counting animations.
 * Whichever of the two happens second calls RunEffectUI, with mUserData and mCanRunEffect as the
 * handshake between them. RunEffectUI starts one ShowAddEffect coroutine per label and one
 * ShowAddRatio coroutine for the experience bar, and they all run in parallel. Setting SKIP makes
 * each running animation leave its loop and write its final value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;

[NullCheckable]
public partial class U_MyPerformancePanel : UGUIContainer {

	/// <summary>
	/// Slide-in tween of the panel; its TweenCompleted event is hooked in Awake and is one of the
	/// two triggers for RunEffectUI.
	/// </summary>
	public TweenVector2Property TweenPos_PerformancePanel;
	
	[Serializable]
	public class NormalPerformance {
		public UGUIContainer Content;
		public Text TotalScoreText;
		public Text RankText;
		public Image RankExp;
		public Text ExpText;
		public Text ExpBonusText;
		public Text LegionBonusTitle;
		public Text LegionBonusText;
		public Image TcoinIcon;
		public Text TCoinText;
		public Text TCoinBonusText;
		public U_RewardBonusItem RobMeritContnet;
		public U_RewardBonusItem RobGlodContnet;
		public U_RewardBonusItem RobCoinContnet;
		public U_RewardBonusItem RobFuelContnet;
		public Text RemainingDiscMagnetsText;
		public Text ExpModeBonusTitle;
		public Text ExpModeBonusText;
		public Text ExpModeTCoinBonusTitle;
		public Text ExpModeTCoinBonusText;
		public RectTransform MyPerformanceContent;
		public GameObject PerformanceItem;
	}

	public NormalPerformance NormalPanel ;

	[Serializable]
	public class LootGamePreformancePanel {
		public UGUIContainer Content;
		public RectTransform LootGameFormanceContent;
		public GameObject LootGamePreformanceItem;

		public RectTransform LeftZone;
		public UGUIContainer ExpZone;

		public Image LevelBar;
		public Text Level;
		public Text Exp;

		public Text BonusExp;
		public Text LegionTitle;
		public Text LegionBonusExp;

		public UGUIContainer CrystalZone;
		public Text CrystalNum;
		public Text CrystalBonusNum;

		public UGUIContainer PointZone;
		public Text PointNum;
		public Text PointBonus;

		public GameObject CrystalBonusPrefab;
	}

	public LootGamePreformancePanel LootGamePanel;

	/// <summary>
	/// When true, the counting and bar-filling coroutines leave their loops on the next step and
	/// write their final values at once.
	/// </summary>
	public bool SKIP;
	private List<U_BattleTutorialItem> LootGameTutorialItems;
	private bool mShowAddNumEffectFinal = true;

	private bool mCrystalBonusShow = false;
	private bool mCanRunEffect = false;
	private bool mShowLevelUp = false;
	private bool mShowLootGamePerformance = false;
	/// <summary>
	/// Set by RefreshUIData and overwritten by RunEffectUI from Client.Instance.MyGameStat; the
	/// tween handler treats non-null as meaning the data has arrived.
	/// </summary>
	private UserGameStat mUserData;
	/// <summary>
	/// Counts the reward items that ShowRobEffect shows with a positive amount; reset at the start
	/// of each RunEffectUI.
	/// </summary>
	private int mRobNum = 0;

	protected override void Awake() 
	{
		base.Awake();
		TweenPos_PerformancePanel.TweenCompleted += OnPerformance_TweenCompleted;
	}

	public void RefreshUIData(UserGameStat userData)
	{
		if (userData == null) {
			return;
		}

		mUserData = userData;

		// The loot layout needs both the mode and non-null loot stats; in LootGame mode with
		// LootMode null, the normal layout is used instead.
		if (Client.Instance.InGameMode == GameMode.LootGame && Client.Instance.MyGameStat != null && Client.Instance.MyGameStat.LootMode != null) {

			LootGamePanel.Content.ObjectEnable = true;
			// The loot tutorial starts only in team games whose per-account saved tutorial flag is
			// still 0, which is also the default when nothing was saved.
			if (Client.Instance.TeamGameStat != null && PlayerPrefs.GetInt(U_BattleTutorialManager.SAVE_TUTORIAL_LOOTGAME_BATTLE + Client.Instance.SessionInfo.Account,0) == 0) {
				U_BattleTutorialManager.StartTutorial (U_LootGameTutorialData.GetLootGameTutorialData());
			}
		} else {
			NormalPanel.Content.ObjectEnable = true;
			NormalPanel.TotalScoreText.text = mUserData.Score.ToString ();
			NormalPanel.RemainingDiscMagnetsText.text = string.Format (Localization2.Localize ("inf019"), mUserData.HaveRob);

			// Removes rows left by a previous refresh so a second call does not duplicate them;
			// Destroy is deferred to the end of the frame, so childCount stays stable during the
			// loop.
			for (int i = 0; i < NormalPanel.MyPerformanceContent.childCount; ++i) {
				Destroy (NormalPanel.MyPerformanceContent.GetChild (i).gameObject);
			}

			// Each call adds a row only when its count is non-zero, as AddMyPerformance checks.
			AddMyPerformance(Localization2.Localize("inf010"), mUserData.KillCount);
            AddMyPerformance(Localization2.Localize("inf012"), mUserData.FirstBloodPointCount); //First Blood
	        AddMyPerformance(Localization2.Localize("inf013"), mUserData.RevengeCount); //Revenge
            AddMyPerformance(Localization2.Localize("inf014"), mUserData.AssistCount); //Assistant
	        AddMyPerformance(Localization2.Localize("inf015"), mUserData.RobScore); //Merit
	        AddMyPerformance(Localization2.Localize("inf055"), mUserData.SpKillCount);
		}

		// The tween has already finished before the data arrived, so the animations start now.
		if (mCanRunEffect) {
			RunEffectUI();
		}
	}

	private void OnPerformance_TweenCompleted(TweenPlayableComponent e)
	{
		// Data already present means RefreshUIData ran first; otherwise the flag records that the
		// tween is done, so RefreshUIData will start the effects.
		if (mUserData != null) {
			RunEffectUI();
		} else {
			mCanRunEffect = true;
		}
	}

	private SoundUnit PlayLoopAudio(string clipPath)
	{
		// Returns null when sound effects are off, so callers must null-check the result before
		// stopping it.
		if (!Option.SfxEnable) {
			return null;
		}

		return SoundMgr.PlayLoopSfx2D(clipPath, SoundUnit.Setting.SoundType.Sfx, false, 2f);
	}

	public void RunEffectUI()
    {
		if (Client.Instance.MyGameStat == null) {
			return;
		}

		// The effects read the current client stats, not necessarily the object passed to
		// RefreshUIData.
		mUserData = Client.Instance.MyGameStat;
		mRobNum = 0;
		if (Client.Instance.InGameMode == GameMode.LootGame && Client.Instance.MyGameStat != null && Client.Instance.MyGameStat.LootMode != null) {

			UserGameStat.LootGameModeStat loot = Client.Instance.MyGameStat.LootMode;

			uGUITools.SetActive (LootGamePanel.BonusExp, mUserData.ExpBonus > 0);
			if (mUserData.ExpBonus > 0) {
				StartCoroutine (ShowAddEffect (LootGamePanel.BonusExp, 0, mUserData.ExpBonus, true, true));
			}
			uGUITools.SetActive (LootGamePanel.LegionBonusExp, mUserData.LegionExpBonus > 0);
			if (mUserData.LegionExpBonus > 0) {
				StartCoroutine (ShowAddEffect (LootGamePanel.LegionBonusExp, 0, mUserData.LegionExpBonus, true, false));
			}

			StartCoroutine (ShowAddEffect (LootGamePanel.Exp, 0, mUserData.ExpGain, true, false));

			StartCoroutine( ShowAddEffect(LootGamePanel.PointNum,0,loot.Glory,true));

			uGUITools.SetActive (LootGamePanel.PointBonus, loot.BonusGlory > 0);
			if (loot.BonusGlory > 0) {
				StartCoroutine (ShowAddEffect (LootGamePanel.PointBonus,0,loot.BonusGlory,true,true));
			}

			StartCoroutine( ShowAddEffect(LootGamePanel.CrystalNum,0,loot.Crystal,true,false));

			ShowCrystalBonus (loot);

			// ShowAddRatio also writes the level text on both panels as it passes each level.
			StartCoroutine( ShowAddRatio( LootGamePanel.LevelBar, mUserData.OldLevel, mUserData.Exp));
		} else {

			ShowRobEffect (NormalPanel.RobCoinContnet, mUserData.GRobMoney);
			ShowRobEffect (NormalPanel.RobMeritContnet, mUserData.RobScore);
			ShowRobEffect (NormalPanel.RobFuelContnet, mUserData.GFuel);
			ShowRobEffect (NormalPanel.RobGlodContnet, mUserData.GGold);

            uGUITools.SetActive(NormalPanel.ExpModeBonusTitle, mUserData.ExpModeBonus > 0);
            if (mUserData.ExpModeBonus > 0) {
				StartCoroutine (ShowAddEffect (NormalPanel.ExpModeBonusText, 0, mUserData.ExpModeBonus,false,false));
			}
            uGUITools.SetActive(NormalPanel.ExpModeTCoinBonusTitle, mUserData.GExpModeBonusMoney > 0);
            if (mUserData.GExpModeBonusMoney > 0) {
				StartCoroutine (ShowAddEffect (NormalPanel.ExpModeTCoinBonusText, 0, mUserData.GExpModeBonusMoney,false,false));
			}

			uGUITools.SetActive(NormalPanel.TCoinBonusText, mUserData.GBonusMoney > 0);
			// The coroutine starts only if the SetActive above left the label active, which
			// requires a positive GBonusMoney and an active hierarchy.
			if (NormalPanel.TCoinBonusText.isActiveAndEnabled) {
				StartCoroutine (ShowAddEffect (NormalPanel.TCoinBonusText, 0, mUserData.GBonusMoney,false,false));
			}

			uGUITools.SetActive(NormalPanel.ExpBonusText, mUserData.ExpBonus > 0);
			if (NormalPanel.ExpBonusText.isActiveAndEnabled) {
				StartCoroutine (ShowAddEffect (NormalPanel.ExpBonusText, 0, mUserData.ExpBonus,false,false));
			}

			uGUITools.SetActive(NormalPanel.LegionBonusTitle, mUserData.LegionExpBonus > 0);
			if (NormalPanel.LegionBonusText.isActiveAndEnabled) {
				StartCoroutine (ShowAddEffect (NormalPanel.LegionBonusText, 0, mUserData.LegionExpBonus,true,false));
			}

			StartCoroutine (ShowAddEffect (NormalPanel.TCoinText, 0, mUserData.GMoney, true,false)); 
			StartCoroutine (ShowAddEffect (NormalPanel.ExpText, 0, mUserData.ExpGain, true,false));

			StartCoroutine (ShowAddRatio (NormalPanel.RankExp, mUserData.OldLevel, mUserData.Exp));
		}
	}

	private void ShowCrystalBonus(UserGameStat.LootGameModeStat loot)
	{
		// With a Miss entry the crystal bonus goes to ShowAddCrystalBonus; otherwise the bonus
		// label appears only for a positive BonusCrystal.
		if (loot.Miss != null) {
			StartCoroutine (ShowAddCrystalBonus (loot));
		} else {
			uGUITools.SetActive (LootGamePanel.CrystalBonusNum, loot.BonusCrystal > 0);
			if (loot.BonusCrystal > 0) {
				StartCoroutine (ShowAddEffect (LootGamePanel.CrystalBonusNum, 0, loot.BonusCrystal, false,true));
			}
		}
	}

	public void LootGamePerformanceTweenCompleted()
	{
		mShowLootGamePerformance = true;

	}

	public void ShowRobEffect(U_RewardBonusItem item,int num)
	{
		// Zero or negative amounts hide the item instead of counting it.
		if (num > 0) {
			mRobNum++;
			item.Show ();
			StartCoroutine (ShowAddEffect (item.Text, 0, num,true,false));
		} else {
			item.ObjectEnable = false;
		}
	}

	void AddMyPerformance(string title, int count)
	{
		// Zero counts are skipped, and a missing prefab reference, caught by Unity's object truth
		// check, skips every row.
		if (count != 0 && NormalPanel.PerformanceItem) {
			U_PerformanceInfoItem item = uGUITools.AddPrefab(NormalPanel.MyPerformanceContent,NormalPanel.PerformanceItem).GetComponent<U_PerformanceInfoItem>();
			item.Refresh(title,count.ToString());
		}
	}

    /// <summary>
    /// Each row of expPair is a [gained, needed] pair, and every row after the first counts as a
    /// level-up: the level goes up, the bar resets, and the level-up UI opens at the end. The step
    /// is targetRatio/(30/pairCount), so each row takes about 30/pairCount ticks of 0.03 s. For
    /// example, one row of 50/100 gives a target of 0.5, a step of about 0.0167, and about 30
    /// ticks.
    /// </summary>
    IEnumerator ShowAddRatio(Image slider,int level, int[,] expPair)
    {
		int pairCount = expPair.GetLength (0);

		mShowLevelUp = false;
		for (int i = 0; i < pairCount; i++) {
			int target = expPair[i,0];
			int total = expPair[i,1];

			if(i != 0)
			{
				level += 1;
				mShowLevelUp = true;
				slider.fillAmount = 0;
			}

			LootGamePanel.Level.text = NormalPanel.RankText.text = level.ToString ();
			float ratio = 0;
			// The clamp keeps an overfull row at a full bar.
			float targetRatio = Mathf.Clamp01 ((float)target / total);
			float addRatio = targetRatio / (30f/pairCount);

			while (ratio < targetRatio) {
				// At level 30 the bar is not animated and jumps straight to its target.
				if (SKIP || level == 30) {
					break;
				}
				slider.fillAmount = ratio;
				ratio += addRatio;

				yield return new WaitForSeconds (0.03f);
			}
			slider.fillAmount = targetRatio;

		}

		if (mShowLevelUp) {
			NewLevelUpUI.OpenUI ();
		}
	}

	/// <summary>
	/// Counts a label up from startNum to |finalNum| in steps of ceil(|finalNum|/12), one step per
	/// 0.01 s, while a looping sound plays. For a finalNum of 250 the step is 21, so the label
	/// shows 0, 21, …, 231 and then exactly +250. The text is "BONUS " and then "+" when those
	/// flags are set, but a negative value gets only "-" before the number. N0 adds group
	/// separators, and a finalNum of 0 skips the loop and writes the final text only.
	/// </summary>
	public IEnumerator ShowAddEffect(Text label, int startNum, int finalNum, bool showadd = false,bool showBonus = false)
	{
		bool minus = finalNum < 0;
		finalNum = Mathf.Abs (finalNum);
		SoundUnit addSound = PlayLoopAudio ("exp_gain_new");
		if (finalNum >= 0) {
			
			float n = startNum != 0 ? startNum : 0;
			float add = Mathf.Ceil (finalNum / 12f);
			while (n < finalNum) {
				if (SKIP) {
					break;
				}
				label.text = showBonus ? "BONUS " : string.Empty;
				if (minus) {
					label.text = "-";
				} else {
					label.text += showadd ? "+" : string.Empty;
				}

				label.text += n.ToString ("N0");
				yield return new WaitForSeconds (0.01f);
				n += add;
			}

			label.text = showBonus ? "BONUS " : string.Empty;
			if (minus) {
				label.text = "-";
			} else {
				label.text += showadd ? "+" : string.Empty;
			}
			label.text += finalNum.ToString ("N0");
		}

		// Stops the looping sound once the final text is written; it is null when sound effects
		// were off.
		if (addSound != null) {
			addSound.StopAudio ();
		}
	}

	/// <summary>
	/// Wraps a bonus-style count-up into an Action that starts it as a coroutine when invoked.
	/// </summary>
	Action Get(Text text,int start, int end)
	{
		return () =>{
			StartCoroutine(ShowAddEffect (text, start, end, true,true));
		};
	}
}
