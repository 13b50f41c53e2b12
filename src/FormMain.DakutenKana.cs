/*
 * Toggles the last kana of the IME composition in the text box `imeTextBox_Text` between its
 * plain, voiced, semi-voiced or small form. There is one method for hiragana and one for katakana.
 * Each method opens the input context, asks for the composition length, reads the composition
 * through `GetImeCompositionString` and shows it on `label1`. It then picks a row by the form's
 * `activeKey` and a replacement by the last character. The whole edited string is written back
 * with `ImmSetCompositionString`. The two methods share only the form's IME handles, constants and
 * `activeKey` field. Each one opens and releases the context within a single call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace KeitaiKeyBoard
{
	/// <summary>
	/// フォームクラス
	/// </summary>
	public partial class FormMain : Form
	{
		/// <summary>
		/// ひらがな用濁音・半濁音・小文字に切り替え
		/// </summary>
		private void PressDakutenHiragana()
		{
			// The context handle is taken on every press and must be released exactly once. Each
			// outer `switch` case, the default and the else branch do their own
			// `ImmReleaseContext`, so any new branch has to release it too.
			Int32 hIMC = ImmGetContext(imeTextBox_Text.Handle);
			// 日本語変換文字列の長さを取得
			Int32 inStrLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);
			// A query with a null buffer and zero size only asks for the composition's size. A
			// result of zero or less skips to the else branch, so a press while nothing is being
			// composed leaves the text untouched.
			if (inStrLen > 0)
			{
				// `inStrLen` is the raw value from the sizing query above, not a count checked
				// here. Turning it into a string is left to `GetImeCompositionString`.
				String compStr = this.GetImeCompositionString(hIMC, inStrLen);
				// The label shows the composition as it was read, before any toggle. It is set
				// even when the active row falls to the default case and nothing is written back.
				label1.Text = compStr;

				// `ch` alone chooses the inner case. `activeKey` only chooses which table of kana
				// is searched.
				char ch = this.getLastChar(compStr);
				// The builder holds the whole composition, not just the last character, because
				// `SCS_SETSTR` replaces the entire composition string. For example, with "かき" and
				// the K row, the builder becomes "かぎ" and the full two-character string is
				// written.
				StringBuilder sb = new StringBuilder(compStr);

				// Only the A, K, S, T, H, Y and W rows are handled. Any other `activeKey` value
				// reaches the default case, which writes nothing and only releases the context.
				switch (this.activeKey)
				{
					case ActiveLetter.AL_A:
						// The inner switch has no default. When `ch` is not in the row's table,
						// `sb` stays equal to the composition, and the same text is still
						// cancelled and written back below.
						switch (ch)
						{
							// Each vowel pairs with its small form, and the pair works in both
							// directions, so pressing twice returns the original: あ becomes ぁ,
							// then ぁ becomes あ.
							case 'あ':
								// Removing one character at the end and appending the new one
								// swaps only the final kana. For example, "かあ" becomes "かぁ", and
								// everything before it is kept as it was.
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぁ');
								break;
							case 'い':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぃ');
								break;
							case 'う':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぅ');
								break;
							case 'え':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぇ');
								break;
							case 'お':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぉ');
								break;
							case 'ぁ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('あ');
								break;
							case 'ぃ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('い');
								break;
							case 'ぅ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('う');
								break;
							case 'ぇ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('え');
								break;
							case 'ぉ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('お');
								break;
						}
						// The IME is notified and its conversion status set only when Consts.WinXP
						// is 1, and always before the composition is written. This method passes
						// ConversionHiragana where the katakana method passes ConversionKatakana.
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						// The size passed is in bytes, two per UTF-16 character, so a
						// two-character string such as "かぎ" is passed as 4. The trailing null and
						// 0 mean no reading string is supplied.
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						// Releasing here ends this row's work. No further IME calls follow in the
						// method after the `break`.
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The K row toggles between the unvoiced and voiced forms only: か and が swap,
					// likewise き/ぎ, く/ぐ, け/げ and こ/ご.
					case ActiveLetter.AL_K:
						switch (ch)
						{
							case 'か':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('が');
								break;
							case 'き':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぎ');
								break;
							case 'く':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぐ');
								break;
							case 'け':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('げ');
								break;
							case 'こ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ご');
								break;
							case 'が':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('か');
								break;
							case 'ぎ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('き');
								break;
							case 'ぐ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('く');
								break;
							case 'げ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('け');
								break;
							case 'ご':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('こ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The S row is the same two-way voiced toggle for さ, し, す, せ and そ and their
					// voiced forms.
					case ActiveLetter.AL_S:
						switch (ch)
						{
							case 'さ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ざ');
								break;
							case 'し':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('じ');
								break;
							case 'す':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ず');
								break;
							case 'せ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぜ');
								break;
							case 'そ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぞ');
								break;
							case 'ざ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('さ');
								break;
							case 'じ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('し');
								break;
							case 'ず':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('す');
								break;
							case 'ぜ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('せ');
								break;
							case 'ぞ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('そ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The T row toggles only between the unvoiced and voiced forms. つ goes to づ
					// and back, and no small form is produced from this row.
					case ActiveLetter.AL_T:
						switch (ch)
						{
							case 'た':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('だ');
								break;
							case 'ち':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぢ');
								break;
							case 'つ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('づ');
								break;
							case 'て':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('で');
								break;
							case 'と':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ど');
								break;
							case 'だ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('た');
								break;
							case 'ぢ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ち');
								break;
							case 'づ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('つ');
								break;
							case 'で':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('て');
								break;
							case 'ど':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('と');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The H row is a three-step cycle rather than a pair: は goes to ば, ば goes to
					// ぱ, and ぱ goes back to は. So three presses on "は" return to "は".
					case ActiveLetter.AL_H:
						switch (ch)
						{
							case 'は':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ば');
								break;
							case 'ひ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('び');
								break;
							case 'ふ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぶ');
								break;
							case 'へ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('べ');
								break;
							case 'ほ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぼ');
								break;
							case 'ば':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぱ');
								break;
							case 'び':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぴ');
								break;
							case 'ぶ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぷ');
								break;
							case 'べ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぺ');
								break;
							case 'ぼ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ぽ');
								break;
							case 'ぱ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('は');
								break;
							case 'ぴ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ひ');
								break;
							case 'ぷ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ふ');
								break;
							case 'ぺ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('へ');
								break;
							case 'ぽ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ほ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The Y row toggles や, ゆ and よ with their small forms, both ways.
					case ActiveLetter.AL_Y:
						switch (ch)
						{
							case 'や':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゃ');
								break;
							case 'ゆ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゅ');
								break;
							case 'よ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ょ');
								break;
							case 'ゃ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('や');
								break;
							case 'ゅ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゆ');
								break;
							case 'ょ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('よ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The W row has a single pair, わ and ゎ. Any other character in this row is
					// written back unchanged.
					case ActiveLetter.AL_W:
						switch (ch)
						{
							case 'わ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゎ');
								break;
							case 'ゎ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('わ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionHiragana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// With an unhandled row, the composition is neither cancelled nor rewritten.
					// The label has already been updated above.
					default:
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
				}
			}
			else
			{
				// This branch is reached when the size query returned zero or less. The context is
				// still released so the handle obtained above is not kept.
				ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
			}
		}

		/// <summary>
		/// カタカナ用濁音・半濁音・小文字に切り替え
		/// </summary>
		private void PressDakutenKatakana()
		{
			// This mirrors the hiragana method step for step, with katakana tables and
			// `ConversionKatakana`. A change to the flow of one method has to be made in the other
			// to keep both keys consistent.
			Int32 hIMC = ImmGetContext(imeTextBox_Text.Handle);
			// 日本語変換文字列の長さを取得
			Int32 inStrLen = ImmGetCompositionString(hIMC, GCS_COMPSTR, null, 0);
			// As in the hiragana method, a size of zero or less means there is nothing to toggle,
			// and control goes straight to the release in the else branch.
			if (inStrLen > 0)
			{
				String compStr = this.GetImeCompositionString(hIMC, inStrLen);
				// This shows the composition before the toggle, the same as in the hiragana
				// method.
				label1.Text = compStr;

				char ch = this.getLastChar(compStr);
				// The copy holds the full composition, because the string written back replaces
				// the whole of it.
				StringBuilder sb = new StringBuilder(compStr);

				// The row choice comes from the same `activeKey` field as the hiragana method.
				// Only the characters matched in each table differ.
				switch (this.activeKey)
				{
					case ActiveLetter.AL_A:
						// A hiragana character does not match these katakana cases, so it is
						// written back unchanged.
						switch (ch)
						{
							// The vowels toggle with their small katakana forms both ways: ア
							// becomes ァ, and ァ becomes ア.
							case 'ア':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ァ');
								break;
							case 'イ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ィ');
								break;
							case 'ウ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゥ');
								break;
							case 'エ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ェ');
								break;
							case 'オ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ォ');
								break;
							case 'ァ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ア');
								break;
							case 'ィ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('イ');
								break;
							case 'ゥ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ウ');
								break;
							case 'ェ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('エ');
								break;
							case 'ォ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('オ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							// The only difference from the hiragana method here is the first
							// value, ConversionKatakana instead of ConversionHiragana.
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						// The byte count is again two per character. For example, "カギ" is written
						// with size 4.
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The K row is the two-way voiced toggle for カ, キ, ク, ケ and コ.
					case ActiveLetter.AL_K:
						switch (ch)
						{
							case 'カ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ガ');
								break;
							case 'キ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ギ');
								break;
							case 'ク':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('グ');
								break;
							case 'ケ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゲ');
								break;
							case 'コ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゴ');
								break;
							case 'ガ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('カ');
								break;
							case 'ギ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('キ');
								break;
							case 'グ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ク');
								break;
							case 'ゲ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ケ');
								break;
							case 'ゴ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('コ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The S row is the two-way voiced toggle for サ, シ, ス, セ and ソ.
					case ActiveLetter.AL_S:
						switch (ch)
						{
							case 'サ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ザ');
								break;
							case 'シ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ジ');
								break;
							case 'ス':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ズ');
								break;
							case 'セ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゼ');
								break;
							case 'ソ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ゾ');
								break;
							case 'ザ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('サ');
								break;
							case 'ジ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('シ');
								break;
							case 'ズ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ス');
								break;
							case 'ゼ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('セ');
								break;
							case 'ゾ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ソ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The T row toggles only unvoiced and voiced forms. ツ goes to ヅ and back, with
					// no small form.
					case ActiveLetter.AL_T:
						switch (ch)
						{
							case 'タ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ダ');
								break;
							case 'チ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヂ');
								break;
							case 'ツ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヅ');
								break;
							case 'テ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('デ');
								break;
							case 'ト':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ド');
								break;
							case 'ダ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('タ');
								break;
							case 'ヂ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('チ');
								break;
							case 'ヅ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ツ');
								break;
							case 'デ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('テ');
								break;
							case 'ド':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ト');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The H row is the three-step cycle ハ → バ → パ → ハ, matching the hiragana H
					// row.
					case ActiveLetter.AL_H:
						switch (ch)
						{
							case 'ハ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('バ');
								break;
							case 'ヒ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ビ');
								break;
							case 'フ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ブ');
								break;
							case 'ヘ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ベ');
								break;
							case 'ホ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ボ');
								break;
							case 'バ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('パ');
								break;
							case 'ビ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ピ');
								break;
							case 'ブ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('プ');
								break;
							case 'ベ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ペ');
								break;
							case 'ボ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ポ');
								break;
							case 'パ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ハ');
								break;
							case 'ピ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヒ');
								break;
							case 'プ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('フ');
								break;
							case 'ペ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヘ');
								break;
							case 'ポ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ホ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The Y row toggles ヤ, ユ and ヨ with their small forms.
					case ActiveLetter.AL_Y:
						switch (ch)
						{
							case 'ヤ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ャ');
								break;
							case 'ユ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ュ');
								break;
							case 'ヨ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ョ');
								break;
							case 'ャ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヤ');
								break;
							case 'ュ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ユ');
								break;
							case 'ョ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヨ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// The W row has only the pair ワ and ヮ.
					case ActiveLetter.AL_W:
						switch (ch)
						{
							case 'ワ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ヮ');
								break;
							case 'ヮ':
								sb.Remove(sb.Length - 1, 1);
								sb.Append('ワ');
								break;
						}
						if (Consts.WinXP == 1)
						{
							ImmNotifyIME(hIMC, NI_COMPOSITIONSTR, CPS_CANCEL, 0);
							ImmSetConversionStatus(hIMC, ConversionKatakana, SentencePhrasePredict);
						}
						ImmSetCompositionString(hIMC, SCS_SETSTR, sb, sb.Length * 2, null, 0);
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
					// Unhandled rows write nothing and only release the context.
					default:
						ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
						break;
				}
			}
			else
			{
				// This release covers a size query that returned zero or less, so every path
				// through the method frees the context.
				ImmReleaseContext(imeTextBox_Text.Handle, hIMC);
			}
		}
	}
}
