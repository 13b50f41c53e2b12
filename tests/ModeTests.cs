using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KeitaiKeyBoard.Tests
{
    public class ModeTests
    {
        static string Captions(Keypad keypad)
        {
            return string.Join(" ", "1234567890".Select(key => keypad.Get<Control>("noFocusButton_" + key).Text));
        }

        [Fact]
        public void ModeButtonStepsThroughTheFiveModesWithCaptionsAndStatus()
        {
            using (Keypad keypad = new Keypad())
            {
                Label status = keypad.Get<Label>("label_Status");
                Control mode = keypad.Get<Control>("noFocusButton_INPUTMODE");
                Assert.Equal("あ か さ た な は ま や ら わをん", Captions(keypad));
                Assert.Equal("カタカナ", mode.Text);

                keypad.Tap("INPUTMODE");
                Assert.Equal("カタカナ", status.Text);
                Assert.Equal("ア カ サ タ ナ ハ マ ヤ ラ ワヲン", Captions(keypad));
                keypad.Tap("INPUTMODE");
                Assert.Equal("全角英数", status.Text);
                keypad.Tap("INPUTMODE");
                Assert.Equal("半角英数", status.Text);
                Assert.Equal(".@- ABC DEF GHI JKL MNO PQRS TUV WXYZ 0", Captions(keypad));
                keypad.Tap("INPUTMODE");
                Assert.Equal("数字", status.Text);
                Assert.Equal("1 2 3 4 5 6 7 8 9 0", Captions(keypad));
                Assert.Equal("ひらがな", mode.Text);

                keypad.Tap("INPUTMODE");
                Assert.Equal("ひらがな", status.Text);
                Assert.Equal("あ か さ た な は ま や ら わをん", Captions(keypad));
            }
        }

        [Fact]
        public void ModeSwitchEndsTheCycleOfTheLastKey()
        {
            using (Keypad keypad = new Keypad())
            {
                // か, then カ appended in katakana rather than cycling か on to き.
                keypad.Tap("2", "INPUTMODE", "2", "ENTER");
                Assert.Equal("かカ", keypad.Text);
            }
        }
    }
}
