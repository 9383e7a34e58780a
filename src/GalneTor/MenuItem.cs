/*
 * Stores a menu entry's type, fixed flag, original position and offset on an object that must also
 * carry UITouch and ActionKit. Awake calls Init once through mInited, and Init resets the offset
 * to zero. ExecuteInEditMode makes this also happen in the editor.
 */
using System;
using UnityEngine;

namespace GalneTor {
    [Serializable]
    [ExecuteInEditMode]
    [RequireComponent(typeof(UITouch))]
    [RequireComponent(typeof(ActionKit))]
    public class MenuItem : MonoBehaviour {
        public MenuType menuType;

        /// <summary>
        /// Set only through the inspector; isFixed exposes it read-only.
        /// </summary>
        [SerializeField]
        private bool _isFixed;
        private Vector2 _originalPosition;
        private bool mInited;

        public bool autoClose = true;

        private Vector2 _offsetFixed = Vector2.zero;

        public bool isFixed {
            get {
                return _isFixed;
            }
        }

        public Vector2 offsetFixed {
            get {
                return _offsetFixed;
            }
            set {
                _offsetFixed = value;
            }
        }

        public Vector2 originalPosition {
            get {
                return _originalPosition;
            }
            set {
                _originalPosition = value;
            }
        }

        public void Init() {
            offsetFixed = Vector2.zero;
        }

        private void Awake() {
            if (!mInited) {
                mInited = true;
                Init();
            }
        }

        private void Start() {
        }
    }
}
