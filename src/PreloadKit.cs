// PreloadKit: marks a sub-object whose assets the [GameData] AssetManager preloads; stripped from cloned models.
using UnityEngine;

public class PreloadKit : MonoBehaviour {
    public BasePageManager.Asset[] assets = new BasePageManager.Asset[0];
}
