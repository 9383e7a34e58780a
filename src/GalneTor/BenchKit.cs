/*
 * Extends BenchStepKit with a toolPanel whose children carry BenchTool components. Callers can
 * find tools and items by GameObject name, enable them, mark them done and check overall
 * completion. ShowUI runs the inherited step-in animation once per instance. Lookups scan the
 * children in order and take the first name match.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace GalneTor 
{
    [DisallowMultipleComponent]
    public class BenchKit : BenchStepKit
    {
        [Space(5)]
        [SerializeField] GameObject toolPanel;
        [HideInInspector]
        public bool uiShowed = false;

        /// <summary>
        /// uiShowed is not reset in this class, so later calls do nothing; the coroutine runs on
        /// this component with no delay and no callback.
        /// </summary>
        public void ShowUI() 
        {
            if(uiShowed) return;
            uiShowed = true;

            StartCoroutine(StartStepIn(0.0f, null));
        }

        //--------------------------------------------------
        //
        // Tool
        //
        public bool CheckToolAllDone() 
        {
            if(null == toolPanel) 
            { 
                Debug.LogWarning("[ToolPanel] is null!");
                return false;
            }

            // Children without a BenchTool are ignored, so a panel that has no tools counts as all
            // done.
            bool allDone = true;

            foreach (Transform child in toolPanel.transform){
                BenchTool tool = child.GetComponent<BenchTool>();
                if(null != tool) 
                {
                    if (false == tool.IsDone)
                    {
                        allDone = false;
                        break;
                    }
                }
            }

            return allDone;
        }

        /// <summary>
        /// callback is invoked with no null check, so it must be non-null.
        /// </summary>
        public void ForeachTool(Action<BenchTool> callback) 
        {
            if(null == toolPanel) 
            { 
                Debug.LogWarning("[ToolPanel] is null!");
                return;
            }

            foreach (Transform child in toolPanel.transform){
                BenchTool tool = child.GetComponent<BenchTool>();
                if(null != tool) 
                {
                    callback(tool);
                }
            }
        }

        /// <summary>
        /// Reads toolPanel without the null check the methods above use, so it expects the panel to
        /// be assigned. Returns null when no BenchTool child has that name.
        /// </summary>
        public BenchTool GetTool(string toolName) 
        { 
            BenchTool tool = null;

            for(int i=0; i<toolPanel.transform.childCount; i++)
            {
                Transform child = toolPanel.transform.GetChild(i);
                BenchTool temp = child.GetComponent<BenchTool>();
                if(null != temp && temp.name == toolName)
                {
                    tool = temp;
                    break;
                }
            }

            return tool;
        }

        //------------------------------------
        // 对一个工具对象
        public void SetToolEanble(BenchTool tool, bool enable) 
        {
            if(null == tool) { return; }

            tool.SetTouchEnable(enable);
        }

        // 工具用名称控制
        public void SetToolEanble(string toolName, bool enable) 
        {
            BenchTool tool = this.GetTool(toolName);
            SetToolEanble(tool, enable);
        }

        /// <summary>
        /// An unknown name is ignored quietly, because the BenchTool overload returns on null.
        /// </summary>
        public void SetToolDone(string toolName, Action<BenchTool> callback = null) 
        {
            BenchTool tool = this.GetTool(toolName);
            SetToolDone(tool, callback);
        }

        public void SetToolDone(BenchTool tool, Action<BenchTool> callback = null) 
        {
            if(null == tool) { return; }

            tool.SetDone(callback);
        }

        /// <summary>
        /// A missing tool reads as not done.
        /// </summary>
        public bool IsToolDone(BenchTool tool) 
        {
            if(null == tool) { return false; }
            return tool.IsDone;
        }

        public bool IsToolDone(string toolName) 
        {
            BenchTool tool = GetTool(toolName);
            return IsToolDone(tool);
        }

        //--------------------------------------------------
        //
        // item 
        //
        public GameObject GetItem(string toolName)
        {
            // Matches any child by name, whether or not it has a BenchTool; returns null if none
            // matches.
            GameObject item = null;

            for(int i=0; i<toolPanel.transform.childCount; i++)
            {
                Transform child = toolPanel.transform.GetChild(i);
                if(null != child && child.name == toolName)
                {
                    item = child.gameObject;
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// Hops twice in place, 30 units high over 0.5 s. Any tween already on the item is completed
        /// first so the hop starts from a settled position.
        /// </summary>
        public void JumpItem(GameObject item, float delay=0.0f)
        {
            // The item must have a RectTransform. The delay postpones only this jump.
            RectTransform rt = item.GetComponent<RectTransform>();
            rt.DOKill(true);

            Vector2 originalPos = rt.anchoredPosition;
            rt.DOJumpAnchorPos( originalPos, 30.0f, 2, 0.5f).SetEase(Ease.Linear).SetDelay(delay);
        }
    }
}
