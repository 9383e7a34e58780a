/*
 * Runs the level-select map, where roadLvs child i is level i+1. InitRoadLvs styles and enables
 * nodes from UnlockManager's unlocked count and parks the hidden sign on the current level. Init
 * marks the current level and holds back a just-unlocked one, which ShowAnim reveals after popping
 * every node in. OnClick builds m_PathNodes toward the tapped level, Move walks the sign along
 * them, and LoadNextLv saves the level, zooms toward the sign and loads its scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class MapViewController : MonoBehaviour {
    private MapManager Manager;
	public Transform container;
    public Transform roadLvs;
	public Sprite mapStatusGray;
	public Sprite mapStatusUnlocked;
	public Sprite mapStatusCurrent;
	public Sprite mapStatusClick;
	public Transform sign;

    [Space]
    public GameObject fatModel;
    public GameObject thinModel;

    /// <summary>
    /// Set by Init for a just-unlocked level, whose 1-based number goes in m_CurrentUnlockMap, and
    /// cleared by ShowAnim once it has revealed that level.
    /// </summary>
    private bool m_HaveUnlockMap = false;
    private int m_CurrentUnlockMap = 0;
    private int m_CurrentLv = 1;
    private int m_NextLv = 1;

    private List<Transform> m_PathNodes = new List<Transform>();
    [Space]
    [SerializeField] private float speed = 0.5f;
    private float lvItemScale = 1.0f;

    private bool forward = true;
    private Color colNumLocked = new Color(255/255f, 255/255f, 255/255f);
    private Color colNumUnlock = new Color(255/255f, 255/255f, 255/255f);

    void Awake()
    {
        Manager = MapManager.Instance;
        InitRoadLvs();
    }

    void InitRoadLvs()
    {
        int currentUnlockLv = UnlockManager.instance.GetUnlockMapLevel();
        for (int i = 0; i < roadLvs.childCount; i++)
        {
            Transform item = roadLvs.GetChild(i);
            item.localScale = Vector3.zero;
            // With 3 levels unlocked, children 3 and up (levels 4 and up) turn gray with their
            // collider off.
            if (i >= currentUnlockLv)
            {
                Transform num = item.GetChild(0);
                num.GetComponent<SpriteRenderer>().color = colNumLocked;
                item.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
                item.GetComponent<Collider2D>().enabled = false;
            }
        }

        for (int i = 0; i < currentUnlockLv; i++)
        {
            Transform item = roadLvs.GetChild(i);
            Transform num = item.GetChild(0);
            num.GetComponent<SpriteRenderer>().color = colNumUnlock;
            item.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            item.GetComponent<Collider2D>().enabled = true;
        }

        // The sign is hidden until ShowAnim and placed on the current level;
        // UnlockManager.currentLv must lie between 1 and the child count or GetChild throws.
        sign.localScale = Vector3.zero;
        m_CurrentLv = UnlockManager.currentLv;
        sign.position = roadLvs.GetChild(m_CurrentLv - 1).position;

        UpdateModelState(m_CurrentLv);
    }

	public void Init( ) {
		Transform item = roadLvs.GetChild(UnlockManager.currentLv - 1);
		item.GetComponent<SpriteRenderer>().sprite = mapStatusCurrent;

        // A pending unlock arrives as a boxed int in GameData.SharedData; removing the key makes
        // the reveal play once, and the level stays gray and untappable until ShowAnim unlocks it.
        if (GameData.SharedData.ContainsKey("UnlockedMap")) {
			m_CurrentUnlockMap = (int)GameData.SharedData["UnlockedMap"];

            GameData.SharedData.Remove("UnlockedMap");
            m_HaveUnlockMap = true;

			item = roadLvs.GetChild(m_CurrentUnlockMap - 1);
	        item.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
            item.GetComponent<Collider2D>().enabled = false;
        }
	}
	
	public IEnumerator ShowAnim( ) {
		// Pops start 0.1 s apart and last 0.5 s, so with 7 nodes the loop ends after 0.7 s while
		// the last node is still growing.
		for (int i = 0; i < roadLvs.childCount; i++) {
			Transform item = roadLvs.GetChild(i);
			item.DOScale(lvItemScale,0.5f).SetEase(Ease.OutBack);
			AudioManager.Instance.PlaySoundEffect("effect/map_level");
			yield return new WaitForSeconds(0.1f);
		}

		if (m_HaveUnlockMap) {
			m_HaveUnlockMap = false;
			Transform item = roadLvs.GetChild(m_CurrentUnlockMap - 1);
	        item.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            item.GetComponent<Collider2D>().enabled = true;

            Manager.togetherParticle.transform.position = item.GetChild(0).position;
            Manager.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
		}

        AudioManager.Instance.PlaySoundEffect("UI/show");
		sign.DOScale(lvItemScale,0.4f).SetEase(Ease.OutBack);
	}
	
	/// <summary>
	/// BlockLayer is shown but never removed in this class; both paths below end in LoadNextLv,
	/// which loads a scene.
	/// </summary>
	void OnClick( SpriteLayerInputManager.TouchEvent evt ) {
        BlockLayer.Show("BlockLayer2");

        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_itemplus");
		// The name after its first character must parse as an int level number, else int.Parse
		// throws.
		m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));

        Manager.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
        Manager.togetherParticle.Play();

		// With lvItemScale 1 and offset 0.13 the node squashes to (1.13, 0.87), then (0.87, 1.13),
		// 0.125 s each, and returns to (1, 1) over about 0.167 s.
		Sequence seq = DOTween.Sequence();
		Vector3 oldScale = new Vector3(lvItemScale, lvItemScale, 1.0f);
		float offset = 0.13f;
		float durationTime = 0.5f;
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(oldScale.x + offset, oldScale.y - offset, 1.0f), durationTime / 4));
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(oldScale.x - offset, oldScale.y + offset, 1.0f), durationTime / 4));
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(oldScale.x, oldScale.y, 1.0f), durationTime / 3));
		seq.Play();

		if (m_NextLv == m_CurrentLv)
		{
			Transform lvItem = roadLvs.GetChild(m_NextLv - 1);
			lvItem.GetComponent<SpriteRenderer>().sprite = mapStatusClick;
            LoadNextLv();
			return;
		}

		int fromLv = Mathf.Min(m_CurrentLv, m_NextLv);
		int toLv = Mathf.Max(m_CurrentLv, m_NextLv);

        m_PathNodes.Clear();
        // Level nodes from lower to higher, each followed by its "steps" children except the last:
        // current 2 and target 4 give level 2, steps of 2, level 3, steps of 3, level 4.
        for (int i = fromLv-1; i < toLv; i++)
        {
            Transform from = roadLvs.GetChild(i);
            m_PathNodes.Add(from);

            if (i < toLv - 1) {
                Transform steps_node = from.Find("steps");
                if (null != steps_node) {
	                for (int m = 0; m < steps_node.childCount; m++) {
	                	Transform step = steps_node.GetChild(m);
	                	m_PathNodes.Add(step);
	                }
                }
            }
        }

		// Walking down reverses the list so it starts at the current level and visits the steps in
		// reverse order.
		if (m_NextLv < m_CurrentLv)
		{
			m_PathNodes.Reverse();
			forward = false;
		} else {
			forward = true;
		}

		Transform item = roadLvs.GetChild(m_CurrentLv - 1);
		item.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
        StartCoroutine(Move());
	}

    void UpdateModelState(int level) {
        // Levels 1 and 2 show the fat model, level 3 and above the thin one.
        bool isThin = level > 2;
        thinModel.SetActive(isThin);
        fatModel.SetActive(!isThin);
    }

    IEnumerator Move() {
        // Takes one node per call and runs the rest in a fresh coroutine once the tween ends. The
        // first node is the current level, where the sign already stands, so its duration is about
        // zero.
        if (m_PathNodes.Count > 0) {
            Transform node = m_PathNodes[0];
            m_PathNodes.RemoveAt(0);
            sign.DOKill();
            float duration = Vector2.Distance(sign.position, node.position) / speed;
            yield return sign.DOMove(node.position, duration).SetEase(Ease.Linear).OnComplete(()=>{
                // Intermediate nodes must be named exactly "step"; any other name is parsed as a
                // level number and switches the model on arrival.
                if (node.name != "step") {
                    int lvLevel = int.Parse(node.name.Substring(1));
                    UpdateModelState(lvLevel);
                }
            }).WaitForCompletion();
            StartCoroutine(Move());
        } else {
            m_CurrentLv = m_NextLv;
            Transform lvItem = roadLvs.GetChild(m_NextLv - 1);
            lvItem.GetComponent<SpriteRenderer>().sprite = mapStatusClick;
            LoadNextLv();
        }
    }

    void LoadNextLv()
    {
        // Levels 2 to 7 get their own scene; any other value loads SceneLevel1.
        string sceneName = "SceneLevel1";
        if (m_NextLv == 2) {
            sceneName = "SceneLevel2";
        } else if (m_NextLv == 3) {
            sceneName = "SceneLevel3";
        } else if (m_NextLv == 4) {
            sceneName = "SceneLevel4";
        } else if (m_NextLv == 5) {
            sceneName = "SceneLevel5";
        } else if (m_NextLv == 6) {
            sceneName = "SceneLevel6";
        } else if (m_NextLv == 7) {
            sceneName = "SceneLevel7";
        }

        UnlockManager.currentLv = m_NextLv;
        UnlockManager.instance.SaveCurrentlv();

        Vector2 selectedLvPointdOffset = Vector3.zero - sign.position;
        float offsetX = selectedLvPointdOffset.x;
        float offsetY = selectedLvPointdOffset.y;

        float scale = 1.5f;
        float durationTime = 1.5f;

        float designScreenWidth = 768;
        float designScreenHeight = 1024;
        float designPixelsPerUnit = 100;

        // Half the extra size a 1.5x zoom adds to a 768x1024 design screen at 100 pixels per unit:
        // 1.92 units across, 2.56 up and down.
        float limitSceneX = designScreenWidth * (scale - 1f) / 2 / designPixelsPerUnit;
        float limitSceneY = designScreenHeight * (scale - 1) / 2 / designPixelsPerUnit;

        // Each axis is clamped by magnitude and its sign restored, skipping zero to avoid dividing
        // by it: a sign at (3, -1) gives (-3, 1), clamped to (-1.92, 1).
        float finalOffsetX = Mathf.Min(Mathf.Abs(offsetX), limitSceneX);
        float finalOffsetY = Mathf.Min(Mathf.Abs(offsetY), limitSceneY);

        if (offsetX != 0) {
            finalOffsetX = finalOffsetX * offsetX / Mathf.Abs(offsetX);
        }
        if (offsetY != 0) {
            finalOffsetY = finalOffsetY * offsetY / Mathf.Abs(offsetY);
        }
        selectedLvPointdOffset = new Vector3(finalOffsetX, finalOffsetY, 0);

        container.DOMove(selectedLvPointdOffset, durationTime);
        container.DOScale(scale, durationTime).OnComplete(()=>{
            Loading loading = Loading.Create(sceneName);
            loading.delay = 0.2f;
        });
    }

    /// <summary>
    /// UnlockManager is reset and saved first so InitRoadLvs and Init rebuild the map from the
    /// reset values.
    /// </summary>
    public void OnClickResetMenuItem() {
        UnlockManager.instance.ResetMapLevel();
        UnlockManager.instance.SaveCurrentlv();
        UnlockManager.instance.ResetLvCompleteCount();

        InitRoadLvs();
        Init();
        StartCoroutine(ShowAnim());
        GameData.Instance.RemoveAllObject();
    }

    public void UnLockAllLevelItem() {
        UnlockManager.instance.SetMapLevel(roadLvs.childCount);
        for (int i = 0; i < roadLvs.childCount; i++)
        {
            Transform item = roadLvs.GetChild(i);
            item.localScale = Vector3.one;
            Transform num = item.GetChild(0);
            num.GetComponent<SpriteRenderer>().color = colNumUnlock;
            item.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            item.GetComponent<Collider2D>().enabled = true;
        }
    }
    private float durationTime = 0f;
    private int touchCount = 0;
    /// <summary>
    /// Does nothing unless GameKit.DEBUG.UNLOCK_MAP_LEVEL is set. The first call opens a window
    /// (durationTime under 0.1 means none is open); the 12th call within 5 s of its start unlocks
    /// every level, while a call more than 5 s after the start restarts the window and count.
    /// </summary>
    public void DebugUnLockMap() {
        if (!GameKit.DEBUG.UNLOCK_MAP_LEVEL) {
            return;
        }
        if (durationTime < 0.1f) {
            durationTime = Time.realtimeSinceStartup;
        } else {
            touchCount = touchCount + 1;
            Debug.Log("count :" + touchCount + "," + Time.realtimeSinceStartup);
            if (touchCount > 10 && (Time.realtimeSinceStartup - durationTime) < 5) {
                durationTime = Time.realtimeSinceStartup;
                touchCount = 0;
                UnLockAllLevelItem();
            } else if ((Time.realtimeSinceStartup - durationTime) > 5) {
                durationTime = Time.realtimeSinceStartup;
                touchCount = 0;
            }
        }
    }
}
