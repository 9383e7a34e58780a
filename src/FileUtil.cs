// FileUtil: path helpers; streamingAssetPath is the StreamingAssets folder as a URL prefix for WWW.
using UnityEngine;

public static class FileUtil {
    public static string streamingAssetPath {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }
}
