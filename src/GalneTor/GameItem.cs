/*
 * Wraps a serialized ItemData so its index and show flag can be changed at runtime and restored to
 * a snapshot, and builds image and icon names from format strings and an index.
 */
using System;
using UnityEngine;

namespace GalneTor {
    public class GameItem : MonoBehaviour {
        public const int INDEX_UNSET = -1;

        [SerializeField]
        private ItemData item;
        private GameObject[] bindingNodes;
        private bool defaultShow;
        /// <summary>
        /// Snapshot values used by Reset; they hold INDEX_UNSET and false until Init runs.
        /// </summary>
        private int defaultIndex = INDEX_UNSET;

        /// <summary>
        /// Call Init before Reset, or Reset sets the index to INDEX_UNSET and show to false.
        /// </summary>
        public void Init() {
            defaultIndex = index;
            defaultShow = show;
        }

        /// <summary>
        /// INDEX_UNSET means use the current index. Example: format
        /// "img_{0}" with index 3 gives "img_3".
        /// </summary>
        public string GetImage(int index = INDEX_UNSET) {
            // Because -1 stands for the current index, index -1 itself can never be requested.
            if (index == INDEX_UNSET) {
                index = this.index;
            }
            return string.Format(imgFormat, index);
        }

        /// <summary>
        /// Follows the same rule as GetImage, but uses iconFormat.
        /// </summary>
        public string GetIcon(int index = INDEX_UNSET) {
            if (index == INDEX_UNSET) {
                index = this.index;
            }
            return string.Format(iconFormat, index);
        }

        public void Setup(int index) {
            // Setting an index also marks the item as shown.
            this.index = index;
            show = true;
        }

        public void Reset() {
            ResetIndex();
            ResetShow();
        }

        public void ResetIndex() {
            index = defaultIndex;
        }

        public void ResetShow() {
            show = defaultShow;
        }

        /// <summary>
        /// item is a field, so writes change the serialized ItemData itself and not a copy.
        /// </summary>
        public int index {
            get {
                return item.index;
            }
            set {
                item.index = value;
            }
        }

        public bool show {
            get {
                return item.show;
            }
            set {
                item.show = value;
            }
        }

        public string iconFormat {
            get {
                return item.iconFormat;
            }
        }

        public string imgFormat {
            get {
                return item.imgFormat;
            }
        }

        public string keyName {
            get {
                return item.keyName;
            }
        }

        [Serializable]
        public struct ItemData {
            public int index;
            public bool show;
            public string imgFormat;
            public string iconFormat;
            public string keyName;
        }
    }
}
