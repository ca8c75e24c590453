/*
 * Drives the end-of-match results screen. Open decides victory, defeat, draw or melee placing,
 * fills in the team scores and plays the first button tween, while a later ShowTabButton call
 * reveals the tab panel and the quit and play-again buttons. Switching tabs slides the panels in
 * and out horizontally and logs a screen name for each page. A stats-only mode opens just the
 * stats tab and skips scoring. While the loot tutorial is unfinished, the screen listens to the
 * tutorial's step event so that quitting can mark the tutorial finished, and it unsubscribes on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;

public class U_NewResultComplete : UGUISingleton<U_NewResultComplete> {

	[SerializeField] private GameObject m_Victory;
	[SerializeField] private GameObject m_Defeat;
	[SerializeField] private GameObject m_Draw;
	[SerializeField] private GameObject m_Score;

	/// <summary>
	/// Placing badges in melee mode, indexed by the local player's position in
	/// U_BattleInfoBase.TotalList.
	/// </summary>
	[SerializeField] private List<GameObject> m_No;
	[SerializeField] private Text m_GameModeTitle;
	
	[SerializeField] private Tab m_Tab;
	[SerializeField] private TabButton m_DetailBtn;
	[SerializeField] private TabButton m_RankBtn;
	[SerializeField] private TabButton m_StatsBtn;
	/// <summary>
	/// Hidden through alpha, interactivity and raycast blocking rather than deactivation; see
	/// ShowTabPanel.
	/// </summary>
	[SerializeField] private CanvasGroup m_TabPanel;
	[SerializeField] private U_Result_DetailPanel m_DetailPanel;
	[SerializeField] private U_Result_RankPanel m_RankPanel;
	[SerializeField] private U_Result_StatsPanel m_StatsPanel;

	[SerializeField] private Text m_EnemyTeamScore;
	[SerializeField] private Text m_MyTeamScore;

	/// <summary>
	/// Set once the tutorial reports a next step while this screen is open; quitting then finishes
	/// the tutorial.
	/// </summary>
	private bool mLootGameTutorialFinal = false;
	private Vector2 PanelTweenCenter = Vector2.zero;
	/// <summary>
	/// Off-screen offsets used as the start and end points of the 0.25 s tab slide.
	/// </summary>
	private Vector2 PanelTweenLeft = new Vector2 (-2000, 0f);
	private Vector2 PanelTweenRight = new Vector2 (2000, 0f);

    public static bool isOpen{get{ return UGUISingleton<U_NewResultComplete>.Instance.IsVisible; }}
	/// <summary>
	/// Content of the tab currently shown; it is null until the first tab opens, so the first
	/// switch only slides a panel in.
	/// </summary>
	private RectTransform mSelectPanel;

	[SerializeField] private Button m_DoneBtn;
	[SerializeField] private Button m_ContinueBtn;
	[SerializeField] private Button m_QuitBattleBtn;
	[SerializeField] private Button m_BattleAgainBtn;
	[SerializeField] private TweenVector2Property m_TweenPos_DoneBtn;
	[SerializeField] private TweenVector2Property m_TweenPos_ConinueBtn;
	[SerializeField] private TweenVector2Property m_TweenPos_QuitBtn;
	[SerializeField] private TweenVector2Property m_TweenPos_BattleAgainBtn;

	[SerializeField] private Button m_BattleScoreInfoBtn;
	[SerializeField] private BattleScoreInfoPanel m_BattleScoreInfoPanel;

	/// <summary>
	/// Set by Open when only the stats page is wanted; it changes which buttons ShowTabButton
	/// reveals.
	/// </summary>
	private bool mIsOnlyStatusPage = false;

	protected override void Awake()
	{
        base.Awake();
		m_DoneBtn.onClick.AddListener (DoneBtn_Click);
		m_ContinueBtn.onClick.AddListener (ContinueBtn_Click);
		m_QuitBattleBtn.onClick.AddListener (QuitBattleBtn_Click);
		m_BattleAgainBtn.onClick.AddListener (BattleAgainBtn_Click);
		m_BattleScoreInfoBtn.onClick.AddListener (OnBattleScoreInfoClick);
		m_Tab.OnTabCallback += OnTabCallback;
	}

	private void OnTabCallback(TabButton tabBtn)
	{
		TweenVector2Property incomingTween = tabBtn.content.GetComponent<TweenVector2Property>();
		// The incoming panel enters from the right when the rank panel was selected, and from the
		// left otherwise.
		incomingTween.StartValue = mSelectPanel == m_RankPanel.RectTrans ? PanelTweenRight : PanelTweenLeft;
		incomingTween.EndValue = PanelTweenCenter;
		incomingTween.Duration = 0.25f;
		incomingTween.Play ();

		if (mSelectPanel != null) {
			TweenVector2Property outgoingTween = mSelectPanel.GetComponent<TweenVector2Property>();
			mSelectPanel.GetComponent<UGUIContainer> ().Show ();
			outgoingTween.StartValue = PanelTweenCenter;
			outgoingTween.EndValue = mSelectPanel == m_RankPanel.RectTrans ==  m_RankPanel ? PanelTweenLeft : PanelTweenRight;
			outgoingTween.Duration = 0.25f;
			outgoingTween.Play ();
		}

		mSelectPanel = tabBtn.content;
		// Logs a page-specific screen name for pages 0 to 2; other pages log nothing.
		switch (tabBtn.page) {
		case 0:
			GoogleTracker.LogScreen ("遊戲大結算_排行資料");
			break;
		case 1:
			GoogleTracker.LogScreen ("遊戲大結算_個人成績");
			break;
		case 2:
			GoogleTracker.LogScreen ("遊戲大結算_詳細資料");
			break;
		}
	}

	private void QuitBattleBtn_Click()
	{
		SoundMgr.ClickSound ();
		if (mLootGameTutorialFinal) {
			U_BattleTutorialManager.TutorialFinal ();
		}
		GoToGarage ();
		// Destroys this screen after the scene load has been requested.
		Destroy (gameObject);
	}

	private void ContinueBtn_Click()
	{
		SoundMgr.ClickSound ();
		// Continue works once: it hides itself, fades out the in-game info and moves to page 1.
		uGUITools.SetActive(m_ContinueBtn, false);
		U_BattleInfoInGame.FadeOut ();
		Instance.OpenTabContent(1);
	}

	private void GoToGarage()
	{
        SceneMgr.LoadLevel ("Transition");
	}

	private void DoneBtn_Click()
	{
		SoundMgr.ClickSound ();
		QuitBattleBtn_Click ();
	}

	private void LootGameTutorial()
	{
		mLootGameTutorialFinal = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		U_BattleTutorialManager.OnNextStep -= LootGameTutorial;
	}

	private void BattleAgainBtn_Click()
	{
		SoundMgr.ClickSound ();
		// Logs a tracking event for saved modes 0, 1 and 3 only, then rejoins the saved mode in
		// every case.
		switch (AccountPrefs.GetInt("GAME_MODE",0)) {
		case 0:
			GoogleTracker.PlayModeEvent ("再玩一局=>殲滅模式", string.Empty);
			break;
		case 1:
			GoogleTracker.PlayModeEvent ("再玩一局=>亂鬥模式", string.Empty);
			break;
		case 3:
			GoogleTracker.PlayModeEvent ("再玩一局=>血戰模式", string.Empty);
			break;
		}
		Client.Instance.AutoJoinGame (AccountPrefs.GetInt("GAME_MODE",0), -99);
	}

	public void Open(U_ResultComplete.ResultType resultType,bool isUserGameStat = false)
	{
		m_GameModeTitle.text = ModeManager.GetModeTitle ();
		mIsOnlyStatusPage = isUserGameStat;
		Show ();
		// The tab panel starts hidden until ShowTabButton reveals it.
		ShowTabPanel (false);

		if (BattleTutorialPanel.isOpen) {
			BattleTutorialPanel.Instance.ShowUI (false, false);
		}

		// The stats-only path returns before the scores, result banners, tutorial hook and button
		// tweens.
		if (mIsOnlyStatusPage) {
			m_Tab.Open (1,false);
			m_StatsPanel.RefreshUI ();
			return;
		}

		if (Client.Instance != null && Client.Instance.TeamGameStat != null) {
			if (MainGame.InGameMode == GameMode.Melee) {
				U_BattleInfoBase.Instance.UpdateNow (false);
			} else {
				U_BattleInfoBase.Instance.UpdateNow (false);
			}

			m_RankPanel.SortData (U_Result_RankPanel.SortType.Rank);
			m_DetailPanel.SortData (U_Result_DetailPanel.SortType.TeamName);

			int myTeamScore = 0;
			int enemyTeamScore = 0;
			// The key equal to MainGame.TeamID is this team, and any other key is treated as the
			// enemy, so with several other teams the last one iterated wins. In bloody and loot
			// modes the score shown is the live team HP from the game UI rather than the stored
			// score.
			foreach (KeyValuePair<int,int> pair in Client.Instance.TeamGameStat.TeamScore) {
				if (pair.Key == MainGame.TeamID) {

					if (MainGame.InGameMode == GameMode.BloodyBattle && U_GameInfoUI.Instance != null) {
						myTeamScore = U_GameInfoUI.Instance.TeamUI.MyTeamHP;
					} else if (MainGame.InGameMode == GameMode.LootGame && U_GameInfoUI.Instance != null) {
						myTeamScore = U_GameInfoUI.Instance.LootGameUI.MyTeamHP;
					} else {
						myTeamScore = pair.Value;
					}

					m_MyTeamScore.text = myTeamScore.ToString();
				} else {
					if (MainGame.InGameMode == GameMode.BloodyBattle && U_GameInfoUI.Instance != null) {
						enemyTeamScore = U_GameInfoUI.Instance.TeamUI.EnemyTeamHP;
					} else if (MainGame.InGameMode == GameMode.LootGame && U_GameInfoUI.Instance != null) {
						enemyTeamScore = U_GameInfoUI.Instance.LootGameUI.EnemyTeamHP;
					} else {
						enemyTeamScore = pair.Value;
					}

					m_EnemyTeamScore.text = enemyTeamScore.ToString();
				}
			}

			switch (resultType) {
			case U_ResultComplete.ResultType.TeamResult:
			case U_ResultComplete.ResultType.TeamBloodResult:
			case U_ResultComplete.ResultType.LootGame:
				// A loot game is won only when the enemy score is zero or less and is otherwise
				// lost, so it never draws. Other team modes compare scores, so 3 to 3 is a draw
				// and 4 to 3 a victory.
				bool isWin = resultType == U_ResultComplete.ResultType.LootGame ? !(enemyTeamScore > 0) : myTeamScore > enemyTeamScore;
				if (isWin) {
					m_Victory.SetActive (true);
				} else if (myTeamScore < enemyTeamScore || (resultType == U_ResultComplete.ResultType.LootGame && enemyTeamScore > 0)) {
					m_Defeat.SetActive (true);
				} else {
					m_Draw.SetActive (true);
				}
				m_Score.SetActive (true);
				break;
			case U_ResultComplete.ResultType.MeleeResult:
				// Finds the local player's row by nickname and lights the badge with the same
				// index, stopping at the first match.
				for (int i = 0; i < U_BattleInfoBase.TotalList.Count; i++) {
					if (MainGame.RefTank != null) {
						if (U_BattleInfoBase.TotalList [i].Nickname == MainGame.RefTank.PlayerName) {
							m_No [i].SetActive (true);
							break;
						}
					}
				}
				break;
			}

			// Subscribes only while the per-account loot tutorial flag is 0; OnDestroy removes the
			// handler.
			if (PlayerPrefs.GetInt(U_BattleTutorialManager.SAVE_TUTORIAL_LOOTGAME_BATTLE + Client.Instance.SessionInfo.Account ,0) == 0) {
				U_BattleTutorialManager.OnNextStep += LootGameTutorial;
			}

			// Status code 2 shows the Done button directly; any other code shows Continue first.
			if (Client.Instance.SessionStatusCode == 2) {
				m_TweenPos_DoneBtn.Play();
			} else {
				m_TweenPos_ConinueBtn.Play ();
			}
		}
	}

	public void OpenTabContent(int page)
	{
		m_Tab.Open (page,false);
		m_StatsPanel.RefreshUI ();
	}

	/// <summary>
	/// In stats-only mode only Done appears; otherwise the tab panel and Quit appear, plus Battle
	/// Again when the team stats allow it.
	/// </summary>
	public void ShowTabButton()
	{
		if (mIsOnlyStatusPage) {
			m_TweenPos_DoneBtn.Play ();
		} else {
			ShowTabPanel (true);
			m_TweenPos_QuitBtn.Play ();
			if (Client.Instance.TeamGameStat.ShowBattleAgain) {
				m_TweenPos_BattleAgainBtn.Play ();
			}
		}
			
	}

	private void ShowTabPanel(bool visible)
	{
		m_TabPanel.alpha = visible ? 1.0f : 0.0f;
		m_TabPanel.interactable = visible;
		m_TabPanel.blocksRaycasts = visible;
	}

	private void OnBattleScoreInfoClick()
	{
		SoundMgr.ClickSound ();
		m_BattleScoreInfoPanel.OpenUI ();
	}
}
