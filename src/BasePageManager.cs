// BasePageManager: base of the scene page managers; preloads its asset list, then calls PreLoadComplete.
using System;
using System.Collections;
using UnityEngine;

public abstract class BasePageManager : MonoBehaviour {
    /// <summary>
    /// Kind of resource an Asset entry loads.
    /// </summary>
    public enum AssetType {
        Texture2D,
        Sprite,
        AudioClip,
        TextAsset
    }

    /// <summary>
    /// A resource path and the type it is loaded as.
    /// </summary>
    [Serializable]
    public class Asset {
        public string path;
        public AssetType type;
    }

    [Header("Preload")]
    public Asset[] assets = new Asset[0];

    /// <summary>
    /// Loads one asset from Resources by its path and type.
    /// </summary>
    public static UnityEngine.Object Load(Asset asset) {
        switch (asset.type) {
            case AssetType.Sprite: return Resources.Load<Sprite>(asset.path);
            case AssetType.AudioClip: return Resources.Load<AudioClip>(asset.path);
            case AssetType.TextAsset: return Resources.Load<TextAsset>(asset.path);
            default: return Resources.Load<Texture2D>(asset.path);
        }
    }

    /// <summary>
    /// Loads every asset of the list, one a frame, then calls PreLoadComplete.
    /// </summary>
    protected void StartPreLoad() {
        StartCoroutine(PreLoad());
    }

    private IEnumerator PreLoad() {
        yield return null;
        foreach (Asset asset in assets) {
            Load(asset);
            yield return null;
        }
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete() {
    }

    protected virtual void OnDestroy() {
    }
}
