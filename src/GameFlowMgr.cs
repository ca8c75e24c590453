/*
 * Receive routes the match server's messages by command name into shared static state (MainGame,
 * Client.Instance, U_BattleInfoInGame) and into the respawn and info screens, while
 * NetworkFooBehaviour builds and keeps the players' tanks. The order of messages matters:
 * "match_players" must come first, because it sets the team and network ids and the tank list that
 * "team_hp", "tank_destroyed" and ConfirmRespawn read.
 */
using System;
using System.Collections.Generic;
using Ixvirex;
using UnityEngine;

/// <summary>
/// The match's flow on the client: it takes the match server's messages (the players and their
/// tanks, the stats, the teams' HP, deaths, reborn prices and the game end) and sends the chosen
/// respawn.
/// </summary>
public class GameFlowMgr : MonoSingleton<GameFlowMgr>
{
    public NetworkFooBehaviour NetworkFooBehaviour;

    /// <summary>
    /// Sends the respawn with the sub-weapon chosen on the respawn screen.
    /// </summary>
    public void ConfirmRespawn()
    {
        // The id sent is the one SetPlayers stored for the logged-in account's tank.
        NetworkFooBehaviour.GetComponent<NetworkView>().RPC("C2S_ConfirmRespawn", RPCMode.Server, new object[] { MainGame.NetworkID, U_RespawnUI.Instance.SubId });
    }

    public void Receive(string command, Dictionary<string, object> msg)
    {
        switch (command)
        {
            case "match_players":
                // The mode goes to both MainGame and Client; "team_hp" later reads
                // MainGame.InGameMode to choose the loot panel or the team panel.
                MainGame.InGameMode = Client.Instance.InGameMode = (GameMode)msg.GetIntValue("game_mode");
                Client.Instance.InGameType = (GameType)msg.GetIntValue("game_type");
                NetworkFooBehaviour.SetPlayers(msg.GetListValue("players"));
                break;
            case "battle_stats":
                // A missing players list becomes an empty list, so the stats are cleared rather
                // than left as they were.
                U_BattleInfoInGame.BATTLE_DATA_LIST = (msg.GetListValue("players") ?? new List<object>()).ConvertAll(o => new U_BattleInfoInGame.PlayerData(o as Dictionary<string, object>));
                break;
            case "team_hp":
                if (U_GameInfoUI.Instance != null)
                {
                    var hp = MainGame.InGameMode == GameMode.LootGame ? U_GameInfoUI.Instance.LootGameUI : U_GameInfoUI.Instance.TeamUI;
                    // HP is keyed by team id as a string. For TeamID 2, our HP is read from "2"
                    // and the enemy's from "1"; any id other than 1 reads the enemy from "1".
                    hp.MyTeamHP = msg.GetIntValue(MainGame.TeamID.ToString());
                    hp.EnemyTeamHP = msg.GetIntValue(MainGame.TeamID == 1 ? "2" : "1");
                }
                break;
            case "game_end":
                MainGame.GameEnded = true;
                NetworkFooBehaviour.GameEnd();
                break;
            case "tank_destroyed":
                // The killer is looked up by account among the tanks built by the last
                // "match_players".
                var killer = NetworkFooBehaviour.GetAllTanks().Find(t => t.Account == msg.GetStringValue("killer"));
                killer.DeclareVictory = msg.GetStringValue("declare_victory");
                // The killer's info and the weapon items are filled in before the screen opens.
                U_RespawnUI.Instance.SetKillerInfo(killer);
                U_RespawnUI.Instance.InitRespawnItems();
                U_RespawnUI.Instance.OpenRespawnUI();
                break;
            case "reborn_info":
                U_RespawnUI.Instance.RefreshRebornInfo(msg.GetIntValue("robbed_cash"), msg.GetIntValue("pay_count"), msg.GetIntValue("payment"));
                break;
            case "sub_weapon_amount":
                U_RespawnUI.Instance.SetCurrentAmount(msg.GetStringValue("id"), msg.GetIntValue("amount"));
                break;
            case "pay_to_reborn_result":
                U_RespawnUI.Instance.PayToRebornResult(msg.GetIntValue("result") == 1, msg.GetStringValue("msg"));
                break;
        }
    }
}

/// <summary>
/// The match's networked object: it holds the players' tanks and tells when the game ends.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkFooBehaviour : MonoBehaviour
{
    public event Action OnGameEnd;

    private readonly List<Tank> mTanks = new List<Tank>();

    public List<Tank> GetAllTanks()
    {
        return mTanks;
    }

    /// <summary>
    /// One tank per player; the logged-in account's is the local one.
    /// </summary>
    public void SetPlayers(List<object> players)
    {
        // Tanks from an earlier "match_players" are destroyed, so a repeated message replaces the
        // list instead of adding to it.
        foreach (var tank in mTanks)
        {
            Destroy(tank.gameObject);
        }
        mTanks.Clear();
        for (int i = 0; players != null && i < players.Count; i++)
        {
            var data = players[i] as Dictionary<string, object>;
            var tank = new GameObject("Tank").AddComponent<Tank>();
            tank.PlayerInfo = new PlayerInfo2(data);
            mTanks.Add(tank);
            // If no player matches the account, RefTank, TeamID, NetworkID and PlayerInfo keep
            // their earlier values.
            if (tank.Account == Client.Instance.SessionInfo.Account)
            {
                MainGame.RefTank = tank;
                MainGame.TeamID = tank.PlayerInfo.Team;
                MainGame.NetworkID = data.GetIntValue("network_id");
                Client.Instance.PlayerInfo = tank.PlayerInfo;
            }
        }
    }

    public void GameEnd()
    {
        // With no subscribers, the game end is ignored.
        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
    }
}
