/*
 * An abstract MonoBehaviour that runs a bench layer and a sidebar layer. Each layer's ActionKit
 * moves it in and out, and the widget also drives a DOTween hand hint. OnClickBenchTool moves the
 * bench out and the sidebar in, then reloads the sidebar and stores the tool in curTool. An icon
 * click goes to OnClickIconCallback. If no handler claims the click, the widget marks curTool done
 * through BenchKit, and that check ends in OnToolAllDone. OnClickSidebarDone switches back, which
 * plays curTool's done animation if its adding is done and then clears curTool. layerBench can be
 * replaced at runtime, so every BenchKit lookup reads the current layer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;


namespace GalneTor
{
    public abstract class BaseLayerWidget : MonoBehaviour
    {
        //菜单层
        public GameObject layerMenu;
        //选择台层
        public GameObject layerBench;
        //侧边栏层
        public GameObject layerSidebar;

        //菜单Kit
        public MenuKit kitMenu;
        //侧边栏Kit
        public SidebarKit kitSidebar;
        
        //Banner Kit 
        public BannerKit kitBanner;


        [Space]
        public RectTransform itemHandTip;
        /// <summary>
        /// Kept so that ShowHandTip and HideHandTip can kill the running hint sequence before they
        /// start a new one or hide the hint.
        /// </summary>
        private DG.Tweening.Sequence mHandTipQue;

        //当前的工具
        private BenchTool curTool;



        //选择事件代理
        public delegate bool ClickIconHandler(SidebarData data, GameObject item, int index);
        /// <summary>
        /// A handler that returns true claims the click. If it returns false, or no handler is
        /// attached, the current tool is marked done.
        /// </summary>
        [HideInInspector]
        public event ClickIconHandler OnClickIconHandler;

        #region 虚接口

        //开场进入游戏
        public abstract void OnEnter();

        //结尾离开游戏
        public abstract void OnExit();


        protected virtual void OnToggleBanner(bool visible)
        {

        }

        #endregion

        #region 隐藏|显示选择台
        /// <summary>
        /// 切换选择台显示
        /// </summary>
        protected void ToggleBench(bool visible, bool autoHide, Action callback = null)
        {
            // layerBench must carry an ActionKit. The public ToggleBench(bool) passes autoHide
            // false, while ShowBench and HideBench pass true.
            ActionKit kit = layerBench.GetComponent<ActionKit>();
            kit.autoHideAfterActionOut = autoHide;
            if (visible)
            {
                kit.MoveIn(0, callback);
            }
            else
            {
                kit.MoveOut(0, callback);
            }
        }
        public void ToggleBench(bool visible)
        {
     
            ToggleBench(visible, false, null);
        }
        public void ShowBench()
        {
            ToggleBench(true, true);
        }
        public void HideBench()
        {
            ToggleBench(false, true);
        }
        #endregion

        #region 隐藏显示侧边栏
        protected void ChangeToBench(GameObject bench, Action callback = null)
        {
            // layerBench is swapped only inside the move-out callback. The outgoing move therefore
            // runs on the old bench's kit, and the nested ToggleBench reads the new bench.
            ToggleBench(false, true, () =>
            {
                layerBench = bench;
                ToggleBench(true, true, callback);
            });
        }
        private void ToggleSidebar(bool visible, bool autoHide)
        {
            ActionKit kit = layerSidebar.GetComponent<ActionKit>();
            kit.autoHideAfterActionOut = autoHide;
            if (visible)
            {
                kit.MoveIn(0, null);
            }
            else
            {
                kit.MoveOut(0, null);
            }
        }
        public void ToggleSidebar(bool visible)
        {
            ToggleSidebar(visible, false);
        }
        public void ShowSidebar()
        {
            ToggleSidebar(true, true);
        }
        public void HideSidebar()
        {
            ToggleSidebar(false, true);
        }
        #endregion

        #region 切换
        //侧边栏切换到选择台
        public void SwitchToBench(bool autoHideSidebar = true)
        {
            ActionKit kitSidebar = layerSidebar.GetComponent<ActionKit>();
            ActionKit kitBench = layerBench.GetComponent<ActionKit>();

            kitSidebar.autoHideAfterActionOut = autoHideSidebar;
            // BlockLayer is shown before both moves and removed only in the innermost callback,
            // once the sidebar is out and the bench is in.
            BlockLayer.Show("BlockLayer2");
            kitSidebar.MoveOut(0, () =>
            {
                kitBench.MoveIn(0, () =>
                {
                    // curTool is set by ReloadSidebar. It is cleared whether or not the done
                    // animation plays, so a later switch does not act on the same tool again.
                    if (null != curTool)
                    {
                        if (curTool.doneAdding)
                        {
                            curTool.PlayAnimItemDone();
                        }
                        curTool = null;
                    }
                    BlockLayer.Remove();
                });
            });
        }
        //选择台切换到侧边栏
        public void SwitchToSidebar(bool autoHideBench = true)
        {
            ActionKit kitSidebar = layerSidebar.GetComponent<ActionKit>();
            ActionKit kitBench = layerBench.GetComponent<ActionKit>();

            kitBench.autoHideAfterActionOut = autoHideBench;
            // Unlike SwitchToBench, this shows no BlockLayer and runs nothing after the sidebar
            // has moved in.
            kitBench.MoveOut(0, () =>
            {
                kitSidebar.MoveIn(0);
            });
        }
        #endregion

        #region 相关回调

        public void ReloadSidebar(SidebarData data)
        {
            // If data's GameObject has no BenchTool, curTool becomes null, and a later
            // SetToolDone(curTool) returns without doing anything.
            curTool = data.GetComponent<BenchTool>();

            // The lambda captures data, so the kit's two-argument icon callback reaches
            // OnClickIconCallback together with the SidebarData that was loaded.
            kitSidebar.ReloadSidebar(data, (item, index) => OnClickIconCallback(data, item, index), () =>
            {

            });

        }

        protected virtual void PlayRandomSound(SidebarData data)
        {
            if (data.useRandomSound == true)
            {
                string[] sounds = data.randomSounds;
                // When the sound list is null or empty, eight built-in clip paths are used
                // instead.
                if (data.randomSounds == null || data.randomSounds.Length == 0)
                {
                    sounds = new string[] { "randoms/27", "randoms/28", "randoms/29", "randoms/30", "randoms/31", "randoms/32", "randoms/33", "randoms/34" };
                }
                // The list is set before playback so that the random pick comes from these sounds.
                GamePageManager.gamePageInstance.SetSounds(sounds);
                GamePageManager.gamePageInstance.PlayRandomSound();
            }
        }
        /// <summary>
        /// 原始的点击回调,子类可以重载
        /// </summary>
        public virtual bool OnClickIconCallback(SidebarData data, GameObject item, int index)
        {
            // The sound plays before the handler runs, whatever the handler returns.
            PlayRandomSound(data);
            bool ret = false;
            if (OnClickIconHandler != null)
            {
                ret = OnClickIconHandler(data, item, index);
            }

            if (ret == false)
            {
                SetToolDone(curTool);
            }
            return ret;
        }



        #endregion

        #region 完成|取消 | 启用 | 不唯一

        public void SetToolDone(BenchTool tool)
        {
            if(null==tool)
            {
                return;
            }
            // CheckToolAllDone is handed to the tool as its completion callback, so the all-done
            // check runs after the tool finishes its done step.
            tool.SetDone(CheckToolAllDone);
        }
        public void SetToolDone(string toolName)
        {
            BenchKit benchkit = layerBench.GetComponent<BenchKit>();
            // The name is resolved through the BenchKit on the current layerBench. A null result
            // makes SetToolDone return early.
            BenchTool tool = benchkit.GetTool(toolName);
            SetToolDone(tool);
        }
        public void SetToolEnable(BenchTool tool, bool enable)
        {
            if (null == tool)
            {
                return;
            }
            tool.SetTouchEnable(enable);
        }
        public void SetToolEnable(string toolName, bool enable)
        {
            BenchKit benchkit = layerBench.GetComponent<BenchKit>();
            BenchTool tool = benchkit.GetTool(toolName);
            SetToolEnable(tool, enable);
        }
        public bool IsToolDone(string toolName)
        {
            BenchKit benchkit = layerBench.GetComponent<BenchKit>();
            BenchTool tool = benchkit.GetTool(toolName);
            return IsToolDone(tool);
        }
        public bool IsToolDone(BenchTool tool)
        {
            BenchKit benchkit = layerBench.GetComponent<BenchKit>();
            return benchkit.IsToolDone(tool);
        }
        protected virtual void CheckToolAllDone(BenchTool tool)
        {
            BenchKit benchkit = layerBench.GetComponent<BenchKit>();
            
            bool allDone = false;
            // If the bench layer has no BenchKit, OnToolAllDone receives false.
            if(null!=benchkit)
            {
                allDone = benchkit.CheckToolAllDone();
            }
            OnToolAllDone(allDone);
        }
        public virtual void OnToolAllDone(bool allDone)
        {
            Debug.Log("OnToolAllDone :" + allDone);
        }

        #endregion




        #region 事件回调

        //点击完成按钮
        public virtual void OnClickSidebarDone()
        {
            SwitchToBench();
        }

        public void HideHandTip()
        {
            // The sequence is killed, along with any tweens on the rect, its GameObject or its
            // transform. This stops both ShowHandTip's sequence and ScaleHandTip's endless scale
            // loop before the hint is hidden.
            mHandTipQue.Kill();
            itemHandTip.DOKill();
            DG.Tweening.DOTween.Kill(itemHandTip.gameObject);
            DG.Tweening.DOTween.Kill(itemHandTip.transform);
            itemHandTip.gameObject.SetActive(false);
        }

        #region 移动提示

        /// <param name="loops">-1 死循环</param>
        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during, int loops = 2)
        {
            mHandTipQue.Kill();
            // Alpha is reset to white and the position to startPos, and SetAsLastSibling draws the
            // hint above its siblings.
            itemHandTip.gameObject.SetActive(true);
            itemHandTip.GetComponentInChildren<Image>().color = Color.white;

            itemHandTip.position = startPos;
            itemHandTip.transform.SetAsLastSibling();
            // Each loop runs a 0.2 s fade-in, a move lasting `during`, a 0.2 s fade-out and a 0.2
            // s pause. With during = 1 and loops = 2, the sequence takes 2 × 1.6 = 3.2 s.
            mHandTipQue = DG.Tweening.DOTween.Sequence();

            mHandTipQue.Append(itemHandTip.GetComponentInChildren<Image>().DOFade(1, 0.2F));
            mHandTipQue.Append(itemHandTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            mHandTipQue.Append(itemHandTip.GetComponentInChildren<Image>().DOFade(0, 0.2F));
            mHandTipQue.AppendInterval(0.2F);
            mHandTipQue.SetLoops(loops);
            mHandTipQue.Play();


        }
        #endregion

        #region 伸缩效果

        public void ScaleHandTip(Vector3 startPos)
        {
            // This clears tweens on the GameObject and transform but not mHandTipQue.
            DG.Tweening.DOTween.Kill(itemHandTip.gameObject);
            DG.Tweening.DOTween.Kill(itemHandTip.transform);
            itemHandTip.gameObject.SetActive(true);
            itemHandTip.GetComponentInChildren<Image>().color = Color.white;

            itemHandTip.position = startPos;
            itemHandTip.transform.SetAsLastSibling();

            float s = 1;
            float factor = 1.2F;
            float durationIn = 0.8F;
            float durationOut = 0.5F;

            Vector3 scale = new Vector3(s, s, itemHandTip.transform.localScale.z);
            // All three components are multiplied, z included. With a z scale of 1, the loop
            // swings between (1,1,1) and (1.2,1.2,1.2).
            Vector3 scaleFactor = scale * factor;
            // The hint scales to 1 over 0.8 s, then yoyos to 1.2 and back every 0.5 s with no end.
            // Only HideHandTip's kills stop it.
            itemHandTip.transform.DOScale(scale, durationIn).SetEase(Ease.Linear).OnComplete(() => {
                itemHandTip.transform.DOScale(scaleFactor, durationOut).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });
        }
        #endregion



        #region 解锁工具
        protected void UnlockSidebarTool(Transform sidebar)
        {
            if(null==sidebar)
            {
                return;
            }
            // Passing true includes inactive children, so hidden icons are unlocked as well.
            ToolIconButton[] buttons = sidebar.GetComponentsInChildren<ToolIconButton>(true);
            foreach(var button in buttons)
            {
                button.Unlock(false);
            }
        }

        protected void UnlockBenchTool(Transform bench)
        {
            if (null == bench)
            {
                return;
            }
            BaseTool[] buttons = bench.GetComponentsInChildren<BaseTool>(true);
            foreach (var button in buttons)
            {
                // Only tools whose shop type is Full_Level are unlocked; the others are left as
                // they are.
                if(button.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    button.Unlock();
                }
                
            }
        }
        #endregion

        //点击Bench时显示左侧
        public virtual void OnClickBenchTool(SidebarData data)
        {
            // The switch animation starts first, and ReloadSidebar then refills the sidebar and
            // sets curTool.
            SwitchToSidebar();
            ReloadSidebar(data);
        }

        public virtual void UnlockAllSidebarTool()
        {
            if(null==layerSidebar)
            {
                return;
            }
            UnlockSidebarTool(layerSidebar.transform);
        }
        public virtual void UnlockAllBenchTool()
        {
            if (null == layerBench)
            {
                return;
            }
            UnlockBenchTool(layerBench.transform);
        }
        #endregion
    }
}
