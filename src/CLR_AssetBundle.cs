using UnityEngine;

/// <summary>
/// Keeps one asset bundle from StreamingAssets loaded: the same name again keeps it, another name
/// unloads the old one first.
/// </summary>
public class CLR_AssetBundle
{
    static string mBundleName = null;
    static AssetBundle mBundle = null;

    public static void Load(string bundleName)
    {
        if (bundleName == mBundleName)
            return;
        if (mBundle != null)
            mBundle.Unload(true);
        mBundleName = bundleName;
        mBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" + bundleName);
    }

    // Null when the bundle's file is missing.
    public static AssetBundle Get()
    {
        return mBundle;
    }
}
