/*
 * Holds resource paths for common sound effects as static strings grouped under COMMON. The fields
 * are not readonly, so code may reassign them at runtime.
 */
namespace GalneTor {
    public class GameSound {
        public struct COMMON {
            public static string BUTTON = "menu/button";
            public static string MENUOPEN = "menu/2_menu_toggle_click";
            public static string SWING = "UI/RopeSwing";
            /// <summary>
            /// BENCHICON and SIDEBARICON share one clip, as do SIDEBARIN and BENCHIN.
            /// </summary>
            public static string BENCHICON = "UI/select";
            public static string SIDEBARICON = "UI/select";
            public static string SIDEBARIN = "UI/toolbar_open";
            public static string BENCHIN = "UI/toolbar_open";
            public static string CAMERA = "menu/8_camera";
            public static string CLOSE = "menu/9_close";
            public static string TOOL = "UI/tool";
            public static string TOOLIN = "UI/tool_in";
            public static string TOOLBACK = "UI/tool_back";
            public static string POPUPOPEN = "UI/pop_up_open";
            public static string POPUPCLOSE = "UI/pop_up_close";
            public static string SKIP = "UI/skip";
            public static string UNLOCK = "UI/unlock";
        }
    }
}
