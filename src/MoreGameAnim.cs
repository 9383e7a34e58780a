/*
 * When a single touch or left click that is not over UI lands on this object's 2D collider, a
 * click sound plays and the object pulses up in scale and back using DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class MoreGameAnim : MonoBehaviour {

    /// <summary>
    /// A value of 0 means the resting x scale has not been captured yet; it is read on the first
    /// hit.
    /// </summary>
    private float _baseScale;
    public float changeScale = 0.07f;
    public float during = 0.4f;

	private void Update () {
        // Multi-touch input is ignored entirely.
        if(Input.touchCount >= 2) {
            return;
        }
        if(Input.GetMouseButtonDown(0)) {
            if(InputUtil.CheckMouseOnUI()) {
                return;
            }
            bool isHit = IsInputHitMoregame();
            if(isHit) {
                AudioManager.Instance.PlaySoundEffect("UI/button_common");
                if(_baseScale == 0f) {
                    _baseScale = transform.localScale.x;
                }
                // Killing the running tween and shrinking back to _baseScale, not to the current
                // scale, keeps quick repeated clicks from making the size drift. With base 1,
                // changeScale 0.07 and during 0.4, it grows to 1.07 in 0.2 s, then returns to 1 in
                // 0.2 s.
                transform.DOKill();
                Sequence seq = DOTween.Sequence();
                seq.Append(transform.DOScale(_baseScale * (1 + changeScale), during / 2));
                seq.Append(transform.DOScale(new Vector3(_baseScale, _baseScale, 1), during / 2));
                seq.Play();
            }
        }
	}

    private bool IsInputHitMoregame() {
        bool isHit = false;
        Vector3 touch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction, zero-distance ray returns the colliders at the pointer's world point.
        RaycastHit2D[] hits = Physics2D.RaycastAll(touch, Vector2.zero, 0, LayerMask.NameToLayer("Everything"));
        for(int i = 0; i < hits.Length; i++) {
            if(hits[i] && hits[i].collider.gameObject == gameObject) {
                isHit = true;
            }
        }
        return isHit;
    }
}
