/*
 * Runs a three-mode workout scene on a DragonBones character, where indexSeleted picks mode 0
 * (PaoBu), 1 (YaLing) or 2 (TiaoSheng). Each mode follows the same path: a tool click sets the
 * index and fades into that mode's setup, then a tips layer appears. Tapping the tips button runs
 * a countdown, after which OnFinishCounter turns on that mode's input. Each accepted repetition
 * raises playedCount and the heart fill. When the mode's maximum is reached, a finish coroutine
 * fades back to the idle setup and marks the tool done. The modes share playedCount, the animation
 * COMPLETE handler and the looping screen-hand hint sequences.
 */
using System;
using System.Collections;
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using AnimationState = DragonBones.AnimationState;
using Transform = UnityEngine.Transform;

public class BodyViewController : BaseView
{
    /// <summary>
    /// Repetitions needed to finish each mode. OnEnter lowers the YaLing and TiaoSheng targets to
    /// 10 when GameKit.isEdior is set.
    /// </summary>
    int maxCountYaLing = 15;
    int maxCountPaoBu = 50;
    int maxCountTiaoSheng = 20;

    /// <summary>
    /// DragonBones animation names. Play with 0 loops a clip without end, and with 1 plays it once
    /// so that COMPLETE fires.
    /// </summary>
    string strMoRenHuXi = "moren_huxidonghua";
    string strRun = "run";
    string strRunHuXi = "run_huxidonghua";
    string strYaLing = "ju_ya_ling";
    string strYaLingHuXi = "yaling_huxidonghua";
    string strYaLingFangXia = "ju_ya_ling_fangxia";
    string strTiaoSheng = "tiao_sheng";
    string strTiaoShengBanDao = "tiao_sheng_bandao";
    
    string effectRunning = "effect/running";
    string effectRope = "effect/rope";
    
    /// <summary>
    /// World-space y positions for the rope in TiaoSheng. A tap is judged only while the rope is
    /// below yJumpMax (-1) and at or above yJumpMin (-2.5). ResetShengZiState parks the rope at
    /// yEnd (-1.75), which is the midpoint of that window.
    /// </summary>
    float yBottom = -3f;
    float yTop = 4.6f;
    float yEnd = -1.75f;
    float yJumpMin = -2.5f;
    float yJumpMax = -1f;
    
    BodyManager Manager;

    BodyUIController uiController;
    
    [Space(10)]
    public GalneTor.ActionKit kitModel;
    public DragonBones.UnityArmatureComponent animPlayer;

    public Transform layerPanel;
    public SpriteDrag modelDragger;
    public SpriteTouch modelTouch;
    public Transform tranShengZi;

    [Space(10)]
    public GameObject layerCounter;
    public GameObject layerTips;
    public RectTransform rtTranCounter;
    public RectTransform rtTranTips;
    public UITouch btnTips;
    public UITouch btnLeft;
    public UITouch btnRight;

    [Space(10)]
    public GalneTor.ActionKit kitHeart;
    public Image proHeart;
    public BoxCollider2D colYaLingHengXian;

    public GalneTor.ActionKit kitGood;
    public GalneTor.ActionKit kitPerfect;
    public GalneTor.ActionKit kitRelease;
    public SpriteRenderer spriteTiaoShengQuYu;
    public RectTransform tranLayerHand;

    /// <summary>
    /// Pending run taps, either 0 or 1. StartPlayAnim adds a tap only while the count is below 1,
    /// and PlayRunAnim consumes it, so at most one step is ever queued.
    /// </summary>
    int runCount;
    /// <summary>
    /// Repetitions completed in the current mode. ShowPanelItem resets it to 0 through
    /// ResetOriginalCount, and it drives the heart fill and the finish checks.
    /// </summary>
    int playedCount;
    /// <summary>
    /// Current mode index: 0, 1 or 2. It also selects which child of rtTranTips is shown, so those
    /// children must be ordered by mode.
    /// </summary>
    int indexSeleted;

    /// <summary>
    /// True while the run step chain is active, from the first accepted tap until PlayRunAnim finds
    /// no pending tap. It keeps StartPlayAnim from starting a second chain.
    /// </summary>
    bool isPlaying;
    /// <summary>
    /// Set the first time a drag enters the 0.4–0.8 s release window, so the release prompt is
    /// restarted only once per drag.
    /// </summary>
    bool isTipsYalingRelease;
    
    float progressYaLing;

    /// <summary>
    /// Outer sequence that waits for an optional delay and then builds seqScreenSub, the endless
    /// hand-hint loop. StopScreenTips kills both of them.
    /// </summary>
    Sequence seqScreen;
    Sequence seqScreenSub;
    
