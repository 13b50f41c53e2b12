using System;

namespace KeitaiKeyBoard
{
    /// <summary>
    /// IME と仮想キーの定数
    /// </summary>
    static class Consts
    {
        /// <summary>
        /// 1 on Windows XP (NT 5.1), where the conversion mode has to be set again before each
        /// composition change; 0 everywhere else.
        /// </summary>
        public static readonly int WinXP =
            (Environment.OSVersion.Platform == PlatformID.Win32NT
             && Environment.OSVersion.Version.Major == 5
             && Environment.OSVersion.Version.Minor == 1) ? 1 : 0;

        public const int GCS_COMPSTR = 0x0008;
        public const int SCS_SETSTR = 0x0009;
        public const int NI_COMPOSITIONSTR = 0x0015;
        public const int IME_SMODE_PHRASEPREDICT = 0x0008;

        // 仮想キーコード
        public const int KEY_BACKSPACE = 0x08;
        public const int KEY_ENTER = 0x0D;
        public const int KEY_LEFT = 0x25;
        public const int KEY_UP = 0x26;
        public const int KEY_RIGHT = 0x27;
        public const int KEY_DOWN = 0x28;
    }
}
