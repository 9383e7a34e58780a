// MenuKit: the menu bar built from its MenuItem children; steps them in and out and reports taps.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalneTor {
    public class MenuKit : MonoBehaviour {
        /// <summary>
        /// Called with the type of each tapped item, before the kit's own action for it.
        /// </summary>
        public event Action<MenuType> clickItemHandler;
        /// <summary>
        /// Called when the shop opened by a SHOP item closes.
        /// </summary>
        public event Action onCloseShopCallback;
        /// <summary>
        /// Seconds between two items stepping in.
        /// </summary>
        public float stepInterval = 0.1f;

        /// <summary>
        /// The items that were active when the kit first woke; closing hides them, stepping in shows them again.
        /// </summary>
        private List<MenuItem> items;
        private bool isOpen;

        public bool IsOpen {
            get { return isOpen; }
        }

        void Awake() {
            Init();
        }

        private void Init() {
            if (null != items) {
                return;
            }
            items = new List<MenuItem>();
            foreach (MenuItem item in GetComponentsInChildren<MenuItem>(true)) {
                MenuItem it = item;
                it.GetComponent<UITouch>().onTouchClick.AddListener(() => OnClickItem(it));
                if (it.gameObject.activeSelf) items.Add(it);
            }
        }

        /// <summary>
        /// Shows the menu and moves its items in one after another after the delay.
        /// </summary>
        public void StartItemStepIn(float delay = 0f) {
            gameObject.SetActive(true);
            Init();
            isOpen = true;
            StartCoroutine(StepIn(delay));
        }

        private IEnumerator StepIn(float delay) {
            if (delay > 0f) {
                yield return new WaitForSeconds(delay);
            }
            foreach (MenuItem item in items) {
                if (!item) continue;
                item.GetComponent<ActionKit>().MoveIn();
                yield return new WaitForSeconds(stepInterval);
            }
        }

        /// <summary>
        /// Closes the menu: every item that is not fixed moves out (and hides, as its ActionKit says).
        /// </summary>
        public void OnClose() {
            Init();
            isOpen = false;
            StopAllCoroutines();
            foreach (MenuItem item in items) {
                if (!item || item.isFixed) continue;
                item.GetComponent<ActionKit>().MoveOut();
            }
        }

        /// <summary>
        /// Leaves the page for the map through the loading layer.
        /// </summary>
        public void GotoMap() {
            Loading.Create("SceneMap");
        }

        /// <summary>
        /// Opens the shop popup; its close runs onCloseShopCallback.
        /// </summary>
        public void OpenShop() {
            IapPopUp popup = BasePopUp.Show<IapPopUp>("IapPopUp");
            if (null != popup) {
                popup.onCloseEvent.AddListener(() => {
                    if (null != onCloseShopCallback) onCloseShopCallback();
                });
            }
        }

        private void OnClickItem(MenuItem item) {
            if (null != clickItemHandler) {
                clickItemHandler(item.menuType);
            }
            switch (item.menuType) {
                case MenuType.MAP:
                    GotoMap();
                    break;
                case MenuType.SHOP:
                    OpenShop();
                    break;
            }
            if (item.autoClose) {
                OnClose();
            }
        }
    }
}
