// FrameVersion: the frame version chosen in GameFrame's inspector.
public enum FrameVersion {
    V1,
}
