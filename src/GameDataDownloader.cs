using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The game-data tables, each read from its file in Resources/GameData: one JSON object keyed by
/// the entry's id.
/// </summary>
public static class GameDataDownloader
{
    private const string DATA_PATH = "GameData/";

    public static readonly Dictionary<string, TankDataElement> TankData = Load<TankDataElement>("TankData");
    public static readonly Dictionary<string, GrowElement> GrowData = Load<GrowElement>("GrowData");
    public static readonly Dictionary<string, DecalElement> DecalData = Load<DecalElement>("DecalData");
    public static readonly Dictionary<string, DriverElement> DriverData = Load<DriverElement>("DriverData");
    public static readonly Dictionary<string, GrowElement> GrowDriverData = Load<GrowElement>("GrowDriverData");
    public static readonly Dictionary<string, DriverComboElement> DriverComboData = Load<DriverComboElement>("DriverComboData");
    public static readonly Dictionary<string, DriverEffectElement> DriverEffectData = Load<DriverEffectElement>("DriverEffectData");
    public static readonly Dictionary<string, BuffElement> BuffData = Load<BuffElement>("BuffData");

    private static Dictionary<string, T> Load<T>(string table)
    {
        return JsonMapper.ToObject<Dictionary<string, T>>(Resources.Load<TextAsset>(DATA_PATH + table).text);
    }
}

/// <summary>A tank: how many drivers it seats.</summary>
public class TankDataElement
{
    public int DriverNum;
}

/// <summary>A grow level of a tank or a driver (the figures it changes are not worked out here).</summary>
public class GrowElement
{
}

/// <summary>A skin, decal or paint that gives a buff.</summary>
public class DecalElement
{
    public string BuffId;
    public int Value;
}

/// <summary>A driver: the effect it brings when seated.</summary>
public class DriverElement
{
    public string EffectId;
}

/// <summary>Drivers that, seated together, show their text and give a buff.</summary>
public class DriverComboElement
{
    public string[] Drivers;
    public string ComboBuff;
    public string BuffId;
    public int Value;
}

/// <summary>A driver's effect: the buff it gives.</summary>
public class DriverEffectElement
{
    public string BuffId;
    public int Value;
}

/// <summary>A buff: the text key it shows as.</summary>
public class BuffElement
{
    public string Lang;
}
