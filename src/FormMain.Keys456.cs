using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace KeitaiKeyBoard
{
	partial class FormMain
	{
		
        /// <summary>
        /// Key 6 in hiragana mode. A repeated press cycles the last composed char through the は
        /// row, and a first press appends は.
        /// </summary>
        private void Press6Hiragana()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            // Cycling happens only when the previous press was this key group and a composition
            // exists. An empty composition falls to the else branch even while activeKey is AL_H,
            // so getLastChar is only reached with a non-empty string.
            if (activeKey == ActiveLetter.AL_H && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                // Shows the composition as it was before this press, and only in the cycle branch.
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                // sb starts as a copy of compStr; only its final char is replaced below, so
                // earlier composed chars are kept.
                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    // The row cycles は→ひ→ふ→へ→ほ and back to は.
                    case 'は': sb.Remove(sb.Length - 1, 1); sb.Append('ひ'); break;
                    case 'ひ': sb.Remove(sb.Length - 1, 1); sb.Append('ふ'); break;
                    case 'ふ': sb.Remove(sb.Length - 1, 1); sb.Append('へ'); break;
                    case 'へ': sb.Remove(sb.Length - 1, 1); sb.Append('ほ'); break;
                    case 'ほ': sb.Remove(sb.Length - 1, 1); sb.Append('は'); break;
                    // A last char outside the cycle, such as one typed by other means, leaves sb
                    // as it was. The composition is still written back unchanged.
                    default:
                        break;
                }
                // The composition is cancelled and the mode forced to hiragana only when
                // Consts.WinXP is 1. compStr was read before this cancel, so sb still holds the
                // full text for the write below, which must stay after this block.
                if( Consts.WinXP == 1 )
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }

                // The length argument is in bytes, two per UTF-16 char of sb. For example "たち" is
                // 2 chars and is passed as 4. Changing the string type or encoding means changing
                // this factor too.
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                // This releases the context taken at the start of the method. Each path must
                // release exactly once for its ImmGetContext.
                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else 
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                // The new letter goes at the end of compStr, so chars composed earlier stay in the
                // composition.
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('は');

                if( Consts.WinXP == 1 )
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                // Key code 39 is sent only after a new letter is appended, never while cycling.
                KeySend.SendInputKeyUpDown(39);

                // Recording the group here is what lets the next press of key 6 cycle the letter
                // just added. The cycle branch leaves activeKey alone, since it already equals
                // AL_H.
                activeKey = ActiveLetter.AL_H;
            }

        }

        /// <summary>
        /// Key 6 in katakana mode, the ハ row. It uses the same AL_H group as the hiragana version.
        /// </summary>
        private void Press6Katakana()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            // AL_H is shared with Press6Hiragana. After a hiragana は, a katakana press of key 6
            // still passes this test but finds no case for 'は'. The string is then written back
            // unchanged, and no new letter is started.
            if (activeKey == ActiveLetter.AL_H && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    // The row cycles ハ→ヒ→フ→ヘ→ホ and back to ハ.
                    case 'ハ': sb.Remove(sb.Length - 1, 1); sb.Append('ヒ'); break;
                    case 'ヒ': sb.Remove(sb.Length - 1, 1); sb.Append('フ'); break;
                    case 'フ': sb.Remove(sb.Length - 1, 1); sb.Append('ヘ'); break;
                    case 'ヘ': sb.Remove(sb.Length - 1, 1); sb.Append('ホ'); break;
                    case 'ホ': sb.Remove(sb.Length - 1, 1); sb.Append('ハ'); break;
                    default:
                        break;
                }
                if( Consts.WinXP == 1 )
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else 
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);

                sb.Append('ハ');

                if( Consts.WinXP == 1 )
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_H;
            }

        }


        /// <summary>
        /// Key 6 in English mode, using full-width letters and digit. It shares AL_MNO with
        /// Press6Ascii.
        /// </summary>
        private void Press6English()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            // AL_MNO is shared with Press6Ascii. A half-width 'M' left by that method matches no
            // case here and is written back unchanged.
            if (activeKey == ActiveLetter.AL_MNO && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    // A seven-step cycle: Ｍ Ｎ Ｏ, then ｍ ｎ ｏ, then ６, then back to Ｍ.
                    case 'Ｍ': sb.Remove(sb.Length - 1, 1); sb.Append('Ｎ'); break;
                    case 'Ｎ': sb.Remove(sb.Length - 1, 1); sb.Append('Ｏ'); break;
                    case 'Ｏ': sb.Remove(sb.Length - 1, 1); sb.Append('ｍ'); break;
                    case 'ｍ': sb.Remove(sb.Length - 1, 1); sb.Append('ｎ'); break;
                    case 'ｎ': sb.Remove(sb.Length - 1, 1); sb.Append('ｏ'); break;
                    // The digit comes last. Starting from Ｍ, six more presses give ６ and the
                    // seventh returns to Ｍ.
                    case 'ｏ': sb.Remove(sb.Length - 1, 1); sb.Append('６'); break;
                    case '６': sb.Remove(sb.Length - 1, 1); sb.Append('Ｍ'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // The full-width alphanumeric mode matches the full-width chars this method
                    // writes.
                    ImmSetConversionStatus(hIMC, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('Ｍ');


                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);


                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_MNO;
            }

        }

        /// <summary>
        /// Key 6 in Ascii mode, using the half-width M N O m n o 6 cycle under
        /// ConversionAlphanumeric.
        /// </summary>
        private void Press6Ascii()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_MNO && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    // The cycle order is M N O m n o 6 and back to M, the same order as the
                    // full-width English set.
                    case 'M': sb.Remove(sb.Length - 1, 1); sb.Append('N'); break;
                    case 'N': sb.Remove(sb.Length - 1, 1); sb.Append('O'); break;
                    case 'O': sb.Remove(sb.Length - 1, 1); sb.Append('m'); break;
                    case 'm': sb.Remove(sb.Length - 1, 1); sb.Append('n'); break;
                    case 'n': sb.Remove(sb.Length - 1, 1); sb.Append('o'); break;
                    case 'o': sb.Remove(sb.Length - 1, 1); sb.Append('6'); break;
                    case '6': sb.Remove(sb.Length - 1, 1); sb.Append('M'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('M');


                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);


                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_MNO;
            }

        }


        /// <summary>
        /// Number keys never cycle. A digit is always appended, with no activeKey test.
        /// </summary>
        private void Press6Number()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            // 文字列取得
            string compStr = GetImeCompositionString(hIMC, compLen);
            StringBuilder sb = new StringBuilder(compStr);

            sb.Append('6');


            if( Consts.WinXP == 1 )
            {

                ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
            }
            ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

            KeySend.SendInputKeyUpDown(39);

            // AL_NONE matches none of the group tests, so the next press of any letter key appends
            // a new letter instead of cycling the digit.
            activeKey = ActiveLetter.AL_NONE;

        }

        /// <summary>
        /// Key 5 in hiragana mode, the な row, tracked as AL_N.
        /// </summary>
        private void Press5Hiragana()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_N && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);
                                

                switch (lastChar)
                {
                    // The row cycles な→に→ぬ→ね→の and back to な.
                    case 'な': sb.Remove(sb.Length - 1, 1); sb.Append('に'); break;
                    case 'に': sb.Remove(sb.Length - 1, 1); sb.Append('ぬ'); break;
                    case 'ぬ': sb.Remove(sb.Length - 1, 1); sb.Append('ね'); break;
                    case 'ね': sb.Remove(sb.Length - 1, 1); sb.Append('の'); break;
                    case 'の': sb.Remove(sb.Length - 1, 1); sb.Append('な'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);

                sb.Append('な');


                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);


                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_N;
            }

        }

        /// <summary>
        /// Key 5 in katakana mode, the ナ row. It shares AL_N with Press5Hiragana, so a leftover
        /// hiragana char is written back unchanged.
        /// </summary>
        private void Press5Katakana()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_N && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'ナ': sb.Remove(sb.Length - 1, 1); sb.Append('ニ'); break;
                    case 'ニ': sb.Remove(sb.Length - 1, 1); sb.Append('ヌ'); break;
                    case 'ヌ': sb.Remove(sb.Length - 1, 1); sb.Append('ネ'); break;
                    case 'ネ': sb.Remove(sb.Length - 1, 1); sb.Append('ノ'); break;
                    case 'ノ': sb.Remove(sb.Length - 1, 1); sb.Append('ナ'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);

                sb.Append('ナ');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_N;
            }
        }

        /// <summary>
        /// Key 5 in English mode. Ｊ Ｋ Ｌ ｊ ｋ ｌ ５ cycle under AL_JKL, shared with Press5Ascii.
        /// </summary>
        private void Press5English()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_JKL && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'Ｊ': sb.Remove(sb.Length - 1, 1); sb.Append('Ｋ'); break;
                    case 'Ｋ': sb.Remove(sb.Length - 1, 1); sb.Append('Ｌ'); break;
                    case 'Ｌ': sb.Remove(sb.Length - 1, 1); sb.Append('ｊ'); break;
                    case 'ｊ': sb.Remove(sb.Length - 1, 1); sb.Append('ｋ'); break;
                    case 'ｋ': sb.Remove(sb.Length - 1, 1); sb.Append('ｌ'); break;
                    case 'ｌ': sb.Remove(sb.Length - 1, 1); sb.Append('５'); break;
                    case '５': sb.Remove(sb.Length - 1, 1); sb.Append('Ｊ'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);

                sb.Append('Ｊ');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_JKL;
            }

        }

        /// <summary>
        /// Key 5 in Ascii mode, using the half-width J K L j k l 5 cycle.
        /// </summary>
        private void Press5Ascii()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_JKL && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }
                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'J': sb.Remove(sb.Length - 1, 1); sb.Append('K'); break;
                    case 'K': sb.Remove(sb.Length - 1, 1); sb.Append('L'); break;
                    case 'L': sb.Remove(sb.Length - 1, 1); sb.Append('j'); break;
                    case 'j': sb.Remove(sb.Length - 1, 1); sb.Append('k'); break;
                    case 'k': sb.Remove(sb.Length - 1, 1); sb.Append('l'); break;
                    case 'l': sb.Remove(sb.Length - 1, 1); sb.Append('5'); break;
                    case '5': sb.Remove(sb.Length - 1, 1); sb.Append('J'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);

                sb.Append('J');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_JKL;
            }

        }

        /// <summary>
        /// Key 5 in number mode. It always appends '5' and resets activeKey, like the other number
        /// keys.
        /// </summary>
        private void Press5Number()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            // 文字列取得
            string compStr = GetImeCompositionString(hIMC, compLen);
            StringBuilder sb = new StringBuilder(compStr);

            sb.Append('5');

            if( Consts.WinXP == 1 )
            {

                ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
            }
            ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

            KeySend.SendInputKeyUpDown(39);

            activeKey = ActiveLetter.AL_NONE;

        }

        /// <summary>
        /// Key 4 in hiragana mode, the た row, tracked as AL_T.
        /// </summary>
        private void Press4Hiragana()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_T && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'た': sb.Remove(sb.Length - 1, 1); sb.Append('ち'); break;
                    case 'ち': sb.Remove(sb.Length - 1, 1); sb.Append('つ'); break;
                    case 'つ': sb.Remove(sb.Length - 1, 1); sb.Append('て'); break;
                    case 'て': sb.Remove(sb.Length - 1, 1); sb.Append('と'); break;
                    // Small っ is the sixth step of this row. After た, five more presses reach っ
                    // and a sixth returns to た.
                    case 'と': sb.Remove(sb.Length - 1, 1); sb.Append('っ'); break;
                    case 'っ': sb.Remove(sb.Length - 1, 1); sb.Append('た'); break;
                    default:
                        break;
                }
                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('た');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);


                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_T;
            }

        }

        /// <summary>
        /// Key 4 in katakana mode, the タ row with small ッ. It shares AL_T with Press4Hiragana.
        /// </summary>
        private void Press4Katakana()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_T && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'タ': sb.Remove(sb.Length - 1, 1); sb.Append('チ'); break;
                    case 'チ': sb.Remove(sb.Length - 1, 1); sb.Append('ツ'); break;
                    case 'ツ': sb.Remove(sb.Length - 1, 1); sb.Append('テ'); break;
                    case 'テ': sb.Remove(sb.Length - 1, 1); sb.Append('ト'); break;
                    // The row cycles タ→チ→ツ→テ→ト→ッ and back to タ.
                    case 'ト': sb.Remove(sb.Length - 1, 1); sb.Append('ッ'); break;
                    case 'ッ': sb.Remove(sb.Length - 1, 1); sb.Append('タ'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('タ');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_T;
            }

        }

        /// <summary>
        /// Key 4 in English mode. Ｇ Ｈ Ｉ ｇ ｈ ｉ ４ cycle under AL_GHI, shared with Press4Ascii.
        /// </summary>
        private void Press4English()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_GHI && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'Ｇ': sb.Remove(sb.Length - 1, 1); sb.Append('Ｈ'); break;
                    case 'Ｈ': sb.Remove(sb.Length - 1, 1); sb.Append('Ｉ'); break;
                    case 'Ｉ': sb.Remove(sb.Length - 1, 1); sb.Append('ｇ'); break;
                    case 'ｇ': sb.Remove(sb.Length - 1, 1); sb.Append('ｈ'); break;
                    case 'ｈ': sb.Remove(sb.Length - 1, 1); sb.Append('ｉ'); break;
                    case 'ｉ': sb.Remove(sb.Length - 1, 1); sb.Append('４'); break;
                    case '４': sb.Remove(sb.Length - 1, 1); sb.Append('Ｇ'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('Ｇ');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionFullAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_GHI;
            }

        }

        private void Press4Ascii()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            if (activeKey == ActiveLetter.AL_GHI && (0 < compLen))
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                label1.Text = compStr;

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
                }
                // 最後の１文字取得
                char lastChar = getLastChar(compStr);

                StringBuilder sb = new StringBuilder(compStr);

                switch (lastChar)
                {
                    case 'G': sb.Remove(sb.Length - 1, 1); sb.Append('H'); break;
                    case 'H': sb.Remove(sb.Length - 1, 1); sb.Append('I'); break;
                    case 'I': sb.Remove(sb.Length - 1, 1); sb.Append('g'); break;
                    case 'g': sb.Remove(sb.Length - 1, 1); sb.Append('h'); break;
                    case 'h': sb.Remove(sb.Length - 1, 1); sb.Append('i'); break;
                    case 'i': sb.Remove(sb.Length - 1, 1); sb.Append('4'); break;
                    case '4': sb.Remove(sb.Length - 1, 1); sb.Append('G'); break;
                    default:
                        break;
                }

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // 文字列取得
                string compStr = GetImeCompositionString(hIMC, compLen);
                StringBuilder sb = new StringBuilder(compStr);
                sb.Append('G');

                if( Consts.WinXP == 1 )
                {

                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
                }
                ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

                ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(39);

                activeKey = ActiveLetter.AL_GHI;
            }

        }

        /// <summary>
        /// Key 4 in number mode. It always appends '4', and activeKey becomes AL_NONE so no letter
        /// key cycles from it.
        /// </summary>
        private void Press4Number()
        {
            // ＩＭＥ取得
            int hIMC = ImmGetContext(this.imeTextBox_Text.Handle);
            int compLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);        // 文字数取得

            // 文字列取得
            string compStr = GetImeCompositionString(hIMC, compLen);
            StringBuilder sb = new StringBuilder(compStr);

            sb.Append('4');

            if( Consts.WinXP == 1 )
            {

                ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(hIMC, ConversionAlphanumeric, SentencePhrasePredict);
            }
            ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);

            ImmReleaseContext(this.imeTextBox_Text.Handle, hIMC);

            KeySend.SendInputKeyUpDown(39);

            activeKey = ActiveLetter.AL_NONE;
        }

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only on an explicit Dispose call, where disposing is true.
			// base.Dispose runs in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
