using System.Collections.Generic;
using System.Linq;

public interface ITankCsv { Dictionary<string, TankDataElement> TankData { get; } }
public interface IGrowCsv { Dictionary<string, GrowElement> GrowData { get; } }
public interface IDecalCsv { Dictionary<string, DecalElement> DecalData { get; } }
public interface IDriverCsv { Dictionary<string, DriverElement> DriverData { get; } }
public interface IGrowDriverCsv { Dictionary<string, GrowElement> GrowDriverData { get; } }
public interface IDriverComboCsv { Dictionary<string, DriverComboElement> DriverComboData { get; } }
public interface IDriverEffectCsv { Dictionary<string, DriverEffectElement> DriverEffectData { get; } }
public interface IBuffCsv { Dictionary<string, BuffElement> BuffData { get; } }

/// <summary>
/// Works out what a tank's crew and decals give: the driver combos it completes and the buffs
/// (text key and summed value) that the drivers' effects, the combos and the decals bring.
/// </summary>
public class TankCalculator
{
    public readonly List<DriverComboElement> DriverCombo = new List<DriverComboElement>();
    public readonly Dictionary<string, int> Buffs = new Dictionary<string, int>();

    private readonly ITankCsv mTank;
    private readonly IDecalCsv mDecal;
    private readonly IDriverCsv mDriver;
    private readonly IDriverComboCsv mCombo;
    private readonly IDriverEffectCsv mEffect;
    private readonly IBuffCsv mBuff;

    /// <summary>
    /// The grow tables serve the tank's grown figures, which this calculator does not work out.
    /// </summary>
    public TankCalculator(ITankCsv tank, IGrowCsv grow, IDecalCsv decal, IDriverCsv driver, IGrowDriverCsv growDriver,
        IDriverComboCsv combo, IDriverEffectCsv effect, IBuffCsv buff)
    {
        mTank = tank;
        mDecal = decal;
        mDriver = driver;
        mCombo = combo;
        mEffect = effect;
        mBuff = buff;
    }

    /// <summary>
    /// Only the first DriverNum drivers take a seat. A combo is complete when all its drivers are
    /// seated. Each seated driver's effect, each complete combo and each skin, decal or paint
    /// listed in the decal table add their buff. The grow levels change the figures only.
    /// </summary>
    public void GetTank(string tankId, int armorGrow, int powerGrow, int speedGrow, int reloadGrow,
        string skinId, string decalId, string paintId, List<PlayerInfo2.DriverInfo2> drivers, int driverGrow)
    {
        DriverCombo.Clear();
        Buffs.Clear();
        List<string> seated = drivers.Take(mTank.TankData[tankId].DriverNum).Select(d => d.Id).ToList();
        foreach (string id in seated)
        {
            DriverEffectElement effect = mEffect.DriverEffectData[mDriver.DriverData[id].EffectId];
            AddBuff(effect.BuffId, effect.Value);
        }
        foreach (DriverComboElement combo in mCombo.DriverComboData.Values)
        {
            if (combo.Drivers.All(seated.Contains))
            {
                DriverCombo.Add(combo);
                AddBuff(combo.BuffId, combo.Value);
            }
        }
        foreach (string id in new[] { skinId, decalId, paintId })
        {
            DecalElement decal;
            if (id != null && mDecal.DecalData.TryGetValue(id, out decal))
            {
                AddBuff(decal.BuffId, decal.Value);
            }
        }
    }

    private void AddBuff(string buffId, int value)
    {
        string key = mBuff.BuffData[buffId].Lang;
        int sum;
        Buffs.TryGetValue(key, out sum);
        Buffs[key] = sum + value;
    }
}
