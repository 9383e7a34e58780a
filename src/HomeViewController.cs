/*
 * Plays the home title intro: Start hides the title armature, and OnEnter starts a coroutine that
 * waits, shows the armature, plays its "logo" animation once and then plays a sound 0.2 seconds
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GalneTor;
using static GalneTor.GameKit;
using DragonBones;
/// <summary>
/// 母页面视图控制类
/// </summary>
public class HomeViewController : BaseView
{

    HomeManager Manager;

    [Space]
    public UnityArmatureComponent animTitle;
    /// <summary>
    /// HomeUIController waits this long, after its own 2-second delay, before showing the menu, so
    /// changing it moves the whole UI intro.
    /// </summary>
    [HideInInspector]
    public float titleEffectDuration = 3f;

    // Use this for initialization
    void Start ()
    {
        Manager = HomeManager.Instance;
        animTitle.gameObject.SetActive(false);
    }

    /// <summary>
    /// LayerWidget
    /// </summary>
    public void OnEnter()
    {
        StartCoroutine(StartStepIn());
    }
    public void OnExit(){}

    /// <summary>
    /// 开场动画
    /// </summary>
    /// <returns></returns>
    IEnumerator StartStepIn(float delay = 0.5f)
    {
        yield return new WaitForSeconds(delay);
        animTitle.gameObject.SetActive(true);
        animTitle.animation.Play("logo",1);    
        yield return new WaitForSeconds(0.2f);
        AudioManager.Instance.PlaySoundEffect("home/1");
        yield return new WaitForSeconds(titleEffectDuration);
    }


    public void OnClickTitle()
    {
    }
}
