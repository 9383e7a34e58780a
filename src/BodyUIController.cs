/*
 * Runs the view-phase UI for BodyManager. On enter it waits one frame, activates the bench layer,
 * shows its BenchKit UI and steps in the kit menu if the story did not already do so. When every
 * tool on the layer named "LayerBench" is done, it plays a sound, hides the bench and ends the
 * view through the manager.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GalneTor;

public class BodyUIController : GalneTor.BaseLayerWidget
{
	private BodyManager Manager;

    // Use this for initialization
    void Start()
    {
        Manager = BodyManager.Instance;
    }


    public override void OnEnter()
    {
		StartCoroutine(StartGameUI());
    }
	
	public override void OnExit()
    {
    }


    private IEnumerator StartGameUI()
    {
        yield return new WaitForSeconds(0f);
        
        layerBench.SetActive(true);
		BenchKit benchKit = layerBench.GetComponent<BenchKit>();
		benchKit.ShowUI();

        // The story view steps in the menu when showMenuInStoryView is set, but with NO_STORY the
        // story never runs, so the menu is stepped in here.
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
			// Only the bench named "LayerBench" ends the view; other benches ignore completion.
			if (layerBench.name == "LayerBench")
			{
				StartCoroutine(OnFinishBenchFirst());
			}
		}
	}

	private IEnumerator OnFinishBenchFirst()
	{
		// Input stays blocked for about 3 seconds (2.5 + 0.5) until OnViewEnd is called.
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(0f);
		
		AudioManager.Instance.PlaySoundEffect("lv1/11");
		
		yield return new WaitForSeconds(2.5f);
		
		HideBench();
		
		yield return new WaitForSeconds(0.5f);
		BlockLayer.Remove();
		
		Manager.OnViewEnd();
	}

	override public void UnlockAllSidebarTool()
	{
		base.UnlockAllSidebarTool();
	}

	override public void UnlockAllBenchTool()
	{
		base.UnlockAllBenchTool();
	}
}
