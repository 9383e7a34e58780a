/*
 * Maps a Location value to a normalized anchor inside a rectangle, and gives the offset from a
 * RectTransform's centre to that anchor. GetOffset uses GetAnchor and the size after scaling.
 */
using UnityEngine;

namespace GalneTor
{
    public class AnchorPoint
    {
        public static Vector2 CENTEN = new Vector2(0.5f, 0.5f);
        public static Vector2 TOP = new Vector2(0.5f, 1f);
        public static Vector2 BOTTOM = new Vector2(0.5f, 0f);
        public static Vector2 LEFT = new Vector2(0f, 0.5f);
        public static Vector2 RIGHT = new Vector2(1f, 0.5f);
        public static Vector2 TOP_LEFT = new Vector2(0f, 1f);
        public static Vector2 TOP_RIGHT = new Vector2(1f, 1f);
        public static Vector2 BOTTOM_LEFT = new Vector2(0f, 0f);
        public static Vector2 BOTTOM_RIGHT = new Vector2(1f, 0f);

        private AnchorPoint(){}

        /// <summary>
        /// A Location not listed in the switch keeps Vector2.zero, which is the same anchor as
        /// BOTTOM_LEFT.
        /// </summary>
        public static Vector2 GetAnchor(Location loc)
        {
            Vector2 anchor = Vector2.zero;
            switch(loc)
            {
                case Location.CENTER:  	  anchor = CENTEN; break;
                case Location.TOP:        anchor = TOP; break;
                case Location.BOTTOM:     anchor = BOTTOM; break;
                case Location.LEFT:       anchor = LEFT; break;
                case Location.RIGHT:      anchor = RIGHT; break;
                case Location.TOP_LEFT:   anchor = TOP_LEFT; break;
                case Location.TOP_RIGHT:  anchor = TOP_RIGHT; break;
                case Location.BOTTOM_LEFT:anchor = BOTTOM_LEFT; break;
                case Location.BOTTOM_RIGHT:anchor = BOTTOM_RIGHT; break;
            }
            return anchor;
        }

        /// <summary>
        /// offset = sizeDelta × localScale × (0.5 − anchor) on each axis. For example, with width
        /// 200, scale 1 and LEFT: x = 200 × (0.5 − 0) = 100. With TOP and height 80: y = 80 × (0.5
        /// − 1) = −40.
        /// </summary>
        public static Vector2 GetOffset(RectTransform trans, Location loc)
        {
            Vector2 offset = Vector2.zero;
            Vector2 findAnchor = AnchorPoint.CENTEN;
            Vector2 anchor = AnchorPoint.GetAnchor(loc);
            var sizeDeltaX = trans.sizeDelta.x * trans.localScale.x;
            var sizeDeltaY = trans.sizeDelta.y * trans.localScale.y;
            offset.x = sizeDeltaX * (findAnchor.x - anchor.x);
            offset.y = sizeDeltaY * (findAnchor.y - anchor.y);
            return offset;
        }
    }
}
