/*
 * Shows a two-step rating prompt. Choosing why closes this popup and opens a new instance on its
 * second layer, handing over onCloseEvent so the caller's handler runs when the final popup
 * closes.
 */
using UnityEngine;

public class RateUsPopUp : BasePopUp
{
    public GameObject layerFirst;
    public GameObject layerSecond;

    bool second = false;
    bool isClickWhy = false;

    protected override void OnStart()
    {
        base.OnStart();
        if(second)
        {
          layerFirst.SetActive(false);
          layerSecond.SetActive(true);
        }else{
          layerFirst.SetActive(true);
          layerSecond.SetActive(false);
        }
    }

    public void OnClickRateUs()
    {
        if(enabled)
        {
            UnlockManager.instance.SaveRateused();
            PluginManager.Instance.internalSDk.rateUs();
            Close();
        }
    }

    public void OnClickWhy()
    {
        if(enabled)
        {
            isClickWhy = true;
            Close();
        }
    }

    public override void Close()
    {
        base.Close();
        // Every close path, both buttons and any other Close call, resets the level-complete count
        // after the base close.
        UnlockManager.instance.ResetLvCompleteCount();
    }

    protected override void OnClose()
    {
        if(!isClickWhy)
        {
            onCloseEvent.Invoke();
        }else
        {
            ShowRateusSecond();
        }
    }

    void ShowRateusSecond()
    {
        var rate = RateUsPopUp.Show<RateUsPopUp>("RateUsPopUp");
        // second is set after Show returns; Unity calls Start later, so OnStart sees it and shows
        // layerSecond.
        rate.second = true;
        rate.onCloseEvent = this.onCloseEvent;
    }
}
