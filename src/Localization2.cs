/*
 * Loads the string table on the first read of instance into one dictionary, which Get, Localize
 * and GetLang all look keys up in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The user-facing strings, read from the table in Resources ("key TAB text" lines). A key
/// missing from the table gives the key back.
/// </summary>
public class Localization2
{
    private const string TABLE_PATH = "Localization";

    private static Localization2 mInstance;

    private readonly Dictionary<string, string> mTable = new Dictionary<string, string>();

    public static Localization2 instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Localization2();
            }
            return mInstance;
        }
    }

    private Localization2()
    {
        TextAsset asset = Resources.Load<TextAsset>(TABLE_PATH);
        if (asset == null)
        {
            // Without the table the dictionary stays empty and every lookup returns its own key.
            DebugHelper.LogError("Localization table not found");
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            int tab = line.IndexOf('\t');
            // A line with no tab, or with the tab first, has no key and is skipped; a repeated key
            // keeps the text of its last line.
            if (tab > 0)
            {
                // The trailing carriage return of CRLF files is dropped, and a literal backslash-n
                // in the text becomes a line break.
                mTable[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
    }

    public string Get(string key)
    {
        string text;
        // A null key comes back as null.
        return key != null && mTable.TryGetValue(key, out text) ? text : key;
    }

    public static string Localize(string key)
    {
        return instance.Get(key);
    }

    public static string GetLang(string key)
    {
        return instance.Get(key);
    }
}
