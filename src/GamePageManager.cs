/*
 * Game pages build on this base class, which runs their shared startup, particle effects, sounds
 * and scene locks. Start subscribes to ad show and remove events, stores this page as the static
 * instance that PlayParticle reads, hides the objects held in GameData.Instance.Retains, turns on
 * the particle objects and starts preloading. When preloading completes it subscribes to the two
 * unlock messages, runs the subclass Init, then removes the loading screen and calls
 * OnLoadingRemoved after it is gone. Sounds play through one AudioSource that is added on first
 * use, with a counter that makes PlayRandomSound play only on some calls. OnDestroy removes every
 * subscription made here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GalneTor;

public abstract class GamePageManager : BasePageManager {
    //粒子
    [Header("Particles")]
    public ParticleSystem levelfinishParticle;
    public ParticleSystem togetherParticle;
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;

    //教学步骤控制
    [Space]
    [HideInInspector]//Inspector上隐藏
    public bool STEP_1;
    [Space]
    [HideInInspector]
    public bool STEP_2;
    [Space]
    [HideInInspector]
    public bool STEP_3;
    [Space]
    [HideInInspector]
    public bool STEP_4;
    [Space]
    [HideInInspector]
    public bool STEP_5;

    //全局单例
    public static GamePageManager gamePageInstance;

    //优化音效
    private AudioSource m_soundAudio;
    /// <summary>
    /// Resources paths that the random-sound methods pick from; SetSounds can replace them. An
    /// empty array makes sounds[0] throw, so at least one path is needed.
    /// </summary>
    protected string[] sounds = new string[]{ "common 1", "common 2", "common 3", "common 4", "common 5", "common 6", "common 7", "common 8", "common 9"};

    /// <summary>
    /// A value of -1 means no clip has been picked yet, so the first random pick may land on any
    /// index.
    /// </summary>
    private int m_soundIndex = -1;
    /// <summary>
    /// randCount is the period of PlayRandomSound, and m_randCount is its running counter. Starting
    /// the counter at 3 means the first call wraps to 0 and plays; with randCount 3 the calls then
    /// go 1, 2 (silent), then 0 (plays).
    /// </summary>
    protected int randCount = 3;
    private int m_randCount = 3;

	protected abstract void Init();
	protected abstract void OnLoadingRemoved();

	/// <summary>
	/// gamePageInstance is set here, so PlayParticle works only after a page's Start has run.
	/// </summary>
	protected virtual void Start() {
		PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;

		gamePageInstance = this;
        // Entries with a null value are skipped; every other retained object is deactivated.
        foreach (var pair in GameData.Instance.Retains) {
            if (null != pair.Value) {
                pair.Value.SetActive(false);
            }
        }
        SetParticleActive();
        StartPreLoad();
	} 

    private void SetParticleActive() {
        if(levelfinishParticle){
            levelfinishParticle.gameObject.SetActive(true);
        }

        if(togetherParticle){
            togetherParticle.gameObject.SetActive(true);
        }

        if(quanpingParticle){
            quanpingParticle.gameObject.SetActive(true);
        }

        if(quanpingsmallParticle){
            quanpingsmallParticle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 全局粒子
    /// </summary>
    public static void PlayParticle(EGameParticle eType, Vector3 postion, string effect = null, bool isNew = false) {
        ParticleSystem ps = null;
        string soundEffect = null;
        switch (eType) {
            case EGameParticle.LEVELFINISH:
                ps = gamePageInstance.levelfinishParticle;
                soundEffect = "UI/MagicWand";
                break;
            case EGameParticle.QUANPING:
                ps = gamePageInstance.quanpingParticle;
                soundEffect = "UI/magic";
                break;
            case EGameParticle.QUANPINGSMALL:
                ps = gamePageInstance.quanpingsmallParticle;
                soundEffect = "UI/theStarsFlash";
                break;
            case EGameParticle.TOGETHER:
                ps = gamePageInstance.togetherParticle;
                soundEffect = "UI/shiny";
                break;
            default:
                break;
        }
        if (null == ps) {
            return;
        }
        // A non-empty effect from the caller replaces the type's default sound.
        if (string.IsNullOrEmpty(effect)) {
            effect = soundEffect;
        }
        if (isNew) {
            GameObject o = ps.gameObject;
            GameObject clone = GameObject.Instantiate(o, o.transform.position, o.transform.rotation);
            clone.transform.position = o.transform.position;
            clone.transform.localScale = o.transform.localScale;
            clone.transform.rotation = o.transform.rotation;
            clone.transform.position = Vector3.one * 1024;
            clone.transform.SetParent(ps.transform.parent);
            ps = clone.GetComponent<ParticleSystem>();
            GameObject.Destroy(clone, 5f);
        }
        // Whichever system was chosen, shared or cloned, is moved to postion only now, so the
        // clone's earlier positions do not matter.
        ps.transform.position = postion;
        ps.Play();
        if(!string.IsNullOrEmpty(effect)){
            AudioManager.Instance.PlaySoundEffect(effect);
        }
    }

    #region AD触发
    void OnAdsShowHandler(AdType at) {
		// Only in-game ads freeze the game with a time scale of 0; other ad types leave time
		// running.
		if (at == AdType.InGame) {
			Time.timeScale = 0;
		}
	}

	void OnAdsRemoveHandler(AdType at) {
		if (at == AdType.InGame) {
			// Restores normal time for the same ad type that paused it.
			Time.timeScale = 1;
		}
	}
    #endregion

    /// <summary>
    /// Listeners are added before Init, and Init runs before RemoveLoading, so subclass setup is
    /// done before OnLoadingRemoved fires.
    /// </summary>
    protected override void PreLoadComplete() {
		base.PreLoadComplete();	
		Messenger.AddListener("event_unlock_content", OnUnlockContents);
		Messenger.AddListener("event_unlock_level", OnUnlockLevels);
		Init();
		RemoveLoading();
	}

	protected void RemoveLoading() {
		// The OnRemoved handler is attached before Remove is called, so OnLoadingRemoved runs once
		// the screen is gone. Without a loading screen it is called at once.
		if (Loading.current) {
		   	Loading.current.OnRemoved += (Loading loading) => {
				OnLoadingRemoved();
			};
			Loading.current.Remove();
        }
        else {
            OnLoadingRemoved();
        }
	}

	/// <summary>
	/// Empty hook for subclasses, called through the event_unlock_content message.
	/// </summary>
	protected virtual void OnUnlockContents() {

	}

	protected virtual void OnUnlockLevels() {

	}

    // 优化音效
    private AudioSource soundAudio {
        get {
            // Unity's null check also catches a destroyed source, so the getter adds a new
            // non-looping AudioSource to this GameObject when needed.
            if (!m_soundAudio) {
                m_soundAudio = gameObject.AddComponent<AudioSource>();
                m_soundAudio.loop = false;
                m_soundAudio.playOnAwake = false;
            }
            return m_soundAudio;
        }
    }
    public void SetSounds(string[] snd) {
        sounds = snd;
    }
    public void ResetSoundRandCount() {
        m_randCount = randCount;
    }
    /// <summary>
    /// Advances the counter and plays only when it wraps to 0. ResetSoundRandCount sets it to
    /// randCount, which makes the next call play.
    /// </summary>
    public void PlayRandomSound() {
        m_randCount++;
        if (m_randCount >= randCount) {
            m_randCount = 0;
        }
        if (m_randCount == 0) {
            int newIndex;
            // The loop retries until the index differs from the previous one, so the same clip is
            // not heard twice in a row. It needs at least two clips to end, which is why one clip
            // takes the else branch.
            if (sounds.Length > 1) {
                while (true) {
                    newIndex = UnityEngine.Random.Range(0, sounds.Length);
                    if (m_soundIndex != newIndex) {
                        m_soundIndex = newIndex;
                        break;
                    }
                }
            }
            else {
                m_soundIndex = 0;
            }
            AudioClip clip = Resources.Load<AudioClip>(sounds[m_soundIndex]);
            soundAudio.PlayOneShot(clip);
        }
    }
    /// <summary>
    /// Always plays, but still advances the counter, which shifts when PlayRandomSound next sounds.
    /// </summary>
    public void PlayRandomSoundImmediately() {
        m_randCount++;
        int newIndex;
        if (sounds.Length > 1) {
            while (true) {
                newIndex = UnityEngine.Random.Range(0, sounds.Length);
                if (m_soundIndex != newIndex) {
                    m_soundIndex = newIndex;
                    break;
                }
            }
        }
        else {
            m_soundIndex = 0;
        }
        AudioClip clip = Resources.Load<AudioClip>(sounds[m_soundIndex]);
        soundAudio.PlayOneShot(clip);
    }
    public void PlayAudio(string path, bool addRandomCount = true) {
        // Counting this clip delays the next random sound. For example, with the counter at 1,
        // this call makes it 2, and the next PlayRandomSound wraps to 0 and plays.
        if (addRandomCount) {
            m_randCount++;
        }
        AudioClip clip = Resources.Load<AudioClip>(path);
        soundAudio.PlayOneShot(clip);
    }
    public void StopSound() {
        // Stops all clips started through the shared source, including one-shots.
        soundAudio.Stop();
    }

    /// <summary>
    /// 场景锁
    /// </summary>
    public void ShowSceneLock(string sceneId, Action onLockRemoved) {
        // This debug flag bypasses the lock check and runs the callback at once.
        if (GameKit.DEBUG.SCENE_NO_LOCK) {
            if (onLockRemoved != null) {
                onLockRemoved();
            }
            return;
        }
        // For a locked scene, the callback is handed to the lock controller and not called here.
        // The overlay is placed under the object tagged Canvas, in front of its siblings.
        if (UnlockManager.instance.GetMapSceneUnlockStatus(sceneId) == false) {
            Transform prefab = Resources.Load<Transform>("SceneLocked");
            Transform sl = GameObject.Instantiate<Transform>(prefab);
            ScenLockedController controller = sl.GetComponent<ScenLockedController>();
            controller.unlockId = sceneId;
            controller.removed = onLockRemoved;
            Transform parent = GameObject.FindWithTag("Canvas").transform;
            sl.SetParent(parent);
            sl.SetAsLastSibling();
            sl.localScale = Vector3.one;
            sl.localPosition = Vector3.zero;
            // The controller is enabled only after its id and callback have been set.
            controller.enabled = true;
            return;
        }
        // An already unlocked scene runs the callback right away; a null callback is skipped.
        if (onLockRemoved != null) {
            onLockRemoved();
        }
    }

    protected override void OnDestroy() {
        // These listeners were added in PreLoadComplete.
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
		PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;

        base.OnDestroy();
    }
}
