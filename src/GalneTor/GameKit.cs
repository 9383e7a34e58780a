/*
 * Holds static settings: a studio prefix string, an editor check, debug switches and two link
 * constants.
 */
using UnityEngine;

namespace GalneTor
{
    public class GameKit
    {
        public static string STUDIONAME = "tabtale_";

        //--------------------------------------
        // 在编辑器上运行
        public static bool isEdior
        {
            // True only in the Windows and macOS editors; every other platform, the Linux editor
            // included, gives false.
            get
            {
                return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
            }
        }
        //-----------------------------------------------
        //
        // 调试开关
        //
        public class DEBUG
        {
			/// <summary>
			/// Static mutable flags, all false by default, that other code reads to bypass locks,
			/// story, music and similar features; this class does not define what they do.
			/// </summary>
			public static bool NOT_REAL_VIDEO = false;
            public static bool NO_LOCK = false;                           // 无锁 不管是哪个
            public static bool TOOL_NO_LOCK = false;                      // 工具锁
            public static bool SCENE_NO_LOCK = false;                     // 子场景锁
            public static bool UNLOCK_MAP_LEVEL = false;                  // 关卡聚落点击关卡解锁
            public static bool BUILD_RAW_APK = false;
            public static bool NO_STORY_BOARD = false;                    // 跳过结构化故事板剧情
            public static bool NO_STORY = false;                          // 跳过所有剧情
            public static bool NO_PRE_DONE_TOOL = false;             // 工具的判定心预处理
            public static bool NO_BG_MUSIC = false;                       // 无背景音乐
        }

        public const string URL_FACEBOOK = "https://www.facebook.com/pages/LorbeNor-Inc/000000000000000?ref=br_rs";
        public const string URL_PRIVACYPOLICY = "http://www.valdetro.example/privacy/";
    }
}
