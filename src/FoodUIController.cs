/*
 * Level UI layer that steps the menu in when the view is entered and, once every tool on the first
 * bench is done, hides that bench and hands control to FoodManager.OnViewEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoodUIController : GalneTor.BaseLayerWidget
{

    private FoodManager Manager;

    #region ============= Unity3D Function ==================

    void Start()
    {
        Manager = FoodManager.Instance;
    }

    #endregion


    public override void OnEnter()
    {
        StartCoroutine(StartGameUI());
    }

    public override void OnExit()
    {
    }

    #region ============= InterAction Function ==================

    IEnumerator StartGameUI()
    {
        yield return new WaitForSeconds(0f);

        // The menu was already stepped in during the story when showMenuInStoryView is set, so it
        // is skipped then, unless the story is turned off by NO_STORY.
        if (!Manager.showMenuInStoryView || GalneTor.GameKit.DEBUG.NO_STORY)
        {
            kitMenu.StartItemStepIn(0.5f);
        }
    }


    public override void OnClickSidebarDone()
    {
        base.OnClickSidebarDone();
    }

    public override void OnToolAllDone(bool allDone)
    {
        if (allDone)
        {
            // Only the bench named LayerBench ends the view; BenchSecond is matched but does
            // nothing.
            if (layerBench.name == "LayerBench")
            {
                StartCoroutine(OnFinishBenchFirst());
            }
            else if (layerBench.name == "BenchSecond")
            {
            }
        }
    }


    IEnumerator OnFinishBenchFirst()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0f);

        HideBench();

        yield return new WaitForSeconds(0.5f);
        BlockLayer.Remove(0f);

        Manager.OnViewEnd();
    }

    public override void UnlockAllSidebarTool()
    {
        base.UnlockAllSidebarTool();
    }
    public override void UnlockAllBenchTool()
    {
        base.UnlockAllBenchTool();
    }


    #endregion
}
