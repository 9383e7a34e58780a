// InputUtil: input helpers.
using UnityEngine.EventSystems;

public static class InputUtil {
    /// <summary>
    /// True when the pointer is over a uGUI element.
    /// </summary>
    public static bool CheckMouseOnUI() {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
