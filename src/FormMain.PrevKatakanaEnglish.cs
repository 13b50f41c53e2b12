/*
 * Steps the last character of the text box's IME composition back one place in the ring of
 * characters that belongs to the key in activeKey. PressPrevKatakana uses full-width katakana
 * rings and PressPrevEnglish uses full-width Latin letter rings. Each method takes the input
 * context of imeTextBox_Text and reads the composition string. It then replaces only the final
 * character with its predecessor in the chosen ring and writes the whole string back as the new
 * composition. When Consts.WinXP equals 1, the composition is cancelled and the conversion mode is
 * set before that write, and each branch hands the context back with ImmReleaseContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace KeitaiKeyBoard
{
    public partial class FormMain : Form
    {
        //前の全角カタカナに変換する
        private void PressPrevKatakana()
        {
            // IMM input context handle taken from the text box. Each branch below, including the
            // default case and the outer else, passes it to ImmReleaseContext exactly once before
            // returning.
            int context;
            // Size of the pending composition as returned by the size-only query. Its sign decides
            // whether there is anything to step back, and its value is passed on to
            // GetImeCompositionString.
            int compLen;
            // Composition text as read before any change. It is also what label1 displays.
            string compStr;
            // Working copy of the composition. Only its final character is ever replaced, so
            // characters typed earlier pass through unchanged.
            System.Text.StringBuilder result;

            // The context belongs to the text box's window handle, so the composition read and
            // rewritten here is the one being typed in that box.
            context = ImmGetContext(imeTextBox_Text.Handle);
            // With a null buffer and zero length, ImmGetCompositionString only reports the size in
            // bytes of the GCS_COMPSTR string and copies nothing. A result of zero means there is
            // no composition.
            compLen = ImmGetCompositionString(context, GCS_COMPSTR, null, 0);

            // With no composition there is no character to step back, so only the release in the
            // else branch runs.
            if (0 < compLen)
            {
                // The byte size from the size query is passed along so the helper can read the
                // same composition string.
                compStr = GetImeCompositionString(context, compLen);
                // label1 shows the composition as it was before this step, not the replaced
                // result.
                label1.Text = compStr;
                // This single character decides the replacement. Each inner switch compares it
                // against the ring of the active key.
                char lastChar = getLastChar(compStr);
                // Starting from the whole composition keeps every earlier character. A matching
                // case removes one character from the end and appends one, so the length never
                // changes.
                result = new System.Text.StringBuilder(compStr);

                // Each kana row key from AL_A to AL_W has its own ring. Any other activeKey value,
                // such as a Latin-letter key, goes to default, which writes nothing back.
                switch (activeKey)
                {
                    // The A key ring, read forward, is ア イ ウ エ オ ァ ィ ゥ ェ ォ and then back to ア.
                    // Each case below maps a character to the one before it.
                    case ActiveLetter.AL_A:
                        switch (lastChar)
                        {
                            // ア is the head of the ring, so it wraps to the tail ォ. For the
                            // composition カア the result is カォ.
                            case 'ア':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ォ');
                                break;
                            case 'イ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ア');
                                break;
                            case 'ウ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('イ');
                                break;
                            case 'エ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ウ');
                                break;
                            case 'オ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('エ');
                                break;
                            // The small vowels come after the large ones, so ァ steps back to the
                            // last large vowel オ rather than to ォ.
                            case 'ァ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('オ');
                                break;
                            case 'ィ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ァ');
                                break;
                            case 'ゥ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ィ');
                                break;
                            case 'ェ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ゥ');
                                break;
                            case 'ォ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ェ');
                                break;
                        }
                        // When the last character is in none of the cases, no case matched and
                        // result still equals compStr. The string is written back regardless,
                        // unchanged.
                        if (1 == Consts.WinXP)
                        {
                            // On this path the current composition is first cancelled (CPS_CANCEL),
                            // then the conversion mode is set, and only then is the new string
                            // written. The write must stay after both calls, or the cancel would
                            // throw away the string just set.
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            // ConversionKatakana combines the native, katakana, full-shape and roman-input
                            // mode flags, which is full-width katakana input. The English method
                            // passes ConversionFullAlphanumeric instead.
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        // The length argument is a byte count, so the character count is doubled
                        // at two bytes per UTF-16 character: a two-character result such as カォ is
                        // passed as 4. SCS_SETSTR replaces the composition, and the reading-string
                        // arguments stay null and zero.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        // Each ImmGetContext must be paired with one ImmReleaseContext. That is
                        // why this call is repeated at the end of every case rather than made once
                        // after the switch.
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The K key ring is カ キ ク ケ コ, five entries with no small forms, so stepping
                    // back from カ wraps to コ.
                    case ActiveLetter.AL_K:
                        switch (lastChar)
                        {
                            // Example: for the composition コカ the final カ is replaced with コ,
                            // giving ココ.
                            case 'カ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('コ');
                                break;
                            // キ steps back to カ, which is where the ring starts.
                            case 'キ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('カ');
                                break;
                            case 'ク':
                                result.Remove(result.Length - 1, 1);
                                result.Append('キ');
                                break;
                            case 'ケ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ク');
                                break;
                            case 'コ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ケ');
                                break;
                        }
                        // Every kana row passes the same ConversionKatakana mode, so after any of
                        // these writes the IME stays in full-width katakana input.
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        // Same byte-length rule as for the A key: a three-character result is
                        // passed as 6.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        // Released at the end of the K case, as in every other case.
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The S key ring is サ シ ス セ ソ. サ wraps to ソ, and each other character steps
                    // back one place.
                    case ActiveLetter.AL_S:
                        switch (lastChar)
                        {
                            // Example: for the composition サ alone, the result is ソ.
                            case 'サ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ソ');
                                break;
                            case 'シ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('サ');
                                break;
                            case 'ス':
                                result.Remove(result.Length - 1, 1);
                                result.Append('シ');
                                break;
                            case 'セ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ス');
                                break;
                            case 'ソ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('セ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        // The string is written back even when the last character was not an S-row
                        // kana, in which case the composition is set to its own text.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The T key ring has six entries, タ チ ツ テ ト ッ, with the small ッ placed after
                    // ト.
                    case ActiveLetter.AL_T:
                        switch (lastChar)
                        {
                            // Because ッ closes the ring, タ wraps to ッ. For the composition ツタ the
                            // result is ツッ.
                            case 'タ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ッ');
                                break;
                            case 'チ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('タ');
                                break;
                            case 'ツ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('チ');
                                break;
                            case 'テ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ツ');
                                break;
                            case 'ト':
                                result.Remove(result.Length - 1, 1);
                                result.Append('テ');
                                break;
                            // ッ steps back to ト, the last large kana of the row.
                            case 'ッ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ト');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The N key ring is ナ ニ ヌ ネ ノ. ナ wraps to ノ.
                    case ActiveLetter.AL_N:
                        switch (lastChar)
                        {
                            // Example: for the composition カナ the result is カノ.
                            case 'ナ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ノ');
                                break;
                            case 'ニ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ナ');
                                break;
                            case 'ヌ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ニ');
                                break;
                            case 'ネ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヌ');
                                break;
                            case 'ノ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ネ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        // The same write with the doubled length follows for the N row.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The H key ring is ハ ヒ フ ヘ ホ. ハ wraps to ホ, and there are no voiced or
                    // semi-voiced forms in this ring.
                    case ActiveLetter.AL_H:
                        switch (lastChar)
                        {
                            // Example: for the composition ヒハ the result is ヒホ.
                            case 'ハ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ホ');
                                break;
                            case 'ヒ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ハ');
                                break;
                            case 'フ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヒ');
                                break;
                            case 'ヘ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('フ');
                                break;
                            case 'ホ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヘ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The M key ring is マ ミ ム メ モ. マ wraps to モ.
                    case ActiveLetter.AL_M:
                        switch (lastChar)
                        {
                            // Example: for the composition マ the result is モ, and a second call
                            // turns it into メ.
                            case 'マ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('モ');
                                break;
                            case 'ミ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('マ');
                                break;
                            case 'ム':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ミ');
                                break;
                            case 'メ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ム');
                                break;
                            case 'モ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('メ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The Y key ring is ヤ ユ ヨ followed by the small ャ ュ ョ. There are six entries
                    // and no kana for the missing vowels.
                    case ActiveLetter.AL_Y:
                        switch (lastChar)
                        {
                            // ヤ wraps to the last small form ョ.
                            case 'ヤ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ョ');
                                break;
                            case 'ユ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヤ');
                                break;
                            case 'ヨ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ユ');
                                break;
                            // ャ is the first small form, so it steps back to the last large kana
                            // ヨ.
                            case 'ャ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヨ');
                                break;
                            case 'ュ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ャ');
                                break;
                            case 'ョ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ュ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The R key ring is ラ リ ル レ ロ. ラ wraps to ロ.
                    case ActiveLetter.AL_R:
                        switch (lastChar)
                        {
                            // Example: for the composition ラ the result is ロ.
                            case 'ラ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ロ');
                                break;
                            case 'リ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ラ');
                                break;
                            case 'ル':
                                result.Remove(result.Length - 1, 1);
                                result.Append('リ');
                                break;
                            case 'レ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ル');
                                break;
                            case 'ロ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('レ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The W key ring has twelve entries: ワ ヲ ン ヮ 、 。 ー ・ ～ ！ ？ and a full-width
                    // space, after which it returns to ワ. Kana, punctuation and the space all
                    // share this key.
                    case ActiveLetter.AL_W:
                        switch (lastChar)
                        {
                            // ワ is the head of the ring, so it wraps to the full-width space,
                            // which is the last entry.
                            case 'ワ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('　');
                                break;
                            case 'ヲ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ワ');
                                break;
                            case 'ン':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヲ');
                                break;
                            case 'ヮ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ン');
                                break;
                            // The punctuation marks are part of the same ring, so 、 steps back to
                            // the small ヮ.
                            case '、':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ヮ');
                                break;
                            case '。':
                                result.Remove(result.Length - 1, 1);
                                result.Append('、');
                                break;
                            // Example: ー steps back to 。, and a further step would give 、.
                            case 'ー':
                                result.Remove(result.Length - 1, 1);
                                result.Append('。');
                                break;
                            case '・':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ー');
                                break;
                            // The full-width space steps back to ？. From there the backward order
                            // runs ？ ！ ～ ・ ー.
                            case '　':
                                result.Remove(result.Length - 1, 1);
                                result.Append('？');
                                break;
                            case '～':
                                result.Remove(result.Length - 1, 1);
                                result.Append('・');
                                break;
                            // ！ steps back to ～, and ？ steps back to ！ in the next case.
                            case '！':
                                result.Remove(result.Length - 1, 1);
                                result.Append('～');
                                break;
                            case '？':
                                result.Remove(result.Length - 1, 1);
                                result.Append('！');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionKatakana, SentencePhrasePredict);
                        }
                        // The same write with the doubled length follows for the W row. For a
                        // result of 、 the length passed is 2.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // Keys with no kana ring here leave the composition untouched and only release
                    // the context, with no mode change or write.
                    default:
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                }
            }
            else
            {
                // Reached when compLen is zero or less. The context is released without reading or
                // writing anything.
                ImmReleaseContext(imeTextBox_Text.Handle, context);
            }
        }



        //前の全角英字に変換する
        private void PressPrevEnglish()
        {
            // Same IMM input context handle as in the kana method. It is released once on each
            // path.
            int context;
            int compLen;
            string compStr;
            System.Text.StringBuilder result;

            // The context again comes from the text box's window handle, so the same composition
            // is involved as in PressPrevKatakana.
            context = ImmGetContext(imeTextBox_Text.Handle);
            // Size-only query, as in the kana method. Zero means there is nothing to step back.
            compLen = ImmGetCompositionString(context, GCS_COMPSTR, null, 0);

            if (0 < compLen)
            {
                // Reads the composition using the byte size just reported.
                compStr = GetImeCompositionString(context, compLen);
                // label1 again shows the composition as it was before the step.
                label1.Text = compStr;
                // Only the final character selects the replacement. It is compared against
                // full-width Latin letters, so a half-width letter matches no case.
                char lastChar = getLastChar(compStr);
                // The full composition is kept so that only its last character changes. The length
                // stays the same after Remove and Append.
                result = new System.Text.StringBuilder(compStr);

                // Only the eight letter keys from AL_ABC to AL_WXYZ have rings here. Kana keys and
                // any other activeKey value go to default.
                switch (activeKey)
                {
                    // The ABC key ring runs uppercase and then lowercase: Ａ Ｂ Ｃ ａ ｂ ｃ, then back
                    // to Ａ.
                    case ActiveLetter.AL_ABC:
                        switch (lastChar)
                        {
                            // Ａ wraps to the last lowercase ｃ. For the composition ＢＡ the result
                            // is Ｂｃ.
                            case 'Ａ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｃ');
                                break;
                            case 'Ｂ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ａ');
                                break;
                            case 'Ｃ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｂ');
                                break;
                            // ａ is the first lowercase entry, so it steps back to the last
                            // uppercase Ｃ.
                            case 'ａ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｃ');
                                break;
                            case 'ｂ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ａ');
                                break;
                            case 'ｃ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｂ');
                                break;
                        }
                        // This uses the same Consts.WinXP test as the kana method, so both methods
                        // either change the IME mode before writing or both skip it.
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            // ConversionFullAlphanumeric is the full-shape flag alone, without native mode, which is
                            // full-width alphanumeric input. That matches the Ａ–ｚ characters this
                            // method writes.
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        // The length argument is again a byte count of two per character: a
                        // two-character result such as Ｂｃ is passed as 4.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        // Released at the end of the ABC case, matching the release in every other
                        // case.
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The DEF key ring is Ｄ Ｅ Ｆ ｄ ｅ ｆ. Ｄ wraps to ｆ, and ｄ steps back to Ｆ.
                    case ActiveLetter.AL_DEF:
                        switch (lastChar)
                        {
                            // Example: for the composition Ｄ the result is ｆ, and a second call
                            // gives ｅ.
                            case 'Ｄ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｆ');
                                break;
                            case 'Ｅ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｄ');
                                break;
                            case 'Ｆ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｅ');
                                break;
                            case 'ｄ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｆ');
                                break;
                            case 'ｅ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｄ');
                                break;
                            case 'ｆ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｅ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The GHI key ring is Ｇ Ｈ Ｉ ｇ ｈ ｉ. Ｇ wraps to ｉ, and ｇ steps back to Ｉ.
                    case ActiveLetter.AL_GHI:
                        switch (lastChar)
                        {
                            // Example: for the composition ＨＧ the result is Ｈｉ.
                            case 'Ｇ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｉ');
                                break;
                            case 'Ｈ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｇ');
                                break;
                            case 'Ｉ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｈ');
                                break;
                            case 'ｇ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｉ');
                                break;
                            case 'ｈ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｇ');
                                break;
                            case 'ｉ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｈ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The JKL key ring is Ｊ Ｋ Ｌ ｊ ｋ ｌ. Ｊ wraps to ｌ, and ｊ steps back to Ｌ.
                    case ActiveLetter.AL_JKL:
                        switch (lastChar)
                        {
                            case 'Ｊ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｌ');
                                break;
                            case 'Ｋ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｊ');
                                break;
                            case 'Ｌ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｋ');
                                break;
                            case 'ｊ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｌ');
                                break;
                            case 'ｋ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｊ');
                                break;
                            case 'ｌ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｋ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The MNO key ring is Ｍ Ｎ Ｏ ｍ ｎ ｏ. Ｍ wraps to ｏ, and ｍ steps back to Ｏ.
                    case ActiveLetter.AL_MNO:
                        switch (lastChar)
                        {
                            // Example: for the composition ｏＭ the result is ｏｏ.
                            case 'Ｍ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｏ');
                                break;
                            case 'Ｎ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｍ');
                                break;
                            case 'Ｏ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｎ');
                                break;
                            case 'ｍ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｏ');
                                break;
                            case 'ｎ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｍ');
                                break;
                            case 'ｏ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｎ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The PQRS key ring has eight entries because the key carries four letters: Ｐ
                    // Ｑ Ｒ Ｓ ｐ ｑ ｒ ｓ.
                    case ActiveLetter.AL_PQRS:
                        switch (lastChar)
                        {
                            // Ｐ wraps to the last lowercase ｓ, and ｐ steps back to the last
                            // uppercase Ｓ.
                            case 'Ｐ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｓ');
                                break;
                            case 'Ｑ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｐ');
                                break;
                            case 'Ｒ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｑ');
                                break;
                            case 'Ｓ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｒ');
                                break;
                            case 'ｐ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｓ');
                                break;
                            case 'ｑ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｐ');
                                break;
                            case 'ｒ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｑ');
                                break;
                            case 'ｓ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｒ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        // For the write, a one-character result such as ｓ is passed with a length
                        // of 2.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The TUV key ring is Ｔ Ｕ Ｖ ｔ ｕ ｖ. Ｔ wraps to ｖ, and ｔ steps back to Ｖ.
                    case ActiveLetter.AL_TUV:
                        switch (lastChar)
                        {
                            case 'Ｔ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｖ');
                                break;
                            case 'Ｕ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｔ');
                                break;
                            case 'Ｖ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｕ');
                                break;
                            case 'ｔ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｖ');
                                break;
                            case 'ｕ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｔ');
                                break;
                            case 'ｖ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｕ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // The WXYZ key ring also has eight entries: Ｗ Ｘ Ｙ Ｚ ｗ ｘ ｙ ｚ.
                    case ActiveLetter.AL_WXYZ:
                        switch (lastChar)
                        {
                            // Ｗ wraps to ｚ. For the composition ＡＷ the result is Ａｚ.
                            case 'Ｗ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｚ');
                                break;
                            case 'Ｘ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｗ');
                                break;
                            case 'Ｙ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｘ');
                                break;
                            case 'Ｚ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｙ');
                                break;
                            // ｗ is the first lowercase entry, so it steps back to Ｚ.
                            case 'ｗ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('Ｚ');
                                break;
                            case 'ｘ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｗ');
                                break;
                            case 'ｙ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｘ');
                                break;
                            case 'ｚ':
                                result.Remove(result.Length - 1, 1);
                                result.Append('ｙ');
                                break;
                        }
                        if (1 == Consts.WinXP)
                        {
                            ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(context, ConversionFullAlphanumeric, SentencePhrasePredict);
                        }
                        // Written back even when the last character was not a W to Z letter, in
                        // which case the composition keeps its own text.
                        ImmSetCompositionString(context, SCS_SETSTR, result, result.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                    // Keys without a letter ring here, including the kana keys handled by
                    // PressPrevKatakana, only release the context.
                    default:
                        ImmReleaseContext(imeTextBox_Text.Handle, context);
                        break;
                }
            }
            else
            {
                // Reached when there is no composition. The context is released without any read,
                // mode change or write.
                ImmReleaseContext(imeTextBox_Text.Handle, context);
            }
        }
    }
}
