// MenuType: which menu button a MenuItem is, and so what a tap on it does.
namespace GalneTor {
    public enum MenuType {
        /// <summary>A button that acts by itself (sound toggle and the like); the kit only reports it.</summary>
        NONE = 0,
        /// <summary>Loads the map through MenuKit.GotoMap.</summary>
        MAP,
        /// <summary>Opens the "IapPopUp" shop.</summary>
        SHOP,
        /// <summary>Resets progress; handled by the page's clickItemHandler.</summary>
        RESET,
    }
}
