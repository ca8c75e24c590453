/*
 * Drives the lobby's rotating carousel of game-mode buttons and routes a chosen mode to its panel
 * or battle setup. The server's mode list arrives through Instance_OnLobbyBattleOpen; UIStateSet
 * folds some modes into two group entries, builds the active button lists and opens the panel when
 * an open request is pending. Drags and side clicks set mMoveRect, which Update turns into
 * BaseAngle rotation; UIRotation places the buttons on an ellipse and UISort restacks them by
 * depth and makes the front one current. A center click or DirectOpenTargetMode asks the server to
 * check the driver bag, and its reply calls OnModeChose. mNowMode, mWaitCheckDriverCommand and
 * mDirectOpen carry state between these steps.
 */
using UnityEngine;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using WaitingProcessManager = UIWaitingOpenManager;

namespace Ixvirex.Tank.UI.V3
{
    public class GameModeUI : MonoSingleton<GameModeUI>, IEventSystemHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IPopPanel
    {
        /// <summary>
        /// Members are compared with the server's mode list as strings of their integer values, so
        /// the numbers must match what the server sends. RealTime and UnRealTime are group entries
        /// that UIStateSet adds in place of the modes it folds away; None means no mode is
        /// selected.
        /// </summary>
        public enum GameMode
        {
            RealTime = 99,
            UnRealTime = 100,
            DeathMatchMode = 0,
            TeamMatchMode = 1,
            TacticMode = 2,
            BloodyBattleMode = 3,
            MutliMode = 4,
            ExperienceMode = 5,
            LootMode = 6,
            TutorialMode = 7,
            None = 999
        }
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.GAME_MODE_UI; }
        }
        private const string MISSION_PREFAB_PATH = "Prefab/Lobby3/GameModeUI/MissionPanel";

        public bool ReRunRootCamera = true;
        public bool ShowAnimation = true;
        public bool IsTacticsBuyTank = false;
        public bool IsOpen = false;
		public bool OpenResquestChecking = false;
        /// <summary>
        /// Ellipse radii for button layout: x = cos(angle) * CircleWidth, y = sin(angle) *
        /// CircleHeight, z = sin(angle) * CircleDepth. UIStateSet raises the width to 550 when
        /// there are more than six entries.
        /// </summary>
        public float CircleWidth = 420;
        public float CircleHeight = 140;
        public float CircleDepth = 700;
        /// <summary>
        /// The center, right and left positions are captured by AnimationHandler after the intro
        /// tween; OnModeClick matches a click to one of them within 0.5 units.
        /// </summary>
        public Vector3 UICenterPosition;
        public Vector3 UIRightPosition;
        public Vector3 UILeftPosition;
        public int ModeCount = 0;
        /// <summary>
        /// Gets the layout position of each button the first time Show places it.
        /// </summary>
        public List<Vector3> UIOriginPosList = new List<Vector3>();

        /// <summary>
        /// Serialized pool holding every mode button. Awake hooks clicks on each one, and
        /// UIStateSet picks the active subset from it by Id.
        /// </summary>
        public List<GameObject> OriginButtonList;
        public List<RectTransform> OriginButtonRectList;
        public List<MainModeObj> OriginButtonScriptList;
        /// <summary>
        /// Active buttons in slot order; slot i sits at angle BaseAngle - 90 + i * AngleRect.
        /// </summary>
        private List<MainModeObj> MainButtonList = new List<MainModeObj>();
        private List<RectTransform> MainButtonRectList = new List<RectTransform>();
        private List<string> mIndexArr = new List<string>();
        /// <summary>
        /// Holds the same rects as MainButtonRectList, re-sorted by depth each frame; the last
        /// element is the front button.
        /// </summary>
        private List<RectTransform> mButtonSortList = new List<RectTransform>();
        private GameMode mNowMode = GameMode.None;
        /// <summary>
        /// Holds the target passed to DirectOpenTargetMode even when the carousel is not built yet;
        /// InitialUISet reads it to finish a pending direct open.
        /// </summary>
        private GameMode mNowModeTemp = GameMode.None;
        private RectTransform mNowButtonRect;
        private MainModeObj mNowButtonScript;
        private float mVelocity = 0;
        private float mMoveValue = 0;
        /// <summary>
        /// Signed turning value in degrees. Update adds a fifth of it to BaseAngle each frame while
        /// it is non-zero, and a non-zero value also blocks mode clicks.
        /// </summary>
        private float mMoveRect = 0;
        private float mSensitivity = 5;
        private float mUIDragRange = 5;
        private float mScaleNumber = 10;
        /// <summary>
        /// AngleRect is the degrees between slots (360 / ModeCount); BaseAngle is the carousel's
        /// rotation, wrapped into (-360, 360) by the % in Update.
        /// </summary>
        private float AngleRect;
        private float BaseAngle;
        /// <summary>
        /// Fallback mode list used when the server sends an empty list or no list has been cached.
        /// </summary>
        private static string[] DEFAULT_MODE_ARR = new[] { "0", "2", "4", "6", "3", "1", "5" };
        /// <summary>
        /// Passed to AchievementLink.OpenLink when a direct open finishes in InitialUISet;
        /// ClosePopUI resets it to 0.
        /// </summary>
        public static int LinkNumber = 0;

        #region Target Set
        [SerializeField]
        private CanvasGroup UICanvasGroup;
        [SerializeField]
        private Text m_TipsText;
        [SerializeField]
        private TweenVector2Property m_TweenTips1;
        [SerializeField]
        private TweenFloatProperty m_TweenTips2;
        [SerializeField]
        private TweenComponentGroup m_BtnTweenGroup;
        [SerializeField]
        private CountdownText m_LootGameCT;
        private bool mNewAnnounce = false;
        /// <summary>
        /// True while a driver-bag check is awaiting the server; it blocks clicks and is cleared by
        /// the reply handlers, by the 3-second WaitCommandTimer, by OnModeChose or by ClosePopUI.
        /// </summary>
        private bool mWaitCheckDriverCommand;
        /// <summary>
        /// Set by DirectOpenTargetMode and cleared at the end of OnModeChose; while it is set,
        /// manual mode clicks are ignored.
        /// </summary>
        private bool mDirectOpen = false;
        #endregion
        /// <summary>
        /// Subscribes to the client events this panel reacts to. If a mode list is already cached
        /// and an open request is pending, it builds the carousel right away instead of waiting for
        /// the next server reply.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Client.Instance.OnEveryDayMission += Instance_OnEveryDayMission;
            Client.Instance.OnLobbyAnnounce += Instance_OnLobbyAnnounce;
            Client.Instance.OnDriverFullCheck += Instance_OnCheckDriverNum;
            Client.Instance.OnBuyDriverSpace += Instance_OnBuyDriverSpace;
            Client.Instance.OnExpBattleInfo += Instance_OnExpBattleInfo;
            Client.Instance.OnLobbyBattleOpen += Instance_OnLobbyBattleOpen;
            Client.Instance.OnLootGameStatus += Instance_OnLootGameStatus;
            Client.Instance.OnLobbyExp2LvReward += Instance_OnLobbyExp2LvReward;
            for (int i = 0; i < OriginButtonScriptList.Count; ++i)
            {
                MainModeObj Btn = OriginButtonScriptList[i];
                Btn.OnClickAction += OnModeClick;
            }

            if (Client.Instance.LobbyModeArrData.Length > 0 && OpenResquestChecking)
            {
                this.UIStateSet(Client.Instance.LobbyModeArrData);
            }

        }
        /// <summary>
        /// Rotation runs only when the panel is open, the intro animation is done and mMoveRect is
        /// non-zero. Example: with 6 modes AngleRect is 60, a drag sets mMoveRect to 60, and
        /// BaseAngle advances 12 degrees per frame, reaching the next slot after five frames.
        /// </summary>
        private void Update()
        {
            if (ShowAnimation || !IsOpen || mMoveRect == 0) 
                return;
            if (mMoveRect != 0)
            {
                mMoveValue = mMoveRect / mSensitivity;
                BaseAngle += mMoveValue;
            }
            else
            {
                mScaleNumber = Mathf.Round(BaseAngle / AngleRect);
                float TargetAngle = mScaleNumber * AngleRect;
                BaseAngle = Mathf.SmoothDampAngle(BaseAngle, TargetAngle, ref mVelocity, Time.deltaTime);
            }
            BaseAngle %= 360;
            // Repositions the buttons, then re-sorts them; UISort also makes the new front button
            // current, which is the rect tested below.
            UIRotation();
            UISort();
            // Rotation stops at the first frame where the front button is within 0.5 units of the
            // captured center position.
            if (mNowButtonRect != null && Vector3.Distance(UICenterPosition, mNowButtonRect.anchoredPosition3D) < 0.5f)
            {
                mMoveRect = 0;
            }
        }
        /// <summary>
        /// Removes the same eight client subscriptions added in Awake, so the event source no
        /// longer holds handlers on a destroyed object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnEveryDayMission -= Instance_OnEveryDayMission;
            Client.Instance.OnLobbyAnnounce -= Instance_OnLobbyAnnounce;
            Client.Instance.OnDriverFullCheck -= Instance_OnCheckDriverNum;
            Client.Instance.OnBuyDriverSpace -= Instance_OnBuyDriverSpace;
            Client.Instance.OnExpBattleInfo -= Instance_OnExpBattleInfo;
            Client.Instance.OnLobbyBattleOpen -= Instance_OnLobbyBattleOpen;
            Client.Instance.OnLootGameStatus -= Instance_OnLootGameStatus;
            Client.Instance.OnLobbyExp2LvReward -= Instance_OnLobbyExp2LvReward;
        }
        
        /// <summary>
        /// Marks an open request as pending and asks the server for the mode list. The reply
        /// reaches UIStateSet through Instance_OnLobbyBattleOpen, and the pending flag makes it
        /// open the panel.
        /// </summary>
        private static void CheckGameModeState()
        {
            Instance.OpenResquestChecking = true;
            Socket.WriteSocket("lobby_battle_open");
        }
        /// <summary>
        /// Requests the loot game status; the reply is handled by Instance_OnLootGameStatus.
        /// </summary>
        private static void CheckLootGameTimeState()
        {
            Socket.WriteSocket("loot_game_status");
        }
        /// <summary>
        /// Rebuilds the carousel from a list of mode ids. Example: the default list
        /// {"0","2","4","6","3","1","5"} splits into hot {3,1}, grouped {2,6,5} and left {0,4},
        /// giving {"0","4","99","100"}, so ModeCount is 4 and AngleRect is 90.
        /// </summary>
        private void UIStateSet(string[] mArr)
        {
            mIndexArr = new List<string>(mArr);

            List<string> hotList = new List<string>();
            List<string> newList = new List<string>();
            List<string> left = new List<string>();
            // 熱門排後面
            for (int i = 0; i < mIndexArr.Count; i++)
            {
                if (mIndexArr[i] == ((int)GameMode.TeamMatchMode).ToString() || mIndexArr[i] == ((int)GameMode.BloodyBattleMode).ToString())
                {
                    hotList.Add(mIndexArr[i]);
                    continue;
                }
                if (mIndexArr[i] == ((int)GameMode.ExperienceMode).ToString() || mIndexArr[i] == ((int)GameMode.TacticMode).ToString() || mIndexArr[i] == ((int)GameMode.LootMode).ToString())
                {
                    newList.Add(mIndexArr[i]);
                    continue;
                }
                left.Add(mIndexArr[i]);
            }

            mIndexArr.Clear();
            mIndexArr = left;
            
            // The folded modes get no buttons of their own; one RealTime entry stands for the hot
            // group and one UnRealTime entry stands for the other group, each added only if its
            // group is non-empty.
            if (hotList.Count > 0)
                mIndexArr.Add(((int)GameMode.RealTime).ToString());
            if (newList.Count > 0)
                mIndexArr.Add(((int)GameMode.UnRealTime).ToString());


            ModeCount = mIndexArr.Count;

            if (ModeCount > 6)
                CircleWidth = 550;

            // The lists are cleared so that every server reply rebuilds them from scratch rather
            // than appending duplicates.
            if (MainButtonList.Count > 0)
                MainButtonList.Clear();

            if (MainButtonRectList.Count > 0)
                MainButtonRectList.Clear();

            if (mButtonSortList.Count > 0)
                mButtonSortList.Clear();

            m_TipsText.text = string.Empty;
            for (int i = 0; i < ModeCount; i++)
            {
                // int.Parse throws on a non-numeric id, and an id with no matching pool button
                // gives a null Btn, which throws on Btn.Rect.
                MainModeObj Btn = OriginButtonScriptList.Find(o => ((int)o.Id) == int.Parse(mIndexArr[i]));
                MainButtonList.Insert(i, Btn);
                // Reverse sibling order puts the first entry on top until UISort restacks by
                // depth.
                Btn.Rect.SetSiblingIndex(ModeCount - i - 1);
                MainButtonRectList.Insert(i, Btn.Rect);
            }
            mButtonSortList.AddRange(MainButtonRectList);
            // With ModeCount 0 the float division gives infinity, and the three indices below
            // clamp to 0.
            AngleRect = 360f / ModeCount;
            // Indexes into the depth-sorted list: the last element is the front button and the two
            // before it are its neighbours. With 4 modes these are 3, 2 and 1.
            mFrontIndex = (ModeCount - 1) < 0 ? 0 : (ModeCount - 1);
            mSecondIndex = (ModeCount - 2) < 0 ? 0 : (ModeCount - 2);
            mThirdIndex = (ModeCount - 3) < 0 ? 0 : (ModeCount - 3);
            // The panel stays invisible until Show sets alpha back to 1.
            UICanvasGroup.alpha = 0;
            // This branch runs only when the list answers an open request; otherwise the list is
            // stored and the waiting-process manager is told to start its check.
            if (OpenResquestChecking)
            {
                /**
                 * 收到主選單資訊封包那一刻才check所有的state
                 * OpenResquestChecking不在把CheckGameModeState那一段(for loop)重新執行
                 */
                OpenResquestChecking = false;

                mMoveRect = 0;
                // A pending tactics tank purchase skips opening once and clears the flag.
                if (IsTacticsBuyTank) { IsTacticsBuyTank = false; return; }
                CheckUILockState();
                // Goes through the panel manager when no panel is stacked; otherwise shows the
                // carousel directly without pushing it.
                if (UIPanelManager.PopItemsIsEmpty && !IsTacticsBuyTank)
                    Open();
                else
                    OpenInitial(true);
                //點在最頂層，需要立即開啟 比方說選角選完武器後
                if (Lobby.Instance.ActionWhenOpenPrepareBattle != Lobby.LobbyAction.NONE)
                {
                    // When the lobby has a pending action, battle preparation opens at once in
                    // death-match mode on top of the carousel.
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, GameMode.DeathMatchMode);
                }
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.SetStartCheck();
            }
        }
        /// <summary>
        /// Re-enables the component so Update runs again. While an open request is pending it
        /// returns early, because UIStateSet will open the panel when the list arrives. When the
        /// panel is pushed and no tutorial process is running, it notifies the waiting manager.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            enabled = true;
            if (OpenResquestChecking)
                return;

            OpenInitial(true);

            if (isPush == true && !MonoSingleton<WaitingProcessManager>.Instance.IsProcessExecuting(WaitingProcessManager.ProcessType.TeachManager))
                WaitingProcessManager.OnCloseUI();
        }
        /// <summary>
        /// Undoes everything an open set up: it blocks clicks, clears the pending driver check and
        /// rotation, stops the timer, hides the lobby widgets and disables Update. The timer can be
        /// stopped by name only because CheckDriverBoxBomb started it by name.
        /// </summary>
        public void ClosePopUI()
        {
            OpenResquestChecking = false;
            UIOpenClick(false);
            mWaitCheckDriverCommand = false;
            mMoveRect = 0;
            StopCoroutine("WaitCommandTimer");
            OpenInitial(false);
            enabled = false;
            LinkNumber = 0;
        }
        /// <summary>
        /// Shows or hides the lobby widgets that go with the carousel. The root camera animation
        /// replays on each open unless ReRunRootCamera was set false, which skips one replay and
        /// then resets to true.
        /// </summary>
        void OpenInitial(bool state)
        {
            if (state)
            {
                Lobby.Instance.MainMenu.Show(state);
                Lobby.Instance.Info.ShowHomeBtn(!state);
                Lobby.Instance.Info.ShowAnnounceBtn(Client.Instance.LobbyAnnounce != null && state);
                Lobby.Instance.SideBar_Right.CheckNotify();
				RealTimeModeUI.Instance.NeedRefresh3DCamera = false;
				UnRealTimeModeUI.Instance.NeedRefresh3DCamera = false;
            }
            else
            {
                Lobby.Instance.Info.ShowAnnounceBtn(false);
            }
            Show(state);
            if (Lobby.Instance.Info.TopInfo.InfoType != TopInfoManager.TopInfoType.None)
            {
                Lobby.Instance.Info.TopInfo.ShowTopInfo(TopInfoManager.TopInfoType.None);
            }                        
            Lobby.Instance.Info.TopInfo.ShowRightInfo(state);
            Lobby.Instance.Info.ShowNewbieGiftpackBtn(state);
            Lobby.Instance.Info.SetLevelRewardVisible(state);
            Lobby.Instance.Info.ShowNewUserBonusBtn(state);
            Lobby.Instance.Info.ShowPettyGiftpackBtn(state);
            Lobby.Instance.SideBar_Right.Show(state);
            Lobby.Instance.SideBar_Left.Show(state);
            Lobby.Instance.Info.ShowVipBonusBtn(Client.Instance.SessionInfo.VipExpire);
            if (state && ReRunRootCamera)
            {
                LobbySceneAnimator.Instance.RootScene();
            }
            else
            {
                ReRunRootCamera = true;
            }
        }
        /// <summary>
        /// Does not open directly: it requests a fresh mode list, and the panel opens when the
        /// reply reaches UIStateSet.
        /// </summary>
        public static void OpenAfterRemoveAll()
        {
            CheckGameModeState();
        }
        public static void Open()
        {
            UIPanelManager.Open(Instance, true);
        }

		/// <summary>
		/// Waits for the carousel turn started by DirectOpenTargetMode, then either runs the
		/// driver-bag check or chooses the current mode directly.
		/// </summary>
		private IEnumerator AutoJoinMode(float time,bool checkDriver)
		{
			yield return new WaitForSeconds (time);
			if (checkDriver) {
				Instance.CheckDriverBoxBomb ();
			}
            else {
                OnModeChose(this.mNowMode);
			} 		
		}

        #region UI Drag Handler       
		public void OnBeginDrag(PointerEventData eventData)
		{
            if(TeachManager.Guideing)
            {
                return;
            }
            SoundMgr.PlaySfx2D("ui_swipe_effect");
        }
        /// <summary>
        /// Only the drag direction counts, not its distance: each drag event sets mMoveRect to plus
        /// or minus one slot angle, so a drag starts a turn toward the next slot.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (TeachManager.Guideing || (Input.touchCount > 1))
                return;
            if (eventData.delta.x > 0)
            {
              mMoveRect = AngleRect;

            }
            else if (eventData.delta.x < 0)
            {
                mMoveRect = -AngleRect;
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (TeachManager.Guideing)
            {
                return;
            }
            DebugWindow.UnLockCmd(mMoveRect > 0 ? 587 : 97);
        }
        #endregion 

        /// <summary>
        /// Ignores clicks while closed, animating, turning, waiting for the driver check,
        /// multi-touching or direct-opening. Otherwise it makes the clicked button current and
        /// shows its tip, then acts by position: the right neighbour turns the carousel by minus
        /// one slot, the left neighbour by plus one slot, and the center button opens its mode or
        /// shows its lock info.
        /// </summary>
        private void OnModeClick(GameMode id, Vector3 clickUIPos, bool isOpen)
        { 
            if (!IsOpen || ShowAnimation || mMoveRect != 0 || mWaitCheckDriverCommand || Input.touchCount > 1)
                return;
            if (mDirectOpen)
                return;
            
            SetNowButton(id);
            m_TweenTips1.Play();
            m_TweenTips2.Play();
            if(mNowButtonScript != null)
            {
                m_TipsText.text = Localization2.Localize(mNowButtonScript.TipsId);
            }

            if (Vector3.Distance(UIRightPosition, clickUIPos) <= 0.5f)
                mMoveRect = -(360 / (float)MainButtonList.Count);
            else if (Vector3.Distance(UILeftPosition, clickUIPos) <= 0.5f)
                mMoveRect = 360 / (float)MainButtonList.Count;
            else if (mNowButtonRect != null && mNowButtonScript != null && Vector3.Distance(UICenterPosition, clickUIPos) <= 0.5f)
            {
                // isOpen comes from the button; when it is false, LockInfoCheck runs instead of
                // opening the mode.
                if (!isOpen)
                   mNowButtonScript.LockInfoCheck();
                else
                {
                    DirectOpenTargetMode(id);
                    EventTriggerLog.GameModeClickEvent(id);
                }
            }
        }
        /// <summary>
        /// Throws if the mode has no active button, for example a mode folded into a group entry by
        /// UIStateSet.
        /// </summary>
        private void SetNowButton(GameMode nowMode)
        {
            mNowMode = nowMode;
            mNowButtonScript = MainButtonList.Find(btn => btn.Id == mNowMode);
            mNowButtonRect = mNowButtonScript.Rect;
            m_TipsText.text = Localization2.Localize(mNowButtonScript.TipsId);
        }

        #region Call From Outside
        /// <summary>
        /// Entry point for opening a mode from elsewhere. The target and directOpen are stored
        /// before the empty check, so a call made before the carousel is built still counts in
        /// InitialUISet. With turnUI the carousel turns toward the target's slot and AutoJoinMode
        /// continues after the turn; without it the mode is chosen at once.
        /// </summary>
        public static void DirectOpenTargetMode(GameMode targetMode, bool checkDriver = true, bool directOpen = false, bool turnUI = false)
        {

            Instance.mNowModeTemp = targetMode;
            Instance.mDirectOpen = directOpen;
            if (Instance.MainButtonRectList.Count == 0)
                return;

            Instance.mNowMode = targetMode;
            if (turnUI)
            {
                int CenterTargetIndex = 0;
                for (int i = 0; i < Instance.mButtonSortList.Count; i++)
                {
                    if (Instance.MainButtonRectList[i].GetComponent<MainModeObj>().Id == targetMode)
                    {
                        CenterTargetIndex = Instance.MainButtonRectList[i].GetComponent<MainModeObj>().PosId;
                        break;
                    }
                }
                float WaitTime = 0;
                if(Instance.mNowButtonScript.Id != targetMode)
                {
                    // Turns by the shorter way from the target's first slot. Example: with 6
                    // modes, PosId 4 gives 4 - 3 > 0, so mMoveRect is 60 * 2 = 120; PosId 2 gives
                    // -60 * 2 = -120. The carousel then moves that many slots per five frames and
                    // stops when a button reaches the center.
                    if (CenterTargetIndex - Instance.ModeCount / 2 > 0)
                        Instance.mMoveRect = Instance.AngleRect * (Instance.ModeCount - CenterTargetIndex);
                    else
                        Instance.mMoveRect = -Instance.AngleRect * CenterTargetIndex;
                    // One second is allowed for the turn; if the target is already current,
                    // AutoJoinMode runs with no wait.
                    WaitTime = 1;
                }

                if (directOpen)
                Instance.StartCoroutine(Instance.AutoJoinMode(WaitTime, checkDriver));
                return;
            }
            Instance.mNowMode = Instance.mNowModeTemp;
            if (checkDriver)
				Instance.CheckDriverBoxBomb ();
			else {
				Instance.OnModeChose (Instance.mNowMode);
            }
                
        }
        #endregion

        #region Check State After Refresh
        /// <summary>
        /// Calls ButtonSet(false) on every active button. It runs when the carousel is built or
        /// opened and after a level change.
        /// </summary>
        public void CheckUILockState()
        {
            if (MainButtonList.Count > 0)
            {
                for (int i = 0; i < ModeCount; i++)
                {
                    MainButtonList[i].ButtonSet(false);
                }
            }
        }       
        /// <summary>
        /// Blocks further clicks until the server answers in Instance_OnCheckDriverNum. The
        /// 3-second timer is started by name so that ClosePopUI and OnModeChose can stop it.
        /// </summary>
        private void CheckDriverBoxBomb()
        {
            mWaitCheckDriverCommand = true;
            Socket.WriteSocket("check_driver_bag_overflow");
            StartCoroutine("WaitCommandTimer");
        }
        /// <summary>
        /// Clears the wait flag after 3 seconds so that clicks do not stay blocked if no reply
        /// arrives.
        /// </summary>
        private IEnumerator WaitCommandTimer()
        {
            yield return new WaitForSeconds(3f);
            mWaitCheckDriverCommand = false;
        }
        #endregion

        #region ChoseTargetMode
        /// <summary>
        /// Branches on the field mNowMode, so callers must set it before calling. Each case records
        /// a log label with the player level, then clears mDirectOpen and sends the tracking event;
        /// a value with no case sends empty strings.
        /// </summary>
        private void OnModeChose(GameMode targetMode)
        {
            SoundMgr.PlaySfx2D("ui_click_effect");
            ExperienceModeUI.EXPERIENCE_MODE_CHECK = false;
            MultiRoomUI.MULTI_MODE_CHECK = false;
            string LogType = string.Empty;
            string LogTypeValue = string.Empty;
            switch (mNowMode)
            {
                case GameMode.DeathMatchMode:
                    LogType = "進入殲滅模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, mNowMode);
                    TeachManager.StepEndGoNext(403);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                case GameMode.RealTime:
                    LogType = "進入連線模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    UIPanelManager.Open(RealTimeModeUI.Instance);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                case GameMode.UnRealTime:
                    LogType = "進入單人模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    UIPanelManager.Open(UnRealTimeModeUI.Instance);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                case GameMode.LootMode:
                    LogType = "進入掠奪模式";
                    LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);

                    LootGame.Initial(Lobby.Instance.UITop);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                // Closing first also stops the timer and clears the wait flag. The coroutine still
                // runs because disabling a MonoBehaviour does not stop its coroutines.
                case GameMode.TacticMode:
                    LogType = "開啟戰役模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    ClosePopUI();
                    StartCoroutine(GoTacticsMode());
                    break;
                case GameMode.MutliMode:
                    LogType = "進入組隊模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, mNowMode);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                case GameMode.TeamMatchMode:
                    LogType = "進入亂鬥模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, mNowMode);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                case GameMode.BloodyBattleMode:
                    LogType = "進入血戰模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, mNowMode);
                    StopCoroutine("WaitCommandTimer");
                    mWaitCheckDriverCommand = false;
                    break;
                // The wait flag stays set here and is cleared when the experience battle info
                // reply arrives.
                case GameMode.ExperienceMode:
                    LogType = "進入升級模式"; LogTypeValue = LogType + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    Socket.WriteSocket("exp_battle_info");
                    break;
            }
            mDirectOpen = false;
            GoogleTracker.PlayModeEvent(LogType, LogTypeValue);
        }
        /// <summary>
        /// Locks the panel manager, loads the tactics prefab, shows its loading text and waits 0.3
        /// seconds before Begin.
        /// </summary>
        private IEnumerator GoTacticsMode()
        {
            UIPanelManager.Lock();
            Instantiate(Resources.Load("Tactics/Prefabs/Tactics"));
            Tactics.Instance.Modal.LoadingPanel.Show(Localization2.Localize("inf182") + "...");
            yield return new WaitForSeconds(0.3f);
            Tactics.Instance.Begin();
        }
        #endregion
        #region 2016.05.23 上架前新手is渾沌問題 因遊戲已經不能再改架構 故在此加上log訊息判斷使用者是否有按到任一連線模式的btn
        /// <summary>
        /// Sends the event only once per device, using a PlayerPrefs key as the marker.
        /// </summary>
        public void LogFirstBattle()
        {
            if (PlayerPrefs.GetInt("first_battle_now_clicked", 0) == 0)
            {
                Platform.logEvent("game_enter");
                PlayerPrefs.SetInt("first_battle_now_clicked", 1);
            }
        }
        #endregion



        /// <summary>
        /// Opening places each button at its layout position. Buttons whose PosId is still 999 are
        /// new: they record their slot and start the intro tween, and AnimationHandler finishes the
        /// open afterwards. If no button is new, the open finishes right away. ShowAnimation blocks
        /// rotation and clicks until then.
        /// </summary>
        public void Show(bool show)
        {
            IsOpen = show;
            if (IsOpen)
            {
                UICanvasGroup.alpha = 1;
                ShowAnimation = true;
                bool NewModeState = false;
                for (int i = 0; i < ModeCount; i++)
                {
                    float CurAngle = (BaseAngle - 90 + i * AngleRect) * Mathf.Deg2Rad;
                    Vector3 TargetPos = new Vector3(Mathf.Cos(CurAngle) * CircleWidth, Mathf.Sin(CurAngle) * CircleHeight, Mathf.Sin(CurAngle) * CircleDepth);
                    MainButtonList[i].Show(TargetPos, i, Mathf.Sin(CurAngle) * CircleDepth);
                    if (MainButtonList[i].PosId == 999)
                    {
                        NewModeState = true;
                        MainButtonList[i].PosId = i;
                        UIOriginPosList.Add(TargetPos);
                    }

                }
                if (NewModeState)
                {
                    UISort(1);
                    m_BtnTweenGroup.Play();
                    m_BtnTweenGroup.TweenCompleted += AnimationHandler;
                    
                }
                    
                else
                {
                    InitialUISet();
                }
                    
            }
            else
            {
                for (int i = 0; i < ModeCount; i++)
                {
                    MainButtonList[i].Hide();
                }
                // The tween handler is removed on close; it is added again only when a later open
                // places new buttons.
                m_BtnTweenGroup.TweenCompleted -= AnimationHandler;
                UICanvasGroup.alpha = 0;
            }
        }

        private int mFrontIndex, mSecondIndex, mThirdIndex;
        /// <summary>
        /// Runs when the intro tween ends. It lays out and sorts the buttons, then captures the
        /// reference positions: right is whichever neighbour has positive x, and left is whichever
        /// has negative x.
        /// </summary>
        private void AnimationHandler(TweenPlayableComponent sender)
        {
            UIRotation();
            UISort();
            UICenterPosition = mButtonSortList[mFrontIndex].anchoredPosition3D;
            UIRightPosition = mButtonSortList[mSecondIndex].anchoredPosition3D.x > 0 ? mButtonSortList[mSecondIndex].anchoredPosition3D : mButtonSortList[mThirdIndex].anchoredPosition3D;
            UILeftPosition = mButtonSortList[mThirdIndex].anchoredPosition3D.x < 0 ? mButtonSortList[mThirdIndex].anchoredPosition3D : mButtonSortList[mSecondIndex].anchoredPosition3D;
            InitialUISet();
        }
        /// <summary>
        /// Finishes an open: it enables clicks, refreshes lock state, ends the animation state so
        /// Update and clicks work, and completes a direct open that arrived earlier.
        /// </summary>
        private void InitialUISet()
        {
            UIOpenClick(true);
            CheckUILockState();
            ShowAnimation = false;

            MonoSingleton<WaitingProcessManager>.Instance.StartCheck();
            if (mDirectOpen && mNowModeTemp != GameMode.None)
            {
                AchievementLink.OpenLink(LinkNumber);
            }
        }

        #region 3D UI Calculate
        /// <summary>
        /// Example with 4 modes at BaseAngle 0: slot 0 is at -90 degrees, giving (0, -140, -700),
        /// the front bottom; slot 1 is (420, 0, 0); slot 2 is (0, 140, 700); slot 3 is (-420, 0,
        /// 0).
        /// </summary>
        void UIRotation()
        {
            for (int i = 0; i < MainButtonRectList.Count; i++)
            {
                float CurAngle = (BaseAngle - 90 + i * AngleRect) * Mathf.Deg2Rad;
                MainButtonRectList[i].anchoredPosition3D = new Vector3(Mathf.Cos(CurAngle) * CircleWidth, Mathf.Sin(CurAngle) * CircleHeight, Mathf.Sin(CurAngle) * CircleDepth);
            }
        }
        /// <summary>
        /// With empty lists it requests the mode list from the server instead of sorting. Sorting
        /// by descending z leaves the smallest z last, which gets the highest sibling index and
        /// draws on top; type 1 sorts by the intro targets' BeginTargetZ instead. The last rect
        /// then becomes the current mode.
        /// </summary>
        void UISort(int type = 0)
        {
            if (mButtonSortList.Count == 0 || MainButtonList.Count == 0 || mButtonSortList.Count == 0)
            {
                
                CheckGameModeState();
                return;
            }
            if(type == 1)
                mButtonSortList.Sort((RectTransform a, RectTransform b) => { return b.GetComponent<MainModeObj>().BeginTargetZ.CompareTo(a.GetComponent<MainModeObj>().BeginTargetZ); });
            else
                mButtonSortList.Sort((RectTransform a, RectTransform b) => { return b.anchoredPosition3D.z.CompareTo(a.anchoredPosition3D.z); });
            for (int i = 0; i < mButtonSortList.Count; i++)
            {
                mButtonSortList[i].SetSiblingIndex(i);
            }
            for (int i = 0; i < MainButtonList.Count; i++)
            {
                // Each button's Layer copies its sibling index after restacking.
                MainButtonList[i].Layer = MainButtonRectList[i].GetSiblingIndex();
            }
            mNowMode = mButtonSortList[mButtonSortList.Count - 1].GetComponent<MainModeObj>().Id;
            SetNowButton(mNowMode);
        }
        #endregion
        void UIOpenClick(bool open)
        {
            for (int i = 0; i < ModeCount; i++)
            {
                MainButtonList[i].OpenInteractive(open);
            }
        }

        #region API Event Process Function
        /// <summary>
        /// Tracks whether an announcement exists and updates the lobby button only while the panel
        /// is open.
        /// </summary>
        void Instance_OnLobbyAnnounce()
        {
            mNewAnnounce = Client.Instance.LobbyAnnounce != null;
            if (IsOpen)
                Lobby.Instance.Info.ShowAnnounceBtn(mNewAnnounce);
        }
        /// <summary>
        /// Refreshes only when the mission panel exists and the return code is non-zero.
        /// </summary>
        private void Instance_OnEveryDayMission(int returnCode)
        {
            if (mMissionPanel == null)
            {
                return;
            }
            if (returnCode != 0)
            {
                RefreshMission();
            }
        }
        /// <summary>
        /// Ignored while closed, in which case the wait flag is cleared only by the timer or
        /// ClosePopUI. Result 1 continues with the current mode; any other result shows a choice to
        /// extend storage or organize drivers and clears the wait flag.
        /// </summary>
        private void Instance_OnCheckDriverNum(int result, string msg)
        {
            if (!IsOpen)
                return;
            if (result == 1)
            {
				OnModeChose(mNowMode);
            }
            else
            {
                
                Localization2 NewLocal = Localization2.instance;
                CheckBoxUI.OpenUI(NewLocal.Get("10062"), NewLocal.Get("drv014"), ExtendSpace, MarshalDriver, NewLocal.Get("drv015"), NewLocal.Get("drv055"));
                mWaitCheckDriverCommand = false;
            }
        }
        private void MarshalDriver()//駕駛員整理
        {
            AchievementLink.OpenLink(AchievementLink.Link.DriverList);
        }
        /// <summary>
        /// Extending costs 10 cash. If the player has less, they see a message and the purchase
        /// screen opens; otherwise a progress popup is shown while the buy request goes out.
        /// </summary>
        private void ExtendSpace()
        {
            SessionInfo Info = Client.Instance.SessionInfo;
            if (Info.Cash < 10)//扣錢不足的情況
            {
                LobbyAlertUI.AddMessage(Localization2.GetLang("10023"));
                IapManagerUGUI.Open(-1);
            }
            else
            {
                ProcessUI.OpenUI(Localization2.GetLang("iap107"), null, 10);
                Socket.WriteSocket("buy_driver_space");
            }
        }
        /// <summary>
        /// On success it records a 10-gold transaction whose order id is built from the account and
        /// the current Unix time. The progress popup closes whatever the result.
        /// </summary>
        private void Instance_OnBuyDriverSpace(int returnCode, int driverSpace, string errMsg)//開始購買一格駕駛員
        {

            if (returnCode == 1)
            {
                // 扣10元
                string orderID = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[駕駛員倉庫]", Utility.GetUnixTime(DateTime.UtcNow));
                GoogleTracker.TransactionAction(orderID, "駕駛員倉庫", 10, "Gold");
                GoogleTracker.TransactionItem(orderID, "[駕駛員倉庫]", "擴充駕駛員格子", "駕駛員倉庫", 10, 1, "Gold");
            }
            ProcessUI.CloseUI();
        }
        /// <summary>
        /// A missing key throws KeyNotFoundException, and a value that is not a list gives null,
        /// which throws on ConvertAll. The wait flag is cleared whether or not the result
        /// succeeded.
        /// </summary>
        void Instance_OnExpBattleInfo(bool result, Dictionary<string, object> data)
        {
            if (!IsOpen)
                return;

            if (result)
            {
                string[] Exp = (data["exp"] as List<object>).ConvertAll<string>(o => Utility.ConvertToString(o)).ToArray();
                string[] Gmoney = (data["gmoney"] as List<object>).ConvertAll<string>(o => Utility.ConvertToString(o)).ToArray();
                string CashCost = (data["cash_cost"] as string);
                string ResetNum = (data["reset_num"] as string);
                string[] IsClear = (data["Ecard_num"] as List<object>).ConvertAll<string>(o => Utility.ConvertToString(o)).ToArray();
                string[] OpenNeedPair = (data["open_need_num_arr"] as List<object>).ConvertAll<string>(o => Utility.ConvertToString(o)).ToArray();
                ExperienceModeUI.OpenUI(Exp, Gmoney, OpenNeedPair, IsClear, CashCost);
            }
            mWaitCheckDriverCommand = false;
        }
        /// <summary>
        /// An empty list from the server falls back to the default list before the carousel is
        /// rebuilt.
        /// </summary>
        void Instance_OnLobbyBattleOpen(string[] modeArr)//主選單圓型圖拿模式紀錄結果
        {
            if (modeArr.Length == 0)
            {
                modeArr = DEFAULT_MODE_ARR;
            }
            UIStateSet(modeArr);
        }

        /// <summary>
        /// Ignored while closed or when loot mode is not in the cached mode list (or in the default
        /// list if none is cached). end_time is read as seconds from now, so the countdown starts
        /// only when it is positive.
        /// </summary>
        void Instance_OnLootGameStatus(int returnCode, Dictionary<string, object> dic, string errMsg)
        {
            if (!IsOpen || Array.IndexOf(Client.Instance.LobbyModeArrData.Length > 0 ? Client.Instance.LobbyModeArrData : DEFAULT_MODE_ARR, ((int)GameMode.LootMode).ToString()) < 0)
            {
                return;
            }
            if (returnCode == 1)
            {
                DateTime endTime = DateTime.Now.AddSeconds(Utility.GetIntValue(dic, "end_time"));
                if (DateTime.Now < endTime)
                {
                    m_LootGameCT.Countdown(endTime, null);
                }
            }
        }

        /// <summary>
        /// Stores the new player level before refreshing lock state, so ButtonSet runs after the
        /// level has changed.
        /// </summary>
        void Instance_OnLobbyExp2LvReward(int level, List<object> expList, List<object> rewardList, bool isLevelUp)
        {
            CheckUIUnlock.PlayerLevel = level;
            CheckUILockState();
        }
        #endregion

        #region OldMission
        /// <summary>
        /// Parallel arrays indexed by mission button order, from top to bottom.
        /// </summary>
        GameObject mMissionPanel;
        bool[] mMissionDone;
        Button[] mMissionBtns;
        Text[] mMissionLabels;

        /// <summary>
        /// The first call builds the panel from the prefab and sorts its buttons by descending y,
        /// so index 0 is the top button. Later calls only reactivate the panel. Every call then
        /// requests mission info, which comes back through Instance_OnEveryDayMission.
        /// </summary>
        void CheckMission()
        {
            if(Lobby.Instance != null && Lobby.Instance.UITop != null && mMissionPanel == null)
            {
                mMissionPanel = uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load(MISSION_PREFAB_PATH) as GameObject);
                List<Button> btns = new List<Button>(mMissionPanel.GetComponentsInChildren<Button>());
                btns.Sort((Button a, Button b) => { return ((RectTransform)b.transform).anchoredPosition.y.CompareTo(((RectTransform)a.transform).anchoredPosition.y); });
                mMissionDone = new bool[btns.Count];
                mMissionBtns = new Button[btns.Count];
                mMissionLabels = new Text[btns.Count];
                for(int i=0;i<btns.Count;i++)
                {                    
                    mMissionDone[i] = false;
                    mMissionBtns[i] = btns[i];
                    mMissionLabels[i] = btns[i].GetComponentInChildren<Text>();
                    // A per-iteration copy, so each listener uses its own button index rather than
                    // the shared loop variable.
                    int index = i;
                    mMissionBtns[i].onClick.AddListener(() =>
                    {
                        if (mMissionDone[index])
                        {
                            SoundMgr.ClickSound();
                            U_Mission.Open(2);
                        }
                    });
                }
                mMissionPanel.transform.SetAsFirstSibling();
            }
            else
            {
                mMissionPanel.SetActive(true);
            }
            Socket.WriteSocket("get_day_mission_info");
        }

        /// <summary>
        /// Label i shows the mission whose Difficult is i + 1; a label with no such mission is
        /// cleared.
        /// </summary>
        private void RefreshMission()
        {
            StopCoroutine(UpdateRemainTime(0, null, null));
            var missions =  Client.Instance.RandomMission;
            for (int i = 0; i < mMissionLabels.Length; i++)
            {
                RefreshMissionLabel(i, mMissionLabels[i], missions.Find(m => m.Difficult == i + 1));
            }
        }

        /// <summary>
        /// Resets the done flag first, so only a Complete mission makes its button open the mission
        /// screen.
        /// </summary>
        private void RefreshMissionLabel(int index, Text label, MissionVO mission)
        {
            mMissionDone[index] = false;

            if (mission == null)
            {
                label.text = string.Empty;
                return;
            }

            string prefix = string.Format("<color=#00D2FF>{0}{1}</color> ", Localization2.GetLang("mis001"), index + 1);

            switch ((MissionFlag)mission.Flag)
            {
                case MissionFlag.TakeRest:
                    label.text = prefix + Localization2.GetLang("mis006");
                    break;
                case MissionFlag.Progress:
                    label.text = prefix + string.Format("{0}(<color=#00D2FF>{1}</color>/{2})", Localization2.GetLang(mission.Id), mission.Num, mission.Condition);
                    break;
                case MissionFlag.Complete:
                    mMissionDone[index] = true;
                    label.text = prefix + string.Format("{0}(<color=#00D2FF>{1}</color>)", Localization2.GetLang(mission.Id), Localization2.GetLang("mis004"));
                    break;
                case MissionFlag.WaitNewMission:
                    LabelCountdown(index, label, mission);
                    StartCoroutine(UpdateRemainTime(index, label, mission));
                    break;
            }
        }

        /// <summary>
        /// Updates the label every second until the mission time passes, then requests fresh
        /// mission info, which refreshes the labels through Instance_OnEveryDayMission.
        /// </summary>
        private IEnumerator UpdateRemainTime(int index, Text label, MissionVO mission)
        {
            while (mission.Time > DateTime.Now)
            {
                LabelCountdown(index, label, mission);
                yield return new WaitForSeconds(1f);
            }
            Socket.WriteSocket("get_day_mission_info");
            yield return 0;
        }

        private void LabelCountdown(int index, Text label, MissionVO mission)
        {
            label.text = string.Format("<color=#00D2FF>{0}{1}</color> {2}{3}", Localization2.GetLang("mis001"), index + 1, Localization2.GetLang("mis003"), CountdownText.GetRemainTimeString(mission.Time));   
        }
        #endregion


    }
}
