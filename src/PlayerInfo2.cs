/*
 * Builds a player record from a server dictionary. Fields are read through the Utility extensions,
 * so a missing key, a null dictionary or a wrongly typed value leaves the field at its default.
 * The tank comes from a nested dictionary, drivers from a list of ids and sub-weapons from a list
 * of dictionaries parsed by SubWeaponInfo2.
 */
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// A player as the server describes them: account, team, nickname, level, tank, drivers and
/// sub-weapons.
/// </summary>
public class PlayerInfo2
{
    public class TankInfo2
    {
        public string Id;
        public int Armor;
        public int Power;
        public int Speed;
        public float Reload;
        public string SkinId;
        public string PaintId;
    }

    public class DriverInfo2
    {
        public string Id;
    }

    public string Account;
    public int Team;
    public int Rob;
    public string Nickname;
    public string LegionShortName;
    public int Level;
    public TankInfo2 TankInfo = new TankInfo2();
    public List<DriverInfo2> Drivers = new List<DriverInfo2>();
    public SubWeaponInfo2[] SubWeapons = new SubWeaponInfo2[0];

    public PlayerInfo2(Dictionary<string, object> dict)
    {
        Account = dict.GetStringValue("account");
        Team = dict.GetIntValue("team");
        Rob = dict.GetIntValue("rob");
        Nickname = dict.GetStringValue("nickname");
        LegionShortName = dict.GetStringValue("legion_short_name");
        Level = dict.GetIntValue("level");
        // A missing or non-dictionary tank gives null, and the extension reads below then fill
        // every tank field with its default.
        var tank = dict != null && dict.ContainsKey("tank") ? dict["tank"] as Dictionary<string, object> : null;
        TankInfo.Id = tank.GetStringValue("id");
        TankInfo.Armor = tank.GetIntValue("armor");
        TankInfo.Power = tank.GetIntValue("power");
        TankInfo.Speed = tank.GetIntValue("speed");
        // Reload is read as an invariant string and parsed back, so 1.5 keeps the fraction that
        // GetIntValue would round away; a missing value parses the default "0" as 0.
        TankInfo.Reload = (float)System.Convert.ToDouble(tank.GetStringValue("reload", "0"), System.Globalization.CultureInfo.InvariantCulture);
        TankInfo.SkinId = tank.GetStringValue("skin_id");
        TankInfo.PaintId = tank.GetStringValue("paint_id");
        var drivers = dict.GetListValue("drivers");
        for (int i = 0; drivers != null && i < drivers.Count; i++)
        {
            // Each list entry is taken as a driver id; an entry that is a number becomes its text.
            Drivers.Add(new DriverInfo2 { Id = drivers.GetStringValue(i) });
        }
        var subWeapons = dict.GetListValue("sub_weapons");
        if (subWeapons != null)
        {
            // An element that is not a dictionary becomes a sub-weapon with an empty id and zero
            // values; without the list the array stays empty.
            SubWeapons = subWeapons.ConvertAll(o => new SubWeaponInfo2(o as Dictionary<string, object>)).ToArray();
        }
    }
}

/// <summary>
/// A sub-weapon the player takes into the match: its id, uses, power and upgrades.
/// </summary>
public class SubWeaponInfo2
{
    public string Id;
    public int Amount;
    public int Power;
    public int UpgradeCount;

    public SubWeaponInfo2(Dictionary<string, object> dict)
    {
        Id = dict.GetStringValue("id");
        Amount = dict.GetIntValue("amount");
        Power = dict.GetIntValue("power");
        UpgradeCount = dict.GetIntValue("upgrade_count");
    }
}
