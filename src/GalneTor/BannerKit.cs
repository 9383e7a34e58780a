/*
 * Keeps a debug banner visible only while running in the editor and only when ads have not been
 * removed by in-app purchase; in every other case Awake hides it.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

namespace GalneTor
{
    [ExecuteInEditMode]
    public class BannerKit : MonoBehaviour 
    {
        //----------------------------------------------
        //
        // SubOn SubOff的分图
        //
        // DebugBanner 的调用规范
        //
        public RectTransform subOn;
        public RectTransform subOff;

        private void Awake()
        {
            gameObject.SetActive(GameKit.isEdior);

            if(GameKit.isEdior) 
            {
                if(PluginManager.Instance.IsAdRemovedByIAP) 
                {
                    gameObject.SetActive(false);
                }
            } 
            else 
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Outside the editor this does nothing; in the editor it hides the banner if ads were
        /// removed, and otherwise runs the callback.
        /// </summary>
        public void DebugBanner(Action callback = null) 
        { 
            if(!GameKit.isEdior) return;

            if(PluginManager.Instance.IsAdRemovedByIAP) 
            {
                gameObject.SetActive(false);
            } 
            else if (null != callback) 
            {
                callback();
            }
        }
    }
}
