/*
 * Shows the pre-match banner: when the client reports judge-ready it fills in the mode title and
 * description, loads the map icon for the current scene, cross-fades the two canvas groups and
 * raises Ready a second later. Auto-join and a successful room leave put the groups back to their
 * starting alphas, stop any load in progress and clear Ready, while a join-info error only swaps
 * the status text. The four Client event handlers are added in Start and removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;


namespace Ixvirex.Tank.UI.V3
{
	public class Banner_V3 : MonoBehaviour 
	{
		/// <summary>
		/// Seconds CoLoadBanner waits after starting the fades before it sets Ready.
		/// </summary>
		private const int MAP_DISPLAY_TIME = 1;

		public TweenFloatProperty FadeIn;
		public TweenFloatProperty FadeOut;

		public CanvasGroup FadeInGroup;
		public CanvasGroup FadeOutGroup;

		public Text GameModeLabel;
        public Text GameModeDescriptionLabel;
        public Text FindingMatchLabel;

		public RawImage MapTexture;


		public bool Ready;

		void Awake()
		{	
            // This is the starting state that the reset handlers restore: the out group fully
            // visible and the in group hidden until the fades run.
            FadeOutGroup.alpha = 1f;
            FadeInGroup.alpha = 0f;
		}

		// Use this for initialization
		void Start () 
		{
            Client.Instance.OnAutoJoin += Instance_OnAutoJoin;
            Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
            Client.Instance.OnJudgeReady += Instance_OnJudgeReady;
            Client.Instance.OnJoinGameInfoError += Instance_OnJoinGameInfoError;

            FindingMatchLabel.text = Localization2.Localize("inf044");
		}
			
		void OnDestroy()
		{
			StopAllCoroutines();
			Client.Instance.OnAutoJoin -= Instance_OnAutoJoin;
            Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
            Client.Instance.OnJudgeReady -= Instance_OnJudgeReady;
            Client.Instance.OnJoinGameInfoError -= Instance_OnJoinGameInfoError;
		}

        /// <summary>
        /// A new auto-join resets the banner to its finding-match state, stops a banner still
        /// loading or showing, and clears Ready.
        /// </summary>
        void Instance_OnAutoJoin(int result, params string[] messages)
        {
            StopAllCoroutines();
            FadeOutGroup.alpha = 1f;
            FadeInGroup.alpha = 0f;
            Ready = false;
            FindingMatchLabel.text = Localization2.Localize("inf044");
        }

        void Instance_OnLeaveRoom(int result, params string[] messages)
        {
            // A failed leave changes nothing, and unlike auto-join this reset keeps the current
            // status text.
            if (result == (int)Client.Cmd.CommandResultType.Success)
            {
                StopAllCoroutines();
                FadeOutGroup.alpha = 1f;
                FadeInGroup.alpha = 0f;
                Ready = false;
            }
        }

        void Instance_OnJudgeReady()
        {
            FindingMatchLabel.text = Localization2.Localize("inf044");
            ModeManager.ModeData modeData = ModeManager.GetModeData();
            GameModeLabel.text = Localization2.Localize(modeData.TitleLangKey);
            if (Client.Instance.InGameMode == GameMode.BloodyBattle)
            {
                // In BloodyBattle the localized description is a format string whose {0} receives
                // the session's level limit.
                GameModeDescriptionLabel.text = string.Format(Localization2.Localize(modeData.DescriptionLangKey), Client.Instance.SessionInfo.BloodyBattleLevelLimit);
            }
            else
            {
                GameModeDescriptionLabel.text = Localization2.Localize(modeData.DescriptionLangKey);
            }
            // Each judge-ready starts another load without stopping an earlier one.
            StartCoroutine(CoLoadBanner());
        }

        void Instance_OnJoinGameInfoError()
        {
            FindingMatchLabel.text = Localization2.Localize("inf105");
        }

        IEnumerator CoLoadBanner()
        {
            // The same name serves as bundle id and asset name, e.g. a scene named Desert gives
            // Map_Desert.
            string mapBannerId = "Map_" + Client.Instance.SceneName;

            AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, mapBannerId);
            // A failed download reaches the same handler, so it also sets Ready and unhooks
            // itself.
            unit.Event_OnDownloadFailed += DownloadCompleteHandler;
            yield return StartCoroutine(unit.WaitForLoading());

            // With no loaded bundle the fades never play and this path leaves Ready false.
            if (unit.Target != null)
            {
                MapTexture.texture = unit.Target.LoadAsset<Texture>(mapBannerId);
                FadeOut.Play();
                FadeIn.Play();

                yield return new WaitForSeconds(MAP_DISPLAY_TIME);
                DownloadCompleteHandler(unit);
            }
        }

        void DownloadCompleteHandler(AssetLoader.csBundleUnit unit)
        {
            Ready = true;
            unit.Event_OnDownloadFailed -= DownloadCompleteHandler;
        }
	}
}
