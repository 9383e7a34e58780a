/*
 * Lets the user resize a 2D object uniformly by dragging away from or toward its centre. Update
 * uses the same press, move and release logic as SpriteRotatable: OnTouchBegan stores a cursor
 * offset, and each mouse move calls OnTouchScale with posMoved still holding the previous frame's
 * position. Every frame, the transforms in keepScaleItems are also counter-scaled so they keep
 * their size while the target grows or shrinks.
 */
using UnityEngine;

namespace GalneTor
{
public class SpriteScaleable : MonoBehaviour {
    public LayerMask layerMask = 1;
    public Transform target;
    /// <summary>
    /// Transforms whose x and y scale are reset every frame to the inverse of the target's x scale.
    /// </summary>
    public Transform[] keepScaleItems;
    private Collider2D m_col;
    private bool m_isDown;
    private float m_touchStartTime;
    private Vector3 posMoved;
    /// <summary>
    /// This is never set elsewhere, so presses that start over UGUI elements are always ignored.
    /// </summary>
    private bool checkOnUGUI = true;

    private Vector3 posTouchOffset;
    private Camera rayCastCamera;
    private Vector2 originalPosition;

    void Start() {
        if (!target)
        {
            target = transform;
        }
        rayCastCamera = Camera.main;
        m_col = GetComponent<Collider2D>();
    }

    void Update () 
    {
        if (m_col == null || !m_col.enabled)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0) && (!checkOnUGUI ||!InputUtil.CheckMouseOnUI()))
        {
			Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
			// The press counts only when this collider is the first one in the overlap results.
			if (cols != null && cols.Length > 0 && cols[0] == m_col)
			{
				m_isDown = true;
				m_touchStartTime = Time.realtimeSinceStartup;
				posMoved = Input.mousePosition;
				OnTouchBegan();
			}
        }
		else if (m_isDown && Input.GetMouseButton(0))
		{
			// posMoved is updated only after OnTouchScale runs, so each scale step compares the
			// last frame's cursor with the current one.
			if (posMoved != Input.mousePosition) {
				OnTouchMoved ();
				posMoved = Input.mousePosition;
			}
		}
        if (m_isDown && Input.GetMouseButtonUp(0))
        {
            if (Time.realtimeSinceStartup - m_touchStartTime < 0.5f)
            {
                Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
                if (cols != null && cols.Length > 0 && cols[0] == m_col)
                {
                    OnClick();
                }
            }
            m_isDown = false;
            OnTouchEnded();
        }
        if (keepScaleItems != null && keepScaleItems.Length > 0) 
        {
            for (int i = 0; i < keepScaleItems.Length; i++)
            {
                Transform keepItem = keepScaleItems[i];
                // A zero x scale is skipped so that 1 / 0 is never used.
                if (target.localScale.x != 0)
                {
                    Vector3 scaleItem = keepItem.localScale;
                    // For example, a target scale of 2 gives 0.5, and -2 gives -0.5, which also
                    // undoes a mirror. Y copies x.
                    scaleItem.x = 1 / target.localScale.x;
                    scaleItem.y = scaleItem.x;
                    keepItem.localScale = scaleItem;
                }
            }
        }
    }

    /// <summary>
    /// Returns the signed angle of `from` measured counter-clockwise from `to`, in [-180, 180];
    /// with `to` = right, (0,1) gives +90 and (0,-1) gives -90.
    /// </summary>
    private float VectorAngle(Vector2 from, Vector2 to)
    {
        Vector3 cross = Vector3.Cross(from, to);
        float angle = Vector2.Angle(from, to);
        return cross.z > 0 ? -angle : angle;
    }

    public void OnTouchBegan()
    {
        Vector3 posTarget = rayCastCamera.WorldToScreenPoint(target.position);
        Vector3 mouseScreenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, posTarget.z);
        Vector3 posMouse = rayCastCamera.ScreenToWorldPoint(mouseScreenPos);
        // The offset is in world units, from the cursor's world point at the target's screen depth
        // to the target's position.
        posTouchOffset = target.position - posMouse;
    }

    public void OnTouchScale()
    {
        Vector3 posTarget = rayCastCamera.WorldToScreenPoint(target.position);
        // Both offsets add the same stored offset to a cursor screen position and subtract the
        // target's screen position. Only their lengths and the previous offset's angle are used
        // below.
        Vector2 prevOffset = (Vector2)posMoved + (Vector2)posTouchOffset -  (Vector2)posTarget;
        Vector2 curOffset = (Vector2)Input.mousePosition + (Vector2)posTouchOffset - (Vector2)posTarget;
        //计算出缩放大小
        float prevDistance = prevOffset.magnitude;
        float curDistance =  curOffset.magnitude;
        float scaleFactor = 1;
        if (Mathf.Abs(prevDistance) > 0.000001f)
        {
            // This is a per-frame ratio. For example, a previous distance of 100 and a current one
            // of 150 give 1.5. A previous distance near zero leaves the factor at 1.
            scaleFactor = curDistance / prevDistance;
        }

        //鼠标的位置和中心点位置连线
        float angleBetMouseAndCenter = VectorAngle(prevOffset, Vector2.right);
        //图片自身的角度
        float angleTarget = target.localEulerAngles.z;
        //角度处理，可能是负值导致缩放出现问题
        if (angleTarget >=0 && angleTarget < 180)
        {
            // For targets turned between 0° and 180°, the factor is negated when the previous
            // cursor angle lies within a half turn clockwise of the target's angle. For example, a
            // target at 0° and a cursor at -45° give -45, which is in range, so 1.5 becomes -1.5.
            if (angleBetMouseAndCenter - angleTarget < 0 && angleBetMouseAndCenter - angleTarget > -180) 
            {
                scaleFactor = -scaleFactor;
            }
        }else if (angleTarget < 270)
        {
            // Between 180° and 270°, the test is whether the cursor lies in the left half, beyond
            // ±90°.
            if (Mathf.Abs(angleBetMouseAndCenter)>90) 
            {
                scaleFactor = -scaleFactor;
            }
        }else if (angleTarget < 360)
        {
            // Angles from 270° up to 360° are shifted into [-90, 0) so they compare with the
            // signed cursor angle, then the first test is applied.
            angleTarget -= 360;
            if (angleBetMouseAndCenter - angleTarget < 0 && angleBetMouseAndCenter - angleTarget > -180)
            {
                scaleFactor = -scaleFactor;
            }
        }

        //只能等比缩放
        Vector3 scale = target.localScale;
        // Above 0.1 in magnitude, the current sign of the x scale overrides the flip above. For
        // example, scale.x = -2 with a factor of ±1.5 becomes -1.5. Only near zero can the
        // angle-based sign take effect and mirror the sprite.
        if (Mathf.Abs(scale.x) > 0.1f)
        {
            int factor = scale.x > 0 ? 1 : -1;
            scaleFactor = Mathf.Abs(scaleFactor) * factor;
        }

        // X and y both come from |x| times the signed factor, so the scale stays uniform and
        // shares one sign. Continuing the example, -2 becomes (-3, -3). Z is kept.
        target.localScale = new Vector3(Mathf.Abs(scale.x) * scaleFactor, Mathf.Abs(scale.x) * scaleFactor, scale.z);
    }

    public void OnTouchMoved()
    {
        OnTouchScale();
    }

    public void OnTouchEnded()
    {
    }

    public void OnClick() 
    {
    }
}
}
