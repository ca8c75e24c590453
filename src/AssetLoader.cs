using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Loads the asset bundles that are not built into the program (map banners and other icons).
/// The bundles are files in the folder that the AssetSettings file in Resources names (a path on
/// this machine; a relative one is taken from the Resources folder), one sub-folder per
/// AssetFolder. A load runs on the frame loop: a caller subscribes to the unit's failure event,
/// then waits with WaitForLoading(). A loaded bundle is kept and handed out again; a failed load
/// is forgotten, so asking again tries again.
/// </summary>
public class AssetLoader : MonoSingleton<AssetLoader>
{
    private const string SETTINGS_PATH = "AssetSettings";

    public enum AssetFolder
    {
        Icon
    }

    /// <summary>
    /// One bundle being loaded, loaded, or failed.
    /// </summary>
    public class csBundleUnit
    {
        public readonly AssetFolder Folder;
        public readonly string Name;
        public readonly string FilePath;

        /// <summary>The loaded bundle; null while loading and after a failure.</summary>
        public AssetBundle Target;
        public bool IsDone;
        public bool IsFailed;
        public string Error = string.Empty;

        /// <summary>Raised once when the bundle could not be loaded.</summary>
        public event System.Action<csBundleUnit> Event_OnDownloadFailed;

        public csBundleUnit(AssetFolder folder, string name, string filePath)
        {
            Folder = folder;
            Name = name;
            FilePath = filePath;
        }

        /// <summary>
        /// Waits until the bundle is loaded or has failed; use it with StartCoroutine.
        /// </summary>
        public IEnumerator WaitForLoading()
        {
            while (!IsDone)
            {
                yield return null;
            }
        }

        internal void Loaded(AssetBundle bundle)
        {
            Target = bundle;
            IsDone = true;
        }

        internal void Failed(string error)
        {
            Error = error;
            IsFailed = true;
            IsDone = true;
            if (Event_OnDownloadFailed != null)
            {
                Event_OnDownloadFailed(this);
            }
        }
    }

    private readonly Dictionary<string, csBundleUnit> mUnits = new Dictionary<string, csBundleUnit>();
    private string mBundleFolder;

    /// <summary>
    /// The folder that holds the bundles, from the settings file; empty when it is missing.
    /// </summary>
    public string BundleFolder
    {
        get
        {
            if (mBundleFolder == null)
            {
                mBundleFolder = ReadBundleFolder();
            }
            return mBundleFolder;
        }
    }

    /// <summary>
    /// Starts loading the bundle of that name from the folder, or gives the unit already loading
    /// or loaded. The result (or the failure event) comes on a later frame, never during this call.
    /// </summary>
    public csBundleUnit Load(AssetFolder folder, string name)
    {
        string key = folder + "/" + name;
        csBundleUnit unit;
        if (mUnits.TryGetValue(key, out unit))
        {
            return unit;
        }
        string path = string.IsNullOrEmpty(BundleFolder) ? string.Empty : Path.Combine(BundleFolder, folder.ToString(), name);
        unit = new csBundleUnit(folder, name, path);
        mUnits[key] = unit;
        StartCoroutine(CoLoad(key, unit));
        return unit;
    }

    private IEnumerator CoLoad(string key, csBundleUnit unit)
    {
        // The engine loads a bundle asynchronously: the caller subscribes before the outcome.
        yield return null;

        AssetBundle bundle = string.IsNullOrEmpty(unit.FilePath) ? null : AssetBundle.LoadFromFile(unit.FilePath);
        if (bundle == null)
        {
            mUnits.Remove(key);
            DebugHelper.LogError("Asset bundle not loaded: " + unit.Folder + "/" + unit.Name + " (" + unit.FilePath + ")");
            unit.Failed("No bundle at " + unit.FilePath);
        }
        else
        {
            unit.Loaded(bundle);
        }
    }

    private static string ReadBundleFolder()
    {
        TextAsset settings = Resources.Load<TextAsset>(SETTINGS_PATH);
        if (settings == null)
        {
            DebugHelper.LogError("Asset settings not found: " + SETTINGS_PATH);
            return string.Empty;
        }
        JsonData data = JsonMapper.ToObject(settings.text);
        if (!data.ContainsKey("bundle_folder"))
        {
            DebugHelper.LogError("Asset settings name no bundle_folder");
            return string.Empty;
        }
        return Path.Combine(Resources.Root, (string)data["bundle_folder"]);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (csBundleUnit unit in mUnits.Values)
        {
            if (unit.Target != null)
            {
                unit.Target.Unload(false);
            }
        }
        mUnits.Clear();
    }
}
