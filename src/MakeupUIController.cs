/*
 * Runs a two-stage bench flow: on entering, it shows the current bench layer's BenchKit UI after
 * one second. When all tools are done, the bench layer's name picks the finish step. The first
 * step switches to benchSecond, and the second hides the bench and ends the view through the
 * manager. Each finish step runs behind a temporary block layer.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public class MakeupUIController : BaseLayerWidget
{
    [Space]
    public GameObject benchFirst;
    public GameObject benchSecond;
    /// <summary>
    /// Set in Start, and the coroutines read it, so Start must run before them.
    /// </summary>
    private MakeupManager Manager;

    private void Start()
    {
        Manager = MakeupManager.Instance;
        if (GameKit.isEdior)
        {
        }
    }

    public override void OnEnter()
    {
        StartCoroutine(StartGameUI());
    }

    public override void OnExit()
    {
        

    }

    IEnumerator StartGameUI()
    {
        yield return new WaitForSeconds(1f);

        layerBench.SetActive(true);
        BenchKit benchKit = layerBench.GetComponent<BenchKit>();
        benchKit.ShowUI();

        // Menu items step in only when the manager keeps the menu out of the story view or the
        // NO_STORY debug flag is set.
        if (!Manager.showMenuInStoryView ||
            GameKit.DEBUG.NO_STORY)
            kitMenu.StartItemStepIn(1.5f);
    }

    /// <summary>
    /// 工具完成 UI处理
    /// </summary>
    public override void OnClickSidebarDone()
    {
        base.OnClickSidebarDone();
    }

    public override void OnToolAllDone(bool allDone)
    {
        if (allDone)
        {
            // The choice is made by name, so a bench layer with any other name ends neither stage.
            if (layerBench.name == "LayerBench")
                StartCoroutine(OnFinishBenchFirst());
            else if (layerBench.name == "LayerMakeup")
                StartCoroutine(OnFinishBenchSecond());
        }
    }

    /// <summary>
    /// bench第一步完成后 交互
    /// </summary>
    IEnumerator OnFinishBenchFirst()
    {
        BlockLayer.Show("BlockLayer2");
        // Input stays blocked for about 2.5 seconds, across the bench switch and the sound, until
        // Remove.
        yield return new WaitForSeconds(1);
        ChangeToBench(benchSecond);
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("lv3/8");

        yield return new WaitForSeconds(1);
        BlockLayer.Remove();
        //可以继续下一步操作了
    }

    /// <summary>
    /// bench第二部完成后 交互
    /// </summary>
    IEnumerator OnFinishBenchSecond()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        HideBench();
        yield return new WaitForSeconds(2);

        BlockLayer.Remove();
        Manager.OnViewEnd();
    }

    /// <summary>
    /// 解锁TOOL
    /// </summary>
    public override void UnlockAllSidebarTool()
    {
        base.UnlockAllSidebarTool();
    }

    /// <summary>
    /// 解锁BENCH里的TOOL
    /// </summary>
    public override void UnlockAllBenchTool()
    {
        // Both benches are unlocked, not just the active one.
        UnlockBenchTool(benchFirst.transform);
        UnlockBenchTool(benchSecond.transform);
    }
}
