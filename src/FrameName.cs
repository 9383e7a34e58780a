// FrameName: the game family name chosen in GameFrame's inspector (e.g. "Fun").
public enum FrameName {
    Fun,
}
