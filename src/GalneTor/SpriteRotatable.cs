/*
 * Lets the user spin a 2D object by dragging around it with the mouse. Update hit-tests presses
 * against this object's Collider2D, then calls OnTouchBegan once, OnTouchMoved on each frame the
 * mouse moves, and OnTouchEnded on release. OnTouchBegan stores the angle between the cursor and
 * the current rotation, and each move sets the target's z rotation so that this angle is kept.
 */
using UnityEngine;

namespace GalneTor
{
public class SpriteRotatable : MonoBehaviour {
    public LayerMask layerMask = 1;
    public Transform target;
    private Collider2D m_col;
    private bool m_isDown;
    private float m_touchStartTime;
    private Vector3 posMoved;
    /// <summary>
    /// This is never set elsewhere, so presses that start over UGUI elements are always ignored.
    /// </summary>
    private bool checkOnUGUI = true;


    private Camera rayCastCamera;
    private Vector2 originalPosition;
    private float originalAngle;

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
			// The target is rotated only on frames where the mouse has moved since the last one.
			if (posMoved != Input.mousePosition) {
				OnTouchMoved ();
				posMoved = Input.mousePosition;
			}
		}
        // This is a separate if rather than an else, so a release is handled even on the frame the
        // press began.
        if (m_isDown && Input.GetMouseButtonUp(0))
        {
            // A release less than 0.5 s of real time after the press, still over the collider,
            // also counts as a click; OnTouchEnded runs either way.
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
    }

    /// <summary>
    /// Returns the signed angle of `from` measured counter-clockwise from `to`, in [-180, 180].
    /// With `to` = right, (0,1) gives a cross z of -1, so the result is +90; (0,-1) gives z = +1,
    /// so the result is -90.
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
        // Stores the cursor angle minus the current rotation. For example, a cursor at 90° with z
        // = 30 stores 60.
        originalAngle = VectorAngle(mouseScreenPos-posTarget, Vector2.right) - target.localEulerAngles.z;
    }

    public void OnTouchRotate()
    {
        Vector3 posTarget = rayCastCamera.WorldToScreenPoint(target.position);
        Vector3 mouseScreenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, posTarget.z);
        Vector2 vector2D = mouseScreenPos-posTarget;
        // Continuing that example, the cursor moving to 120° gives 120 - 60 = 60, so the object
        // turns by exactly the cursor's sweep.
        float angle = VectorAngle(vector2D, Vector2.right) - originalAngle;

        Vector3 rotation = target.localEulerAngles;
        rotation.z = angle;
        target.localEulerAngles = rotation;
    }

    public void OnTouchMoved()
    {
        OnTouchRotate();
    }

    public void OnTouchEnded()
    {
    }

    public void OnClick() 
    {
    }
}
}
