/*
 * Paints one or more RenderTexturePainter surfaces with a dragged tool. On each drag move, the
 * tip's screen position is drawn into every painter and its paired PaintCompleteChecker. Once
 * every checker reports at least checkOverRate, drawing ends, the tool is sent back and onComplete
 * fires at once. Starting and ending a drag swap the tool sprite, toggle the hints and start or
 * stop the looping drag sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
public class SpriteScribbleTool : MonoBehaviour
{

    public Action onComplete;
    public Action<float> onProgress;
    public Sprite usedSprite;
    /// <summary>
    /// Each painter needs a PaintCompleteChecker on the same object; Start pairs them by index.
    /// </summary>
    public RenderTexturePainter[] painters;
    public float checkOverRate =0.9f;
    public GameObject tip,draggingTip;
    [Header("Sound Effect")]
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    private PaintCompleteChecker[] m_checkers;
    private SpriteDrag m_drag;
    private Sprite m_default;
    private SpriteRenderer m_render;
    private void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_render = GetComponent<SpriteRenderer>();
        m_default = m_render.sprite;
        m_drag.OnDragAction += OnDragAction;
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        m_checkers = new PaintCompleteChecker[painters.Length];
        for (int i = 0; i < painters.Length; i++)
        {
            m_checkers[i] = painters[i].GetComponent<PaintCompleteChecker>();
        }
    }
    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (tip)
        {
            tip.SetActive(false);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
        if (usedSprite)
        {
            m_render.sprite = usedSprite;
        }
        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath,1f,true );
        }
    }
    private void OnDragAction(SpriteDrag obj)
    {
        var pos = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        // Painters and checkers take screen coordinates, so the tool position goes through the
        // main camera first.
        var posScreen = Camera.main.WorldToScreenPoint(pos.position);
        bool isTrigger = true;
        float progress = 0f;
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].Drawing(posScreen,null);
            m_checkers[i].Drawing(posScreen);
            // Completion needs every checker at or above the rate, not the average, so one lagging
            // surface holds it back.
            if (m_checkers[i].Progress < checkOverRate)
            {
                isTrigger = false;
            }
            progress += m_checkers[i].Progress;
        }
        if (isTrigger)
        {
            OnOver();
        }
        else if (onProgress != null)
        {
            // Average progress shifted by the margin so it reaches 1 at the rate: two painters at
            // 0.8 and 0.7 with rate 0.9 give 0.75 + 0.1 = 0.85.
            onProgress(progress / painters.Length+(1f-checkOverRate));
        }
    }

    private void OnOver()
    {
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        m_drag.canDrag = false;
        m_drag.BackPosition();
        m_drag.transform.localScale = Vector3.one;
        m_render.sprite = m_default;
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
        // Unlike SpriteFoamTool, onComplete fires right away here, without waiting for the tool to
        // finish returning.
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void OnEndDragAction(SpriteDrag obj)
    {
        // Ending a drag also closes the current stroke on every painter and checker.
        m_render.sprite = m_default;
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
    }
}
