// AssetManager: the global preloader on the [GameData] prefab; loads its children's PreloadKit assets.
using System.Collections;
using UnityEngine;

public class AssetManager : MonoBehaviour {
    private bool m_preLoaded;

    public bool preLoaded {
        get { return m_preLoaded; }
    }

    /// <summary>
    /// Loads the assets of every PreloadKit below, one a frame, then sets preLoaded.
    /// </summary>
    public void StartPreLoad() {
        StartCoroutine(PreLoad());
    }

    private IEnumerator PreLoad() {
        foreach (PreloadKit kit in GetComponentsInChildren<PreloadKit>(true)) {
            foreach (BasePageManager.Asset asset in kit.assets) {
                BasePageManager.Load(asset);
                yield return null;
            }
        }
        m_preLoaded = true;
    }
}
