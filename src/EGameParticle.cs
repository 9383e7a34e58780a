// EGameParticle: selects one of the page's shared particle systems (GamePageManager.PlayParticle).
public enum EGameParticle {
    LEVELFINISH,
    QUANPING,
    QUANPINGSMALL,
    TOGETHER
}