    // 弹簧猫相关
    bool maxHoving;
    bool effectYaLingPlayed;
    /// <summary>
    /// Endless hover loop that OnHoverYaLing starts. It is killed on release or when a new hover
    /// loop starts.
    /// </summary>
    Sequence seqHoving;

    // 跳绳
    Sequence seqTiaoSheng;
    /// <summary>
    /// Handle of the running OnShowClickTips coroutine. Every new tap or tip request stops it
    /// first, so only one hand hint is pending at a time.
    /// </summary>
    Coroutine clickTips;
    
    #region 公共入口方法
    
    public void OnEnter()
    {
            
        // In this case the two lower targets apply for the whole object lifetime, because nothing
        // restores them.
        if (GalneTor.GameKit.isEdior)
        {
            maxCountYaLing = 10;
            maxCountTiaoSheng = 10;
        }
        
        // model
        kitModel.MoveIn(0f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("lv1/1");
        });
    }

    public void OnExit()
    {
    }

    #endregion

    
    /// <summary>
    /// The COMPLETE listener is what chains run steps and returns the other modes to their idle
    /// clips. Without it, PaoBu would stop after a single step.
    /// </summary>
    void Start()
    {
        Manager = BodyManager.Instance;
        uiController = Manager.uiController;
        
        animPlayer.AddEventListener(EventObject.COMPLETE, OnEventHandle);
        modelDragger.OnBeginDragAction += OnBeginDragYaLingAction;
        modelDragger.OnDragAction += OnDragYaLingAction;
        modelDragger.OnEndDragAction += OnEndDragYaLingAction;

        Init();
    }

    /// <summary>
    /// Stops the running music by its path so it does not outlive the view.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.Instance.StopMusicByPath(effectRunning);
    }


    #region 方法封装

    /// <summary>
    /// Returns to the idle state: every interactive object is hidden, the TanZi panel is shown with
    /// counters reset, and the idle breathing loop plays.
    /// </summary>
    void Init()
    {
        modelTouch.gameObject.SetActive(false);
        modelDragger.gameObject.SetActive(false);
        colYaLingHengXian.gameObject.SetActive(false);
        tranShengZi.gameObject.SetActive(false);
        spriteTiaoShengQuYu.gameObject.SetActive(false);
        
        ShowPanelButton(false);
        ShowPanelItem("TanZi");
        isTipsYalingRelease = false;
        animPlayer.animation.Play(strMoRenHuXi, 0);
    }
    
    /// <summary>
    /// Stops the screen hints, then runs a white fade. The setup callback either restores idle and
    /// runs callbackStart (original = true), or sets up the selected mode and shows its tips layer.
    /// callbackEnd is handed to the fade as its third argument.
    /// </summary>
    void SeletedFunction(bool original = false, Action callbackStart = null, Action callbackEnd = null)
    {
        StopScreenTips();
        
        BlockLayer.TransitionFade(Color.white, () =>
        {
            if (original)
            {
                Init();
                if (callbackStart != null)
                    callbackStart();
            }
            else
            {
                OnSeletedFunction();
                
                ShowLayerTips(true);
            }
        }, callbackEnd);
    }

    /// <summary>
    /// Prepares the visuals for indexSeleted before the countdown. Only PaoBu shows the side
    /// buttons here, while TiaoSheng hides every panel item and shows the rope.
    /// </summary>
    void OnSeletedFunction()
    {
        animPlayer.animation.timeScale = 1f;
        switch (indexSeleted)
        {
            case 0:
                ShowPanelItem("PaoBuJi");
                ShowPanelButton(true);
                animPlayer.animation.Play(strRunHuXi, 0);
                break;
            case 1:
                ShowPanelItem("TanZi");
                animPlayer.animation.Play(strYaLingHuXi, 0);
                progressYaLing = 0f;
                break;
            case 2:
                ShowPanelItem(String.Empty);
                tranShengZi.gameObject.SetActive(true);
                spriteTiaoShengQuYu.gameObject.SetActive(true);
                break;
        }
        
    }
    
    /// <summary>
    /// Called when the countdown ends. It shows the heart and enables each mode's input: a button
    /// hint after 0.5 s for PaoBu, the drag target for YaLing, or the touch area and a reset rope
    /// for TiaoSheng.
    /// </summary>
    IEnumerator OnFinishCounter()
    {
        yield return new WaitForSeconds(0f);
        kitHeart.MoveIn(0f);
        switch (indexSeleted)
        {
            case 0:
                ShowClickTips(0.5f);
                break;
            case 1:
                modelDragger.gameObject.SetActive(true);
                ShowClickScreenTips();
                break;
            case 2:
                modelTouch.gameObject.SetActive(true);
                tranShengZi.gameObject.SetActive(true);
                spriteTiaoShengQuYu.gameObject.SetActive(true);
                ResetShengZiState();
                ShowClickScreenTips();
                break;
        }
    }


    /// <summary>
    /// Tapping the tips layer hides it and starts the countdown.
    /// </summary>
    public void OnClickBtnTips()
    {
        ShowLayerTips(false);
        ShowLayerCounter(true);
    }

    void ResetOriginalCount()
    {
        runCount = 0;
        playedCount = 0;
        proHeart.fillAmount = 0f;
    }

    /// <summary>
    /// ShowItemByIndex with its default -1 hides every counter child first. The coroutine then
    /// reveals the children one by one.
    /// </summary>
    void ShowLayerCounter(bool visible)
    {
        layerCounter.SetActive(visible);
        ShowItemByIndex(rtTranCounter);
        if (visible)
        {
            StartCoroutine(OnShowLayerCounter());
        }
    }


    /// <summary>
    /// Shows counter children from the last index down to 0, each for 1 s with the sound "counter/"
    /// plus its index. For example, three children play counter/2, counter/1 and then counter/0.
    /// The coroutine then hides the layer and continues into OnFinishCounter.
    /// </summary>
    IEnumerator OnShowLayerCounter()
    {
        yield return new WaitForSeconds(1f);
        for (int i = rtTranCounter.childCount - 1; i >= 0; i--)
        {
            ActionKit kitItem = rtTranCounter.GetChild(i).GetComponent<ActionKit>();
            kitItem.ResetState();
            kitItem.ResetScale();
            kitItem.ScaleIn(0f);
            AudioManager.Instance.PlaySoundEffect("counter/" + i);
            yield return new WaitForSeconds(1f);
            kitItem.SetActive(false);
        }

        ShowLayerCounter(false);
        yield return OnFinishCounter();
    }
    void ShowLayerTips(bool visible)
    {
        layerTips.SetActive(visible);
        ShowItemByIndex(rtTranTips);

        if (visible)
        {
            ActionKit kitItem = rtTranTips.GetChild(indexSeleted).GetComponent<ActionKit>();
            kitItem.ResetState();
            kitItem.ResetScale();
            kitItem.ScaleIn(1f);
        }
    }

    /// <summary>
    /// Activates only the child at index. Both -1 and any index at or past childCount hide every
    /// child.
    /// </summary>
    void ShowItemByIndex(Transform layer, int index = -1)
    {
        for (int i = 0; i < layer.childCount; i++)
        {
            var isActive = i == index;
            layer.GetChild(i).gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Enabled states are set whatever the visibility: left on and right off. This means the first
    /// run step must come from the left button.
    /// </summary>
    void ShowPanelButton(bool visible)
    {
        btnLeft.gameObject.SetActive(visible);
        btnRight.gameObject.SetActive(visible);
        btnLeft.enabled = true;
        btnRight.enabled = false;
    }

    /// <summary>
    /// Also resets the run counters and the heart fill. String.Empty matches no named child, so
    /// every panel item is hidden.
    /// </summary>
    void ShowPanelItem(string strName)
    {
        ResetOriginalCount();
        foreach (Transform child in layerPanel)
        {
            var isActive = strName == child.name;
            child.gameObject.SetActive(isActive);
        }
    }
    #endregion

    #region 按钮点击
    
    public void OnClickToolPaoBuJi()
    {
        indexSeleted = 0;
        SeletedFunction();
    }
    
    public void OnClickToolYaLing()
    {
        indexSeleted = 1;
        SeletedFunction();
    }

    public void OnClickToolTiaoSheng()
    {
        indexSeleted = 2;
        SeletedFunction();
    }
    
    /// <summary>
    /// Fires only when playedCount equals exactly 8. One second later, it gives the game page three
    /// sound paths and calls its PlayRandomSound.
    /// </summary>
    void PlayRandomSound()
    {
        if (playedCount == 8)
        {
            ActionKit.RunDelay(() =>
            {
                GamePageManager.gamePageInstance.SetSounds(new[] { "lv1/6", "lv1/7", "lv1/8" });
                GamePageManager.gamePageInstance.PlayRandomSound();
            }, 1f);
        }
    }
    
    /// <summary>
    /// 跑步机
    /// </summary>
    /// <param name="left"></param>
    void StartPlayAnim(bool left)
    {
        // Each tap swaps which button is enabled: a left tap enables only right, and a right tap
        // enables only left. Steps therefore have to alternate.
        if (clickTips != null) StopCoroutine(clickTips);
        uiController.HideHandTip();
        
        btnLeft.enabled = !left;
        btnRight.enabled = left;
        
        // Queues at most one step. Only the first tap starts the music and the chain; later taps
        // just refill runCount for the next COMPLETE.
        if (runCount < 1)
        {
            runCount++;
            if (!isPlaying)
            {
                AudioManager.Instance.PlayMusic(effectRunning);
                isPlaying = true;
                PlayRunAnim();
            }
        }
    }

    public void OnClickBtnLeft()
    {
        StartPlayAnim(true);
    }
    
    public void OnClickBtnRight()
    {
        StartPlayAnim(false);
    }
    

    /// <summary>
    /// Each call either consumes a queued tap and plays one run clip at double speed, or stops the
    /// chain. The COMPLETE handler calls this again after every clip, so steps continue while taps
    /// keep arriving. Example: at 25 of 50 steps the heart fills to 0.5.
    /// </summary>
    void PlayRunAnim()
    {
        if (clickTips != null) StopCoroutine(clickTips);
        uiController.HideHandTip();
        
        if (playedCount < maxCountPaoBu && runCount > 0)
        {
            runCount--;
            playedCount++;
            animPlayer.animation.timeScale = 2;
            animPlayer.animation.Play(strRun, 1);
            proHeart.DOFillAmount(playedCount*1f / maxCountPaoBu, 0.1f);
            PlayRandomSound();
        }
        else
        {
            AudioManager.Instance.StopMusicByPath(effectRunning);
            isPlaying = false;
            runCount = 0;
            // Switches to the breathing loop only if it is not already playing, so repeated stops
            // do not restart it.
            if (!(animPlayer.animation.lastAnimationName == strRunHuXi))
            {
                animPlayer.animation.timeScale = 1;
                animPlayer.animation.Play(strRunHuXi, 0);
            }

            if (playedCount >= maxCountPaoBu)
            {
                btnLeft.enabled = false;
                btnRight.enabled = false;
                FinishRunAnim();
            }
            else
            {
                // The hand hint returns after 1 s during the first two steps and after 3 s later
                // on.
                if (playedCount < 2)
                {
                    ShowClickTips(1f);
                }
                else
                {
                    ShowClickTips(3f);
                }
            }
        }
    }
    
    void ShowClickTips(float delay = 0f)
    {
        if (clickTips != null) StopCoroutine(clickTips);
        clickTips = StartCoroutine(OnShowClickTips(delay));
    }

    /// <summary>
    /// Points the hand at whichever button is enabled, checking left first. The rotation and offset
    /// differ per side.
    /// </summary>
    IEnumerator OnShowClickTips(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        if (btnLeft.enabled)
        {
            uiController.itemHandTip.transform.localEulerAngles = new Vector3(0f, 0f, 160f);
            uiController.ScaleHandTip(btnLeft.transform.position + new Vector3(-0.1f, 0.2f, 0));
        }
        else if (btnRight.enabled)
        {
            uiController.itemHandTip.transform.localEulerAngles = new Vector3(0f, 0f, 80f);
            uiController.ScaleHandTip(btnRight.transform.position + new Vector3(0.1f, 0.2f, 0));
        }
    }

    /// <summary>
    /// After the optional delay, the hand-hint children alternate endlessly: child 0 for 0.25 s,
    /// then child 1 for 0.5 s. Any running hint is stopped first, so calling this again restarts
    /// the delay.
    /// </summary>
    void ShowClickScreenTips(float delay = 0f)
    {
        StopScreenTips();
        
        seqScreen = DOTween.Sequence();
        seqScreen.AppendCallback(() =>
        {
            seqScreenSub = DOTween.Sequence();
            
            float delayScreen = 0.25f;
            seqScreenSub.AppendCallback(() =>
            {
                ShowItemByIndex(tranLayerHand, 0);
            });
            seqScreenSub.AppendInterval(delayScreen);
            seqScreenSub.AppendCallback(() =>
            {
                ShowItemByIndex(tranLayerHand, 1);
            });
            seqScreenSub.AppendInterval(delayScreen * 2);
            seqScreenSub.SetLoops(-1);
            
        });

        if (delay > 0)
        {
            seqScreen.SetDelay(delay);
        }
        seqScreen.Play();
        
    }

    /// <summary>
    /// Kills both hint sequences and hides every hand child. It is called before any mode change
    /// and at the start of each drag.
    /// </summary>
    void StopScreenTips()
    {
        if (seqScreen != null)
        {
            seqScreen.Kill();
            seqScreen = null;
        }
        if (seqScreenSub != null)
        {
            seqScreenSub.Kill();
            seqScreenSub = null;
        }
        
        ShowItemByIndex(tranLayerHand, -1);
    }

    /// <summary>
    /// Per mode on clip completion: PaoBu asks for the next step, YaLing returns to its breathing
    /// loop after the lift clip, and TiaoSheng resets the rope and idles after the fail clip.
    /// </summary>
    void OnEventHandle(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.COMPLETE:
                
                if (indexSeleted == 0)
                {
                    PlayRunAnim();
                }
                else if (indexSeleted == 1)
                {
                    // The release may have doubled the speed; the next clips play at normal speed.
                    animPlayer.timeScale = 1;
                    if (animPlayer.animation.lastAnimationName == strYaLing)
                    {
                        animPlayer.animation.Play(strYaLingHuXi, 0);
                    }
                
                }
                else if (indexSeleted == 2)
                {
                    if (animPlayer.animation.lastAnimationName == strTiaoShengBanDao)
                    {
                        animPlayer.animation.timeScale = 1;
                        animPlayer.animation.Play(strMoRenHuXi, 0);
                        ResetShengZiState();
                    }
                }
                break;
        }
        Debug.Log("EVENT: " + type);
    }

    void FinishRunAnim()
    {
        Debug.Log("FINISH: ");
        StartCoroutine(OnFinishRunAnim());
    }

    /// <summary>
    /// Waits for the heart's move-out duration, plays the full-screen particle, then waits 2 s. It
    /// then restores idle, shows the bench and marks ToolPaoBu done at the end of the fade.
    /// </summary>
    IEnumerator OnFinishRunAnim()
    {
        kitHeart.MoveOut();
        yield return new WaitForSeconds(kitHeart.duration);
        GamePageManager.PlayParticle(EGameParticle.QUANPING, Vector3.zero);

        yield return new WaitForSeconds(2f);
        SeletedFunction(true, () =>
        {
            // next
            uiController.ShowBench();
        }, () =>
        {
            uiController.SetToolDone("ToolPaoBu");
        });
    }

    #endregion

    #region 弹簧猫相关
    /// <summary>
    /// Starts the lift clip frozen at time 0 by setting the armature timeScale to 0.
    /// OnDragYaLingAction then advances it while the drag lasts.
    /// </summary>
    void OnBeginDragYaLingAction(SpriteDrag drager)
    {
        StopScreenTips();
        
        maxHoving = false;
        effectYaLingPlayed = false;

        colYaLingHengXian.gameObject.SetActive(true);
        isTipsYalingRelease = false;
        kitRelease.SetActive(false);
        animPlayer.animation.Play(strYaLing, 1);
        animPlayer.timeScale = 0f;
    }

    /// <summary>
    /// Judges the release by how far the lift clip has played. From 0.6 to 0.7 s is PERFECT, and
    /// the rest of 0.4 to 0.8 s is GOOD; both count a repetition. Above 0.8 and below 1.2 s plays
    /// the put-down clip without counting. Anything else returns to breathing. Example: releasing
    /// at 0.65 s gives PERFECT, at 0.5 s gives GOOD, and at 1.0 s gives the put-down.
    /// </summary>
    void OnEndDragYaLingAction(SpriteDrag drager)
    {
        // The screen hints come back only after 3 s of no drag.
        ShowClickScreenTips(3f);
        maxHoving = false;
        effectYaLingPlayed = false;
        
        isTipsYalingRelease = false;
        kitRelease.SetActive(false);
        if (seqHoving != null)
        {
            seqHoving.Kill();
            seqHoving = null;
        }

        colYaLingHengXian.gameObject.SetActive(false);
        AnimationState state = animPlayer.animation.GetState(strYaLing);
        if (state.currentTime >= 0.4f && state.currentTime <= 0.8f)
        {
            if (state.currentTime >= 0.6f && state.currentTime <= 0.7f)
            {
                AudioManager.Instance.PlaySoundEffect("lv1/9");
            
                Debug.Log("PERFECT!");
                kitPerfect.ScaleIn(0f, () =>
                {
                    var img = kitPerfect.GetComponent<Image>();
                    img.DOFade(0f, 1f).SetDelay(1f).OnComplete(() =>
                    {
                        kitPerfect.ResetState();
                        kitPerfect.ResetScale();
                        img.color = Color.white;
                        kitPerfect.SetActive(false);
                    });
                });
            }
            else
            {
                
                AudioManager.Instance.PlaySoundEffect("lv1/10");
            
                Debug.Log("GOOD!");
                kitGood.ScaleIn(0f, () =>
                {
                    var img = kitGood.GetComponent<Image>();
                    img.DOFade(0f, 1f).SetDelay(1f).OnComplete(() =>
                    {
                        kitGood.ResetState();
                        kitGood.ResetScale();
                        img.color = Color.white;
                        kitGood.SetActive(false);
                    });
                });
            }
            
            animPlayer.timeScale = 2f;
            // Plays the rest of the clip from the mirrored time at double speed. For example,
            // releasing at 0.65 s restarts it at totalTime minus 0.65.
            animPlayer.animation.GotoAndPlayByTime(strYaLing, state.totalTime - state.currentTime, 1);
            OnFinishYaLingOnce();
        }
        else if (state.currentTime > 0.8f && state.currentTime < 1.2f)
        {
            animPlayer.timeScale = 2;
            animPlayer.animation.GotoAndPlayByTime(strYaLingFangXia, 1f, 1);
        }
        else
        {
            animPlayer.timeScale = 1;
            animPlayer.animation.Play(strYaLingHuXi, 0);
        }
    }

    /// <summary>
    /// Advances the lift clip at quarter speed while held, up to 1 s. Between 1 and 1.2 s it starts
    /// the hover loop, and past 1.2 s it freezes. Once hovering, drags are ignored until release.
    /// </summary>
    void OnDragYaLingAction(SpriteDrag drager)
    {
        if (maxHoving)
        {
            return;
        }

        AnimationState state = animPlayer.animation.GetState(strYaLing);
        
        if (state.currentTime >= 0.4f && state.currentTime <= 0.8f)
        {
            if (!isTipsYalingRelease)
            {
                isTipsYalingRelease = true;
                // The release prompt pulses only during the first two repetitions. After that,
                // entering the window shows nothing.
                if (playedCount < 2)
                {
                    kitRelease.ResetState();
                    kitRelease.ResetScale();
                    kitRelease.ScaleLoop(1f, 1.1f, 0.5f, 0.5f);
                }    
            }
        }
        else
        {
            kitRelease.SetActive( false);
        }

        
        if (state.currentTime > 1.2f)
        {
            animPlayer.timeScale = 0;
        }
        else if (state.currentTime > 1)
        {
            OnHoverYaLing();
        }
        else
        {
            animPlayer.timeScale = 0.25f;
            if (!effectYaLingPlayed)
            {
                if (state.currentTime >= 0.4f)
                {
                    effectYaLingPlayed = true;

                }
            }
        }
    }

    /// <summary>
    /// Loops the lift clip forever: 0.9 s played backward for 0.1 s, then 1.0 s played forward for
    /// 0.1 s. This holds the pose until release, and the maxHoving guard keeps it from restarting
    /// on every drag event.
    /// </summary>
    void OnHoverYaLing()
    {
        if (maxHoving)
        {
            return;
        }
        maxHoving = true;
        AnimationState state = animPlayer.animation.GetState(strYaLing);
        
        if (seqHoving != null)
        {
            seqHoving.Kill();
        }

        seqHoving = DOTween.Sequence();
        float delaytime = 0.1f;
        seqHoving.AppendCallback(() =>
        {
            animPlayer.timeScale = -1f;
            animPlayer.animation.GotoAndPlayByTime(strYaLing, 0.9f, 1);
        });
        seqHoving.AppendInterval(delaytime);
        seqHoving.AppendCallback(() =>
        {
            animPlayer.timeScale = 1f;
            animPlayer.animation.GotoAndPlayByTime(strYaLing, 1f, 1);
        });
        seqHoving.AppendInterval(delaytime);
        seqHoving.SetLoops(-1);
        seqHoving.Play();
    }

    /// <summary>
    /// Counts one lift and updates the heart. Example with the default target: 3 of 15 fills to
    /// 0.2. At the target it stops the hints and starts the finish coroutine.
    /// </summary>
    void OnFinishYaLingOnce()
    {
        playedCount++;
        PlayRandomSound();
        proHeart.DOFillAmount(playedCount*1f / maxCountYaLing, 0.1f);
        if (playedCount >= maxCountYaLing)
        {
            StopScreenTips();
            StartCoroutine(OnFinishYaLing());
        }
    }

    /// <summary>
    /// The block layer stays up through both 2 s waits and the fade, and is removed only in the
    /// fade's end callback.
    /// </summary>
    IEnumerator OnFinishYaLing()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        
        kitHeart.MoveOut();
        GamePageManager.PlayParticle(EGameParticle.QUANPING, Vector3.zero);
        
        yield return new WaitForSeconds(2f);
        SeletedFunction(true, () =>
        {
            // next
            uiController.ShowBench();
        }, () =>
        {
            uiController.SetToolDone("ToolYaLing");
            BlockLayer.Remove();
        });
    }
    
    #endregion

    #region 跳绳

    /// <summary>
    /// Each tap pushes the screen hints back to 5 s. Taps are ignored while the fail clip plays.
    /// The first tap after idle starts the jump clip and the rope.
    /// </summary>
    public void OnTiaoShengClick()
    {
        ShowClickScreenTips(5f);
        if (animPlayer.animation.lastAnimationName == strTiaoShengBanDao)
        {
            return;
        }
        
        if (animPlayer.animation.lastAnimationName != strTiaoSheng)
        {
            animPlayer.animation.timeScale = 2f;
            animPlayer.animation.Play(strTiaoSheng, 1);
            OnTiaoShengStart();
        }
        else
        {
            // Taps are ignored while the rope still heads down from the start or the last jump;
            // only the swing after it is judged.
            if (seqTiaoSheng == null)
            {
                return;
            }
            var sprite = tranShengZi.GetComponent<SpriteRenderer>();
            bool isMiss = true;
            // The sorting layer is "Default" only after the rope has passed yTop. This keeps the
            // rising leg out of the window, together with the check against yJumpMax.
            if (sprite.sortingLayerName == "Default")
            {
                if (tranShengZi.position.y < yJumpMax)
                {
                    if (tranShengZi.position.y >= yJumpMin)
                    {
                        // The window is split at its midpoint of -1.75. At or above it (up to -1)
                        // is PERFECT, and from -2.5 up to -1.75 is GOOD.
                        if (tranShengZi.position.y >= (yJumpMin + yJumpMax) / 2)
                        {
                            AudioManager.Instance.PlaySoundEffect("lv1/9");
                        
                            Debug.Log("PERFECT!");
                            kitPerfect.ScaleIn(0f, () =>
                            {
                                var img = kitPerfect.GetComponent<Image>();
                                img.DOFade(0f, 1f).SetDelay(1f).OnComplete(() =>
                                {
                                    kitPerfect.ResetState();
                                    kitPerfect.ResetScale();
                                    img.color = Color.white;
                                    kitPerfect.SetActive(false);
                                });
                            });
                        }
                        else
                        {
                            
                            AudioManager.Instance.PlaySoundEffect("lv1/10");
                        
                            Debug.Log("GOOD!");
                            kitGood.ScaleIn(0f, () =>
                            {
                                var img = kitGood.GetComponent<Image>();
                                img.DOFade(0f, 1f).SetDelay(1f).OnComplete(() =>
                                {
                                    kitGood.ResetState();
                                    kitGood.ResetScale();
                                    img.color = Color.white;
                                    kitGood.SetActive(false);
                                });
                            });
                        }
                    
                        // A hit restarts the jump clip and rope cycle from the rope's current y,
                        // then counts the repetition.
                        isMiss = false;
                        animPlayer.animation.Play(strTiaoSheng, 1);
                        OnTiaoShengStart();
                        OnFinishTiaoShengOnce();
                    }
                }
            }
            // A tap outside the window, or before the rope has come over, plays the fail clip and
            // freezes the rope. The COMPLETE handler later resets it to yEnd.
            if (isMiss)
            {
                AudioManager.Instance.PlaySoundEffect("effect/Ow");
                animPlayer.animation.timeScale = 1f;
                animPlayer.animation.Play(strTiaoShengBanDao, 1);
                OnTiaoShengEnd();
            }
        }
    }
    
    /// <summary>
    /// Kills any running rope tweens first. It then moves the rope linearly to yBottom, taking
    /// distance over speed: from yEnd that is 1.25 / 8 ≈ 0.156 s. The loop sequence is built only
    /// after that leg, so seqTiaoSheng stays null until then.
    /// </summary>
    void OnTiaoShengStart()
    {
        OnTiaoShengEnd();
        var sprite = tranShengZi.GetComponent<SpriteRenderer>();
        float yCurrent = tranShengZi.position.y;
        float vBottom = 8f;
        float vTop = 8f;
        float vJump = 8f;
        // With the fixed constants, duration2 = 5.6 / 8 = 0.7 s, and it is used for both the rise
        // to yTop and the fall to yJumpMax. duration3 = 1.5 / 8 = 0.1875 s, which is how long the
        // tap window lasts.
        float duration1 = Mathf.Abs(yCurrent - yBottom) / vBottom;
        float duration2 = Mathf.Abs(yTop - yJumpMax) / vTop;
        float duration3 = Mathf.Abs(yJumpMin - yJumpMax) / vJump;
        tranShengZi.DOScaleY(1f, duration1);
        animPlayer.animation.timeScale = 2f;
        AudioManager.Instance.PlaySoundEffect(effectRope, 1f, 0f);
        tranShengZi.DOMoveY(yBottom, duration1).SetEase(Ease.Linear).OnComplete(() =>
        {
            spriteTiaoShengQuYu.color = Color.white;
            seqTiaoSheng = DOTween.Sequence();
            seqTiaoSheng.AppendCallback(() =>
            {
                tranShengZi.DOScaleY(1f, 0.25f);
                sprite.sortingLayerName = "UI";
            });
            seqTiaoSheng.Append(tranShengZi.DOMoveY(yTop, duration2).SetEase(Ease.Linear));
            seqTiaoSheng.AppendCallback(() =>
            {
                tranShengZi.DOScaleY(0.75f, 0.25f);
                sprite.sortingLayerName = "Default";
                AudioManager.Instance.PlaySoundEffect(effectRope, 1f, 0f);
            });
            seqTiaoSheng.Append(tranShengZi.DOMoveY(yJumpMax, duration2).SetEase(Ease.Linear)).OnComplete(() =>
            {
                Debug.Log("JUMP completed min!");
            });
            seqTiaoSheng.AppendCallback(() =>
            {
                Debug.Log("callback JUMP completed min!");
                // The area turns green for exactly the fall from yJumpMax to yJumpMin, which is
                // the same span in which a tap is judged.
                spriteTiaoShengQuYu.color = Color.green;
            });
            // Append returns the sequence itself, so this OnComplete runs when the whole sequence
            // ends. At that point the rope has reached yJumpMin without a hit, and unless the
            // target is already met it plays the fail clip.
            seqTiaoSheng.Append(tranShengZi.DOMoveY(yJumpMin, duration3).SetEase(Ease.Linear)).OnComplete(() =>
            {
                Debug.Log("JUMP completed bottom!");
                spriteTiaoShengQuYu.color = Color.white;
                if (playedCount < maxCountTiaoSheng)
                {
                    AudioManager.Instance.PlaySoundEffect("effect/Ow");
                    animPlayer.animation.timeScale = 1;
                    animPlayer.animation.Play(strTiaoShengBanDao, 1);
                }
                OnTiaoShengEnd();
            });
            seqTiaoSheng.Play();
        });
    }

    /// <summary>
    /// Puts the rope back at yEnd with y scale 0.75 on the "Default" layer and clears the area
    /// colour. Because seqTiaoSheng is null afterwards, the next tap starts a fresh jump instead of
    /// being judged.
    /// </summary>
    void ResetShengZiState()
    {
        var s = tranShengZi.localScale;
        s.y = 0.75f;
        tranShengZi.localScale = s;

        var p = tranShengZi.position;
        p.y = yEnd;
        tranShengZi.position = p;

        var sprite = tranShengZi.GetComponent<SpriteRenderer>();
        sprite.sortingLayerName = "Default";
        spriteTiaoShengQuYu.color = Color.white;
    }
    
    /// <summary>
    /// Kills the loop sequence and every tween on the rope's transform or GameObject, including the
    /// scale tweens started outside the sequence.
    /// </summary>
    void OnTiaoShengEnd()
    {
        if (seqTiaoSheng != null)
        {
            seqTiaoSheng.Kill();
            seqTiaoSheng = null;
        }
        tranShengZi.DOKill();
        DOTween.Kill(tranShengZi.gameObject);
    }
    
    /// <summary>
    /// Counts one jump. Example with the default target: 10 of 20 fills the heart to 0.5. At the
    /// target it stops the rope and hints, then runs the finish.
    /// </summary>
    void OnFinishTiaoShengOnce()
    {
        playedCount++;
        PlayRandomSound();
        proHeart.DOFillAmount(playedCount*1f / maxCountTiaoSheng, 0.1f);
        if (playedCount >= maxCountTiaoSheng)
        {
            OnTiaoShengEnd();
            StopScreenTips();
            StartCoroutine(OnFinishTiaoSheng());
        }
    }
    
    /// <summary>
    /// Same finish path as YaLing: it marks ToolTiaoSheng done and removes the block layer only at
    /// the end of the fade.
    /// </summary>
    IEnumerator OnFinishTiaoSheng()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        
        kitHeart.MoveOut();
        GamePageManager.PlayParticle(EGameParticle.QUANPING, Vector3.zero);
        
        yield return new WaitForSeconds(2f);
        SeletedFunction(true, () =>
        {
            // next
            uiController.ShowBench();
        }, () =>
        {
            uiController.SetToolDone("ToolTiaoSheng");
            BlockLayer.Remove();
        });
    }
    #endregion
    
}
