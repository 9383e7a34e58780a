/*
 * Turns a dragged tool into a foam brush. While the attached SpriteDrag reports moves, each check
 * point within reach of the tool tip gets one foam instance under a container. When the filled
 * share reaches addFoamCompleteRate, dragging is switched off and the tool is sent back, and
 * onComplete fires once that return finishes. RemoveFoam works the other way, shrinking and
 * destroying foam near a position, and IsCleanOver reports when none is left. Init must run before
 * any drag, from Start when checkData is set or from the caller, because it creates the point list
 * and the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DragonBones;
public class SpriteFoamTool : MonoBehaviour
{
    public Sprite used;
    public Transform foamPrefab;
    public Transform foamAddContainer;
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;
    public ScribbleCheckData checkData;
    [Range(0f, 1f)]
    public float addFoamCompleteRate = 0.90f;
    public Action onComplete;
    public Action<float> onProgress;
    public GameObject tip,draggingTip;
    [Header("Sound Effect")]
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string startDragSoundTipPath;

    private List<Vector2> foamZonePoints;
    /// <summary>
    /// Keyed by a point's "x-y" text, so each check point holds at most one foam; points with
    /// identical coordinates share a key.
    /// </summary>
    private Dictionary<string, Transform> foamsDictionary;
    /// <summary>
    /// Set when the completion rate is reached and cleared only by Init; while set, drag moves add
    /// no foam.
    /// </summary>
    private bool m_isOver;
    private ScribbleCheckData m_checkData;
    private SpriteDrag m_Drager;
    private Sprite m_default;
    private SpriteRenderer m_render;
    private void Start()
    {
        m_Drager = GetComponent<SpriteDrag>();
        m_Drager.OnBeginDragAction += OnBeginDragAction;
        m_Drager.OnDragAction += OnDragAction;
        m_Drager.OnEndDragAction += OnEndDragAction;
        m_Drager.OnTweenBackAction += OnTweenBackAction;
        // The sprite swapped during a drag belongs to the drag target when one is set, otherwise
        // to this object.
        if (m_Drager.dragTarget)
        {
            m_render = m_Drager.dragTarget.GetComponent<SpriteRenderer>();
        }
        else
        {
            m_render = transform.GetComponent<SpriteRenderer>();
        }
        // Kept so that ending a drag, completing, or tweening back can restore the idle sprite.
        m_default = m_render.sprite;
        if (checkData)
        {
            Init(checkData);
        }
    }
    /// <summary>
    /// onComplete fires here, after the tool is back at its start, rather than at the moment of
    /// completion, and again on any later return while m_isOver stays set.
    /// </summary>
    private void OnTweenBackAction(SpriteDrag obj)
    {
        if (m_isOver && onComplete != null)
        {
            onComplete();
        }
        m_render.sprite = m_default;
    }
    public void Init(ScribbleCheckData data)
    {
        m_checkData = data;
        foamZonePoints = m_checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
        m_isOver = false;
        m_Drager.canDrag = true;
    }
    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            // The drag sound plays as looping music; it is stopped by path when the drag ends or
            // the brushing completes.
            AudioManager.Instance.PlayMusic(dragingToolSoundPath,1f,true );
        }
        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath,1f,false,false);
        }

        if (used)
        {
            m_render.sprite = used;
        }
        if (tip)
        {
            tip.SetActive(false);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
    }
    private void OnDragAction(SpriteDrag obj)
    {
        if (!m_isOver)
        {
            // The tip is triggerPos when assigned, otherwise the dragged object itself.
            var pos = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
            AddFoam(pos.position);
        }
    }
    private void OnEndDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        m_render.sprite = m_default;
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    private void AddFoam(Vector3 worldPos)
    {
        // Without a container, nothing is added and no progress is reported.
        if (foamAddContainer == null) return;
        
        // Converted to container-local space so it can be measured directly against the check
        // points.
        Vector2 touchPos = foamAddContainer.InverseTransformPoint(worldPos);
        if (!m_isOver)
        {
            for (int i = 0; i < foamZonePoints.Count; i++)
            {
                Vector2 foamPos = foamZonePoints[i];
                string key = foamPos.x + "-" + foamPos.y;
                // A point counts as reached when the tip is closer than one hundredth of the grid
                // width; e.g. gridSize.x 50 gives a reach of 0.5 local units. Every reached point
                // gets foam in the same call, not just the nearest.
                if (!foamsDictionary.ContainsKey(key) && Vector2.Distance(touchPos, foamPos) < m_checkData.gridSize.x * 0.01f)
                {
                    Transform foam = Instantiate(foamPrefab);
                    foam.parent = foamAddContainer;
                    foam.localScale = Vector3.zero;
                    // Random jitter of up to randomOffset hides the grid, and z becomes more
                    // negative as the container gains children, so each new foam sits just in
                    // front of earlier ones.
                    foam.localPosition = new Vector3(foamPos.x + UnityEngine.Random.Range(-randomOffset, randomOffset), foamPos.y + UnityEngine.Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);
                    // Grows from zero to the prefab's x scale plus up to randomScale either way,
                    // applied uniformly on all axes.
                    foam.DOScale(foamPrefab.localScale.x + UnityEngine.Random.Range(-randomScale, randomScale), 0.3f);
                    foamsDictionary[key] = foam;
                    if (!string.IsNullOrEmpty(addFoamSoundPath))
                    {
                        AudioManager.Instance.PlaySoundEffect(addFoamSoundPath);
                    }
                    
                    // e.g. 36 foams over 40 check points gives 0.9.
                    var p = foamsDictionary.Count / (float)m_checkData.checkPoints.Count;
                    if (p >= addFoamCompleteRate)
                    {
                        if (!string.IsNullOrEmpty(dragingToolSoundPath))
                        {
                            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
                        }
                        m_Drager.canDrag = false;
                        m_Drager.transform.localScale = Vector3.one;
                        m_isOver = true;
                        m_render.sprite = m_default;
                        if (draggingTip)
                        {
                            draggingTip.SetActive(false);
                        }
                        m_Drager.BackPosition();
                        // Returning here skips the progress report for the completing foam;
                        // completion is signalled through onComplete after the tween back.
                        return;
                    }
                }
            }
        }


        if (onProgress!=null)
        {
            // Shifted up by the unused margin so the reported value reaches 1 at the completion
            // rate: with rate 0.9, 36 of 40 gives 0.9 + 0.1 = 1, and 20 of 40 gives 0.6.
            onProgress(foamsDictionary.Count / (float)m_checkData.checkPoints.Count+(1f-addFoamCompleteRate));
        }
    }

    /// <summary>
    /// Clears foam at every check point within radius of the world position, with radius in
    /// container-local units. It reports the cleared share, e.g. 10 of 40 left gives 0.75.
    /// </summary>
    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        Vector2 touchPos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 foamPos = foamZonePoints[i];
            var key = foamPos.x + "-" + foamPos.y;
            if (foamsDictionary.ContainsKey(key) && Vector2.Distance(touchPos, foamPos) < radius)
            {
                RemoveFoarmAnim(foamsDictionary[key]);
                foamsDictionary.Remove(key);
            }
        }
        if (onProgress != null)
        {
            onProgress(1f-foamsDictionary.Count / (float)foamZonePoints.Count);
        }
    }

    /// <summary>
    /// The caller drops the dictionary entry at once, while the object is destroyed only after its
    /// 0.25-second shrink.
    /// </summary>
    private void RemoveFoarmAnim(Transform foam)
    {
        if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
        }
        foam.DOScale(0f, 0.25f).OnComplete(() =>
        {
            Destroy(foam.gameObject);
        });
    }

    public bool IsCleanOver()
    {
        // Also true before any foam has been added.
        return foamsDictionary.Count == 0;
    }
}
