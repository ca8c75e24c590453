/*
 * Builds the team-wide end-of-match result from a dictionary of loosely typed values. It reads
 * per-team scores, one UserGameStat per player key, a flag for a battle-again button, a message
 * for when inviting is not possible, and the players that can be invited. Each section is read
 * only when its key is present. Otherwise the field keeps its empty or false default. Player stats
 * are built against the client's current in-game mode.
 */
using Ixvirex;
using System.Collections.Generic;
using System.Xml.Serialization;

public class TeamGameStat
{
    public Dictionary<int, int> TeamScore;

    public Dictionary<string, UserGameStat> Details;

    public List<InviteData> CanInviteList = new List<InviteData>();

    public bool InviteEnable;

    public Dictionary<string, object> CanInviteFriends = new Dictionary<string, object>();

    public string CantInviteMsg = string.Empty;

    public bool ShowBattleAgain = false;

    public class InviteData
    {
        public string Account;

        public string MUID;

        public InviteData(string account, string muid)
        {
            Account = account;
            MUID = muid;
        }
    }

    public TeamGameStat(Dictionary<string, object> dict, GameMode mode)
    {
        // 隊伍分數
        TeamScore = new Dictionary<int, int>();
        object value;
        // Keys and values are both converted to ints, so an entry "2": "150" becomes TeamScore[2]
        // = 150. Two keys that convert to the same team id make Add throw.
        if (dict.TryGetValue("team_score", out value))
        {
            var teamScoreDict = value as Dictionary<string, object>;
            foreach (var item in teamScoreDict)
            {
                TeamScore.Add(Utility.ConvertToInt32(item.Key), Utility.ConvertToInt32(item.Value));
            }
        }
        // 個人資訊
        Details = new Dictionary<string, UserGameStat>();
        if (dict.TryGetValue("detail", out value))
        {
            var detailDict = value as Dictionary<string, object>;
            if (detailDict != null)
            {
                Dictionary<string, object> item;
                foreach (var data in detailDict)
                {
                    item = data.Value as Dictionary<string, object>;
                    // An entry whose value is not a dictionary is still added with null, which
                    // UserGameStat handles by clearing its stats.
                    Details.Add(data.Key, new UserGameStat(item, Client.Instance.InGameMode));
                }
            }
        }

        //在戰鬥繼續出擊
        if (dict.TryGetValue("show_button_again", out value))
        {
            // Only the value 1 turns the button on; any other number leaves it off.
            ShowBattleAgain = Utility.ConvertToInt32(value) == 1;
        }

        // Falls back to an empty string when the key is absent.
        CantInviteMsg = dict.GetStringValue("cant_Invite", string.Empty);

        // 可邀請玩家
        InviteEnable = dict.TryGetValue("can_invite", out value);
        // The invite feature counts as enabled whenever the key exists, even if its value is empty
        // or cannot be cast; such a value leaves no one to invite.
        if (InviteEnable)
        {
            CanInviteFriends = value as Dictionary<string, object> ?? CanInviteFriends;
        }
        // This checks the same key as InviteEnable, so the list is filled exactly when
        // InviteEnable is true. If the value was not a dictionary, the loop walks the default
        // empty dictionary and adds nothing.
        if (dict.TryGetValue("can_invite", out value))
        {
            // Each key is an account and each value is its MUID.
            foreach (var data in CanInviteFriends)
            {
                string account = data.Key;
                // Non-string MUID values are converted to text, with an empty string passed as the
                // fallback.
                string targetMUID = Ixvirex.Utility.ConvertToString(data.Value, string.Empty);
                CanInviteList.Add(new InviteData(account, targetMUID));
            }
        }
    }
}
