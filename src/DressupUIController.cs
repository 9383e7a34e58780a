/*
 * Drives the dress-up play UI. On enter, it activates the bench layer, shows its kit and steps the
 * menu in. When every tool on the "LayerBench" bench is done, it hides the bench behind a block
 * layer and tells the manager the view has ended. It also chooses the voice lines for sidebar
 * items that ask for random sounds but supply none.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using Spine.Unity;
using Spine;
using GalneTor;

public class DressupUIController : BaseLayerWidget
{

    DressupManager Manager;

    /// <summary>
    /// Set after the first fallback voice set has been used, so that every later fallback uses the
    /// second set.
    /// </summary>
    bool effectDressRandomPlayed;
    // Use this for initialization
    void Start()
    {
        Manager = DressupManager.Instance;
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
        // A zero-second wait still yields, so the setup below runs on a later frame than the
        // OnEnter call.
        yield return new WaitForSeconds(0f);
        layerBench.SetActive(true);
        BenchKit kit = layerBench.GetComponent<BenchKit>();
        kit.ShowUI();
        
       
        // The menu steps in here unless it already did so during the story; with NO_STORY the
        // story never runs, so it always steps in here.
        if (!Manager.showMenuInStoryView || GameKit.DEBUG.NO_STORY)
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
            // Only the bench named "LayerBench" ends the level; "BenchSecond" takes no action.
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

    protected override void PlayRandomSound(SidebarData data)
    {
        if (data.useRandomSound)
        {
            string[] sounds = data.randomSounds;
            // When data names no sounds, the first call gets the two-line set and every later call
            // the seven-line set. Sounds supplied by the data are used as given and leave the flag
            // unchanged.
            if (data.randomSounds == null || data.randomSounds.Length == 0)
            {
                if (!effectDressRandomPlayed)
                {
                    effectDressRandomPlayed = true;
                    sounds = new string[] { "lv4/2", "lv4/3" };
                }
                else {
                    sounds = new string[] { "lv4/4", "lv4/5", "lv4/6", "lv4/7", "lv4/8", "lv4/9", "lv4/10" };
                }
            }

            // The shared game page holds the list and picks one sound from it to play.
            GamePageManager.gamePageInstance.SetSounds(sounds);
            GamePageManager.gamePageInstance.PlayRandomSound();
        }
    }
}
