/*
 * Reads the session fields from the server dictionary, leaving missing keys at their defaults;
 * Level is what CheckUIUnlock.PlayerLevel reads and writes.
 */
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// The logged-in player's session, from the server's session message.
/// </summary>
public class SessionInfo
{
    public string Account;
    public int Cash;
    public int Level;
    public bool VipExpire;
    public int BloodyBattleLevelLimit;

    public SessionInfo(Dictionary<string, object> dict)
    {
        Account = dict.GetStringValue("account");
        Cash = dict.GetIntValue("cash");
        Level = dict.GetIntValue("level");
        // Only a value of exactly 1 sets VipExpire; 0, any other number or a missing key leave it
        // false.
        VipExpire = dict.GetIntValue("vip_expire") == 1;
        BloodyBattleLevelLimit = dict.GetIntValue("bloody_battle_level_limit");
    }
}
