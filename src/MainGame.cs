using System.Collections.Generic;

/// <summary>
/// The match being played: its mode, the local player's team, tank and network id, whether it
/// has ended, and the players invited from its result.
/// </summary>
public static class MainGame
{
    public static GameMode InGameMode;
    public static int TeamID;
    public static Tank RefTank;
    public static int NetworkID;
    public static bool GameEnded;
    public static List<string> InviteFriends = new List<string>();

    public static bool IsOwnTank(Tank tank)
    {
        return tank != null && tank == RefTank;
    }
}
