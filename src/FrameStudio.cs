// FrameStudio: the studio a build is published for; privacy and Facebook texts depend on it.
public enum FrameStudio {
    StudioOpen,
}
