/*
 * Holds a privacy string whose value is reset to empty whenever the studio is StudioOpen. This
 * happens both when the studio is set and when the value is read.
 */
using UnityEngine;

namespace GalneTor
{
    public class FramePrivacy
    {
        private FrameStudio _studio = FrameStudio.StudioOpen;
        private string privacy;

        public FramePrivacy()
        {
           
        }

        public FrameStudio studio
        {
            set
            {
                _studio = value;
                if (FrameStudio.StudioOpen == _studio)
                {
                    privacy = string.Empty;
                }
            }
        }

        public string value
        {
            // Re-checked on each read, because _studio starts as StudioOpen without the setter
            // ever running.
            get { 
                if (FrameStudio.StudioOpen == _studio)
                {
                    privacy = string.Empty;
                }
                return privacy; 
            }
        }
    }
}
