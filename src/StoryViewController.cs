/*
 * Plays the opening story as four timed slides: OnEnter starts a 3-second skip-button timer and
 * ShowNextContent, which starts the ShowContent coroutine for indexContent. Each slide plays its
 * sounds, moves its ActionKit in, scales child kits in one at a time, increments indexContent and
 * either chains to the next slide or, after the last kit, calls FinishShowContent, which ends the
 * view through StoryManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

public class StoryViewController : BaseView {
	private StoryManager Manager;
	private StoryUIController uiController;
	[Space]
    public ActionKit[] kitContents;
	public UITouch btnSkip;

    private bool done;
    private bool canShowSkip = false;

    const string FINISHSTORY = "FINISHSTORY";

    void Start () {
        indexContent = 0;

		Manager = StoryManager.Instance;
		uiController = Manager.uiController;

        // Skip is offered once more than one map level is unlocked, or when SharedData holds
        // FINISHSTORY as a boxed int equal to 1; the button stays hidden until ShowSkip.
        if(UnlockManager.instance.GetUnlockMapLevel() > 1) {
            canShowSkip = true;
        } else {
            if (GameData.SharedData.ContainsKey(FINISHSTORY)) {
                int state = (int)GameData.SharedData[FINISHSTORY];
                canShowSkip = state == 1;
            }
        }

        btnSkip.gameObject.SetActive(false);
    }

    public void OnEnter( ) {
		StartCoroutine(StartShowSkip());
		StartCoroutine(ShowNextContent());
    }

    public void OnExit( ) {
    }

    IEnumerator StartShowSkip() {
    	yield return new WaitForSeconds(3.0f);
    	ShowSkip();
    }

    void ShowSkip() { 
        if(canShowSkip == false) {
            return;
        }
        btnSkip.gameObject.SetActive(true);

    	// Raycasts stay off during the 0.5 s pop-in so the button cannot be tapped half-grown;
    	// then it pulses between 1 and 1.2 forever and becomes tappable.
    	btnSkip.transform.DOKill();
    	btnSkip.GetComponent<Image>().raycastTarget = false;
    	btnSkip.transform.localScale = Vector3.zero;
		btnSkip.transform.DOScale(1.0f, 0.5f).SetEase(Ease.Linear).OnComplete(()=>{
			btnSkip.transform.DOScale(1.2f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			btnSkip.GetComponent<Image>().raycastTarget = true;
		});
    }

    /// <summary>
    /// Index into kitContents of the slide being shown; each ShowContent reads it on entry and
    /// increments it at the end.
    /// </summary>
    int indexContent = 0;
    IEnumerator ShowNextContent() {
    	yield return new WaitForSeconds(0.0f);
    	switch (indexContent) {
    		case 0: {
    			StartCoroutine(ShowContent1());
    			break;
    		}

    		case 1: {
    			StartCoroutine(ShowContent2());
    			break;
    		}

    		case 2: {
    			StartCoroutine(ShowContent3());
    			break;
    		}

    		case 3: {
    			StartCoroutine(ShowContent4());
    			break;
    		}

    		// An index of 4 or more starts no slide.
    		default: {
    			break;
    		}
    	}

    }

    /// <summary>
    /// The first sound plays as the kit moves in; then it waits the kit's duration plus 4 s, and
    /// each sub-kit gets its own sound, its duration and 2.5 s.
    /// </summary>
    IEnumerator ShowContent1() {
    	ActionKit kitItem = kitContents[indexContent];
    	yield return new WaitForSeconds(0.0f);
    	kitItem.MoveIn();
    	AudioManager.Instance.PlaySoundEffect("story/1");
    	yield return new WaitForSeconds(kitItem.duration);

    	yield return new WaitForSeconds(4.0f);
    	for (int i = 0; i < kitItem.transform.childCount; i++) {
    		Transform child = kitItem.transform.GetChild(i);
    		ActionKit kitSubItem = child.GetComponent<ActionKit>();
    		if (null != kitSubItem) {
    			AudioManager.Instance.PlaySoundEffect("story/2");
    			kitSubItem.ScaleIn();
		    	yield return new WaitForSeconds(kitSubItem.duration);
		    	yield return new WaitForSeconds(2.5f);
	    	}
    	}

    	indexContent++;
    	if (indexContent >= kitContents.Length) {
    		yield return new WaitForSeconds(0.5f);
    		FinishShowContent();
    	} else {
    		// ShowNextContent starts the next slide as a separate coroutine, so this yield lasts
    		// about one frame and the slide runs on after this coroutine ends.
    		yield return ShowNextContent();
    	}
    }

    /// <summary>
    /// Sound first, then 1.5 s, move-in, the duration plus 1 s, sub-kits with a sound and 3.5 s
    /// each, and a closing sound with 2.5 s.
    /// </summary>
    IEnumerator ShowContent2() {
    	ActionKit kitItem = kitContents[indexContent];

    	AudioManager.Instance.PlaySoundEffect("story/3");
    	yield return new WaitForSeconds(1.5f);
    	kitItem.MoveIn();
    	yield return new WaitForSeconds(kitItem.duration);

    	yield return new WaitForSeconds(1);
    	for (int i = 0; i < kitItem.transform.childCount; i++) {
    		Transform child = kitItem.transform.GetChild(i);
    		ActionKit kitSubItem = child.GetComponent<ActionKit>();
    		if (null != kitSubItem) {
    			AudioManager.Instance.PlaySoundEffect("story/4");
    			kitSubItem.ScaleIn();
		    	yield return new WaitForSeconds(kitSubItem.duration);
		    	yield return new WaitForSeconds(3.5f);
	    	}
    	}
    	AudioManager.Instance.PlaySoundEffect("story/5");
    	yield return new WaitForSeconds(2.5f);

    	indexContent++;
    	if (indexContent >= kitContents.Length) {
    		yield return new WaitForSeconds(0.5f);
    		FinishShowContent();
    	} else {
    		yield return ShowNextContent();
    	}
    }

    /// <summary>
    /// Same shape with a 3 s lead-in, 0.5 s after move-in, 4.5 s per sub-kit and 1.5 s after the
    /// closing sound.
    /// </summary>
    IEnumerator ShowContent3() {
    	ActionKit kitItem = kitContents[indexContent];
    	AudioManager.Instance.PlaySoundEffect("story/6");

    	yield return new WaitForSeconds(3.0f);
    	kitItem.MoveIn();
    	yield return new WaitForSeconds(kitItem.duration);
    	yield return new WaitForSeconds(0.5f);
    	for (int i = 0; i < kitItem.transform.childCount; i++) {
    		Transform child = kitItem.transform.GetChild(i);
    		ActionKit kitSubItem = child.GetComponent<ActionKit>();
    		if (null != kitSubItem) {
    			AudioManager.Instance.PlaySoundEffect("story/7");
    			kitSubItem.ScaleIn();
		    	yield return new WaitForSeconds(kitSubItem.duration);
		    	yield return new WaitForSeconds(4.5f);
	    	}
    	}
    	AudioManager.Instance.PlaySoundEffect("story/8");
    	yield return new WaitForSeconds(1.5f);

    	indexContent++;
    	if (indexContent >= kitContents.Length) {
    		yield return new WaitForSeconds(0.5f);
    		FinishShowContent();
    	} else {
    		yield return ShowNextContent();
    	}
    }

    /// <summary>
    /// A 5 s lead-in and silent sub-kits; with a kit duration of 1 s and two sub-kits of 0.5 s it
    /// runs 5 + 1 + 2 × (0.5 + 0.5) + 7.5 = 15.5 s, plus 0.5 s when it is the last kit.
    /// </summary>
    IEnumerator ShowContent4() {
    	ActionKit kitItem = kitContents[indexContent];
    	AudioManager.Instance.PlaySoundEffect("story/9");

    	yield return new WaitForSeconds(5.0f);
    	kitItem.MoveIn();
    	yield return new WaitForSeconds(kitItem.duration);

    	for (int i = 0; i < kitItem.transform.childCount; i++) {
    		Transform child = kitItem.transform.GetChild(i);
    		ActionKit kitSubItem = child.GetComponent<ActionKit>();
    		if (null != kitSubItem) {
    			kitSubItem.ScaleIn();
		    	yield return new WaitForSeconds(kitSubItem.duration);
		    	yield return new WaitForSeconds(0.5f);
	    	}
    	}
    	AudioManager.Instance.PlaySoundEffect("story/10");
    	yield return new WaitForSeconds(7.5f);

    	indexContent++;
    	if (indexContent >= kitContents.Length) {
    		yield return new WaitForSeconds(0.5f);
    		FinishShowContent();
    	} else {
    		yield return ShowNextContent();
    	}
    }

    /// <summary>
    /// Touch is disabled first so the button cannot fire twice; StopAllCoroutines halts the slides
    /// and the skip timer but not the button's running tweens.
    /// </summary>
    public void OnClickSkip() {
        btnSkip.SetTouchEnable(false);
    	StopAllCoroutines();
    	FinishShowContent();
    }

    /// <summary>
    /// Guarded by done so StoryManager.OnViewEnd runs once even if a skip and the natural end both
    /// reach it.
    /// </summary>
    void FinishShowContent() {
        if (done) {
            return;
        }
        done = true;
        Manager.OnViewEnd();
    }
}
