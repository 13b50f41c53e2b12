/*
 * A phone-keypad style input form that edits Japanese IME composition text in a text box by
 * calling Imm32 and user32 functions directly. PressPrevHiragana is the main routine: it gets the
 * text box's input context, reads the open composition string, shows it in label1 and swaps its
 * last character for the previous one in the cycle selected by activeKey. It then writes the whole
 * string back as the new composition and releases the context. The shared state it depends on is
 * activeKey, the imeTextBox_Text handle and label1. The constants, enums and structs mirror Win32
 * IME values and layouts used by these native calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;


namespace KeitaiKeyBoard {
	public partial class FormMain : System.Windows.Forms.Form {
		/// <summary>
		/// Base of the application-defined message range; WM_USER_100 is 0x400 + 100 = 0x464 (1124)
		/// and WM_USER_101 is 0x465.
		/// </summary>
		public const int WM_USER = 0x400;
		public const int WM_USER_100 = (WM_USER + 100);

		public const int WM_USER_101 = (WM_USER + 101);

		/// <summary>
		/// Win32 IME message ids that the system sends when a composition starts, ends or changes.
		/// </summary>
		public const int WM_IME_STARTCOMPOSITION = 0x010D;

		public const int WM_IME_ENDCOMPOSITION = 0X010E;

		public const int WM_IME_COMPOSITION = 0x010F;

		/// <summary>
		/// Style values for COMPOSITIONFORM.dwStyle: CFS_POINT uses ptCurrentPos and CFS_RECT uses
		/// the rcArea fields.
		/// </summary>
		private const int CFS_DEFAULT = 0;
		private const int CFS_RECT = 1;
		private const int CFS_POINT = 2;

		/// <summary>
		/// Action codes for ImmNotifyIME; NI_COMPOSITIONSTR takes one of the CPS_ values below as
		/// its index.
		/// </summary>
		private const int NI_OPENCANDIDATE = 16;
		private const int NI_CLOSECANDIDATE = 17;
		private const int NI_SELECTCANDIDATESTR = 18;
		private const int NI_CHANGECANDIDATELIST = 19;
		private const int NI_FINALIZECONVERSIONRESULT = 20;
		private const int NI_COMPOSITIONSTR = 21;
		private const int NI_SETCANDIDATE_PAGESTART = 22;
		private const int NI_SETCANDIDATE_PAGESIZE = 23;
		private const int NI_IMEMENUSELECTED = 24;

		/// <summary>
		/// With NI_COMPOSITIONSTR, CPS_CANCEL discards the open composition and CPS_COMPLETE
		/// commits it.
		/// </summary>
		private const int CPS_COMPLETE = 1;
		private const int CPS_CONVERT = 2;
		private const int CPS_REVERT = 3;
		private const int CPS_CANCEL = 4;

		/// <summary>
		/// Index flags for ImmGetCompositionString, one bit each, so they can be combined with OR.
		/// </summary>
		public const int GCS_COMPREADSTR = 0x0001;
		public const int GCS_COMPREADATTR = 0x0002;
		public const int GCS_COMPREADCLAUSE = 0x0004;
		public const int GCS_COMPSTR = 0x0008;
		public const int GCS_COMPATTR = 0x0010;
		public const int GCS_COMPCLAUSE = 0x0020;
		public const int GCS_CURSORPOS = 0x0080;
		public const int GCS_DELTASTART = 0x0100;
		public const int GCS_RESULTREADSTR = 0x0200;
		public const int GCS_RESULTREADCLAUSE = 0x0400;
		public const int GCS_RESULTSTR = 0x0800;
		public const int GCS_RESULTCLAUSE = 0x1000;

		/// <summary>
		/// The SCS_ values are the index argument of ImmSetCompositionString: SCS_CHANGEATTR is
		/// 0x0012 and SCS_CHANGECLAUSE is 0x0024.
		/// </summary>
		public const int SCS_SETSTR = (GCS_COMPREADSTR | GCS_COMPSTR);
		public const int SCS_CHANGEATTR = (GCS_COMPREADATTR | GCS_COMPATTR);
		public const int SCS_CHANGECLAUSE = (GCS_COMPREADCLAUSE | GCS_COMPCLAUSE);
		public const int SCS_SETRECONVERTSTRING = 0x00010000;
		public const int SCS_QUERYRECONVERTSTRING = 0x00020000;

		/// <summary>
		/// Conversion-mode bits; the CHINESE, HANGEUL, HANGUL and JAPANESE names are aliases of
		/// IME_CMODE_NATIVE (1), and IME_CMODE_LANGUAGE (3) masks NATIVE together with KATAKANA.
		/// </summary>
		public const int IME_CMODE_ALPHANUMERIC = 0x0000;
		public const int IME_CMODE_NATIVE = 0x0001;
		public const int IME_CMODE_CHINESE = IME_CMODE_NATIVE;
		public const int IME_CMODE_HANGEUL = IME_CMODE_NATIVE;
		public const int IME_CMODE_HANGUL = IME_CMODE_NATIVE;
		public const int IME_CMODE_JAPANESE = IME_CMODE_NATIVE;
		public const int IME_CMODE_KATAKANA = 0x0002;
		public const int IME_CMODE_LANGUAGE = 0x0003;
		public const int IME_CMODE_FULLSHAPE = 0x0008;
		public const int IME_CMODE_ROMAN = 0x0010;
		public const int IME_CMODE_CHARCODE = 0x0020;
		public const int IME_CMODE_HANJACONVERT = 0x0040;
		public const int IME_CMODE_SOFTKBD = 0x0080;
		public const int IME_CMODE_NOCONVERSION = 0x0100;
		public const int IME_CMODE_EUDC = 0x0200;
		public const int IME_CMODE_SYMBOL = 0x0400;
		public const int IME_CMODE_FIXED = 0x0800;
		/// <summary>
		/// Typed uint because 0xF0000000 is larger than int.MaxValue.
		/// </summary>
		public const uint IME_CMODE_RESERVED = 0xF0000000;

		/// <summary>
		/// Sentence-mode values passed as the second status argument of ImmSetConversionStatus.
		/// </summary>
		public const int IME_SMODE_NONE = 0x0000;
		public const int IME_SMODE_PLAURALCLAUSE = 0x0001;
		public const int IME_SMODE_SINGLECONVERT = 0x0002;
		public const int IME_SMODE_AUTOMATIC = 0x0004;
		public const int IME_SMODE_PHRASEPREDICT = 0x0008;
		public const int IME_SMODE_CONVERSATION = 0x0010;
		public const int IME_SMODE_RESERVED = 0x0000F000;

		/// <summary>
		/// MA_NOACTIVATE and MA_NOACTIVATEANDEAT are the return codes a window gives to
		/// WM_MOUSEACTIVATE to stay inactive when clicked, the second also dropping the click.
		/// </summary>
		private const int WM_NCACTIVATE = 0x0086;
		private const int WM_MOUSEACTIVATE = 0x0021;
		private const int MA_NOACTIVATE = 3;
		private const int MA_NOACTIVATEANDEAT = 4;

		public bool ShiftPress;

		private FormMain.InputMode inputMode;

		/// <summary>
		/// Four handler slots of the same delegate type, each taking event args and the composition
		/// string.
		/// </summary>
		private FormMain.ImeCompositionEventHandler imeCompositionHandler1;

		private FormMain.ImeCompositionEventHandler imeCompositionHandler2;

		private FormMain.ImeCompositionEventHandler imeCompositionHandler3;

		private FormMain.ImeCompositionEventHandler imeCompositionHandler4;

		/// <summary>
		/// Keyed by string, so each distinct key holds at most one HistoryInfo.
		/// </summary>
		private Dictionary<string, HistoryInfo> historyInfos;
		private int ThreadProcessId;

		private IntPtr OldWindowHandle;


		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Controls created by the form's designer code; the noFocusButton_ fields are
		/// NoFocusButton keys, except noFocusButton_AllClear, which is typed FocusButton.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_1;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_2;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_3;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_4;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_5;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_6;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_7;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_8;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_9;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_DAKUTEN;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_0;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_PREV;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_CONVERT;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_LEFT;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_UP;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_RIGHT;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_DOWN;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_ENTER;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_CLEAR;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_INPUTMODE;
		private System.Windows.Forms.Label label1;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_TextCopy;
		private KeitaiKeyBoard.NoFocusButton noFocusButton_WebSearch;
		private KeitaiKeyBoard.FocusButton noFocusButton_AllClear;
		private System.Windows.Forms.ListView listView_History;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private KeitaiKeyBoard.IMETextBox imeTextBox_Text;

		/// <summary>
		/// The input context handle is carried as an int in every Imm32 declaration here, so every
		/// hIMC below is that int value.
		/// </summary>
		[DllImport("Imm32.dll")]
		private static extern int ImmGetContext(IntPtr hWnd);

		/// <summary>
		/// Each handle from ImmGetContext is handed back through this call with the same window
		/// handle.
		/// </summary>
		[DllImport("Imm32.dll")]
		private static extern bool ImmReleaseContext(IntPtr hWnd, int hIMC);

		/// <summary>
		/// No CharSet is given, so the default ANSI marshalling applies to the StringBuilder
		/// buffer.
		/// </summary>
		[DllImport("Imm32.dll")]
		private static extern int ImmGetCompositionString(int hIMC, int dwIndex, StringBuilder lpBuf, int dwBufLen);

		/// <summary>
		/// CharSet.Unicode makes the runtime marshal the StringBuilder as UTF-16.
		/// </summary>
		[DllImport("imm32.dll", CharSet=CharSet.Unicode)]
		private static extern bool ImmSetCompositionString(int hIMC, int iIndex, StringBuilder sComp, int iCompLen, StringBuilder sRead, int iReadLen);

		/// <summary>
		/// Overload taking a RECONVERTSTRING, matching the SCS_SETRECONVERTSTRING and
		/// SCS_QUERYRECONVERTSTRING requests.
		/// </summary>
		[DllImport("imm32.dll", CharSet=CharSet.Unicode)]
		private static extern bool ImmSetCompositionString(int hIMC, int iIndex, FormMain.RECONVERTSTRING sComp, int iCompLen, StringBuilder sRead, int iReadLen);

		/// <summary>
		/// Passed by ref so the native side reads the struct in place; dwStyle takes a CFS_ value.
		/// </summary>
		[DllImport("imm32.dll")]
		public static extern int ImmSetCompositionWindow(int hIMC, ref FormMain.COMPOSITIONFORM lpCompositionForm);

		[DllImport("imm32.dll")]
		private static extern bool ImmNotifyIME(int hIMC, int iAction, int iIndex, int iValue);

		/// <summary>
		/// Both status values come back through ref parameters; the bool result reports whether the
		/// call succeeded.
		/// </summary>
		[DllImport("imm32.dll")]
		private static extern bool ImmGetConversionStatus(int hIMC, ref IntPtr lpfdwConversion, ref IntPtr lpfdwSentence);

		[DllImport("imm32.dll")]
		private static extern bool ImmSetConversionStatus(int hIMC, uint lpfdwConversion, uint lpfdwSentence);

		/// <summary>
		/// Returns nonzero while the IME is open for the given context.
		/// </summary>
		[DllImport("imm32.DLL")]
		private static extern int ImmGetOpenStatus(int hIMC);

		[DllImport("USER32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wp, IntPtr lp);
		/// <summary>
		/// Returns the id of the thread that created the window.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, int ProcessId);
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();
		/// <summary>
		/// Joins or detaches the input state of two threads, given as thread ids.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		

		/// <summary>
		/// More designer-created controls, including the history list's context menu items.
		/// </summary>
		private KeitaiKeyBoard.NoFocusButton noFocusButton_Paste;
		private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_History;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Paste;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Clear;
        private Label label_Status;
        private Button button_Version;
        private NoFocusButton noFocusButton_space;



		/// <summary>
		/// Steps the last composed character back one place in the current key's cycle, the reverse
		/// of pressing that key again; if no composition is open, nothing is changed.
		/// </summary>
		private void PressPrevHiragana()
		{
			// Each path through the method below calls ImmReleaseContext exactly once with this
			// handle.
			int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
			// With a null buffer and zero length the call returns the size of the composition
			// string in bytes rather than copying it, so zero or less means there is nothing to
			// step back.
			int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);
			if (0 < compLen)
			{
				// compLen from the probe above sets how much of the composition is read.
				string imeCompositionString = this.GetImeCompositionString(hIMC, compLen);
				// label1 shows the composition as it was before the step.
				this.label1.Text = imeCompositionString;
				char lastChar = this.getLastChar(imeCompositionString);
				// A matching case below replaces only the last character, by Remove(Length - 1, 1)
				// followed by Append; earlier characters are kept.
				StringBuilder stringBuilder = new StringBuilder(imeCompositionString);
				// activeKey picks the cycle; AL_A through AL_W are handled, and every other value
				// takes the outer default.
				switch (this.activeKey)
				{
					case FormMain.ActiveLetter.AL_A:
						{
							// The forward cycle is あいうえおぁぃぅぇぉ, so stepping back from あ wraps to ぉ;
							// for example "かい" becomes "かあ".
							switch (lastChar)
							{
								case 'あ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ぉ');
										break;
									}
								case 'ぃ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ぁ');
										break;
									}
								case 'ぅ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ぃ');
										break;
									}
								case 'ぇ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ぅ');
										break;
									}
								case 'ぉ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ぇ');
										break;
									}
								case 'い':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('あ');
										break;
									}
								case 'ぁ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('お');
										break;
									}
								case 'う':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('い');
										break;
									}
								case 'え':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('う');
										break;
									}
								case 'お':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('え');
										break;
									}
								// A last character outside this cycle leaves the builder
								// unchanged, but the same string is still written back below.
								default:
									{
										break;
									}
							}
							// The open composition is cancelled before the new string is set.
							// ConversionHiragana is IME_CMODE_NATIVE, IME_CMODE_FULLSHAPE and IME_CMODE_ROMAN
							// together (1 + 8 + 16), and SentencePhrasePredict is IME_SMODE_PHRASEPREDICT.
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							// SCS_SETSTR is GCS_COMPREADSTR | GCS_COMPSTR. This overload is
							// declared Unicode, so the length is given in bytes as two per UTF-16
							// char; for example, three kana give 6.
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is かきくけこ, and か wraps back to こ; for example "たか" becomes "たこ".
					case FormMain.ActiveLetter.AL_K:
						{
							switch (lastChar)
							{
								case 'か':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('こ');
										break;
									}
								case 'き':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('か');
										break;
									}
								case 'く':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('き');
										break;
									}
								case 'け':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('く');
										break;
									}
								case 'こ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('け');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is さしすせそ, and さ wraps back to そ.
					case FormMain.ActiveLetter.AL_S:
						{
							switch (lastChar)
							{
								case 'さ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('そ');
										break;
									}
								case 'し':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('さ');
										break;
									}
								case 'す':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('し');
										break;
									}
								case 'せ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('す');
										break;
									}
								case 'そ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('せ');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is たちつてとっ, six steps with small っ last, so た wraps back to っ and っ
					// steps back to と.
					case FormMain.ActiveLetter.AL_T:
						{
							switch (lastChar)
							{
								case 'た':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('っ');
										break;
									}
								case 'ち':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('た');
										break;
									}
								case 'つ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ち');
										break;
									}
								case 'て':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('つ');
										break;
									}
								case 'と':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('て');
										break;
									}
								case 'っ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('と');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is なにぬねの, and な wraps back to の.
					case FormMain.ActiveLetter.AL_N:
						{
							switch (lastChar)
							{
								case 'な':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('の');
										break;
									}
								case 'に':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('な');
										break;
									}
								case 'ぬ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('に');
										break;
									}
								case 'ね':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ぬ');
										break;
									}
								case 'の':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ね');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is はひふへほ, and は wraps back to ほ.
					case FormMain.ActiveLetter.AL_H:
						{
							switch (lastChar)
							{
								case 'は':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ほ');
										break;
									}
								case 'ひ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('は');
										break;
									}
								case 'ふ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ひ');
										break;
									}
								case 'へ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ふ');
										break;
									}
								case 'ほ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('へ');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is まみむめも, and ま wraps back to も.
					case FormMain.ActiveLetter.AL_M:
						{
							switch (lastChar)
							{
								case 'ま':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('も');
										break;
									}
								case 'み':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ま');
										break;
									}
								case 'む':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('み');
										break;
									}
								case 'め':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('む');
										break;
									}
								case 'も':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('め');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is やゆよゃゅょ, so や wraps back to ょ and small ゃ steps back to よ.
					case FormMain.ActiveLetter.AL_Y:
						{
							switch (lastChar)
							{
								case 'や':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ょ');
										break;
									}
								case 'ゆ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('や');
										break;
									}
								case 'よ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ゆ');
										break;
									}
								case 'ゃ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('よ');
										break;
									}
								case 'ゅ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ゃ');
										break;
									}
								case 'ょ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ゅ');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The cycle is らりるれろ, and ら wraps back to ろ.
					case FormMain.ActiveLetter.AL_R:
						{
							switch (lastChar)
							{
								case 'ら':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ろ');
										break;
									}
								case 'り':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ら');
										break;
									}
								case 'る':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('り');
										break;
									}
								case 'れ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('る');
										break;
									}
								case 'ろ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('れ');
										break;
									}
								default:
									{
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// The forward cycle is わをんゎ、。ー・～！？ followed by an ideographic space, so わ
					// wraps back to that space and the space steps back to ？.
					case FormMain.ActiveLetter.AL_W:
						{
							// Copied into chr so the nested switches below test the same value.
							char chr = lastChar;
							switch (chr)
							{
								case '、':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ゎ');
										break;
									}
								case '。':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('、');
										break;
									}
								case 'ゎ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('ん');
										break;
									}
								case 'わ':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('　');
										break;
									}
								case 'ん':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('を');
										break;
									}
								case 'を':
									{
										stringBuilder.Remove(stringBuilder.Length - 1, 1);
										stringBuilder.Append('わ');
										break;
									}
								// Characters not matched above are tried against a second set,
								// then a third.
								default:
									{
										switch (chr)
										{
											case '　':
												{
													stringBuilder.Remove(stringBuilder.Length - 1, 1);
													stringBuilder.Append('？');
													break;
												}
											case 'ー':
												{
													stringBuilder.Remove(stringBuilder.Length - 1, 1);
													stringBuilder.Append('。');
													break;
												}
											case '・':
												{
													stringBuilder.Remove(stringBuilder.Length - 1, 1);
													stringBuilder.Append('ー');
													break;
												}
											// This innermost switch has no default, so an
											// unmatched character leaves the builder unchanged.
											default:
												{
													switch (chr)
													{
														case '～':
															{
																stringBuilder.Remove(stringBuilder.Length - 1, 1);
																stringBuilder.Append('・');
																break;
															}
														case '！':
															{
																stringBuilder.Remove(stringBuilder.Length - 1, 1);
																stringBuilder.Append('～');
																break;
															}
														case '？':
															{
																stringBuilder.Remove(stringBuilder.Length - 1, 1);
																stringBuilder.Append('！');
																break;
															}
													}
													break;
												}
										}
										break;
									}
							}
							if (Consts.WinXP == 1)
							{
								ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
								ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
							}
							ImmSetCompositionString(hIMC, SCS_SETSTR, stringBuilder, stringBuilder.Length * 2, null, 0);
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							break;
						}
					// AL_DOT, the Latin letter keys and AL_NONE release the context and return
					// without writing any composition.
					default:
						{
							ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
							return;
						}
				}
			}
			else
			{
				// No open composition: the context is released with nothing read or written.
				ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
			}
		}

		/// <summary>
		/// Values run from IM_HIRAGANA = 0 to IM_NUMBER = 4 in declaration order.
		/// </summary>
		public enum InputMode
		{
			IM_HIRAGANA,
			IM_KATAKANA,
			IM_ENGLISH,
			IM_ASCII,
			IM_NUMBER
		}

		/// <summary>
		/// The key whose cycle the last character of the composition belongs to. AL_A is 0.
		/// </summary>
		public enum ActiveLetter
		{
			AL_A = 0,
			AL_K,
			AL_S,
			AL_T,
			AL_N,
			AL_H,
			AL_M,
			AL_Y,
			AL_R,
			AL_W,
			/// <summary>
			/// From AL_DOT (10) through AL_NONE (19), PressPrevHiragana changes nothing; only AL_A
			/// to AL_W (0 to 9) have cycles there.
			/// </summary>
			AL_DOT,
			AL_ABC,
			AL_DEF,
			AL_GHI,
			AL_JKL,
			AL_MNO,
			AL_PQRS,
			AL_TUV,
			AL_WXYZ,
			AL_NONE
		}

		/// <summary>
		/// Signature shared by the four imeCompositionHandler fields.
		/// </summary>
		public delegate void ImeCompositionEventHandler(EventArgs e, string IMECompositionString);

		/// <summary>
		/// Eight 4-byte ints laid out in order, 32 bytes in all, matching the Win32 RECONVERTSTRING
		/// header; per the Win32 layout, the offsets count from the start of the struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECONVERTSTRING
		{
			public int dwSize;
			public int dwVersion;
			public int dwStrLen;
			public int dwStrOffset;
			public int dwCompStrLen;
			public int dwCompStrOffset;
			public int dwTargetStrLen;
			public int dwTargetStrOffset;
		}

		/// <summary>
		/// Sequential layout of a DWORD, a POINT (two ints) and a RECT written as four ints, 28
		/// bytes, so it lines up with the Win32 COMPOSITIONFORM passed to ImmSetCompositionWindow.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct COMPOSITIONFORM
		{
			public int dwStyle;
			public System.Drawing.Point ptCurrentPos;
			public int rcAreaLeft;
			public int rcAreaTop;
			public int rcAreaRight;
			public int rcAreaBottom;
		}
	}
}
