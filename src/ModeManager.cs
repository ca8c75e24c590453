/*
 * Maps each supported game mode to the localization keys for its title and description, and
 * resolves them for the client's current in-game mode. The table is built once in the static
 * constructor and is only read after that. GetModeTitle turns the title key into localized text.
 * GetModeData returns the raw key pair. Both read the mode from the client on every call, so each
 * result follows whatever mode is current at that moment.
 */
using System.Collections.Generic;
using Lang = Localization2;

public static class ModeManager
{
    public class ModeData
    {
        public string TitleLangKey = string.Empty;
        public string DescriptionLangKey = string.Empty;
    }

    /// <summary>
    /// Any mode not added here makes both lookups fail.
    /// </summary>
    private static Dictionary<GameMode,ModeData> LangDict;
    static ModeManager()
    {
        Dictionary<GameMode, ModeData> dict = new Dictionary<GameMode, ModeData>();
        // 殲滅戰
        dict.Add(GameMode.Destroy, new ModeData() { TitleLangKey = "mod001", DescriptionLangKey = "mod003" });
        // 亂鬥
        dict.Add(GameMode.Melee, new ModeData() { TitleLangKey = "mod002", DescriptionLangKey = "mod004" });
        // 血腥決戰
        dict.Add(GameMode.BloodyBattle, new ModeData() { TitleLangKey = "mod006", DescriptionLangKey = "mod008" });
		// 軍備競賽
		dict.Add(GameMode.LootGame, new ModeData() { TitleLangKey = "mod027", DescriptionLangKey = "mod028" });

		LangDict = dict;
    }

    /// <summary>
    /// 現在模式
    /// </summary>
    private static GameMode Mode
    {
        get { return Client.Instance.InGameMode; }
    }

    /// <summary>
    /// 取得現在模式的標題
    /// </summary>
    public static string GetModeTitle()
    {
        ModeData data;
        GameMode mode = Mode;
        // 體驗模式
        if (Client.Instance.IsExpMode)
        {
            // The experience-mode check comes before the table lookup, so it replaces the title of
            // every mode, including modes missing from the table.
            return Lang.GetLang("mod014");
        }
        if (!LangDict.TryGetValue(mode, out data))
        {
            DebugHelper.FormatLogError("無法找到對應的模式資料:{0}", Mode);
            // An unlisted mode is logged and gets the literal text Unknown rather than a localized
            // string.
            return "Unknown";
        }
        return Lang.GetLang(data.TitleLangKey);
    }

    /// <summary>
    /// 取得現在模式的資料
    /// </summary>
    public static ModeData GetModeData()
    {
        ModeData data;
        GameMode mode = Mode;
        if (!LangDict.TryGetValue(mode, out data))
        {
            DebugHelper.FormatLogError("無法找到對應的模式資料:{0}", mode);
            // Callers must handle null, which is what every mode missing from the table produces.
            return null;
        }
        return data;
    }
}
