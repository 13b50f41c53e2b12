/*
 * Turns presses of phone-style digit keys into multi-tap text inside the IME composition of
 * imeTextBox_Text, with one handler per key and input mode. Each handler opens the box's input
 * context and reads the uncommitted composition. It then either swaps the last character for the
 * next one in that key's cycle, or appends the cycle's first character. The shared field activeKey
 * decides which: a handler cycles only when activeKey already holds its own letter group and a
 * composition exists, and only the append path changes activeKey and sends a Right arrow key. When
 * Consts.WinXP is 1, the composition is cancelled and the conversion mode set before the new
 * string is written back, and the context is always released before any key is sent. Key 0 in
 * katakana, English, Ascii and Number modes, and every mode of keys 8 and 9, hand this sequence to
 * PressCycleKey with the cycle written as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace KeitaiKeyBoard
{
    public partial class FormMain : Form
    {
        //ImmSetConversionStatusに渡す変換モード
        private const uint ConversionAlphanumeric = 0;       //半角英数
        /// <summary>
        /// Passed by the English-mode handlers, whose cycles are full-width characters; the Ascii
        /// and Number handlers pass ConversionAlphanumeric instead.
        /// </summary>
        private const uint ConversionFullAlphanumeric = 8;   //全角英数
        /// <summary>
        /// Passed by every hiragana handler, including the call that Press1Hiragana makes on its
        /// append path whatever the value of Consts.WinXP.
        /// </summary>
        private const uint ConversionHiragana = 25;          //ひらがな
        /// <summary>
        /// Passed by the katakana handlers. Each katakana handler shares its activeKey value with
        /// the hiragana handler of the same key, so only this mode and the characters differ
        /// between the pair.
        /// </summary>
        private const uint ConversionKatakana = 27;          //全角カタカナ
        //ImmSetConversionStatusに渡す文節モード
        private const uint SentencePhrasePredict = 8;

        /// <summary>
        /// Key 3 in full-width English mode. Repeated presses rotate the last composed character
        /// through Ｄ Ｅ Ｆ ｄ ｅ ｆ ３ and back to Ｄ, and a first press appends Ｄ.
        /// </summary>
        private void Press3English() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            // Called with a null buffer and zero length, this only asks for the size in bytes of
            // the current composition string. A result of 0 means nothing is being composed, which
            // forces the append path below.
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // Cycle only when the previous press was a key-3 press in English or Ascii mode (both
            // set AL_DEF) and text is still uncommitted. In every other case, control falls
            // through and a new character is appended.
            if ((activeKey == ActiveLetter.AL_DEF) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                // getLastChar gives '\0' for an empty string. That matches no case below, so such
                // a string would be written back unchanged.
                char ch = getLastChar(imestring);
        
                StringBuilder str = new StringBuilder(imestring);
                // Each case replaces only the final character and keeps everything before it.
                // Example: the composition 'ＡＤ' ends in Ｄ and becomes 'ＡＥ'. A last character
                // outside this cycle hits no case and stays as it is, with nothing appended.
                switch (ch) {
                    case 'Ｄ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('Ｅ');
                        break;
                    case 'Ｅ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('Ｆ');
                        break;
                    case 'Ｆ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ｄ');
                        break;
                    case  'ｄ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ｅ');
                        break;
                    case  'ｅ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ｆ');
                        break;
                    case  'ｆ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('３');
                        break;
                    case  '３':
                        str.Remove(str.Length - 1, 1);
                        str.Append('Ｄ');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    // The pending composition is cancelled before the conversion mode is changed.
                    // str already holds the full replacement text, which the
                    // ImmSetCompositionString call below writes back afterwards.
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Full-width alphanumeric mode, so the IME keeps the full-width letters as
                    // typed.
                    ImmSetConversionStatus(himc, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                // The early-return path releases the context too. Each path pairs the single
                // ImmGetContext with one ImmReleaseContext.
                ImmReleaseContext(wIMETextBox.Handle, himc);
                // A cycling press sends no Right key and leaves activeKey untouched. The next
                // key-3 press therefore cycles the same final character again.
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            // Append path. It is reached when the previous key was a different one, or when ci_len
            // is 0 because nothing is being composed. Any existing uncommitted text is kept, and
            // the new character goes at its end.
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // Ｄ is the first entry of the key-3 full-width cycle. Later presses step from here via
            // the switch above.
            strBuilder1.Append('Ｄ');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionFullAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            // The Right arrow is sent only after the composition has been written and the context
            // released, so the handle is not held across the simulated key.
            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Records key 3 as active. The next key-3 press, in English or Ascii mode, then takes
            // the cycling branch instead of appending.
            activeKey = ActiveLetter.AL_DEF;

        }
        /// <summary>
        /// Half-width twin of Press3English, with the cycle D E F d e f 3, ConversionAlphanumeric,
        /// and the same AL_DEF state. Switching modes mid-cycle leaves a last character from the
        /// other set, which matches no case here and is kept.
        /// </summary>
        private void Press3Ascii() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            // Byte size of the pending composition. It serves both as the cycle condition and as
            // the length handed to GetImeCompositionString.
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // The same AL_DEF test as Press3English, so a key-3 press in either mode counts as a
            // repeat for the other.
            if ((activeKey == ActiveLetter.AL_DEF) && (0 < ci_len)) {

                string imestring = GetImeCompositionString(himc, ci_len);
                // label1 receives the composition as read, before its last character is replaced.
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);
                // Example: 'f' is followed by '3', and '3' wraps back to 'D', so eight presses
                // return to the starting letter.
                switch (ch) {
                    case 'D':
                        str.Remove(str.Length - 1, 1);
                        str.Append('E');
                        break;
                    case 'E':
                        str.Remove(str.Length - 1, 1);
                        str.Append('F');
                        break;
                    case 'F':
                        str.Remove(str.Length - 1, 1);
                        str.Append('d');
                        break;
                    case 'd':
                        str.Remove(str.Length - 1, 1);
                        str.Append('e');
                        break;
                    case 'e':
                        str.Remove(str.Length - 1, 1);
                        str.Append('f');
                        break;
                    case 'f':
                        str.Remove(str.Length - 1, 1);
                        str.Append('3');
                        break;
                    case '3':
                        str.Remove(str.Length - 1, 1);
                        str.Append('D');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Half-width conversion mode, where the English handler sets the full-width
                    // one.
                    ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // The half-width D starts the cycle on a first press.
            strBuilder1.Append('D');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            // As in every append path, the caret move comes after the context has been released.
            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // The same state value the full-width handler uses.
            activeKey = ActiveLetter.AL_DEF;
        }
        /// <summary>
        /// Number mode writes '3' on every press, since there is no cycling branch. activeKey
        /// becomes AL_NONE, which no handler compares against, so the next press of any key appends
        /// rather than cycles.
        /// </summary>
        private void Press3Number() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            // The size is read only so that the existing composition can be fetched and extended.
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            // The digit is added after whatever is already uncommitted. A composition 'あ' becomes
            // 'あ3'.
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            strBuilder1.Append('3');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                // Number keys use the half-width mode, like the Ascii handlers.
                ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            // Every press here moves the caret, because each one appends.
            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // AL_NONE ends any cycle. A following press of key 3 in English or Ascii mode appends
            // a fresh D instead of cycling the digit.
            activeKey = ActiveLetter.AL_NONE;
        }
        /// <summary>
        /// Key 2 in hiragana cycles か き く け こ and wraps from こ back to か. A first press appends か.
        /// </summary>
        private void Press2Hiragana() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // AL_K is also set by Press2Katakana, so a hiragana press right after a katakana key-2
            // press takes this branch. The katakana last character matches no case here and is
            // written back unchanged, and nothing is appended.
            if ((activeKey == ActiveLetter.AL_K) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                // With ci_len above 0, the last character decides which case applies.
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);
                // Example: 'かけ' ends in け and becomes 'かこ'. One more press gives 'かか'.
                switch (ch) {
                    case 'か':
                        str.Remove(str.Length - 1, 1);
                        str.Append('き');
                        break;
                    case 'き':
                        str.Remove(str.Length - 1, 1);
                        str.Append('く');
                        break;
                    case 'く':
                        str.Remove(str.Length - 1, 1);
                        str.Append('け');
                        break;
                    case 'け':
                        str.Remove(str.Length - 1, 1);
                        str.Append('こ');
                        break;
                    case 'こ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('か');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // The hiragana mode is set again after the cancel, but only when Consts.WinXP
                    // is 1.
                    ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }
            
            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // か opens the key-2 cycle. The switch above then steps it on each repeat press.
            strBuilder1.Append('か');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Stores AL_K, the value both the hiragana and the katakana key-2 handlers test.
            activeKey = ActiveLetter.AL_K;
        }
        /// <summary>
        /// Katakana copy of Press2Hiragana, with カ キ ク ケ コ and ConversionKatakana. It shares AL_K
        /// with the hiragana handler.
        /// </summary>
        private void Press2Katakana() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // This test also holds right after a hiragana key-2 press, whose last character then
            // passes through the switch unchanged.
            if ((activeKey == ActiveLetter.AL_K) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);
                // Example: 'ケ' becomes 'コ', and a further press wraps it to 'カ'.
                switch (ch) {
                    case 'カ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('キ');
                        break;
                    case 'キ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ク');
                        break;
                    case 'ク':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ケ');
                        break;
                    case 'ケ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('コ');
                        break;
                    case 'コ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('カ');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // The katakana mode is reapplied after the cancel on XP.
                    ImmSetConversionStatus(himc, ConversionKatakana, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // カ starts a new key-2 character in katakana.
            strBuilder1.Append('カ');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionKatakana, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Same state value as Press2Hiragana.
            activeKey = ActiveLetter.AL_K;
        }
        /// <summary>
        /// Key 2 in full-width English cycles Ａ Ｂ Ｃ ａ ｂ ｃ ２ and wraps to Ａ. The state AL_ABC is
        /// shared with Press2Ascii.
        /// </summary>
        private void Press2English() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // The test only looks at the key group and the composition size, not at the mode that
            // produced the last character.
            if ((activeKey == ActiveLetter.AL_ABC) && (0 < ci_len)) {

                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);


                // Example: 'ｃ' steps to the digit '２', and '２' returns to 'Ａ', seven presses in
                // all.
                switch (ch) {
                    case 'Ａ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('Ｂ');
                        break;
                    case 'Ｂ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('Ｃ');
                        break;
                    case 'Ｃ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ａ');
                        break;
                    case 'ａ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ｂ');
                        break;
                    case 'ｂ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ｃ');
                        break;
                    case 'ｃ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('２');
                        break;
                    case '２':
                        str.Remove(str.Length - 1, 1);
                        str.Append('Ａ');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Full-width mode, matching the full-width characters in the cycle.
                    ImmSetConversionStatus(himc, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // The first full-width letter of the key-2 cycle.
            strBuilder1.Append('Ａ');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionFullAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Marks key 2 active for both the English and the Ascii handler.
            activeKey = ActiveLetter.AL_ABC;
        }
        /// <summary>
        /// Half-width version of Press2English, cycling A B C a b c 2 under the same AL_ABC state.
        /// </summary>
        private void Press2Ascii() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // After a full-width key-2 press, this branch runs too, and the full-width last
            // character is kept because no case matches it.
            if ((activeKey == ActiveLetter.AL_ABC) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);

                // Example: 'xC' becomes 'xa'; case is part of the cycle, so capitals come before
                // lower case.
                switch (ch) {
                    case 'A':
                        str.Remove(str.Length - 1, 1);
                        str.Append('B');
                        break;
                    case 'B':
                        str.Remove(str.Length - 1, 1);
                        str.Append('C');
                        break;
                    case 'C':
                        str.Remove(str.Length - 1, 1);
                        str.Append('a');
                        break;
                    case 'a':
                        str.Remove(str.Length - 1, 1);
                        str.Append('b');
                        break;
                    case 'b':
                        str.Remove(str.Length - 1, 1);
                        str.Append('c');
                        break;
                    case 'c':
                        str.Remove(str.Length - 1, 1);
                        str.Append('2');
                        break;
                    case '2':
                        str.Remove(str.Length - 1, 1);
                        str.Append('A');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Half-width conversion mode for Ascii output.
                    ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // Half-width A begins a new key-2 character.
            strBuilder1.Append('A');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Records AL_ABC so the next key-2 press cycles this character.
            activeKey = ActiveLetter.AL_ABC;
        }
        /// <summary>
        /// Number mode for key 2: '2' is always appended and activeKey is reset to AL_NONE.
        /// </summary>
        private void Press2Number() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            // Needed only to fetch the existing uncommitted text before the digit is added.
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // Example: a composition '1' becomes '12'. Number keys never replace a character.
            strBuilder1.Append('2');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Clears the active key, so a following key-2 press in another mode starts a fresh
            // character.
            activeKey = ActiveLetter.AL_NONE;
        }
        /// <summary>
        /// Returns the final char, or '\0' for an empty string. A null argument throws from the
        /// Length access, and a surrogate pair at the end yields only its low half.
        /// </summary>
        public char getLastChar(String ImeString ) {
            if (ImeString.Length == 0)
                return '\0';
            return ImeString[ImeString.Length-1];
        }
        /// <summary>
        /// Key 1 in hiragana cycles あ い う え お and then the small forms ぁ ぃ ぅ ぇ ぉ, ten steps before
        /// returning to あ.
        /// </summary>
        private void Press1Hiragana() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // AL_A is shared with Press1Katakana, so switching mode between two key-1 presses
            // enters this branch with a character the switch does not list.
            if ((activeKey == ActiveLetter.AL_A) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text  = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);
                
                
                // Example: 'お' becomes 'ぁ' and 'ぉ' wraps to 'あ'. A last character such as 'か'
                // matches nothing and is left as it is.
                switch (ch) {
                    case 'あ' :
                        str.Remove(str.Length - 1, 1);
                        str.Append('い');
                        break;
                    case 'い':
                        str.Remove(str.Length - 1, 1);
                        str.Append('う');
                        break;
                    case 'う':
                        str.Remove(str.Length - 1, 1);
                        str.Append('え');
                        break;
                    case 'え':
                        str.Remove(str.Length - 1, 1);
                        str.Append('お');
                        break;
                    case 'お':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ぁ');
                        break;
                    case 'ぁ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ぃ');
                        break;
                    case 'ぃ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ぅ');
                        break;
                    case 'ぅ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ぇ');
                        break;
                    case 'ぇ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ぉ');
                        break;
                    case 'ぉ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('あ');
                        break;
                }
                 //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Applied only on XP in the cycling branch. The append path below also sets it
                    // on every system.
                    ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }
            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // あ starts the ten-step key-1 cycle.
            strBuilder1.Append('あ');
            IntPtr conversionStatus = IntPtr.Zero;
            IntPtr sentenceStatus = IntPtr.Zero;
            ImmGetConversionStatus(himc, ref conversionStatus, ref sentenceStatus);
            //変換状態を変更
            ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);  //←ひらがな用の変換コードを投入

            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                // On XP the hiragana mode set just above is applied again, after the composition
                // has been cancelled.
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc , SCS_SETSTR , strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Stores AL_A, the key-1 state both kana handlers test.
            activeKey = ActiveLetter.AL_A;
        }
        /// <summary>
        /// Katakana copy of Press1Hiragana with ア イ ウ エ オ ァ ィ ゥ ェ ォ and ConversionKatakana. Unlike
        /// the hiragana handler, it sets the conversion mode only when Consts.WinXP is 1.
        /// </summary>
        private void Press1Katakana() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            if ((activeKey == ActiveLetter.AL_A) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);


                // Example: 'オ' steps to the small 'ァ', and the small 'ォ' wraps back to 'ア'.
                switch (ch) {
                    case 'ア':
                        str.Remove(str.Length - 1, 1);
                        str.Append('イ');
                        break;
                    case 'イ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ウ');
                        break;
                    case 'ウ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('エ');
                        break;
                    case 'エ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('オ');
                        break;
                    case 'オ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ァ');
                        break;
                    case 'ァ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ィ');
                        break;
                    case 'ィ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ゥ');
                        break;
                    case 'ゥ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ェ');
                        break;
                    case 'ェ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ォ');
                        break;
                    case 'ォ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ア');
                        break;
                }
                    //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // The katakana mode for the cycled text on XP.
                    ImmSetConversionStatus(himc, ConversionKatakana, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // ア opens the key-1 cycle in katakana.
            strBuilder1.Append('ア');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionKatakana, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc , SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Same key-1 state as the hiragana handler.
            activeKey = ActiveLetter.AL_A;
        }
        /// <summary>
        /// Key 1 in full-width English cycles the symbols ．＠－＿／：～ and the digit １, then returns to
        /// ．. The state AL_DOT is shared with Press1Ascii.
        /// </summary>
        private void Press1English() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // Repeat presses of key 1 in English or Ascii mode both satisfy this test.
            if ((activeKey == ActiveLetter.AL_DOT) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);

                // Example: 'ａ＠' becomes 'ａ－'. Eight presses bring the last character back to '．'.
                switch (ch) {
                    case '．':
                        str.Remove(str.Length - 1, 1);
                        str.Append('＠');
                        break;
                    case '＠':
                        str.Remove(str.Length - 1, 1);
                        str.Append('－');
                        break;
                    case '－':
                        str.Remove(str.Length - 1, 1);
                        str.Append('＿');
                        break;
                    case '＿':
                        str.Remove(str.Length - 1, 1);
                        str.Append('／');
                        break;
                    case '／':
                        str.Remove(str.Length - 1, 1);
                        str.Append('：');
                        break;
                    case '：':
                        str.Remove(str.Length - 1, 1);
                        str.Append('～');
                        break;
                    case '～':
                        str.Remove(str.Length - 1, 1);
                        str.Append('１');
                        break;
                    case '１':
                        str.Remove(str.Length - 1, 1);
                        str.Append('．');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Full-width mode for the full-width symbols.
                    ImmSetConversionStatus(himc, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // The full-width period is the first entry of the cycle.
            strBuilder1.Append('．');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionFullAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Records AL_DOT so the next key-1 press in English or Ascii mode cycles.
            activeKey = ActiveLetter.AL_DOT;
        }
        /// <summary>
        /// Half-width twin of Press1English, with the cycle . @ - _ / : ~ 1 under AL_DOT.
        /// </summary>
        private void Press1Ascii() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // A full-width symbol left by the English handler reaches this branch and is kept,
            // because only half-width characters are listed.
            if ((activeKey == ActiveLetter.AL_DOT) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);

                // Example: '~' steps to '1' and '1' wraps to '.'.
                switch (ch) {
                    case '.':
                        str.Remove(str.Length - 1, 1);
                        str.Append('@');
                        break;
                    case '@':
                        str.Remove(str.Length - 1, 1);
                        str.Append('-');
                        break;
                    case '-':
                        str.Remove(str.Length - 1, 1);
                        str.Append('_');
                        break;
                    case '_':
                        str.Remove(str.Length - 1, 1);
                        str.Append('/');
                        break;
                    case '/':
                        str.Remove(str.Length - 1, 1);
                        str.Append(':');
                        break;
                    case ':':
                        str.Remove(str.Length - 1, 1);
                        str.Append('~');
                        break;
                    case '~':
                        str.Remove(str.Length - 1, 1);
                        str.Append('1');
                        break;
                    case '1':
                        str.Remove(str.Length - 1, 1);
                        str.Append('.');
                        break;
                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Half-width conversion mode for the Ascii symbols.
                    ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // The half-width period starts a new key-1 character.
            strBuilder1.Append('.');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Shared state with Press1English.
            activeKey = ActiveLetter.AL_DOT;
        }
        /// <summary>
        /// Number mode for key 1 appends '1' on every press and clears the active key.
        /// </summary>
        private void Press1Number() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            // Used only to read the existing composition before extending it.
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // Example: a composition '9' becomes '91'.
            strBuilder1.Append('1');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionAlphanumeric, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // AL_NONE makes the next key-1 press in English or Ascii mode append a fresh '.'
            // instead of cycling.
            activeKey = ActiveLetter.AL_NONE;
        }
        /// <summary>
        /// Key 0 in hiragana cycles twelve characters: わ を ん ゎ, then 、 。 ー ・ ～ ！ ？, then a
        /// full-width space, then わ again.
        /// </summary>
        private void Press0Hiragana() {
            //押された瞬間に入力をしたい文字
            IMETextBox wIMETextBox = imeTextBox_Text;

            //コンポジション(漢字確定前)のIMEのハンドルを取得
            int himc = ImmGetContext(wIMETextBox.Handle);
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);

            // AL_W is also set by Press0Katakana through PressCycleKey, so a switch of mode
            // mid-cycle enters this branch with a katakana last character, which is kept.
            if ((activeKey == ActiveLetter.AL_W) && (0 < ci_len)) {
                string imestring = GetImeCompositionString(himc, ci_len);
                label1.Text = imestring;
                char ch = getLastChar(imestring);

                StringBuilder str = new StringBuilder(imestring);


                // Example: '？' becomes the full-width space and that space becomes 'わ'. Because
                // the space is part of the cycle, a composition ending in a full-width space from
                // anywhere is cycled too.
                switch (ch) {
                    case 'わ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('を');
                        break;
                    case 'を':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ん');
                        break;
                    case 'ん':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ゎ');
                        break;
                    case 'ゎ':
                        str.Remove(str.Length - 1, 1);
                        str.Append('、');
                        break;
                    case '、':
                        str.Remove(str.Length - 1, 1);
                        str.Append('。');
                        break;
                    case '。':
                        str.Remove(str.Length - 1, 1);
                        str.Append('ー');
                        break;
                    case 'ー':
                        str.Remove(str.Length - 1, 1);
                        str.Append('・');
                        break;
                    case '・':
                        str.Remove(str.Length - 1, 1);
                        str.Append('～');
                        break;
                    case '～':
                        str.Remove(str.Length - 1, 1);
                        str.Append('！');
                        break;
                    case '！':
                        str.Remove(str.Length - 1, 1);
                        str.Append('？');
                        break;
                    case '？':
                        str.Remove(str.Length - 1, 1);
                        str.Append('　');
                        break;
                         
                    case '　':
                        str.Remove(str.Length - 1, 1);
                        str.Append('わ');
                        break;

                }
                //Win XPの時はconversionの制御が必要
                if (Consts.WinXP == 1) {
                    ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // The hiragana mode is reapplied on XP after the cancel.
                    ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);
                }
                //未確定文字列をセットして表示をする。
                ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
                ImmReleaseContext(wIMETextBox.Handle, himc);
                return;
            }

            //未確定の文字列を取得
            string imeCompositionString1 = GetImeCompositionString(himc, ci_len);
            StringBuilder strBuilder1 = new StringBuilder(imeCompositionString1);
            // わ opens the twelve-step key-0 cycle.
            strBuilder1.Append('わ');
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(himc, ConversionHiragana, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, strBuilder1, strBuilder1.Length * 2, null, 0);
            ImmReleaseContext(wIMETextBox.Handle, himc);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Marks key 0 active for the next hiragana or katakana key-0 press.
            activeKey = ActiveLetter.AL_W;
        }
        private void Press0Katakana() {
            // The same twelve-step cycle as Press0Hiragana in katakana. It is handled by
            // PressCycleKey, and both handlers use AL_W.
            PressCycleKey("ワヲンヮ、。ー・～！？　", ActiveLetter.AL_W, ConversionKatakana);
        }
        private void Press0English() {
            // A one-character cycle with AL_NONE. PressCycleKey never cycles for AL_NONE, so each
            // press appends another ０.
            PressCycleKey("０", ActiveLetter.AL_NONE, ConversionFullAlphanumeric);
        }
        private void Press0Ascii() {
            // Half-width zero, appended on every press, as in the Number variant below.
            PressCycleKey("0", ActiveLetter.AL_NONE, ConversionAlphanumeric);
        }
        private void Press0Number() {
            // Identical to Press0Ascii; both append '0' and leave activeKey at AL_NONE.
            PressCycleKey("0", ActiveLetter.AL_NONE, ConversionAlphanumeric);
        }
        private void Press8Hiragana() {
            // A six-step cycle. Example: 'ょ' is at index 5, and (5 + 1) % 6 = 0, so it wraps to
            // 'や'.
            PressCycleKey("やゆよゃゅょ", ActiveLetter.AL_Y, ConversionHiragana);
        }
        private void Press8Katakana() {
            // Katakana form of the key-8 cycle. It shares AL_Y with the hiragana handler.
            PressCycleKey("ヤユヨャュョ", ActiveLetter.AL_Y, ConversionKatakana);
        }
        private void Press8English() {
            // Seven characters ending in the digit. 'ｖ' at index 5 steps to '８', which wraps back
            // to 'Ｔ'.
            PressCycleKey("ＴＵＶｔｕｖ８", ActiveLetter.AL_TUV, ConversionFullAlphanumeric);
        }
        private void Press8Ascii() {
            // Half-width key-8 cycle under the same AL_TUV state as the English handler.
            PressCycleKey("TUVtuv8", ActiveLetter.AL_TUV, ConversionAlphanumeric);
        }
        private void Press8Number() {
            // Single digit with AL_NONE, so every press appends '8'.
            PressCycleKey("8", ActiveLetter.AL_NONE, ConversionAlphanumeric);
        }
        private void Press9Hiragana() {
            // Five-step key-9 kana cycle. 'ろ' at index 4 wraps to index 0, 'ら'.
            PressCycleKey("らりるれろ", ActiveLetter.AL_R, ConversionHiragana);
        }
        private void Press9Katakana() {
            // Katakana form, sharing AL_R with the hiragana handler.
            PressCycleKey("ラリルレロ", ActiveLetter.AL_R, ConversionKatakana);
        }
        private void Press9English() {
            // Nine characters. 'ｚ' at index 7 steps to '９', and '９' at index 8 wraps to 'Ｗ'.
            PressCycleKey("ＷＸＹＺｗｘｙｚ９", ActiveLetter.AL_WXYZ, ConversionFullAlphanumeric);
        }
        private void Press9Ascii() {
            // Half-width key-9 cycle sharing AL_WXYZ with the English handler.
            PressCycleKey("WXYZwxyz9", ActiveLetter.AL_WXYZ, ConversionAlphanumeric);
        }
        private void Press9Number() {
            // Appends '9' on every press; AL_NONE keeps it from cycling.
            PressCycleKey("9", ActiveLetter.AL_NONE, ConversionAlphanumeric);
        }
        /// <summary>
        /// The rule of the Press methods above for one key: while letter is active and a
        /// composition exists, its last character steps to the next one in cycle, wrapping to the
        /// first; otherwise the first character of cycle is appended, the caret moves right and
        /// letter becomes active. AL_NONE never cycles, so a key without one always appends.
        /// </summary>
        private void PressCycleKey(string cycle, ActiveLetter letter, uint conversion) {
            IMETextBox wIMETextBox = imeTextBox_Text;

            int himc = ImmGetContext(wIMETextBox.Handle);
            // The size of the composition feeds both the cycle test and the read on the next line.
            int ci_len = ImmGetCompositionString(himc, GCS_COMPSTR, null, 0);
            // The composition is read on both paths, because the append path also keeps the
            // existing text and adds to its end.
            string imestring = GetImeCompositionString(himc, ci_len);
            StringBuilder str = new StringBuilder(imestring);

            // AL_NONE is excluded first. Otherwise a Number-mode key, which passes AL_NONE, would
            // find activeKey equal to AL_NONE after any earlier Number press and start cycling its
            // one-character string.
            bool cycling = (letter != ActiveLetter.AL_NONE) && (activeKey == letter) && (0 < ci_len);
            if (cycling) {
                // As in the hand-written handlers, label1 shows the composition before its last
                // character changes.
                label1.Text = imestring;
                // A last character outside the cycle is written back unchanged.
                int index = cycle.IndexOf(getLastChar(imestring));
                // Example with cycle 'らりるれろ' and last character 'れ': the index is 3 and (3 + 1) %
                // 5 = 4, giving 'ろ'. From 'ろ' the modulo wraps to 0, 'ら'. IndexOf uses the first
                // match, so a repeated character in cycle would always step from its first
                // position.
                if (0 <= index) {
                    str.Remove(str.Length - 1, 1);
                    str.Append(cycle[(index + 1) % cycle.Length]);
                }
            } else {
                // cycle must not be empty, or indexing it here throws. Its first character is what
                // a fresh press of the key produces.
                str.Append(cycle[0]);
            }
            //Win XPの時はconversionの制御が必要
            if (Consts.WinXP == 1) {
                ImmNotifyIME(himc, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                // The mode chosen by the caller is applied after the cancel, only when
                // Consts.WinXP is 1.
                ImmSetConversionStatus(himc, conversion, SentencePhrasePredict);
            }
            //未確定文字列をセットして表示をする。
            ImmSetCompositionString(himc, SCS_SETSTR, str, str.Length * 2, null, 0);
            // The context is released before the Right key is sent, the same order the
            // hand-written handlers use.
            ImmReleaseContext(wIMETextBox.Handle, himc);

            // Only the append path moves the caret and records letter. A cycling press leaves both
            // alone, and for AL_NONE keys activeKey ends as AL_NONE, which clears any earlier
            // cycle.
            if (!cycling) {
                KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
                activeKey = letter;
            }
        }
    }
}
