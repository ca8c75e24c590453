/*
 * Fills one player row of the result scoreboard from a BattleData. Refresh sets the rank, flag,
 * badge, name and stat texts in the row color, and registers ShowBestScore as the data's callback.
 * Once the game has ended, it also sets the invite button from the client's team stats, and
 * InviteBtnOnClick records any invite made.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Tank.UI.V3;

public class U_Result_PlayerInfo : MonoBehaviour
{
    public Image HighLight;
    [AutoReference]
    public Image RankIcon;
    [AutoReference]
    public Text RankText;
    [AutoReference]
    public Image Flag;
    [AutoReference]
    public Image Level;
    [AutoReference]
    public Text NickNameText;
    [AutoReference]
    public Image BestScore;
    [AutoReference]
    public Text ScoreText;
    [AutoReference]
    public Text KillsText;
    [AutoReference]
    public Text DeathsText;


    public RectTransform InviteFriendPanel;
    public Button InviteBtn;
    public Image FriendIcon;

    BattleData mBattleData;

    private void Awake()
    {
        InviteBtn.onClick.AddListener(InviteBtnOnClick);
        BestScore.SetActive(false);
    }

    /// <summary>
    /// Keeps the data for the invite click, which looks up this row's account.
    /// </summary>
    public void Refresh(BattleData battleData)
    {
        mBattleData = battleData;
        battleData.Callback = ShowBestScore;
        SetRankDisplay(battleData);
        UGUISpriteTool.ChangerSprite(Flag, battleData.Flag);
        UGUISpriteTool.ChangerSprite(Level, battleData.Badge);
        NickNameText.text = string.Format("{0}{1}", battleData.LegionName, battleData.Nickname);
        // Scores are hidden in loot games.
        ScoreText.enabled = !(Client.Instance.InGameMode == GameMode.LootGame) ;
        ScoreText.text = Ixvirex.Utility.ConvertToString(battleData.Score, string.Empty);
        KillsText.text = Ixvirex.Utility.ConvertToString(battleData.Kills, string.Empty);
        DeathsText.text = Ixvirex.Utility.ConvertToString(battleData.Deaths, string.Empty);

        NickNameText.color = battleData.TextColor;
        ScoreText.color = battleData.TextColor;
        KillsText.color = battleData.TextColor;
        DeathsText.color = battleData.TextColor;
        HighLight.enabled = battleData.IsHighLight;

        // A row is counted as invited when the friend id mapped from its account is already in
        // MainGame.InviteFriends. The button is usable only when invites are enabled, the account
        // can be invited and it has not been invited yet.
        if (MainGame.GameEnded && Client.Instance.TeamGameStat != null)
        {
            bool isInvited = false;
            if (MainGame.InviteFriends != null)
            {
                if (Client.Instance.TeamGameStat.CanInviteFriends.ContainsKey(mBattleData.Account))
                    isInvited = MainGame.InviteFriends.Contains(Client.Instance.TeamGameStat.CanInviteFriends[mBattleData.Account].ToString());
            }
            InviteFriendPanel.SetActive(MainGame.GameEnded && Client.Instance.TeamGameStat.InviteEnable);
            FriendIcon.enabled = InviteBtn.interactable = MainGame.GameEnded && Client.Instance.TeamGameStat.InviteEnable && Client.Instance.TeamGameStat.CanInviteFriends.ContainsKey(battleData.Account) && !isInvited;
        }
        else if (MainGame.GameEnded && Client.Instance.TeamGameStat == null)
        {
            Debug.LogError("Client.Instance.TeamGameStat is Null!!!");
        }
    }

    private void ShowBestScore()
    {
        BestScore.SetActive(true);
    }

    /// <summary>
    /// With no blocking message, the friend id is recorded and the button disabled; otherwise that
    /// message is shown as an error.
    /// </summary>
    private void InviteBtnOnClick()
    {
        SoundMgr.ClickSound();
        if (string.IsNullOrEmpty(Client.Instance.TeamGameStat.CantInviteMsg))
        {
            MainGame.InviteFriends.Add(Client.Instance.TeamGameStat.CanInviteFriends[mBattleData.Account].ToString());
            LobbyAlertUI.AddMessage(Localization2.GetLang("F10026"));
            FriendIcon.enabled = false;
            InviteBtn.enabled = false;
        }
        else
        {
            LobbyAlertUI.AddSocketError(Client.Instance.TeamGameStat.CantInviteMsg);
        }
    }

    void SetRankDisplay(BattleData battleData)
    {

        if (MainGame.InGameMode == GameMode.Melee)
        {
            RankFormatPvN(battleData);
        }
        else
        {
            RankFormatNormal(battleData);
        }

    }
    void RankFormatNormal(BattleData battleData)
    {
        RankIcon.enabled = false;
        RankText.enabled = true;
        RankText.text = Ixvirex.Utility.ConvertToString(battleData.Rank, string.Empty);
    }
    /// <summary>
    /// Ranks of 3 or below use a sprite named from the rank, so rank 2 gives
    /// "LootGame-icon_rank_02"; higher ranks fall back to the rank text.
    /// </summary>
    void RankFormatPvN(BattleData battleData)
    {
        if (battleData.Rank <= 3)
        {
            RankIcon.enabled = true;
            RankText.enabled = false;
            UGUISpriteTool.ChangerSprite(RankIcon, @"LootGame-icon_rank_0" + battleData.Rank);
            RankIcon.SetNativeSize();
        }
        else
        {
            RankIcon.enabled = false;

        }
        if (!RankIcon.enabled)
        {
            RankText.enabled = true;
            RankText.text = Ixvirex.Utility.ConvertToString(battleData.Rank, string.Empty);
        }
    }
}
