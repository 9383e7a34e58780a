/*
 * Keeps one object alive across scene loads that owns asset preloading, named sprite and image
 * lookups, and a keyed store of retained GameObjects. Instance returns the live object or
 * instantiates the "[GameData]" prefab from Resources. Awake destroys any later copy and adopts
 * ModelInfo as a child. Retained objects are parented under this object, so they survive scene
 * changes until they are removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor {
    public class GameData : MonoBehaviour {
        public GameFrame frame;

        [Space]
        public Text defaulText;

        [Header("全局资源加载")]
        public AssetManager assetPreload;

        [SerializeField]
        private Transform sprites;
        [SerializeField]
        private Transform images;
        [SerializeField]
        private Transform rawImages;

        [HideInInspector]
        public bool isFromeHomeScene;

        private ModelInfo modelInfo;
        private static GameData m_instance;
        /// <summary>
        /// Keyed store of retained objects; each stored object is parented under this component's
        /// transform.
        /// </summary>
        private Dictionary<string, GameObject> retains = new Dictionary<string, GameObject>();

        /// <summary>
        /// Static, so its contents last for the whole process, apart from any GameData instance.
        /// </summary>
        public static Dictionary<string, object> SharedData = new Dictionary<string, object>();

        public bool preLoaded {
            get {
                return assetPreload.preLoaded;
            }
        }

        public Dictionary<string, GameObject> Retains {
            get {
                return retains;
            }
        }

        public static GameData Instance {
            get {
                if (m_instance == null) {
                    GameObject go = Instantiate<GameObject>(Resources.Load<GameObject>("[GameData]"));
                    go.name = "[GameData]";
                    return go.GetComponent<GameData>();
                }
                return m_instance;
            }
        }

        private void Awake() {
            // A second GameData destroys itself so only the first remains, and its ModelInfo is
            // not touched.
            if (m_instance != null) {
                Destroy(gameObject);
                return;
            }
            m_instance = this;
            DontDestroyOnLoad(gameObject);
            modelInfo = ModelInfo.Instance;
            // Reparenting ModelInfo under this object keeps it across scene loads as well.
            modelInfo.transform.SetParent(transform);
        }

        public void Init() {
        }

        private void Start() {
            // Preload children are deactivated before loading starts.
            foreach (Transform child in assetPreload.transform) {
                child.gameObject.SetActive(false);
            }
            assetPreload.StartPreLoad();
        }

        public Sprite GetSprite(string childName) {
            Sprite sprite = null;
            // Transform.Find searches children by name, with '/' for deeper paths, and a missing
            // name yields null; a child that is found must carry a SpriteRenderer.
            Transform child = sprites.Find(childName);
            if (null != child) {
                sprite = child.GetComponent<SpriteRenderer>().sprite;
            }
            return sprite;
        }

        public Image GetImage(string childName) {
            Image image = null;
            Transform child = images.Find(childName);
            if (null != child) {
                image = child.GetComponent<Image>();
            }
            return image;
        }

        public RawImage GetRawImage(string childName) {
            RawImage rawImage = null;
            Transform child = rawImages.Find(childName);
            if (null != child) {
                rawImage = child.GetComponent<RawImage>();
            }
            return rawImage;
        }

        public string GetModuleName(string moduleName) {
            // Example: a frame with Name "Farm" and Version 2 and the module "Home" gives
            // "Farm2_Home".
            return frame.Name.ToString() + frame.Version.ToString() + "_" + moduleName;
        }

        public GameObject GetObject(string key) {
            GameObject go = null;
            if (retains.ContainsKey(key)) {
                go = retains[key];
            }
            return go;
        }

        public void RetainObject(GameObject go, string key) {
            // On a duplicate key the object held before is destroyed, and then the new one is
            // stored.
            if (retains.ContainsKey(key)) {
                Debug.LogWarningFormat("Already Contains Object [{0}]", key);
                RemoveObject(key, true);
            }
            retains[key] = go;
            go.transform.SetParent(transform);
        }

        public GameObject CloneObject(GameObject go, string key, bool replace = false) {
            GameObject clone = Instantiate<GameObject>(go, go.transform.position, go.transform.rotation);
            clone.transform.position = go.transform.position;
            clone.transform.localScale = go.transform.localScale;
            clone.transform.rotation = go.transform.rotation;
            // This overrides the earlier position writes and parks the clone at (1024, 1024, 1024)
            // in world space; rotation and local scale are copied from the source.
            clone.transform.position = Vector3.one * 1024f;
            // Lets scripts on the clone react, passing them the source object; no receiver is
            // required.
            clone.SendMessage("OnCloneObject", go, SendMessageOptions.DontRequireReceiver);
            // With a duplicate key and replace false, the clone is returned but neither stored nor
            // reparented, so the caller owns it.
            if (retains.ContainsKey(key)) {
                Debug.LogWarningFormat("Already Contains Object [{0}]", key);
                if (replace) {
                    RemoveObject(key, true);
                    retains[key] = clone;
                    clone.transform.SetParent(transform);
                }
            } else {
                retains[key] = clone;
                clone.transform.SetParent(transform);
            }
            return clone;
        }

        public void RemoveObject(string key, bool delete = true) {
            GameObject go = null;
            if (retains.ContainsKey(key)) {
                go = retains[key];
                retains.Remove(key);
                // With delete false only the key is forgotten, and the object stays under this
                // transform.
                if (delete) {
                    DestroyImmediate(go);
                }
            }
        }

        public void RemoveAllObject(bool delete = true) {
            // With delete false every key is dropped but the objects stay in the scene.
            if (delete) {
                foreach (GameObject go in retains.Values) {
                    DestroyImmediate(go);
                }
            }
            retains.Clear();
        }
    }
}
