/*
 * Keeps a static store of string values keyed by ITEMKEY, reached through Instance, which creates
 * a "[ModelInfo]" GameObject on first use when none exists yet. Ints and bools are written as
 * their string forms and parsed back on read, so each typed getter goes through GetInfoString.
 * Missing keys read back as null, int.MinValue or false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GalneTor
{
    public class ModelInfo : MonoBehaviour {

        [System.Serializable]
        public enum ITEMKEY
        {
            NONE = 0,
            DRESS = 1001,
        }

        private static ModelInfo m_instance;

        public static ModelInfo Instance
        {
            get
            {
                // AddComponent runs Awake at once on the new active object, and Awake stores
                // m_instance, so later calls return this same component.
                if (m_instance == null)
                {
                    GameObject go = new GameObject("[ModelInfo]");
                    return go.AddComponent<ModelInfo>();
                }

                return m_instance;
            }
        }


        void Awake()
        {
            if (m_instance != null)
            {
                // A second ModelInfo destroys its whole GameObject, not just the component, so the
                // first instance stays the only one.
                GameObject.Destroy(gameObject);
                return;
            }

            m_instance = this;
        }

        //存储从不同场景传入需要读取的信息
        private Dictionary<ITEMKEY, string> infos = new Dictionary<ITEMKEY, string>();

        //克隆出来的人物 以及对应的妆容 
        public static string CLONE_MODEL_PLAYER = "CLONE_MODEL_PLAYER";
        public static string CLONE_MODEL_MAKEUP = "CLONE_MODEL_MAKEUP";
        public static string CLONE_LAYER_LIPSTICK = "CLONE_LAYER_LIPSTICK";

        public void SetInfo(ITEMKEY key ,string value) {
            // The indexer adds a new key or overwrites an earlier value for the same key.
            infos[key] = value;
        }

        public void SetInfo(ITEMKEY key, int value)
        {
            SetInfo(key, value.ToString());
        }

        public void SetInfo(ITEMKEY key, bool value)
        {
            // bool.ToString gives "True" or "False", which Convert.ToBoolean in GetInfoBool reads
            // back.
            SetInfo(key, value.ToString());
        }

        public string GetInfoString(ITEMKEY key) {
            string value = null;
            if (infos.ContainsKey(key))
            {
                value = infos[key];
            }
            return value;
        }

        public int GetInfoInt(ITEMKEY key) {
            // int.MinValue stands for a missing or empty value; a stored string that is not a
            // number makes int.Parse throw.
            int value = int.MinValue;
            string svalue = GetInfoString(key);
            if (!string.IsNullOrEmpty(svalue)) {
                value = int.Parse(svalue);
            }
            return value;
        }

        public bool GetInfoBool(ITEMKEY key)
        {
            bool value = false;
            string svalue = GetInfoString(key);
            if (!string.IsNullOrEmpty(svalue))
            {
                value = System.Convert.ToBoolean(svalue);
            }
            return value;
        }

    }

}
