using System;
using System.Collections.Generic;
using Ixvirex;
using LitJson;

/// <summary>
/// The game server's side of the program: the state the screens read and the events they
/// subscribe to. Socket hands each message (a JSON object naming its command) to Receive.
/// </summary>
public class Client
{
    public class Cmd
    {
        public enum CommandResultType
        {
            Fail = 0,
            Success = 1
        }
    }

    /// <summary>
    /// result is the message's "result" code, 0 when absent; messages are its "messages" list as
    /// invariant strings, empty when absent.
    /// </summary>
    public delegate void CommandResultHandler(int result, params string[] messages);

    private static Client mInstance;

    /// <summary>
    /// Built on first read and kept from then on, so every screen subscribes to the same events.
    /// </summary>
    public static Client Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Client();
            }
            return mInstance;
        }
    }

    public GameMode InGameMode;
    public GameType InGameType;
    public bool IsExpMode;
    public string SceneName = string.Empty;
    public SessionInfo SessionInfo = new SessionInfo(null);
    public PlayerInfo2 PlayerInfo = new PlayerInfo2(null);
    public UserGameStat MyGameStat;
    public TeamGameStat TeamGameStat;
    public int SessionStatusCode;
    public string[] LobbyModeArrData = new string[0];
    public Dictionary<string, object> LobbyAnnounce;
    public List<MissionVO> RandomMission = new List<MissionVO>();

    public event CommandResultHandler OnAutoJoin;
    public event CommandResultHandler OnLeaveRoom;
    public event CommandResultHandler OnSessionStatus;
    public event Action OnJudgeReady;
    public event Action OnJoinGameInfoError;
    public event Action OnGameStat;
    public event Action OnUserGameStat;
    public event Action<int> OnEveryDayMission;
    public event Action OnLobbyAnnounce;
    public event Action<int, string> OnDriverFullCheck;
    public event Action<int, int, string> OnBuyDriverSpace;
    public event Action<bool, Dictionary<string, object>> OnExpBattleInfo;
    public event Action<string[]> OnLobbyBattleOpen;
    public event Action<int, Dictionary<string, object>, string> OnLootGameStatus;
    public event Action<int, List<object>, List<object>, bool> OnLobbyExp2LvReward;

    /// <summary>
    /// Asks the server to put the player in a match of the mode.
    /// </summary>
    public void AutoJoinGame(int mode, int roomId)
    {
        Socket.WriteSocket("auto_join", mode, roomId);
    }

    /// <summary>
    /// Forgets the last match's results.
    /// </summary>
    public void ClearGameStat()
    {
        TeamGameStat = null;
        MyGameStat = null;
    }

    /// <summary>
    /// Parses one server message, updates the state and raises its event. A message with an
    /// unknown command changes nothing.
    /// </summary>
    public void Receive(string line)
    {
        // Only a top-level JSON object gets through; an array, string or number is not a
        // Dictionary, so the message is logged and dropped.
        var msg = ToObject(JsonMapper.ToObject(line)) as Dictionary<string, object>;
        if (msg == null)
        {
            DebugHelper.LogError("Server message is not an object: " + line);
            return;
        }
        // Read once for every command; a missing or unparsable result is 0, the same as
        // CommandResultType.Fail.
        int result = msg.GetIntValue("result");
        switch (msg.GetStringValue("cmd"))
        {
            case "session":
                // The session is replaced whole, so a level limit, cash or level set on the old
                // one gives way to this message's values (0 where absent).
                SessionInfo = new SessionInfo(msg);
                // A missing or non-object "player" gives a PlayerInfo2 with every field at its
                // default.
                PlayerInfo = new PlayerInfo2(msg.ContainsKey("player") ? msg["player"] as Dictionary<string, object> : null);
                break;
            case "session_status":
                // Stored before the event so handlers can read SessionStatusCode.
                SessionStatusCode = result;
                Raise(OnSessionStatus, msg);
                break;
            case "game_stat":
                // Parsed with the InGameMode of the last judge_ready, so that message must come
                // first.
                TeamGameStat = new TeamGameStat(msg, InGameMode);
                UserGameStat mine;
                // This player's row, looked up by the session's account; null when the account is
                // not among the details.
                MyGameStat = TeamGameStat.Details.TryGetValue(SessionInfo.Account, out mine) ? mine : null;
                if (OnGameStat != null) OnGameStat();
                break;
            case "user_game_stat":
                // Replaces only this player's stats; TeamGameStat keeps the last game_stat.
                MyGameStat = new UserGameStat(msg, InGameMode);
                if (OnUserGameStat != null) OnUserGameStat();
                break;
            case "auto_join":
                Raise(OnAutoJoin, msg);
                break;
            case "leave_room":
                Raise(OnLeaveRoom, msg);
                break;
            case "judge_ready":
                InGameMode = (GameMode)msg.GetIntValue("game_mode");
                SceneName = msg.GetStringValue("scene");
                // Only exactly 1 counts; any other value or a missing key is false.
                IsExpMode = msg.GetIntValue("exp_mode") == 1;
                // A missing or unparsable limit keeps the current one.
                SessionInfo.BloodyBattleLevelLimit = msg.GetIntValue("bloody_battle_level_limit", SessionInfo.BloodyBattleLevelLimit);
                if (OnJudgeReady != null) OnJudgeReady();
                break;
            case "join_game_info_error":
                if (OnJoinGameInfoError != null) OnJoinGameInfoError();
                break;
            case "lobby_battle_open":
                // A missing or non-list "modes" gives an empty array, so LobbyModeArrData and the
                // handler never get null.
                var modes = msg.GetListValue("modes") ?? new List<object>();
                // A null entry becomes an empty string.
                LobbyModeArrData = modes.ConvertAll(o => Utility.ConvertToString(o)).ToArray();
                if (OnLobbyBattleOpen != null) OnLobbyBattleOpen(LobbyModeArrData);
                break;
            case "check_driver_bag_overflow":
                if (OnDriverFullCheck != null) OnDriverFullCheck(result, msg.GetStringValue("msg"));
                break;
            case "buy_driver_space":
                if (result == (int)Cmd.CommandResultType.Success)
                {
                    // Cash changes only on success and only when the message carries it; otherwise
                    // it keeps its value.
                    SessionInfo.Cash = msg.GetIntValue("cash", SessionInfo.Cash);
                }
                if (OnBuyDriverSpace != null) OnBuyDriverSpace(result, msg.GetIntValue("driver_space"), msg.GetStringValue("msg"));
                break;
            case "exp_battle_info":
                // Success only when result is exactly 1; data is null when missing or not an
                // object.
                if (OnExpBattleInfo != null) OnExpBattleInfo(result == 1, msg.ContainsKey("data") ? msg["data"] as Dictionary<string, object> : null);
                break;
            case "loot_game_status":
                if (OnLootGameStatus != null) OnLootGameStatus(result, msg.ContainsKey("data") ? msg["data"] as Dictionary<string, object> : null, msg.GetStringValue("msg"));
                break;
            case "get_day_mission_info":
                var missions = msg.GetListValue("missions") ?? new List<object>();
                // The list is replaced, not appended to; an entry that is not an object is passed
                // on as null.
                RandomMission = missions.ConvertAll(o => new MissionVO(o as Dictionary<string, object>));
                if (OnEveryDayMission != null) OnEveryDayMission(result);
                break;
            case "lobby_announce":
                // A missing or non-object announce clears the previous one.
                LobbyAnnounce = msg.ContainsKey("announce") ? msg["announce"] as Dictionary<string, object> : null;
                if (OnLobbyAnnounce != null) OnLobbyAnnounce();
                break;
            case "lobby_exp2lv_reward":
                // Set before the event so its level argument and SessionInfo.Level agree; a
                // missing level keeps the old one. The exp and reward lists may be null.
                SessionInfo.Level = msg.GetIntValue("level", SessionInfo.Level);
                if (OnLobbyExp2LvReward != null) OnLobbyExp2LvReward(SessionInfo.Level, msg.GetListValue("exp"), msg.GetListValue("reward"), msg.GetIntValue("level_up") == 1);
                break;
            case "match_players":
            case "battle_stats":
            case "team_hp":
            case "game_end":
            case "tank_destroyed":
            case "reborn_info":
            case "sub_weapon_amount":
            case "pay_to_reborn_result":
                // Match commands go on with their name; Client keeps none of their state.
                GameFlowMgr.Instance.Receive(msg.GetStringValue("cmd"), msg);
                break;
            default:
                DebugHelper.LogError("Unknown server command: " + msg.GetStringValue("cmd"));
                break;
        }
    }

    /// <summary>
    /// The messages array is built only when someone has subscribed.
    /// </summary>
    private static void Raise(CommandResultHandler handler, Dictionary<string, object> msg)
    {
        if (handler != null)
        {
            var messages = msg.GetListValue("messages") ?? new List<object>();
            handler(msg.GetIntValue("result"), messages.ConvertAll(o => Utility.ConvertToString(o)).ToArray());
        }
    }

    /// <summary>
    /// LitJson's tree as the shapes the program reads: Dictionary&lt;string, object&gt;,
    /// List&lt;object&gt;, numbers, strings and bools.
    /// </summary>
    private static object ToObject(JsonData data)
    {
        // A JSON null reaches here as null data and stays null.
        if (data == null)
        {
            return null;
        }
        if (data.IsObject)
        {
            var dict = new Dictionary<string, object>();
            foreach (var key in data.Keys)
            {
                dict[key] = ToObject(data[key]);
            }
            return dict;
        }
        if (data.IsArray)
        {
            var list = new List<object>();
            for (int i = 0; i < data.Count; i++)
            {
                list.Add(ToObject(data[i]));
            }
            return list;
        }
        if (data.IsString) return (string)data;
        // Whole numbers keep the width they were read with (int, else long); fractions stay
        // double.
        if (data.IsInt) return (int)data;
        if (data.IsLong) return (long)data;
        if (data.IsDouble) return (double)data;
        if (data.IsBoolean) return (bool)data;
        // Any other kind gives null.
        return null;
    }
}
