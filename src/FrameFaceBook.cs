// FrameFaceBook: the Facebook page address for a studio, like FramePrivacy; empty for StudioOpen.
public class FrameFaceBook {
    private FrameStudio _studio = FrameStudio.StudioOpen;
    private string facebook = string.Empty;

    public FrameStudio studio {
        set {
            _studio = value;
            if (FrameStudio.StudioOpen == _studio) {
                facebook = string.Empty;
            }
        }
    }

    public string value {
        get { return FrameStudio.StudioOpen == _studio ? string.Empty : facebook; }
    }
}
