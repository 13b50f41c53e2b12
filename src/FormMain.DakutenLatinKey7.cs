/*
 * Edits the pending IME composition of imeTextBox_Text for multi-tap input: the Press7 methods
 * append a group's first character or advance the final character through its group, and the
 * PressDakuten methods flip the case of a final Latin letter or append '*'. The methods share one
 * sequence: take the context, measure and read the composition, build new text in a StringBuilder,
 * cancel the composition and force a conversion mode only when Consts.WinXP is 1, write the text
 * back with SCS_SETSTR, then release the context. The activeKey field carries state between
 * presses: Press7 letter methods set it, dakuten letter methods read it, and number methods reset
 * it to AL_NONE.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace KeitaiKeyBoard
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Flips the case of a final full-width Latin letter in the composition, but only for
        /// letters of the group held in activeKey. activeKey is read here and never changed, so a
        /// following Press7English still sees AL_PQRS and keeps cycling from the flipped letter.
        /// With composition "ＡＰ" and AL_PQRS, this method gives "Ａｐ", and the next Press7English
        /// turns that into "Ａｑ". In every letter case the composition is written back, even when no
        /// letter matched.
        /// </summary>
        private void PressDakutenEnglish()
        {
            // Every branch below, including the default case and the empty-composition path,
            // releases the context taken here with ImmReleaseContext, so any new return path needs
            // its own release as well.
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            // With a null buffer and zero length, this call only reports the size of the pending
            // composition string and copies nothing. That size is then handed to
            // GetImeCompositionString so it can read the text.
            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);
            // When there is no pending composition, nothing is changed.
            if (0 < iComp)
            {
				string compStr = GetImeCompositionString(
						hIMC, iComp);
                // label1 shows the composition as it was read, before this press rewrites it, not
                // the text written back below.
                label1.Text = compStr;
                // The builder starts as a copy of the composition. Only its final character is
                // ever replaced, so all earlier characters reach the IME unchanged.
                System.Text.StringBuilder s = new StringBuilder(compStr);
                // The inner switches compare this character against the active group's letters. On
                // a match they drop the builder's final character and append the opposite-case
                // form in its place.
                char last = this.getLastChar(compStr);
                // When activeKey is not one of the letter groups, no case applies, so the IME is
                // left untouched.
                switch (this.activeKey)
                {
                    // In the ABC group, Ａ, Ｂ and Ｃ become ａ, ｂ and ｃ and back again, so two
                    // presses restore the original letter. A final letter outside the group, such
                    // as Ｄ while activeKey is AL_ABC, matches no case and leaves the builder as it
                    // was.
                    case ActiveLetter.AL_ABC:

                        switch (last)
                        {
                            case 'Ａ':
                                // Remove followed by Append keeps the length the same. For "ＨＩＡ"
                                // the builder becomes "ＨＩ" and then "ＨＩａ".
                                s.Remove(s.Length - 1, 1);
                                s.Append('ａ');
                                break;
                            case 'Ｂ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｂ');
                                break;
                            case 'Ｃ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｃ');
                                break;
                            case 'ａ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ａ');
                                break;
                            case 'ｂ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｂ');
                                break;
                            case 'ｃ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｃ');
                                break;
                        }
                        // Only when Consts.WinXP is 1 is the pending composition cancelled and the
                        // conversion mode set to full-width shape with phrase prediction before
                        // the new text is written. For any other value, the composition is
                        // replaced in place under whatever conversion mode is already active.
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        // SCS_SETSTR replaces the whole composition with the builder's text. The
                        // length argument counts bytes at two per UTF-16 character, so "ＨＩａ" with
                        // length 3 is passed as 6.
                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        // Each case releases the context itself rather than once after the switch,
                        // which is why the default case must also release on its own.
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // The DEF group repeats the remove-and-append pattern with its own letters.
                    // With activeKey AL_DEF, a final Ｅ becomes ｅ, while a final Ａ stays Ａ.
                    case ActiveLetter.AL_DEF:

                        switch (last)
                        {
                            case 'Ｄ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｄ');
                                break;
                            case 'Ｅ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｅ');
                                break;
                            case 'Ｆ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｆ');
                                break;
                            case 'ｄ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｄ');
                                break;
                            case 'ｅ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｅ');
                                break;
                            case 'ｆ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｆ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // With activeKey AL_GHI and composition "ＨＩ", the final Ｉ becomes ｉ and the
                    // result is "Ｈｉ". The earlier Ｈ is not in the replaced position and keeps its
                    // case.
                    case ActiveLetter.AL_GHI:
                        switch (last)
                        {
                            case 'Ｇ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｇ');
                                break;
                            case 'Ｈ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｈ');
                                break;
                            case 'Ｉ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｉ');
                                break;
                            case 'ｇ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｇ');
                                break;
                            case 'ｈ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｈ');
                                break;
                            case 'ｉ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｉ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // Which case applies is chosen only by activeKey. The code never inspects the
                    // final character to find its group.
                    case ActiveLetter.AL_JKL:
                        switch (last)
                        {
                            case 'Ｊ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｊ');
                                break;
                            case 'Ｋ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｋ');
                                break;
                            case 'Ｌ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｌ');
                                break;
                            case 'ｊ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｊ');
                                break;
                            case 'ｋ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｋ');
                                break;
                            case 'ｌ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｌ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // The MNO case holds only Ｍ, Ｎ, Ｏ and their lower-case forms, so with AL_MNO a
                    // final Ｐ is written back exactly as it was.
                    case ActiveLetter.AL_MNO:
                        switch (last)
                        {
                            case 'Ｍ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｍ');
                                break;
                            case 'Ｎ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｎ');
                                break;
                            case 'Ｏ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｏ');
                                break;
                            case 'ｍ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｍ');
                                break;
                            case 'ｎ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｎ');
                                break;
                            case 'ｏ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｏ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // The PQRS group has four letters, giving eight cases here. They are the
                    // letters Press7English cycles through, so any letter it produced can be
                    // flipped, while the ７ it can leave at the end matches nothing and is kept.
                    case ActiveLetter.AL_PQRS:
                        switch (last)
                        {
                            case 'Ｐ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｐ');
                                break;
                            case 'Ｑ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｑ');
                                break;
                            case 'Ｒ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｒ');
                                break;
                            case 'Ｓ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｓ');
                                break;
                            case 'ｐ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｐ');
                                break;
                            case 'ｑ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｑ');
                                break;
                            case 'ｒ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｒ');
                                break;
                            case 'ｓ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｓ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_TUV:
                        switch (last)
                        {
                            case 'Ｔ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｔ');
                                break;
                            case 'Ｕ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｕ');
                                break;
                            case 'Ｖ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｖ');
                                break;
                            case 'ｔ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｔ');
                                break;
                            case 'ｕ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｕ');
                                break;
                            case 'ｖ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｖ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // WXYZ likewise covers four letters in both cases, so this group has eight
                    // cases in all.
                    case ActiveLetter.AL_WXYZ:

                        switch (last)
                        {
                            case 'Ｗ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｗ');
                                break;
                            case 'Ｘ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｘ');
                                break;
                            case 'Ｙ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｙ');
                                break;
                            case 'Ｚ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('ｚ');
                                break;
                            case 'ｗ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｗ');
                                break;
                            case 'ｘ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｘ');
                                break;
                            case 'ｙ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｙ');
                                break;
                            case 'ｚ':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Ｚ');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // Any activeKey outside the seven letter groups, such as AL_NONE after a
                    // number press, skips the rewrite. Only the context is released, so neither
                    // the composition nor the conversion mode is touched.
                    default:
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
                        break;
                }
            }
            else
            {
                // This branch runs when the size query returned zero or less. The context is still
                // released here.
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
            }
        }

        /// <summary>
        /// Works like the full-width method but on half-width ASCII letters. It uses the same group
        /// selection through activeKey and the same replace-final-character step. On the WinXP
        /// path, however, it forces alphanumeric mode instead of full-width. Full-width letters
        /// never match these cases, so a composition ending in Ａ is written back unchanged.
        /// </summary>
        private void PressDakutenAscii()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);
            // As in the full-width version, an empty composition changes nothing.
            if (0 < iComp)
            {
				string compStr = GetImeCompositionString(
						hIMC, iComp);
                // As in the full-width method, label1 receives the text as read, before any case
                // flip.
                label1.Text = compStr;
                System.Text.StringBuilder s = new StringBuilder(compStr);
                char last = this.getLastChar(compStr);
                switch (this.activeKey)
                {
                    // Case flipping uses plain ASCII pairs. With activeKey AL_PQRS, "hiP" becomes
                    // "hip", and another press gives "hiP" again.
                    case ActiveLetter.AL_ABC:

                        switch (last)
                        {
                            case 'A':
                                s.Remove(s.Length - 1, 1);
                                s.Append('a');
                                break;
                            case 'B':
                                s.Remove(s.Length - 1, 1);
                                s.Append('b');
                                break;
                            case 'C':
                                s.Remove(s.Length - 1, 1);
                                s.Append('c');
                                break;
                            case 'a':
                                s.Remove(s.Length - 1, 1);
                                s.Append('A');
                                break;
                            case 'b':
                                s.Remove(s.Length - 1, 1);
                                s.Append('B');
                                break;
                            case 'c':
                                s.Remove(s.Length - 1, 1);
                                s.Append('C');
                                break;
                        }
                        // The WinXP path sets IME_CMODE_ALPHANUMERIC, the same mode Press7Ascii
                        // sets, so a flipped letter is written under the mode it was typed in.
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        // The byte length is taken from the builder after the flip. A flip keeps
                        // the character count, so "hip" is passed as 6.
                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_DEF:

                        switch (last)
                        {
                            case 'D':
                                s.Remove(s.Length - 1, 1);
                                s.Append('d');
                                break;
                            case 'E':
                                s.Remove(s.Length - 1, 1);
                                s.Append('e');
                                break;
                            case 'F':
                                s.Remove(s.Length - 1, 1);
                                s.Append('f');
                                break;
                            case 'd':
                                s.Remove(s.Length - 1, 1);
                                s.Append('D');
                                break;
                            case 'e':
                                s.Remove(s.Length - 1, 1);
                                s.Append('E');
                                break;
                            case 'f':
                                s.Remove(s.Length - 1, 1);
                                s.Append('F');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_GHI:
                        switch (last)
                        {
                            case 'G':
                                s.Remove(s.Length - 1, 1);
                                s.Append('g');
                                break;
                            case 'H':
                                s.Remove(s.Length - 1, 1);
                                s.Append('h');
                                break;
                            case 'I':
                                s.Remove(s.Length - 1, 1);
                                s.Append('i');
                                break;
                            case 'g':
                                s.Remove(s.Length - 1, 1);
                                s.Append('G');
                                break;
                            case 'h':
                                s.Remove(s.Length - 1, 1);
                                s.Append('H');
                                break;
                            case 'i':
                                s.Remove(s.Length - 1, 1);
                                s.Append('I');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_JKL:
                        switch (last)
                        {
                            case 'J':
                                s.Remove(s.Length - 1, 1);
                                s.Append('j');
                                break;
                            case 'K':
                                s.Remove(s.Length - 1, 1);
                                s.Append('k');
                                break;
                            case 'L':
                                s.Remove(s.Length - 1, 1);
                                s.Append('l');
                                break;
                            case 'j':
                                s.Remove(s.Length - 1, 1);
                                s.Append('J');
                                break;
                            case 'k':
                                s.Remove(s.Length - 1, 1);
                                s.Append('K');
                                break;
                            case 'l':
                                s.Remove(s.Length - 1, 1);
                                s.Append('L');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_MNO:
                        switch (last)
                        {
                            case 'M':
                                s.Remove(s.Length - 1, 1);
                                s.Append('m');
                                break;
                            case 'N':
                                s.Remove(s.Length - 1, 1);
                                s.Append('n');
                                break;
                            case 'O':
                                s.Remove(s.Length - 1, 1);
                                s.Append('o');
                                break;
                            case 'm':
                                s.Remove(s.Length - 1, 1);
                                s.Append('M');
                                break;
                            case 'n':
                                s.Remove(s.Length - 1, 1);
                                s.Append('N');
                                break;
                            case 'o':
                                s.Remove(s.Length - 1, 1);
                                s.Append('O');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // These are the letters Press7Ascii cycles through. The '7' that cycle can
                    // leave at the end has no case here and is written back as it is.
                    case ActiveLetter.AL_PQRS:
                        switch (last)
                        {
                            case 'P':
                                s.Remove(s.Length - 1, 1);
                                s.Append('p');
                                break;
                            case 'Q':
                                s.Remove(s.Length - 1, 1);
                                s.Append('q');
                                break;
                            case 'R':
                                s.Remove(s.Length - 1, 1);
                                s.Append('r');
                                break;
                            case 'S':
                                s.Remove(s.Length - 1, 1);
                                s.Append('s');
                                break;
                            case 'p':
                                s.Remove(s.Length - 1, 1);
                                s.Append('P');
                                break;
                            case 'q':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Q');
                                break;
                            case 'r':
                                s.Remove(s.Length - 1, 1);
                                s.Append('R');
                                break;
                            case 's':
                                s.Remove(s.Length - 1, 1);
                                s.Append('S');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_TUV:
                        switch (last)
                        {
                            case 'T':
                                s.Remove(s.Length - 1, 1);
                                s.Append('t');
                                break;
                            case 'U':
                                s.Remove(s.Length - 1, 1);
                                s.Append('u');
                                break;
                            case 'V':
                                s.Remove(s.Length - 1, 1);
                                s.Append('v');
                                break;
                            case 't':
                                s.Remove(s.Length - 1, 1);
                                s.Append('T');
                                break;
                            case 'u':
                                s.Remove(s.Length - 1, 1);
                                s.Append('U');
                                break;
                            case 'v':
                                s.Remove(s.Length - 1, 1);
                                s.Append('V');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    case ActiveLetter.AL_WXYZ:

                        switch (last)
                        {
                            case 'W':
                                s.Remove(s.Length - 1, 1);
                                s.Append('w');
                                break;
                            case 'X':
                                s.Remove(s.Length - 1, 1);
                                s.Append('x');
                                break;
                            case 'Y':
                                s.Remove(s.Length - 1, 1);
                                s.Append('y');
                                break;
                            case 'Z':
                                s.Remove(s.Length - 1, 1);
                                s.Append('z');
                                break;
                            case 'w':
                                s.Remove(s.Length - 1, 1);
                                s.Append('W');
                                break;
                            case 'x':
                                s.Remove(s.Length - 1, 1);
                                s.Append('X');
                                break;
                            case 'y':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Y');
                                break;
                            case 'z':
                                s.Remove(s.Length - 1, 1);
                                s.Append('Z');
                                break;
                        }
                        if (Consts.WinXP == 1)
                        {
                            ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                            ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                                IME_SMODE_PHRASEPREDICT);
                        }

                        ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                        break;
                    // Groups that are not handled, including AL_NONE, only release the context.
                    default:
                        ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
                        break;
                }
            }
            else
            {
                // Nothing is pending, so only the context is released.
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
            }
        }

        /// <summary>
        /// Appends '*' to the composition for number input. Unlike the letter methods, it neither
        /// checks the composition size nor looks at the final character, so the symbol is added
        /// after whatever GetImeCompositionString returns.
        /// </summary>
        private void PressDakutenNumber()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            // iComp goes straight to the read without the positive-size check that the dakuten
            // letter methods make.
            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);
			string compStr = GetImeCompositionString(
					hIMC, iComp);
            System.Text.StringBuilder s = new StringBuilder(compStr);

            // The method appends rather than replaces, so repeated presses accumulate: "12"
            // becomes "12*" and then "12**".
            s.Append('*');

            // On the WinXP path the mode forced here is alphanumeric, the same as in the other
            // number and ASCII methods.
            if (Consts.WinXP == 1)
            {
                ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                    IME_SMODE_PHRASEPREDICT);
            }

            ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
            ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

            // Resetting activeKey to AL_NONE means the next Press7 letter press starts a new
            // character instead of cycling the old one. A following dakuten letter press falls to
            // its default case. Unlike Press7Number, no KEY_RIGHT is sent here.
            activeKey = ActiveLetter.AL_NONE;
        }

        /// <summary>
        /// Multi-tap entry for the ま row in hiragana. When activeKey is already AL_M and a
        /// composition is pending, the final character steps through ま, み, む, め, も and back to ま.
        /// Otherwise ま is appended as a new character and activeKey becomes AL_M, so the next press
        /// cycles it.
        /// </summary>
        private void Press7Hiragana()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);

            // Both conditions are required. With AL_M but no pending composition there is nothing
            // to cycle, so ま is appended instead. If activeKey is AL_PQRS from Latin input, a
            // press here also appends ま rather than cycling.
            if (this.activeKey == ActiveLetter.AL_M && iComp > 0)
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                // label1 is updated only in this cycling branch. The append branch leaves it
                // unchanged.
                label1.Text = compStr;
                System.Text.StringBuilder s = new StringBuilder(compStr);
                char last = this.getLastChar(compStr);
                // Five presses return to the start: "かま" becomes "かみ", "かむ", "かめ", "かも" and then
                // "かま" again. A final character outside the row, such as か, matches no case, and
                // the composition is written back unchanged.
                switch (last)
                {
                    case 'ま':
                        s.Remove(s.Length - 1, 1);
                        s.Append('み');
                        break;
                    case 'み':
                        s.Remove(s.Length - 1, 1);
                        s.Append('む');
                        break;
                    case 'む':
                        s.Remove(s.Length - 1, 1);
                        s.Append('め');
                        break;
                    case 'め':
                        s.Remove(s.Length - 1, 1);
                        s.Append('も');
                        break;
                    case 'も':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ま');
                        break;
                }
                // On the WinXP path, full-width, Roman and native modes are set together without
                // the katakana flag. The append branch sets the same flags, so both branches leave
                // the IME in one mode.
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE |
                        IME_CMODE_ROMAN |
                        IME_CMODE_NATIVE,
                        IME_SMODE_PHRASEPREDICT);
                }

                // A kana replaced by another kana keeps the builder's length, so "かみ" is passed as
                // 4 bytes.
                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                // This branch runs when activeKey is not AL_M or the size query reported no
                // composition. The new kana is added after the text read with that size.
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                System.Text.StringBuilder s = new StringBuilder(compStr);

                // ま is the first state of the cycle, so it is the character the next press
                // advances.
                s.Append('ま');

                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE |
                        IME_CMODE_ROMAN |
                        IME_CMODE_NATIVE,
                        IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                // The key press is sent only after the composition has been written and the
                // context released. The cycling branch sends no key.
                KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
                // Setting AL_M here is what sends the next press of this key into the cycling
                // branch.
                this.activeKey = ActiveLetter.AL_M;
            }
        }
        /// <summary>
        /// Uses the same multi-tap scheme as Press7Hiragana, but with katakana マ, ミ, ム, メ, モ. It
        /// shares the AL_M state, so a press after a hiragana ま with a pending composition takes
        /// the cycling branch, finds no katakana match and writes the text back unchanged.
        /// </summary>
        private void Press7Katakana()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);

            if (this.activeKey == ActiveLetter.AL_M && iComp > 0)
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
				label1.Text = compStr;
                System.Text.StringBuilder s = new StringBuilder(compStr);
                char last = this.getLastChar(compStr);
                switch (last)
                {
                    case 'マ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ミ');
                        break;
                    case 'ミ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ム');
                        break;
                    case 'ム':
                        s.Remove(s.Length - 1, 1);
                        s.Append('メ');
                        break;
                    case 'メ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('モ');
                        break;
                    case 'モ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('マ');
                        break;
                }
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // Adding IME_CMODE_KATAKANA to the hiragana flag set puts the IME into
                    // full-width katakana on the WinXP path.
                    ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE |
                        IME_CMODE_KATAKANA |
                        IME_CMODE_NATIVE |
                        IME_CMODE_ROMAN,
                        IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                System.Text.StringBuilder s = new StringBuilder(compStr);

                // マ starts the katakana cycle, so the next press with AL_M turns it into ミ.
                s.Append('マ');

                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE |
                        IME_CMODE_KATAKANA |
                        IME_CMODE_NATIVE |
                        IME_CMODE_ROMAN,
                        IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
                // As in the hiragana method, the state after appending is AL_M.
                this.activeKey = ActiveLetter.AL_M;
            }
        }

        /// <summary>
        /// Full-width Latin entry for the PQRS group. With activeKey AL_PQRS and a pending
        /// composition, the final character advances one step through nine states. Otherwise Ｐ is
        /// appended, KEY_RIGHT is sent and activeKey becomes AL_PQRS.
        /// </summary>
        private void Press7English()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);

            // Press7Ascii sets the same AL_PQRS value. After an ASCII P, this branch is therefore
            // taken but finds no full-width match, and it writes the composition back unchanged.
            if (activeKey == ActiveLetter.AL_PQRS && iComp > 0)
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                label1.Text = compStr;
                System.Text.StringBuilder s = new StringBuilder(compStr);
                char last = this.getLastChar(compStr);
                // The cycle runs Ｐ, Ｑ, Ｒ, Ｓ, ｐ, ｑ, ｒ, ｓ, ７ and back to Ｐ, so nine presses after
                // the first Ｐ return to it. The fifth press of the key overall turns Ｓ into ｐ.
                switch (last)
                {
                    case 'Ｐ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('Ｑ');
                        break;
                    case 'Ｑ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('Ｒ');
                        break;
                    case 'Ｒ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('Ｓ');
                        break;
                    case 'Ｓ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ｐ');
                        break;
                    case 'ｐ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ｑ');
                        break;
                    case 'ｑ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ｒ');
                        break;
                    case 'ｒ':
                        s.Remove(s.Length - 1, 1);
                        s.Append('ｓ');
                        break;
                    case 'ｓ':
                        s.Remove(s.Length - 1, 1);
                        // The digit here is the full-width ７, which matches the full-width
                        // letters. The next case turns it back into Ｐ.
                        s.Append('７');
                        break;
                    case '７':
                        s.Remove(s.Length - 1, 1);
                        s.Append('Ｐ');
                        break;
                }
                // Full-width shape is forced on the WinXP path, the same mode PressDakutenEnglish
                // sets, so case flips and cycling share one mode.
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
					ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
						IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                System.Text.StringBuilder s = new StringBuilder(compStr);

                // Ｐ is the first state of the cycle, so it is the character the next press
                // advances.
                s.Append('Ｐ');

                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, IME_CMODE_FULLSHAPE,
                        IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
                // AL_PQRS sends the next press into the cycling branch. It also tells
                // PressDakutenEnglish which letters it may flip.
                this.activeKey = ActiveLetter.AL_PQRS;
            }
        }
        /// <summary>
        /// Half-width version of Press7English. It uses the same nine-step cycle over P, Q, R, S,
        /// p, q, r, s, 7 and the same AL_PQRS state. On the WinXP path it sets
        /// IME_CMODE_ALPHANUMERIC instead of full-width.
        /// </summary>
        private void Press7Ascii()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);

            if (activeKey == ActiveLetter.AL_PQRS && iComp > 0)
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                label1.Text = compStr;
                System.Text.StringBuilder s = new StringBuilder(compStr);
                char last = this.getLastChar(compStr);
                // With AL_PQRS set and composition "ab7", the '7' case wraps around and the result
                // is "abP". A full-width final letter matches nothing and is kept.
                switch (last)
                {
                    case 'P':
                        s.Remove(s.Length - 1, 1);
                        s.Append('Q');
                        break;
                    case 'Q':
                        s.Remove(s.Length - 1, 1);
                        s.Append('R');
                        break;
                    case 'R':
                        s.Remove(s.Length - 1, 1);
                        s.Append('S');
                        break;
                    case 'S':
                        s.Remove(s.Length - 1, 1);
                        s.Append('p');
                        break;
                    case 'p':
                        s.Remove(s.Length - 1, 1);
                        s.Append('q');
                        break;
                    case 'q':
                        s.Remove(s.Length - 1, 1);
                        s.Append('r');
                        break;
                    case 'r':
                        s.Remove(s.Length - 1, 1);
                        s.Append('s');
                        break;
                    case 's':
                        s.Remove(s.Length - 1, 1);
                        // The half-width digit '7' ends the cycle, and the case below turns it
                        // back into 'P'.
                        s.Append('7');
                        break;
                    case '7':
                        s.Remove(s.Length - 1, 1);
                        s.Append('P');
                        break;
                }
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    // This mode matches the one PressDakutenAscii sets, so the two methods can
                    // alternate on one composition under a single conversion mode.
                    ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                        IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
            }
            else
            {
                string compStr = GetImeCompositionString(
                        hIMC, iComp);
                System.Text.StringBuilder s = new StringBuilder(compStr);

                s.Append('P');

                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                        IME_SMODE_PHRASEPREDICT);
                }

                ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

                // This mirrors the other append branches: the key press is sent after the write,
                // then activeKey is set so the next press cycles.
                KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
                this.activeKey = ActiveLetter.AL_PQRS;
            }
        }
        /// <summary>
        /// Appends the digit 7 with no cycling and no size check, so "12" becomes "127". Like the
        /// letter append branches, it sends KEY_RIGHT after the write. Unlike them, it clears
        /// activeKey to AL_NONE, so any following Press7 letter press starts a fresh character.
        /// </summary>
        private void Press7Number()
        {
            int hIMC = ImmGetContext(imeTextBox_Text.Handle);

            int iComp = ImmGetCompositionString(hIMC,
                GCS_COMPSTR, null, 0);
            // iComp is passed to the read even when the size query reported nothing pending.
            string compStr = GetImeCompositionString(
                    hIMC, iComp);
            System.Text.StringBuilder s = new StringBuilder(compStr);

            s.Append('7');

            if (Consts.WinXP == 1)
            {
                ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC,
                    IME_SMODE_PHRASEPREDICT);
            }

            ImmSetCompositionString(hIMC, SCS_SETSTR, s, s.Length * 2, null, 0);
            ImmReleaseContext(imeTextBox_Text.Handle, hIMC);

            KeySend.SendInputKeyUpDown(Consts.KEY_RIGHT);
            // Clearing activeKey also means a dakuten letter press right after a digit falls to
            // its default case and leaves the composition alone.
            activeKey = ActiveLetter.AL_NONE;
        }
    }
}
