/*
 * A serializable record that the Unity inspector shows. It holds private name, version and studio
 * fields, public Studio, Privacy and Facebook strings, and FramePrivacy and FrameFaceBook members.
 */
using UnityEngine;

namespace GalneTor
{
    [System.Serializable]
    public class GameFrame
    {
        [SerializeField]
        private FrameName _name;
        [SerializeField]
        private FrameVersion _version;
        [SerializeField]
        private FrameStudio _studio = FrameStudio.StudioOpen;
        public string Studio;

        FramePrivacy privacy;
        public string Privacy;

        FrameFaceBook facebook;
        public string Facebook;

        [HideInInspector]
        public string Name
        {
            get
            {
                return null;
            }
        }

        public string Version
        {
            get {
                return null;
            }
        }
    }
}
