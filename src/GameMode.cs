/// <summary>
/// The match modes, numbered as the server sends them (the lobby's mode ids).
/// </summary>
public enum GameMode
{
    Destroy = 0,
    Melee = 1,
    BloodyBattle = 3,
    LootGame = 6
}

/// <summary>
/// How the match was joined: alone, with a team of five, or with the legion.
/// </summary>
public enum GameType
{
    Normal = 0,
    TeamFive = 1,
    Legion = 2
}

// TeamGameStat's mode was named Ixvirex.Moba.GameMode and points at GameMode above; UserGameStat
// still names these two namespaces.
namespace Ixvirex.Moba { }
namespace Ixvirex.TorteLio { }
