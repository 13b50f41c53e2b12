using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace KeitaiKeyBoard.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void CommittedTextGoesToTheEndOfTheHistory()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "3", "3", "ENTER");
                Assert.Equal(new[] { "か", "し" }, keypad.History);
            }
        }

        [Fact]
        public void EnterWithTheHistoryFocusedPastesTheSelectedEntry()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER");
                keypad.HistoryList.Items[0].Selected = true;
                keypad.HistoryList.Focus();
                keypad.Tap("ENTER");
                Assert.Equal("かか", keypad.Text);
            }
        }

        [Fact]
        public void DoubleClickAndTheMenuPasteTheSelectedEntry()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "3", "ENTER");
                keypad.HistoryList.Items[0].Selected = true;
                Keypad.Raise(keypad.HistoryList, "OnDoubleClick");
                Assert.Equal("かさか", keypad.Text);
                keypad.Get<ToolStripMenuItem>("toolStripMenuItem_Paste").PerformClick();
                Assert.Equal("かさかか", keypad.Text);
            }
        }

        [Fact]
        public void MenuOffersPasteOnlyWithAnEntrySelectedAndClearEmptiesTheHistory()
        {
            using (Keypad keypad = new Keypad())
            {
                ToolStripMenuItem paste = keypad.Get<ToolStripMenuItem>("toolStripMenuItem_Paste");
                keypad.Tap("2", "ENTER");
                Open(keypad);
                Assert.False(paste.Enabled);
                keypad.HistoryList.Items[0].Selected = true;
                Open(keypad);
                Assert.True(paste.Enabled);

                keypad.Get<ToolStripMenuItem>("toolStripMenuItem_Clear").PerformClick();
                Assert.Empty(keypad.History);
            }
        }

        static void Open(Keypad keypad)
        {
            typeof(ToolStripDropDown).GetMethod("OnOpening", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(keypad.Get<ContextMenuStrip>("contextMenuStrip_History"), new object[] { new CancelEventArgs() });
        }
    }
}
