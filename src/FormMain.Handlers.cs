/*
 * Runs the keypad window: phone-style keys feed text into an IME-backed text box, committed
 * strings are kept in a history list, and the finished text can be pasted into the window that was
 * in front before. Each key handler first focuses the text box and then dispatches on inputMode to
 * a per-mode routine. The IMM routines here get the text box's input context, read or rewrite its
 * composition string, and release the context on every path. activeKey holds the letter group
 * being cycled, and most keys that end a character reset it to AL_NONE. FormMain_Load reads the
 * window position from the registry and the history from a text file under local application data,
 * and FormMain_FormClosed writes both back. A timer records the last foreground window that is not
 * this one, and the paste button targets that window.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using System.Web;

namespace KeitaiKeyBoard
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Letter group whose multi-tap cycle is in progress. AL_NONE means the next key press
        /// starts a new character instead of stepping the current one, which is why CONVERT, ENTER,
        /// the arrows, CLEAR, the mode switch and history actions all reset it.
        /// </summary>
        private ActiveLetter activeKey = ActiveLetter.AL_NONE;

        public String InputBuffer = "";
        /// <summary>
        /// Directory of the executable. FormMain_Load sets it.
        /// </summary>
        private String AppPath = "";
        /// <summary>
        /// Per-user folder under local application data. FormMain_Load creates it if it is absent,
        /// and history.txt is read from and written to it.
        /// </summary>
        private String AppDataPath = "";

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds the "left" and "top" window position as DWORD
        /// values.
        /// </summary>
        private String rKeyName = "SOFTWARE\\cyvoDex\\KeitaiKeyBoard";

        /// <summary>
        /// Each of the four public events forwards add and remove to its own handler field: Hira to
        /// imeCompositionHandler1, Kata to 2, CompositedHira to 3 and CompositedKata to 4.
        /// </summary>
        public event ImeCompositionEventHandler ImeCompositionHira
        {
            add { imeCompositionHandler1 += value; }
            remove { imeCompositionHandler1 -= value; }
        }
        public event ImeCompositionEventHandler ImeCompositionKata
        {
            add { imeCompositionHandler2 += value; }
            remove { imeCompositionHandler2 -= value; }
        }
        public event ImeCompositionEventHandler ImeCompositedHira
        {
            add { imeCompositionHandler3 += value; }
            remove { imeCompositionHandler3 -= value; }
        }
        public event ImeCompositionEventHandler ImeCompositedKata
        {
            add { imeCompositionHandler4 += value; }
            remove { imeCompositionHandler4 -= value; }
        }

        public FormMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Steps the last composed letter of the active key one place back in its cycle and writes
        /// the composition back to the IME. For AL_ABC the cycle is A,B,C,a,b,c, so B becomes A, a
        /// becomes C, and A wraps round to c. For example, "xb" becomes "xa". If the last character
        /// is not in the group, the string is written back unchanged. With no composition, or an
        /// activeKey that is not a letter group, only the context is released.
        /// </summary>
        private void PressPrevAscii()
        {
            // The context taken here is released in every branch below, including the default case
            // and the empty-composition path.
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            // A null buffer with size 0 asks only for the length of the composition string. Zero
            // means nothing is being composed.
            int compLen = ImmGetCompositionString(hIMC, Consts.GCS_COMPSTR, null, 0);
            if (0 < compLen)
            {
                String preCompStr = GetImeCompositionString(hIMC, compLen);
                // label1 shows the composition as it was before the step back.
                label1.Text = preCompStr;
                char lastChar = getLastChar(preCompStr);
                // CompStr starts as a copy of the composition. Each case removes its last char and
                // appends the previous letter of the cycle.
                System.Text.StringBuilder CompStr = new System.Text.StringBuilder(preCompStr);
                switch (activeKey)
                {
                    case ActiveLetter.AL_ABC:
                        switch (lastChar)
                        {
                            case 'A':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('c');
                                break;
                            case 'B':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('A');
                                break;
                            case 'C':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('B');
                                break;

                            case 'a':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('C');
                                break;
                            case 'b':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('a');
                                break;
                            case 'c':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('b');
                                break;
                        }
                        // When Consts.WinXP is 1, the pending composition is cancelled and the
                        // conversion mode set to alphanumeric before the new string is set, so the
                        // IME takes the rewritten letters as typed.
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        // The length passed is twice the char count, so 3 chars give 6.
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Same scheme for D,E,F,d,e,f: D wraps round to f, and d goes back to F.
                    case ActiveLetter.AL_DEF:
                        switch (lastChar)
                        {
                            case 'D':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('f');
                                break;
                            case 'E':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('D');
                                break;
                            case 'F':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('E');
                                break;

                            case 'd':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('F');
                                break;
                            case 'e':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('d');
                                break;
                            case 'f':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('e');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Same scheme for G,H,I,g,h,i: G wraps round to i.
                    case ActiveLetter.AL_GHI:
                        switch (lastChar)
                        {
                            case 'G':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('i');
                                break;
                            case 'H':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('G');
                                break;
                            case 'I':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('H');
                                break;

                            case 'g':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('I');
                                break;
                            case 'h':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('g');
                                break;
                            case 'i':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('h');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Same scheme for J,K,L,j,k,l: J wraps round to l.
                    case ActiveLetter.AL_JKL:
                        switch (lastChar)
                        {
                            case 'J':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('l');
                                break;
                            case 'K':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('J');
                                break;
                            case 'L':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('K');
                                break;

                            case 'j':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('L');
                                break;
                            case 'k':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('j');
                                break;
                            case 'l':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('k');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Same scheme for M,N,O,m,n,o: M wraps round to o.
                    case ActiveLetter.AL_MNO:
                        switch (lastChar)
                        {
                            case 'M':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('o');
                                break;
                            case 'N':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('M');
                                break;
                            case 'O':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('N');
                                break;

                            case 'm':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('O');
                                break;
                            case 'n':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('m');
                                break;
                            case 'o':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('n');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Four-letter group P,Q,R,S,p,q,r,s: P wraps round to s, and p goes back to S.
                    case ActiveLetter.AL_PQRS:
                        switch (lastChar)
                        {
                            case 'P':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('s');
                                break;
                            case 'Q':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('P');
                                break;
                            case 'R':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('Q');
                                break;
                            case 'S':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('R');
                                break;

                            case 'p':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('S');
                                break;
                            case 'q':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('p');
                                break;
                            case 'r':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('q');
                                break;
                            case 's':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('r');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Same scheme for T,U,V,t,u,v: T wraps round to v.
                    case ActiveLetter.AL_TUV:
                        switch (lastChar)
                        {
                            case 'T':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('v');
                                break;
                            case 'U':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('T');
                                break;
                            case 'V':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('U');
                                break;

                            case 't':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('V');
                                break;
                            case 'u':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('t');
                                break;
                            case 'v':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('u');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;

                    // Four-letter group W,X,Y,Z,w,x,y,z: W wraps round to z, and w goes back to Z.
                    case ActiveLetter.AL_WXYZ:
                        switch (lastChar)
                        {
                            case 'W':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('z');
                                break;
                            case 'X':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('W');
                                break;
                            case 'Y':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('X');
                                break;
                            case 'Z':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('Y');
                                break;

                            case 'w':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('Z');
                                break;
                            case 'x':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('w');
                                break;
                            case 'y':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('x');
                                break;
                            case 'z':
                                CompStr.Remove(CompStr.Length - 1, 1);
                                CompStr.Append('y');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
                        }
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;
                    default:
                        ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                        break;
                }
            }
            else
            {
                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
        }

        /// <summary>
        /// In number mode the back key appends '#' to the composition rather than stepping a
        /// letter: "12" becomes "12#". With no composition, compLen is 0, GetImeCompositionString
        /// gives "", and the result is "#". activeKey is then cleared, so the next digit starts
        /// fresh.
        /// </summary>
        private void PressPrevNumber()
        {
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, Consts.GCS_COMPSTR, null, 0);
            String preCompStr = GetImeCompositionString(hIMC, compLen);
            System.Text.StringBuilder CompStr = new System.Text.StringBuilder(preCompStr);
            CompStr.Append('#');
            if (Consts.WinXP == 1)
            {
                ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(hIMC, ConversionAlphanumeric, Consts.IME_SMODE_PHRASEPREDICT);
            }
            ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Restores the saved window position, loads the history file into historyInfos and the
        /// list view, then sets the initial mode. The foreground-window bookkeeping used by the
        /// paste button starts here.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // The thread id of this window, used by noFocusButton_Paste_Click to attach input to
            // the target window's thread.
            ThreadProcessId = GetWindowThreadProcessId(this.Handle, 0);
            // Zero marks that no other foreground window has been recorded yet, so the first timer
            // tick always stores one.
            OldWindowHandle = System.IntPtr.Zero;
            RegistryKey key = null;
            try
            {
                // OpenSubKey gives null when the key does not exist, and then key.GetValue throws
                // NullReferenceException. Unboxing a missing value, where GetValue returns null,
                // to int throws the same exception. Both cases land in the catch block and put the
                // window at 0,0.
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.rKeyName);

                int top = (int)key.GetValue("top");
                int left = (int)key.GetValue("left");

                Rectangle workingRectangle = Screen.PrimaryScreen.Bounds;
                int dispWidth = workingRectangle.Width;
                int dispHeight = Screen.PrimaryScreen.Bounds.Height;

                // A stored coordinate outside the primary screen's bounds is reset to 0. For
                // example, top -20 or top 5000 on a 1080-pixel-high screen both give 0, while 0
                // and the full height itself are kept.
                if (top < 0 || dispHeight < top)
                {
                    top = 0;
                }
                if (left < 0 || dispWidth < left)
                {
                    left = 0;
                }

                key.Close();

                this.Left = left;
                this.Top = top;
            }
            catch (System.NullReferenceException)
            {
                // A key without a stored position is closed here.
                if (key != null)
                {
                    key.Close();
                }
                this.Left = 0;
                this.Top = 0;
            }
            // historyInfos maps each history string to its entry, so a repeated string keeps one
            // entry.
            this.historyInfos = new Dictionary<string, HistoryInfo>();
            this.AppPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            this.AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\cyvoDex\\KeitaiKeyboard";
            if (!System.IO.Directory.Exists(this.AppDataPath))
            {
                System.IO.Directory.CreateDirectory(this.AppDataPath);
            }
            string str = "";
            // Each line becomes an entry whose Order is its line index. If a line repeats, the
            // later line replaces the earlier entry and keeps the later index, so "a","b","a"
            // gives a with Order 2 and b with Order 1.
            if (System.IO.File.Exists(this.AppDataPath + "\\history.txt"))
            {
                StreamReader reader = new StreamReader(this.AppDataPath + "\\history.txt");
                int num = 0;
                while (!reader.EndOfStream)
                {
                    str = reader.ReadLine();
                    HistoryInfo info = new HistoryInfo();
                    info.HistoryString = str;
                    info.Order = num;
                    historyInfos[str] = info;
                    num++;
                }
                reader.Close();
            }
            // The dictionary is copied into a list and sorted with HistoryCompare, and the list
            // view is filled in that sorted order.
            List<KeyValuePair<string, HistoryInfo>> historyList
                = new List<KeyValuePair<string, HistoryInfo>>(historyInfos);
            HistoryCompare compare = new HistoryCompare();
            historyList.Sort(compare);

            for (int i = 0; i < historyList.Count; i++)
            {
                this.listView_History.Items.Add(historyList[i].Value.HistoryString);
            }
            // Keeps the keypad above other windows so it stays reachable while the user works in
            // another application.
            this.TopMost = true;
            // ChangeInputMode sets the captions but not the status label, so UpdateStatusLabel
            // must follow it.
            ChangeInputMode(InputMode.IM_HIRAGANA);
            UpdateStatusLabel();
        }


        /// <summary>
        /// Handles three messages before the base procedure. An IME composition message adds the
        /// current composition string, if any, to the history list view, then still falls through
        /// to the base procedure. An activating WM_NCACTIVATE (non-zero wParam) gets a zero result
        /// before base processing.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            if (message.Msg == WM_IME_COMPOSITION)
            {
                int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
                int compLen = ImmGetCompositionString(hIMC, Consts.GCS_COMPSTR, null, 0);
                if (0 < compLen)
                {
                    String preCompStr = GetImeCompositionString(hIMC, compLen);
                    listView_History.Items.Add(preCompStr);
                }
                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
                message.Result = new IntPtr(0);
            }
            // Returning MA_NOACTIVATE without calling the base procedure keeps a mouse click
            // from activating this window. Focus stays in the window the user is typing into, and
            // the keypad only takes input when it explicitly focuses its own text box.
            if (message.Msg == WM_MOUSEACTIVATE)
            {
                message.Result = new IntPtr(MA_NOACTIVATE);
                return;
            }
            // A non-zero wParam is the activating case of WM_NCACTIVATE. The deactivating case
            // passes through untouched.
            if ((message.Msg == WM_NCACTIVATE) && (message.WParam != System.IntPtr.Zero))
            {
                message.Result = System.IntPtr.Zero;
            }
            base.WndProc(ref message);
        }

        /// <summary>
        /// Polls the foreground window. The handle is stored whenever another window is in front,
        /// or when nothing is stored yet, so while this keypad is in front OldWindowHandle keeps
        /// the last other window.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            IntPtr value = GetForegroundWindow();
            if ((value != this.Handle) || (OldWindowHandle == System.IntPtr.Zero))
            {
                OldWindowHandle = value;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Key 1. The text box is focused first so that the IME calls and synthesized keys of the
        /// mode routine act on it. The routine is then chosen by inputMode, and an unknown mode
        /// does nothing.
        /// </summary>
        private void noFocusButton1_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press1Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press1Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press1English();
                    break;
                case InputMode.IM_ASCII:
                    Press1Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press1Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 2, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton2_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press2Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press2Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press2English();
                    break;
                case InputMode.IM_ASCII:
                    Press2Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press2Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 3, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton3_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press3Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press3Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press3English();
                    break;
                case InputMode.IM_ASCII:
                    Press3Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press3Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 4, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton4_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press4Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press4Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press4English();
                    break;
                case InputMode.IM_ASCII:
                    Press4Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press4Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 5, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton5_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press5Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press5Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press5English();
                    break;
                case InputMode.IM_ASCII:
                    Press5Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press5Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 6, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton6_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press6Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press6Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press6English();
                    break;
                case InputMode.IM_ASCII:
                    Press6Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press6Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 7, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton7_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press7Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press7Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press7English();
                    break;
                case InputMode.IM_ASCII:
                    Press7Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press7Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 8, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton8_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press8Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press8Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press8English();
                    break;
                case InputMode.IM_ASCII:
                    Press8Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press8Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 9, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton9_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press9Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press9Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press9English();
                    break;
                case InputMode.IM_ASCII:
                    Press9Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press9Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key 0, with the same focus-then-dispatch steps as key 1.
        /// </summary>
        private void noFocusButton0_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            switch(inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    Press0Hiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    Press0Katakana();
                    break;
                case InputMode.IM_ENGLISH:
                    Press0English();
                    break;
                case InputMode.IM_ASCII:
                    Press0Ascii();
                    break;
                case InputMode.IM_NUMBER:
                    Press0Number();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Asks the IME to convert the current composition with CPS_CONVERT. Clearing activeKey
        /// makes the next key press start a new character instead of cycling the converted one.
        /// </summary>
        private void noFocusButton_CONVERT_Click(object sender, EventArgs e)
        {
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CONVERT, 0);
            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            activeKey = ActiveLetter.AL_NONE;
        }

        private void noFocusButton12_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does one of two things, depending on focus. If the history list has focus, the selected
        /// entry is pasted at the caret, the caret moves to the end of the text and focus returns
        /// to the text box, as the paste menu item does. Otherwise the text box is focused and an
        /// Enter key press and release is synthesized, so the IME or the box receives it.
        /// </summary>
        private void noFocusButton_ENTER_Click(object sender, EventArgs e)
        {
            if (listView_History.Focused == true)
            {
                if (this.listView_History.SelectedItems.Count > 0)
                {
                    this.imeTextBox_Text.Paste(this.listView_History.SelectedItems[0].Text);
                }
                // Selecting length 0 at Text.Length puts the caret after the last character. This
                // runs even when nothing was selected in the list.
                this.imeTextBox_Text.Select(this.imeTextBox_Text.Text.Length, 0);
                imeTextBox_Text.Focus();
            }
            else
            {
                if (!this.imeTextBox_Text.Focused)
                {
                    imeTextBox_Text.Focus();
                }
                KeySend.SendInputKeyUpDown(Consts.KEY_ENTER);
            }
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Focuses the text box so the synthesized key reaches it. With ShiftPress set, Shift+Up is
        /// sent instead of plain Up.
        /// </summary>
        private void noFocusButton_UP_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            if (ShiftPress == true)
            {
                KeySend.SendInputShiftKeyUpDown(Consts.KEY_UP);
            }
            else
            {
                KeySend.SendInputKeyUpDown(Consts.KEY_UP);
            }
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Plain Left normally. With ShiftPress set, a Ctrl combination with key code 0x4B is sent
        /// instead.
        /// </summary>
        private void noFocusButton_LEFT_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            if (ShiftPress == true)
            {
                KeySend.SendInputCtrlKeyUpDown(0x4B);
            }
            else
            {
                KeySend.SendInputKeyUpDown(Consts.KEY_LEFT);
            }
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Plain Down normally, or Shift+Down while ShiftPress is set.
        /// </summary>
        private void noFocusButton_DOWN_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            if (ShiftPress == true)
            {
                KeySend.SendInputShiftKeyUpDown(Consts.KEY_DOWN);
            }
            else
            {
                KeySend.SendInputKeyUpDown(Consts.KEY_DOWN);
            }
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Plain Right normally. With ShiftPress set, a Ctrl combination with key code 0x4C is sent
        /// instead.
        /// </summary>
        private void noFocusButton_RIGHT_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            if (ShiftPress == true)
            {
                KeySend.SendInputCtrlKeyUpDown(0x4C);
            }
            else
            {
                KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            }
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Acts as backspace. While the IME is open and a composition exists, the last composed
        /// character is removed and the shorter string is written back, so "かき" becomes "か".
        /// Otherwise a real Backspace is synthesized to delete committed text.
        /// </summary>
        private void noFocusButton_CLEAR_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            if (ImmGetOpenStatus(hIMC) != 0)
            {
                int compLen = ImmGetCompositionString(hIMC, Consts.GCS_COMPSTR, null, 0);
                if (0 < compLen)
                {
                    String preCompStr = GetImeCompositionString(hIMC, compLen);
                    // compLen is above 0 here, so the string has at least one char and
                    // Remove(Length - 1) is in range.
                    preCompStr = preCompStr.Remove(preCompStr.Length - 1);
                    if (Consts.WinXP == 1)
                    {
                        ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                        // Unlike PressPrevAscii, this branch sets the conversion mode to hiragana
                        // before rewriting the composition.
                        ImmSetConversionStatus(hIMC, ConversionHiragana, Consts.IME_SMODE_PHRASEPREDICT);
                    }
                    // A composition that becomes empty is set as null with length 0, which leaves
                    // no composition. For example, "か" becomes nothing rather than an empty string
                    // of length 0.
                    if (preCompStr == "")
                    {
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, null, 0, null, 0);
                    }
                    else
                    {
                        System.Text.StringBuilder CompStr =
                            new System.Text.StringBuilder(preCompStr);
                        ImmSetCompositionString(hIMC, Consts.SCS_SETSTR, CompStr, CompStr.Length * 2, null, 0);
                    }
                }
                else
                {
                    KeySend.SendInputKeyUpDown(Consts.KEY_BACKSPACE);
                }
            }
            else
            {
                KeySend.SendInputKeyUpDown(Consts.KEY_BACKSPACE);
            }
            // Runs after both branches, so the context taken above is always released and the
            // multi-tap cycle always ends.
            activeKey = ActiveLetter.AL_NONE;
            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
        }

        /// <summary>
        /// Back key. Each mode has its own routine to step the last entry back: letters in ASCII
        /// mode, '#' in number mode.
        /// </summary>
        private void noFocusButton_PREV_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                this.imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    PressPrevHiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    PressPrevKatakana();
                    break;
                case InputMode.IM_ENGLISH:
                    PressPrevEnglish();
                    break;
                case InputMode.IM_ASCII:
                    PressPrevAscii();
                    break;
                case InputMode.IM_NUMBER:
                    PressPrevNumber();
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Dakuten key, dispatched to the routine of the current mode after the text box is
        /// focused.
        /// </summary>
        private void noFocusButton_DAKUTEN_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                this.imeTextBox_Text.Focus();
            }
            switch (inputMode)
            {
                case InputMode.IM_HIRAGANA:
                    PressDakutenHiragana();
                    break;
                case InputMode.IM_KATAKANA:
                    PressDakutenKatakana();
                    break;
                case InputMode.IM_ENGLISH:
                    PressDakutenEnglish();
                    break;
                case InputMode.IM_ASCII:
                    PressDakutenAscii();
                    break;
                case InputMode.IM_NUMBER:
                    PressDakutenNumber();
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Reads the current composition of the text box in two calls: first the length with a null
        /// buffer, then the text into a buffer of that capacity. The text is cut to CompLen bytes
        /// of its default-code-page encoding, the same cut that GetImeCompositionString makes.
        /// </summary>
        private string GetIMECompositionString()
        {
            IntPtr hwnd = GetForegroundWindow();
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);

            int CompLen = ImmGetCompositionString(
                hIMC,
                Consts.GCS_COMPSTR,
                null,
                0);

            StringBuilder CompBuf = new StringBuilder(CompLen);
            ImmGetCompositionString(
                hIMC,
                Consts.GCS_COMPSTR,
                CompBuf,
                CompBuf.Capacity);

            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);


            // An encoded text shorter than CompLen bytes is copied whole.
            byte[] bytes = Encoding.Default.GetBytes(CompBuf.ToString());
            // Math.Min keeps Array.Copy within both arrays: with CompLen 10 and a 6-byte text, 6
            // bytes are copied.
            byte[] newbytes = new byte[Math.Min(CompLen, bytes.Length)];
            Array.Copy(bytes, 0, newbytes, 0, newbytes.Length);

            return Encoding.Default.GetString(newbytes);
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads the composition string (GCS_COMPSTR) of hIMC as IMETextBox reads the result string:
        /// cut to compLen bytes in the system default code page. A compLen of 0 gives "".
        /// </summary>
        private string GetImeCompositionString(int hIMC, int compLen)
        {
            if (compLen <= 0)
            {
                return "";
            }
            StringBuilder CompBuf = new StringBuilder(compLen);
            ImmGetCompositionString(hIMC, Consts.GCS_COMPSTR, CompBuf, CompBuf.Capacity);
            byte[] bytes = Encoding.Default.GetBytes(CompBuf.ToString());
            // Cutting by bytes and decoding again keeps at most compLen bytes of the encoded text.
            // With compLen 4 and an 8-byte encoding, only the first 4 bytes are decoded.
            return Encoding.Default.GetString(bytes, 0, Math.Min(compLen, bytes.Length));
        }

        /// <summary>
        /// Display names indexed by (int)InputMode. Their count of five also sets the modulus for
        /// cycling modes, so a new mode needs a name here and a caption row in KeyCaptions.
        /// </summary>
        private static readonly String[] InputModeNames = { "ひらがな", "カタカナ", "全角英数", "半角英数", "数字" };

        // Captions of keys 1 to 9 and 0 for each input mode, in InputMode order.
        private static readonly String[][] KeyCaptions = {
            new String[] { "あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わをん" },
            new String[] { "ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワヲン" },
            new String[] { "．＠－", "ＡＢＣ", "ＤＥＦ", "ＧＨＩ", "ＪＫＬ", "ＭＮＯ", "ＰＱＲＳ", "ＴＵＶ", "ＷＸＹＺ", "０" },
            new String[] { ".@-", "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ", "0" },
            new String[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" },
        };

        /// <summary>
        /// Sets the input mode and the key captions for it. The mode button shows the mode that the
        /// next press switches to.
        /// </summary>
        private void ChangeInputMode(InputMode mode)
        {
            inputMode = mode;
            // Buttons listed as 1 to 9 then 0, matching the column order of each KeyCaptions row.
            NoFocusButton[] keys = {
                noFocusButton_1, noFocusButton_2, noFocusButton_3, noFocusButton_4, noFocusButton_5,
                noFocusButton_6, noFocusButton_7, noFocusButton_8, noFocusButton_9, noFocusButton_0 };
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i].Text = KeyCaptions[(int)mode][i];
            }
            // Shows the name of the next mode: from the last mode (index 4) it wraps to index 0,
            // since (4 + 1) % 5 = 0.
            noFocusButton_INPUTMODE.Text = InputModeNames[((int)mode + 1) % InputModeNames.Length];
            activeKey = ActiveLetter.AL_NONE;
        }

        private void UpdateStatusLabel()
        {
            // Shows the current mode, while the mode button shows the next one.
            label_Status.Text = InputModeNames[(int)inputMode];
        }

        private void noFocusButton_INPUTMODE_Click(object sender, EventArgs e)
        {
            // Steps to the next mode, wrapping from the last back to the first, then refreshes the
            // status label, which ChangeInputMode leaves alone.
            ChangeInputMode((InputMode)(((int)inputMode + 1) % InputModeNames.Length));
            UpdateStatusLabel();
        }

        /// <summary>
        /// A committed text goes to the end of the history, with the next Order.
        /// </summary>
        private void imeTextBox_Text_IMECompositionComplete(EventArgs e, string IMECompositionString)
        {
            this.listView_History.Items.Add(IMECompositionString);
            HistoryInfo info = new HistoryInfo();
            info.HistoryString = IMECompositionString;
            // Order is the new item's index in the list view. A string already in history gets a
            // second list item, while its dictionary entry is replaced with the new Order.
            info.Order = this.listView_History.Items.Count - 1;
            historyInfos[IMECompositionString] = info;
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Double-click acts like the paste menu item.
        /// </summary>
        private void listView_History_DoubleClick(object sender, EventArgs e)
        {
            toolStripMenuItem_Paste_Click(sender, e);
        }

        /// <summary>
        /// Pastes the selected history entry into the text box, as Enter does with the history
        /// focused.
        /// </summary>
        private void toolStripMenuItem_Paste_Click(object sender, EventArgs e)
        {
            if (this.listView_History.SelectedItems.Count > 0)
            {
                this.imeTextBox_Text.Paste(this.listView_History.SelectedItems[0].Text);
            }
            this.imeTextBox_Text.Select(this.imeTextBox_Text.Text.Length, 0);
            imeTextBox_Text.Focus();
            activeKey = ActiveLetter.AL_NONE;
        }

        private void contextMenuStrip_History_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Paste is offered only while a history item is selected. Clear stays enabled.
            toolStripMenuItem_Paste.Enabled = (this.listView_History.SelectedItems.Count > 0);
        }

        private void toolStripMenuItem_Clear_Click(object sender, EventArgs e)
        {
            // List and dictionary are cleared together so they stay in step. History saved on
            // close is then empty unless new entries are added.
            this.listView_History.Items.Clear();
            this.historyInfos.Clear();
        }

        /// <summary>
        /// Saves what FormMain_Load reads back: the position as DWORDs under rKeyName, and the history
        /// in list order, one entry a line.
        /// </summary>
        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // CreateSubKey opens the key or creates it, so the first close also works. The values
            // are written as DWORDs because FormMain_Load unboxes them as int.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.rKeyName);
            key.SetValue("left", this.Left, RegistryValueKind.DWord);
            key.SetValue("top", this.Top, RegistryValueKind.DWord);
            key.Close();

            // The file is written from the list view items, not from historyInfos, so repeated
            // strings are written once per item. On load they fold into one dictionary entry.
            StreamWriter writer = new StreamWriter(this.AppDataPath + "\\history.txt");
            foreach (ListViewItem item in this.listView_History.Items)
            {
                writer.WriteLine(item.Text);
            }
            writer.Close();
        }

        /// <summary>
        /// Copies only non-empty text. Clipboard.SetText rejects an empty string, and an empty box
        /// leaves the clipboard as it was.
        /// </summary>
        private void noFocusButton_TextCopy_Click(object sender, EventArgs e)
        {
            if (this.imeTextBox_Text.Text != "")
            {
                Clipboard.SetText(this.imeTextBox_Text.Text);
            }
        }

        /// <summary>
        /// Pastes the text into the window that was in front before this keypad: through the
        /// clipboard and Ctrl+V, with this thread's input attached to that window's thread.
        /// </summary>
        private void noFocusButton_Paste_Click(object sender, EventArgs e)
        {
            // Copies first, so Ctrl+V pastes the current text. With an empty box, whatever the
            // clipboard already held is pasted.
            noFocusButton_TextCopy_Click(sender, e);
            int oldThreadId = GetWindowThreadProcessId(OldWindowHandle, 0);
            // Input of this thread is attached to the target window's thread before
            // SetForegroundWindow and the keystrokes, and detached only after the Ctrl+V has been
            // sent.
            AttachThreadInput(ThreadProcessId, oldThreadId, true);
            SetForegroundWindow(OldWindowHandle);
            KeySend.SendInputCtrlKeyUpDown(0x56);
            AttachThreadInput(ThreadProcessId, oldThreadId, false);
        }

        /// <summary>
        /// Cancels any pending IME composition first, then clears the committed text, and ends the
        /// multi-tap cycle.
        /// </summary>
        private void noFocusButton_AllClear_Click(object sender, EventArgs e)
        {
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            this.imeTextBox_Text.Clear();
            activeKey = ActiveLetter.AL_NONE;
        }

        private void noFocusButton_space_Click(object sender, EventArgs e)
        {
            if (!this.imeTextBox_Text.Focused)
            {
                imeTextBox_Text.Focus();
            }
            // TextBox.Paste inserts a half-width space at the caret, replacing any selected text.
            this.imeTextBox_Text.Paste(" ");
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Opens the default browser on a web search for the text. On Unix the URL goes to
        /// xdg-open, since Mono cannot open a URL with Process.Start there.
        /// </summary>
        private void noFocusButton_WebSearch_Click(object sender, EventArgs e)
        {
            // UrlEncode turns the text into a query value, for example "a b" becomes "a+b". An
            // empty box gives an empty query.
            String url = "https://www.google.com/search?q=" + HttpUtility.UrlEncode(this.imeTextBox_Text.Text);
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("xdg-open", url);
                // With UseShellExecute false, xdg-open is started directly as a program, with the
                // URL as its argument.
                info.UseShellExecute = false;
                System.Diagnostics.Process.Start(info);
            }
            else
            {
                System.Diagnostics.Process.Start(url);
            }
        }

        private void button_Version_Click(object sender, EventArgs e)
        {
            // Shows the window title and the assembly's product version.
            MessageBox.Show(this.Text + "\nVersion " + Application.ProductVersion, "Version");
        }

        /// <summary>
        /// ShiftPress is true while Shift is held and switches the arrow keys to their shifted or
        /// Ctrl forms.
        /// </summary>
        private void FormMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                ShiftPress = true;
            }
        }

        private void FormMain_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                ShiftPress = false;
            }
        }

        /// <summary>
        /// A key typed into the text box ends the multi-tap cycle of the last key.
        /// </summary>
        private void imeTextBox_Text_KeyPress(object sender, KeyPressEventArgs e)
        {
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Focuses the text box once the window is first shown, so the first key press and IME call
        /// have a target.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            this.imeTextBox_Text.Focus();
        }
    }
}
