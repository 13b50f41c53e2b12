/*
 * Raises an event carrying the finished IME composition text for a text box. WndProc watches for
 * WM_IME_COMPOSITION messages whose flags mark a result string, asks the input context for the
 * string's length, then reads it through GetImeCompositionString. Subscribers receive the string
 * only when that length is positive, and the input context is released afterwards.
 */
namespace KeitaiKeyBoard {
    using System;
    using System.Windows.Forms;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    class IMETextBox : System.Windows.Forms.TextBox {
        public const int WM_IME_STARTCOMPOSITION    = 0x010D;
        public const int WM_IME_ENDCOMPOSITION      = 0x010E;
        public const int WM_IME_COMPOSITION         = 0x010F;

        public const int GCS_COMPREADSTR            = 0x0001;     
        public const int GCS_COMPREADATTR           = 0x0002;     
        public const int GCS_COMPREADCLAUSE         = 0x0004;     
        public const int GCS_COMPSTR                = 0x0008;     
        public const int GCS_COMPATTR               = 0x0010;     
        public const int GCS_COMPCLAUSE             = 0x0020;     
        public const int GCS_CURSORPOS              = 0x0080;     
        public const int GCS_DELTASTART             = 0x0100;     
        public const int GCS_RESULTREADSTR          = 0x0200;     
        public const int GCS_RESULTREADCLAUSE       = 0x0400;     
        public const int GCS_RESULTSTR              = 0x0800;     
        public const int GCS_RESULTCLAUSE           = 0x1000;     
                                                                 
                                                                 
        /// <summary>
        /// Each SCS value combines the reading bit with the matching composition bit.
        /// </summary>
        public const int SCS_SETSTR                 = (GCS_COMPREADSTR | GCS_COMPSTR); 
        public const int SCS_CHANGEATTR             = (GCS_COMPREADATTR | GCS_COMPATTR); 
        public const int SCS_CHANGECLAUSE           = (GCS_COMPREADCLAUSE | GCS_COMPCLAUSE); 
        public const int SCS_SETRECONVERTSTRING     = 0x00010000; 
        public const int SCS_QUERYRECONVERTSTRING   = 0x00020000; 

        /// <summary>
        /// Subscribers get the EventArgs first and the composed text second.
        /// </summary>
        public delegate void IMECompleteEventHandler(EventArgs e, string IMECompositionString);

        [DllImport("Imm32.dll", EntryPoint="ImmGetContext")]
        private static extern int ImmGetContext(IntPtr hWnd);
        [DllImport("Imm32.dll", EntryPoint="ImmReleaseContext")]
        private static extern bool ImmReleaseContext(IntPtr hWnd,int hIMC);
        [DllImport("Imm32.dll", EntryPoint="ImmGetCompositionString")]
        private static extern int ImmGetCompositionString(int hIMC,int dwIndex, StringBuilder lpBuf, int dwBufLen);
        [DllImport("imm32.dll", EntryPoint="ImmSetCompositionString")]
        private static extern bool ImmSetCompositionString(int hIMC, int iIndex, StringBuilder sComp, int iCompLen, StringBuilder sRead, int iReadLen);
        [DllImport("imm32.dll", EntryPoint="ImmNotifyIME")]
        private static extern bool ImmNotifyIME(int hIMC, int iAction, int iIndex, int iValue);

        /// <summary>
        /// Backing delegate for IMECompositionComplete, invoked directly from WndProc.
        /// </summary>
        private IMECompleteEventHandler handler;
        public event IMECompleteEventHandler IMECompositionComplete {
            // Synchronized accessors lock on this instance, so concurrent subscribe and
            // unsubscribe calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                handler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                handler -= value;
            }
        }

        protected override void WndProc(ref Message message) {
            // LParam carries GCS flags, and GCS_RESULTSTR marks that the composition has been
            // committed rather than still being edited.
            if (message.Msg == WM_IME_COMPOSITION &&
                ((int)message.LParam & GCS_RESULTSTR) != 0) {
                int hIMC = ImmGetContext(this.Handle);
                // A null buffer with length 0 only queries the size. With the default ANSI
                // marshalling, this is a byte count, not a character count.
                int strLen = ImmGetCompositionString(hIMC, GCS_RESULTSTR, null, 0);
                // Zero or negative lengths skip the event but still release the context below.
                if (0 < strLen) {
                    string CompositionString = GetImeCompositionString(
                                                                        hIMC,
                                                                        GCS_RESULTSTR,
                                                                        strLen);
                    EventArgs e = new EventArgs();
                    if (handler != null) {
                        handler(e, CompositionString);
                    }
                }
                // The context from ImmGetContext is released on every path through this branch.
                ImmReleaseContext(this.Handle, hIMC);
                // base.WndProc still runs afterwards, so the control's default IME handling also
                // sees the message.
                message.Result = (IntPtr)0;
            }
            base.WndProc(ref message);
        }

        /// <summary>
        /// Reads the string into a buffer sized strLen, then trims it to strLen bytes in the system
        /// code page. For example, if the text encodes to 6 bytes and strLen is 4, only the first 4
        /// bytes are decoded.
        /// </summary>
        private string GetImeCompositionString(int hIMC, int dwFlag, int strLen) {
            StringBuilder CompositionStringBuilder = new StringBuilder(strLen);
            ImmGetCompositionString(hIMC, dwFlag, CompositionStringBuilder, CompositionStringBuilder.Capacity);
            byte[] bytes = Encoding.Default.GetBytes(CompositionStringBuilder.ToString());
            // Taking the minimum avoids copying past the end of the encoded bytes when they are
            // shorter than strLen.
            byte[] bytesResult = new byte[Math.Min(strLen, bytes.Length)];
            Array.Copy(bytes, 0, bytesResult, 0, bytesResult.Length);
            string CompositionString = Encoding.Default.GetString(bytesResult);
            return CompositionString;
        }
    }
}
