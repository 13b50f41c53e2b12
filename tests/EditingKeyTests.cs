using System.Windows.Forms;
using Xunit;

namespace KeitaiKeyBoard.Tests
{
    /// <summary>クリア, 変換, Enter, the arrows, space and Shift.</summary>
    public class EditingKeyTests
    {
        [Fact]
        public void ClearTakesTheLastComposedCharacterThenATypedOne()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "3", "CLEAR", "ENTER");
                Assert.Equal("か", keypad.Text);
                keypad.Tap("4", "CLEAR", "CLEAR");
                Assert.Equal("", keypad.Text);
            }
        }

        [Fact]
        public void ConvertKeepsTheReadingAndEndsTheCycle()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "CONVERT", "2", "ENTER");
                Assert.Equal("かか", keypad.Text);
            }
        }

        [Fact]
        public void EnterWithoutCompositionBreaksTheLine()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "ENTER", "3", "ENTER");
                Assert.Equal(new[] { "か", "さ" }, keypad.TextBox.Lines);
            }
        }

        [Fact]
        public void ArrowsMoveTheCaretAndSpaceGoesInThere()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "3", "ENTER", "LEFT", "space");
                Assert.Equal("か さ", keypad.Text);
                keypad.Tap("RIGHT", "RIGHT", "3", "ENTER");
                Assert.Equal("か ささ", keypad.Text);
            }
        }

        [Fact]
        public void ShiftOnThePhysicalKeyboardMakesUpAndDownSelect()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "ENTER", "3", "ENTER");
                Press(keypad, "OnKeyDown");
                Assert.True(keypad.Form.ShiftPress);
                keypad.Tap("UP");
                Assert.NotEqual(0, keypad.TextBox.SelectionLength);

                Press(keypad, "OnKeyUp");
                Assert.False(keypad.Form.ShiftPress);
                keypad.Tap("DOWN");
                Assert.Equal(0, keypad.TextBox.SelectionLength);
            }
        }

        [Fact]
        public void ShiftMakesLeftAndRightSendCtrlKeysThatTypeNothing()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER");
                Press(keypad, "OnKeyDown");
                keypad.Tap("LEFT", "RIGHT");
                Assert.Equal("か", keypad.Text);
            }
        }

        static void Press(Keypad keypad, string method)
        {
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(keypad.Form, new object[] { new KeyEventArgs(Keys.ShiftKey | Keys.Shift) });
        }
    }
}
