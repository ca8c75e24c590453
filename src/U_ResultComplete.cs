/*
 * Builds and sequences the end-of-battle result screen. The client's OnGameStat and OnUserGameStat
 * events, subscribed in Awake, call the two static openers. Those set the static mResultType and
 * call Open, which closes the in-battle panels, blocks a second showing and dispatches on the
 * result type. Loot games drive their own tween chain here: the score group tween, then the
 * continue button or the ShowUserBoxBtn coroutine, then the quit and battle-again buttons. Other
 * types hand off to U_NewResultComplete. Button listeners, tween handlers and the tutorial hook
 * are wired during that flow and released in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using Ixvirex;
using Ixvirex.Tank.UI.V3;

[NullCheckable]
public class U_ResultComplete : UGUISingleton<U_ResultComplete>
{
    /// <summary>
    /// Selects the branch Open takes; None reaches Open's default case, which only logs an error.
    /// </summary>
    public enum ResultType
    {
        None,
        TeamResult,
        LeaveResult,
        MeleeResult,
        TeamBloodResult,
        LootGame
    }

    private const string RESULT_SCOREBOX_PATH = "Prefab/ResultComplete/Result_Complete";
    private const string RESULT_ITEM_PATH = "Prefab/ResultComplete/ResultItem";

    [AutoReference]
    public Button DoneBtn;
    [AutoReference]
    public Button ContinueBtn;
    [AutoReference]
    public Button QuitBattleBtn;
    [AutoReference]
    public Button BattleAgainBtn;
    [AutoReference]
    public Image ResultMsgImage;

    public RectTransform BattleInfoPanel;
    public RectTransform BattleInfoContent;
    [AutoReference]
    public Image AgainTutorialArrow;
    [AutoReference]
    public Image QuitTutorialArrow;

    public bool SKIP;

    public U_MyPerformancePanel MyPerformancePanel;
    public Text ColonText;
    public Text MScoreText;
    public Text EScoreText;


    public TweenVector2Property TweenPos_DoneBtn;
    public TweenVector2Property TweenPos_ConinueBtn;
    public TweenVector2Property TweenPos_QuitBtn;
    public TweenVector2Property TweenPos_BattleAgainBtn;
    public TweenVector2Property TweenGroup_MyPerformance;

    public TweenComponentGroup TweenGroup_ScoreShow;
    public TweenVector2Property TweenSize_BackGround;
    public TweenVector2Property TweenPos_AgainTutorialArrow;
    public TweenVector2Property TweenPos_QuitTutorialArrow;

    public Button ShareBtn;
    public Button WatchBtn;

    public U_BattleKOShow BattleKOShowControl;

    /// <summary>
    /// Set by Open after the first showing so that a second Open logs and returns; only Awake
    /// resets it, so each instance shows once.
    /// </summary>
    private bool ShowComplete = false;
    /// <summary>
    /// Lets DoneBtnShow play the Done tween at most once per Open; Open clears it before
    /// dispatching.
    /// </summary>
    private bool IsDoneRunComplete = false;
    /// <summary>
    /// Set when the battle tutorial manager advances a step, so that quitting calls TutorialFinal.
    /// </summary>
    private bool mLootGameTutorialFinal;

    [SerializeField]
    ResultType mDebugResultType = ResultType.None;
    /// <summary>
    /// Indexed by rank minus one, so ranks 1 to 6 map to entries 0 to 5; rank 2 gives
    /// "resault_2nd".
    /// </summary>
    private string[] RANKICON = new string[6] { "resault_1st", "resault_2nd", "resault_3rd", "resault_4th", "resault_5th", "resault_6th" };
    /// <summary>
    /// Static because the static openers assign it before touching the instance; it persists across
    /// instances, so a mode that OpenGameTeamStatUI does not map keeps the previous value.
    /// </summary>
    static ResultType mResultType;
    /// <summary>
    /// Gate for the ShowUserBoxBtn coroutine; only the loot-game branch of ShowTeamGameStat sets
    /// it.
    /// </summary>
    bool mIsShowUserBoxBtn;
    /// <summary>
    /// Captured by AddGameTeamStat; a value of 2 makes the score tween's completion skip the
    /// continue button.
    /// </summary>
    int mSessionStatusCode;
    string mAccount;
    UserGameStat mUserGameData;
    System.Func<bool> mCloseCallBack;
    /// <summary>
    /// Stays -1 until the melee branch of TeamScoreUI finds the local player's row.
    /// </summary>
    private int mMyRankNum = -1;

    /// <summary>
    /// True in the scene named "BattleUI", where ShowUserBoxBtn stops waiting on its own.
    /// </summary>
    private bool mRunInDebug
    {
        get
        {
            return Application.loadedLevelName == "BattleUI";
        }
    }

    [ContextMenu("顯示大結算")]
    public static void OpenGameTeamStatUI()
    {
        switch (MainGame.InGameMode)
        {
            case GameMode.LootGame:
                mResultType = ResultType.LootGame;
                break;
            case GameMode.Destroy:
                mResultType = ResultType.TeamResult;
                break;
            case GameMode.Melee:
                mResultType = ResultType.MeleeResult;
                break;
            case GameMode.BloodyBattle:
                mResultType = ResultType.TeamBloodResult;
                break;
            default:
                break;
        }

        GoogleTracker.LogScreen("遊戲大結算");

        Open();
    }

    [ContextMenu("顯示小結算")]
    public static void OpenGameStatUI()
    {
        mResultType = ResultType.LeaveResult;
        GoogleTracker.LogScreen("遊戲小結算");
        Open();
    }

    /// <summary>
    /// Disconnects and closes the tutorial, pause and battle-info panels before the duplicate and
    /// null checks, so those panels close even when nothing is shown. AddGameTeamStat runs after
    /// the dispatch, and mSessionStatusCode is only read later, when the score tween finishes.
    /// </summary>
    private static void Open()
    {
        if (Network.isClient)
        {
            Network.Disconnect();
        }
        if (BattleTutorialPanel.isOpen)
        {
            BattleTutorialPanel.Instance.ShowUI(false, false);
        }
        if (U_GamePauseUI.Instance != null)
        {
            U_GamePauseUI.Instance.Hide();
        }
        U_BattleInfoInGame.Instance.ClosePanel();

        if (U_ResultComplete.Instance != null && U_ResultComplete.Instance.ShowComplete)
        {
            Debug.LogError("顯示過兩次結算 正常是不應該這樣 如果看到這段 就要問SERVER了");
            return;
        }
        if (U_ResultComplete.Instance == null)
        {
            DebugHelper.LogError("沒有產生到結算的畫面");
            return;
        }
        U_ResultComplete.Instance.Show();
        U_ResultComplete.Instance.ShowComplete = true;
        U_ResultComplete.Instance.IsDoneRunComplete = false;
        switch (mResultType)
        {
            case ResultType.TeamResult:
            case ResultType.MeleeResult:
            case ResultType.LootGame:
                Instance.ShowTeamGameStat();
                break;
            case ResultType.LeaveResult:
                Instance.ShowGameStat();
                break;
            // If either team's HP reached zero, the KO animation plays first and ShowTeamGameStat
            // runs from its OnComplete; otherwise it runs at once, including when there is no game
            // info UI.
            case ResultType.TeamBloodResult:
                if (U_GameInfoUI.Instance != null)
                {
                    if (U_GameInfoUI.Instance.TeamUI.EnemyTeamHP <= 0 || U_GameInfoUI.Instance.TeamUI.MyTeamHP <= 0)
                    {
                        Instance.BattleKOShowControl.OnComplete += Instance.ShowTeamGameStat;
                        Instance.BattleKOShowControl.PlayKOAnimation();
                    }
                    else
                    {
                        Instance.ShowTeamGameStat();
                    }
                }
                else
                {
                    Instance.ShowTeamGameStat();
                }
                break;
            default:
                DebugHelper.LogError("沒有該結算類別");
                break;
        }

        Instance.AddGameTeamStat();
    }

    /// <summary>
    /// Loot games build the result here; the other team types go to U_NewResultComplete with false
    /// as the second argument, which ShowGameStat passes as true.
    /// </summary>
    public void ShowTeamGameStat()
    {
        CloseAllTankInputUI();

        if (mResultType == ResultType.LootGame)
        {
            DoneBtn.onClick.AddListener(DoneBtn_Click);
            ContinueBtn.onClick.AddListener(ContinueBtn_Click);
            QuitBattleBtn.onClick.AddListener(QuitBattleBtn_Click);
            BattleAgainBtn.onClick.AddListener(BattleAgainBtn_Click);

            // Texts and the result sprite are set before the score group tween plays; its
            // completion runs TweenGroup_ScoreShow_TweenCompleted.
            TeamScoreUI();
            TweenGroup_ScoreShow.Play();

            // Releases the ShowUserBoxBtn coroutine, which may already be waiting.
            mIsShowUserBoxBtn = true;
        } 
        else if (U_NewResultComplete.Instance != null)
        {
            U_NewResultComplete.Instance.Open(mResultType, false);
        }
    }

    /// <summary>
    /// Tests MainGame.InGameMode rather than mResultType, which is always LeaveResult on this path.
    /// </summary>
    public void ShowGameStat()
    {
        if (MainGame.InGameMode == GameMode.LootGame)
        {
            DoneBtn.onClick.AddListener(DoneBtn_Click);
            ContinueBtn.onClick.AddListener(ContinueBtn_Click);
            QuitBattleBtn.onClick.AddListener(QuitBattleBtn_Click);
            BattleAgainBtn.onClick.AddListener(BattleAgainBtn_Click);

            // The performance panel starts 0.3 seconds after it is played; it is played once the
            // background size tween completes.
            TweenGroup_MyPerformance.StartDelay = 0.3f;
            TweenSize_BackGround.TweenCompleted += (sender) =>
            {
                ShowUserScorePanel();
            };

            TweenSize_BackGround.Play();
            DoneBtnShow();
        }
        else if (U_NewResultComplete.Instance != null)
        {
            U_NewResultComplete.Instance.Open(mResultType, true);
        }
    }

    /// <summary>
    /// Takes a snapshot of the account, personal stats and session status code from the client.
    /// </summary>
    public void AddGameTeamStat()
    {
        mAccount = Client.Instance.SessionInfo.Account;
        mUserGameData = Client.Instance.MyGameStat;
        mSessionStatusCode = Client.Instance.SessionStatusCode;
    }

    /// <summary>
    /// Scores start at "0". Each client and recording subscription here is undone in OnDestroy. The
    /// Watch and Share listeners are added only if those buttons are active at this point, and
    /// Share also stays hidden once a video has been shared.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        MScoreText.text = "0";
        EScoreText.text = "0";
        ShowComplete = false;
        Client.Instance.OnSessionStatus += TeamGameStatBtnShow;
        Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
        Client.Instance.OnGameStat += OpenGameTeamStatUI;
        Client.Instance.OnUserGameStat += OpenGameStatUI;
        TweenGroup_ScoreShow.TweenCompleted += TweenGroup_ScoreShow_TweenCompleted;

        RecordVideoMgr.ShareNotify += OnShareNotify;
        bool isActiveWatch = RecordVideoMgr.IsButtonVisible;
        uGUITools.SetActive(WatchBtn,isActiveWatch);
        uGUITools.SetActive(ShareBtn, isActiveWatch && !RecordVideoMgr.IsShare);
        if (WatchBtn.IsActive())
        {
            WatchBtn.onClick.AddListener(WatchBtn_Click);
        }
        if (ShareBtn.IsActive())
        {
            ShareBtn.onClick.AddListener(ShareBtn_Click);
        }

        TweenPos_QuitBtn.TweenCompleted += TweenPos_QuitBtn_TweenCompleted;
        TweenPos_BattleAgainBtn.TweenCompleted += TweenPos_BattleAgainBtn_TweenCompleted;


    }

    /// <summary>
    /// Hides battle-again in friend-room matches.
    /// </summary>
    private void Start()
    {
        BattleAgainBtn.SetActive(!ClientObserver.IsFriendRoomMatch);
        mAccount = Client.Instance.SessionInfo.Account;
    }

    /// <summary>
    /// Also removes the tutorial step handler that TeamScoreUI may have added, then clears the
    /// client's stored game stats.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnSessionStatus -= TeamGameStatBtnShow;
        Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
        Client.Instance.OnUserGameStat -= OpenGameStatUI;
        Client.Instance.OnGameStat -= OpenGameTeamStatUI;
        RecordVideoMgr.ShareNotify -= OnShareNotify;
        U_BattleTutorialManager.OnNextStep -= LootGameTutorial;

        Client.Instance.ClearGameStat();
    }

    /// <summary>
    /// Hides Share after the recorder reports a share.
    /// </summary>
    private void OnShareNotify()
    {
        uGUITools.SetActive(ShareBtn,false);
    }

    /// <summary>
    /// Requires mMyRankNum between 1 and 6; at -1 the index is -2 and the array access throws.
    /// </summary>
    private void MeleeScoreUI()
    {
        UGUISpriteTool.ChangerSprite(ResultMsgImage, RANKICON[mMyRankNum - 1]);
        ResultMsgImage.SetNativeSize();
    }

    /// <summary>
    /// Each team-score entry whose key equals MainGame.TeamID is ours and every other entry is the
    /// enemy, so with several other teams the last one read wins. Bloody battles and loot games
    /// take remaining HP from the game info UI instead of the dictionary value.
    /// </summary>
    private void TeamScoreUI()
    {
        if (Client.Instance != null && Client.Instance.TeamGameStat != null)
        {
            int myScore = 0;
            int enemyScore = 0;
            foreach (KeyValuePair<int, int> teamscore in Client.Instance.TeamGameStat.TeamScore)
            {
                if (teamscore.Key == MainGame.TeamID)
                {
                    if (MainGame.InGameMode == GameMode.BloodyBattle && U_GameInfoUI.Instance != null)
                    {
                        myScore = U_GameInfoUI.Instance.TeamUI.MyTeamHP;
                    }
                    else if (MainGame.InGameMode == GameMode.LootGame && U_GameInfoUI.Instance != null)
                    {
                        myScore = U_GameInfoUI.Instance.LootGameUI.MyTeamHP;
                    }
                    else
                    {
                        myScore = teamscore.Value;
                    }
                    MScoreText.text = myScore.ToString();
                }
                else
                {
                    if (MainGame.InGameMode == GameMode.BloodyBattle && U_GameInfoUI.Instance != null)
                    {
                        enemyScore = U_GameInfoUI.Instance.TeamUI.EnemyTeamHP;
                    }
                    else if (MainGame.InGameMode == GameMode.LootGame && U_GameInfoUI.Instance != null)
                    {
                        enemyScore = U_GameInfoUI.Instance.LootGameUI.EnemyTeamHP;
                    }
                    else
                    {
                        enemyScore = teamscore.Value;
                    }
                    EScoreText.text = enemyScore.ToString();
                }
            }
            switch (mResultType)
            {
                case ResultType.TeamResult:
                case ResultType.TeamBloodResult:
                case ResultType.LootGame:
                    // Score texts and colon are hidden in loot games and shown for the team types.
                    ColonText.enabled = MScoreText.enabled = EScoreText.enabled = mResultType != ResultType.LootGame;
                    // Team result 5 to 3 gives victory and 3 to 3 a draw. A loot game wins when
                    // enemy HP is 0 or less and loses when it is above 0, so it never reaches the
                    // draw branch.
                    var isWin = mResultType == ResultType.LootGame ? enemyScore <= 0 : myScore > enemyScore;
                    if (isWin)
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, "resault_victory");
                    }
                    else if (myScore < enemyScore || (mResultType == ResultType.LootGame && enemyScore > 0))
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, "resault_defeat");
                    }
                    else
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, "resault_draw");
                    }
                    ResultMsgImage.SetNativeSize();
                    break;
                case ResultType.MeleeResult:
                    ColonText.enabled = MScoreText.enabled = EScoreText.enabled = false;
                    // The rank comes from the row whose nickname equals the local tank's player
                    // name; if none matches, mMyRankNum keeps its earlier value.
                    for (int i = 0; i < U_BattleInfoBase.TotalList.Count; i++)
                    {
                        if (MainGame.RefTank != null && U_BattleInfoBase.TotalList[i].Nickname == MainGame.RefTank.PlayerName)
                        {
                            mMyRankNum = U_BattleInfoBase.TotalList[i].Rank;
                            break;
                        }
                    }
                    UGUISpriteTool.ChangerSprite(ResultMsgImage, RANKICON[mMyRankNum - 1]);
                    ResultMsgImage.SetNativeSize();
                    break;
            }

            // The preference key is the tutorial constant plus the account; while it is still 0,
            // the next tutorial step marks the tutorial for completion on quit.
            if (PlayerPrefs.GetInt(U_BattleTutorialManager.SAVE_TUTORIAL_LOOTGAME_BATTLE + Client.Instance.SessionInfo.Account, 0) == 0)
            {
                U_BattleTutorialManager.OnNextStep += LootGameTutorial;
            }
        }
    }

    private void LootGameTutorial()
    {
        mLootGameTutorialFinal = true;
    }

    private void TeamGameStatBtnShow(int result, params string[] messages)
    {

    }

    /// <summary>
    /// Any later call is ignored until Open clears IsDoneRunComplete.
    /// </summary>
    private void DoneBtnShow()
    {
        if (!IsDoneRunComplete)
        {
            IsDoneRunComplete = true;
            TweenPos_DoneBtn.Play();
        }
    }

    /// <summary>
    /// Each call adds another completion handler before playing the performance tween.
    /// </summary>
    private void ShowUserScorePanel()
    {
        TweenGroup_MyPerformance.TweenCompleted += TweenPos_MyPerformance_TweenCompleted;
        TweenGroup_MyPerformance.Play();
    }

    /// <summary>
    /// Deactivates every child of the tank input UI except those whose name contains "OtherPanel".
    /// </summary>
    private void CloseAllTankInputUI()
    {
        if (U_TankInput.Instance != null)
        {
            for (int i = 0; i < U_TankInput.Instance.transform.childCount; i++)
            {
                if (U_TankInput.Instance.transform.GetChild(i).name.Contains("OtherPanel"))
                    continue;
                Utility.SetActive(U_TankInput.Instance.transform.GetChild(i), false);
            }
        }
    }

    private void GoToGarage()
    {
        SceneMgr.LoadLevel("Transition");
    }

    /// <summary>
    /// Shows the battle-again hint arrow only for accounts below level 3.
    /// </summary>
    private void TweenPos_BattleAgainBtn_TweenCompleted(TweenPlayableComponent sender)
    {
        if (Client.Instance.SessionInfo.Level < 3)
        {
            AgainTutorialArrow.enabled = true;
            TweenPos_AgainTutorialArrow.Play();
        }
    }

    /// <summary>
    /// The quit hint arrow needs reward data at exactly level 3, a non-leave result and personal
    /// stats present.
    /// </summary>
    private void TweenPos_QuitBtn_TweenCompleted(TweenPlayableComponent sender)
    {
        if (NewLevelUpUI.RewardData == null)
            return;
        if (NewLevelUpUI.RewardData.Level != 3)
            return;

        if (mResultType != ResultType.LeaveResult && Client.Instance.MyGameStat != null)
        {
            QuitTutorialArrow.enabled = true;
            TweenPos_QuitTutorialArrow.Play();
        }
    }

    /// <summary>
    /// Sends an analytics event for stored modes 0, 1 and 3, but none for other values. It then
    /// rejoins using the stored mode and -99.
    /// </summary>
    private void BattleAgainBtn_Click()
    {
        SoundMgr.ClickSound();
        switch (AccountPrefs.GetInt("GAME_MODE", 0))
        {
            case 0:
                GoogleTracker.PlayModeEvent("再玩一局=>殲滅模式",string.Empty);
                break;
            case 1:
                GoogleTracker.PlayModeEvent("再玩一局=>亂鬥模式",string.Empty);
                break;
            case 3:
                GoogleTracker.PlayModeEvent("再玩一局=>血戰模式",string.Empty);
                break;
        }

        Client.Instance.AutoJoinGame(AccountPrefs.GetInt("GAME_MODE", 0), -99);
    }

    /// <summary>
    /// Handler for the client's OnLeaveRoom.
    /// </summary>
    private void Instance_OnLeaveRoom(int result, params string[] messages)
    {
        // Returns to the transition scene only on success.
        if (result == (int)Client.Cmd.CommandResultType.Success)
            GoToGarage();
    }

    /// <summary>
    /// Destroying this object runs OnDestroy, which unsubscribes every handler.
    /// </summary>
    private void QuitBattleBtn_Click()
    {
        SoundMgr.ClickSound();
        if (mLootGameTutorialFinal)
        {
            U_BattleTutorialManager.TutorialFinal();
        }
        GoToGarage();
        Destroy(gameObject);
    }

    /// <summary>
    /// Hides itself, then shows the performance panel, fades out the battle info and opens tab 1 of
    /// the new result screen.
    /// </summary>
    private void ContinueBtn_Click()
    {
        SoundMgr.ClickSound();
        ContinueBtn.SetActive(false);
        ShowUserScorePanel();
        U_BattleInfoInGame.FadeOut();
        U_NewResultComplete.Instance.OpenTabContent(1);
    }

    /// <summary>
    /// Ends the same way as Quit.
    /// </summary>
    private void DoneBtn_Click()
    {
        SoundMgr.ClickSound();
        QuitBattleBtn_Click();
    }

    private void WatchBtn_Click()
    {
        RecordVideoMgr.PlayLastRecording();
    }

    private void ShareBtn_Click()
    {
        RecordVideoMgr.ShareVideo();
    }

    /// <summary>
    /// A leave result ends with the Done button; other results wait for the quit and battle-again
    /// buttons. The panel is filled from the client's current personal stats.
    /// </summary>
    private void TweenPos_MyPerformance_TweenCompleted(TweenPlayableComponent sender)
    {
        if (mResultType == ResultType.LeaveResult)
        {
            DoneBtnShow();
        }
        else
        {
            StartCoroutine(ShowUserBoxBtn());
        }
        MyPerformancePanel.RefreshUIData(Client.Instance.MyGameStat);
    }

    /// <summary>
    /// Removes itself so that it runs once. Unless the session status code is 2, the continue tween
    /// plays; otherwise it goes straight to the quit and battle-again buttons.
    /// </summary>
    private void TweenGroup_ScoreShow_TweenCompleted(TweenPlayableComponent sender)
    {
        TweenGroup_ScoreShow.TweenCompleted -= TweenGroup_ScoreShow_TweenCompleted;

        if (mSessionStatusCode != 2 && TweenPos_ConinueBtn != null)
        {
            TweenPos_ConinueBtn.Play();
        }
        else
        {
            StartCoroutine(ShowUserBoxBtn());
        }
        U_BattleInfoInGame.FadeIn();

        if (Client.Instance != null && Client.Instance.MyGameStat != null && Client.Instance.MyGameStat.IsBestScore)
        {
            U_BattleInfoInGame.PlayBestScore();    
        }
    }

    /// <summary>
    /// Polls once per frame until mIsShowUserBoxBtn is set. The quit tween always plays after that,
    /// and battle-again plays only when the team stats allow it.
    /// </summary>
    IEnumerator ShowUserBoxBtn()
    {
        while (!mIsShowUserBoxBtn)
        {
            yield return null;
            if (mRunInDebug)
                mIsShowUserBoxBtn = true;
        }
        TweenPos_QuitBtn.Play();
        if (Client.Instance.TeamGameStat.ShowBattleAgain)
        {
            TweenPos_BattleAgainBtn.Play();
        }
        
    }
}
