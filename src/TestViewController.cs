/*
 * Test view for a Spine skeleton, a render-texture painter, a tweened picture, a caption sequence
 * and path markers. Keys A and B play animation "0" on tracks 1 and 2. Painting runs through
 * OnClick, LateUpdate and OnEnd, which share the isPainting flag. StartStepIn types four captions
 * one after another, with sound.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TestViewController : BaseView
{
    [Space]
    public RenderTexturePainter painter;

    public DOTweenPath path;
    public Text texView;
    public Transform pathHeart;

    [Space]
    [Header("MOVE TEST")]
    public Image picture;

    public GameObject head;
    [Space]
    public SkeletonAnimation anim;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            // Track 1 holds animation "1" from Start, so pressing A replaces it, while track 0
            // keeps looping.
            anim.state.SetAnimation(1, "0", false);
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            anim.state.SetAnimation(2, "0", false);
        }
    }

    private void LateUpdate()
    {
        // Drawing continues only while isPainting is set, and only OnClick sets it.
        if (Input.GetMouseButton(0) && isPainting)
        {
            Debug.Log("aaaaaaa");
            painter.Drawing(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing the button anywhere ends the stroke, even when OnEnd was not called.
            isPainting = false;
            painter.EndDraw();
            Debug.Log("bbbbb");
        }
    }

    public void OnClick()
    {
        isPainting = true;
        Debug.Log("aaaaaaa" + Input.mousePosition);
        painter.Drawing(Input.mousePosition);
    }

    public void OnEnd()
    {
        isPainting = false;
        Debug.Log("bbbbb" + Input.mousePosition);
    }

    private bool isPainting = false;

    private IEnumerator Start()
    {
        // Track 0 loops huxidonghua, while track 1 plays "1" and loops only if the component's
        // loop setting is on.
        anim.state.SetAnimation(0, "huxidonghua", true);
        anim.state.SetAnimation(1, "1", anim.loop);

        // The event handlers are attached only after the first frame ends.
        yield return new WaitForEndOfFrame();

        anim.state.Start += (trackEntry) =>
        {
            Debug.Log(string.Format("track {0} started a new animation.", trackEntry.trackIndex));
        };

        anim.state.Complete += (trackEntry) =>
        {
            Debug.LogFormat("track {0} An animation ended!", trackEntry.trackIndex);
        };
    }

    public void OnEnter()
    {
        // Moves the picture to the head's world position over 1 second.
        picture.rectTransform.DOMove(head.transform.position, 1);
    }

    public void OnExit()
    {
    }

    public void StartStepIn()
    {
        StartCoroutine(StartViewAnim());
    }

    private IEnumerator StartViewAnim()
    {
        // Captions start 3 seconds after StartStepIn; each then takes 2.2 seconds to type plus a
        // 0.5-second pause, so all four finish about 13.8 seconds in.
        yield return new WaitForSeconds(3);
        // The text is cleared and old tweens are killed so each caption types into an empty field.
        texView.text = string.Empty;
        texView.DOKill();
        string textEffect = "UI/Type";
        string content = "Will Riley go out with Farkle?";
        float duration = 2.2f;
        string effect = "lv7/1";
        // The typing sound plays as music at volume 0.5 and stops when typing completes; the voice
        // clip plays as a separate effect.
        AudioManager.Instance.PlayMusic(textEffect, 0.5f);
        AudioManager.Instance.PlaySoundEffect(effect);
        yield return texView.DOText(content, duration).OnComplete(() =>
        {
            AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion();
        yield return new WaitForSeconds(0.5f);
        texView.DOKill();

        texView.text = string.Empty;
        content = "What will happen between Riley & Lucas?";
        duration = 2.2f;
        effect = "lv7/2";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f);
        AudioManager.Instance.PlaySoundEffect(effect);
        yield return texView.DOText(content, duration).OnComplete(() =>
        {
            AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion();
        yield return new WaitForSeconds(0.5f);
        texView.DOKill();

        texView.text = string.Empty;
        content = "Will Riley’s internship go well?";
        duration = 2.2f;
        effect = "lv7/3";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f);
        AudioManager.Instance.PlaySoundEffect(effect);
        yield return texView.DOText(content, duration).OnComplete(() =>
        {
            AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion();
        yield return new WaitForSeconds(0.5f);
        texView.DOKill();

        texView.text = string.Empty;
        content = "Stay tuned to our next app.";
        duration = 2.2f;
        effect = "lv7/4";
        AudioManager.Instance.PlayMusic(textEffect, 0.5f);
        AudioManager.Instance.PlaySoundEffect(effect);
        yield return texView.DOText(content, duration).OnComplete(() =>
        {
            AudioManager.Instance.StopMusicByPath(textEffect);
        }).WaitForCompletion();
        yield return new WaitForSeconds(0.5f);
        texView.DOKill();
        yield return 0;
    }

    private int index = 0;

    public void OnDotweenPath()
    {
        index++;
        // Markers are named h1, h2 and so on, in call order.
        var marker = new GameObject("h" + index);
        marker.transform.position = path.transform.position;
        marker.transform.localRotation = Quaternion.identity;
        marker.transform.localScale = Vector3.one;
        // SetParent keeps the world position, so the marker stays where the path object is now.
        marker.transform.SetParent(pathHeart);
        Debug.Log("aaaaa , " + path.transform.position + path.transform.localPosition);
    }
}
