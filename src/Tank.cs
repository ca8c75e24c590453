using UnityEngine;

/// <summary>
/// A player's tank in the match, with the player it carries.
/// </summary>
public class Tank : MonoBehaviour
{
    public PlayerInfo2 PlayerInfo;
    public string DeclareVictory;

    public string Account
    {
        get { return PlayerInfo.Account; }
    }

    public string PlayerName
    {
        get { return PlayerInfo.Nickname; }
    }

    public string LegionName
    {
        get { return PlayerInfo.LegionShortName; }
    }

    public string TankId
    {
        get { return PlayerInfo.TankInfo.Id; }
    }
}
