/*
 * Shows a story board popup with a background image, a text image and a music track. A static
 * helper opens the StoryBoardPopup or StoryBoardEndPopup prefab and sets the URLs and the sound.
 * Start adds both URLs to the preload list before the base loading runs, and OnStart applies the
 * loaded textures. The popup closes itself after soundTime when that is positive, and Close stops
 * the track.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoryBoardPopup : BasePopUp
{
    public RawImage bg;
    public RawImage txtInfo;
    [HideInInspector]public string bgUrl;
    [HideInInspector]public string txtInfoUrl;
    [HideInInspector]public string sound;
    [HideInInspector]public float soundTime;
    /// <summary>
    /// When true, Close runs only the OnClose hook and skips base.Close, so the window stays.
    /// </summary>
    [HideInInspector]public bool keepWindowsOnClose;

    /// <summary>
    /// Both assets are appended to any preset preload entries, so bgUrl and txtInfoUrl must be set
    /// before Start runs; the helpers set them right after Show, before Unity calls Start.
    /// </summary>
    protected override IEnumerator Start()
    {
        var assets = new List<BasePageManager.Asset>(preLoadTextures);
        var asset = new BasePageManager.Asset();
        asset.path = bgUrl;
        asset.type = BasePageManager.AssetType.Texture2D;
        assets.Add(asset);

        asset = new BasePageManager.Asset();
        asset.path = txtInfoUrl;
        asset.type = BasePageManager.AssetType.Texture2D;
        assets.Add(asset);

        preLoadTextures = assets.ToArray();
        return base.Start();
    }

    protected override void OnStart()
    {
        // The background is optional, but the text texture is read with the indexer, which throws
        // KeyNotFoundException if txtInfoUrl was not loaded.
        if(this.loadedTexture2D.ContainsKey(bgUrl))
        {
            this.bg.texture = this.loadedTexture2D[bgUrl];
        }
        this.txtInfo.texture = this.loadedTexture2D[txtInfoUrl];
        this.txtInfo.SetNativeSize();
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlayMusic(sound, 1, false, false);
        if(soundTime > 0 )
        {
            // With soundTime 0 or less, the popup stays open until other code closes it.
            this.Invoke("Close", soundTime);
        }
    }

    public static StoryBoardPopup ShowStoyBoard(string bgurl, string txtInfoUrl, string sound, float soundTime )
    {
        var popup = StoryBoardPopup.Show<StoryBoardPopup>("StoryBoardPopup");
        popup.bgUrl = bgurl;
        popup.txtInfoUrl = txtInfoUrl;
        popup.sound = sound;
        popup.soundTime = soundTime;
        return popup;
    }

    public static StoryBoardPopup ShowStoyBoardEnd(string bgurl, string txtInfoUrl, string sound, float soundTime )
    {
        var popup = StoryBoardPopup.Show<StoryBoardPopup>("StoryBoardEndPopup");
        popup.bgUrl = bgurl;
        popup.txtInfoUrl = txtInfoUrl;
        popup.sound = sound;
        popup.soundTime = soundTime;
        return popup;
    }

    public override void Close ()
    {
        // Cancelling first stops the scheduled Close from running again after a manual close; the
        // music is stopped in both close modes.
        CancelInvoke("Close");
        if(!keepWindowsOnClose) base.Close ();
        else OnClose();
        AudioManager.Instance.StopMusicByPath( sound );
    }
}
