using System.IO;
using Microsoft.Win32;
using Xunit;

namespace KeitaiKeyBoard.Tests
{
    public class StartAndCloseTests
    {
        [Fact]
        public void StartRestoresPositionLoadsHistoryAndTypesHiragana()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Keypad.RegistryKeyName, false);
            RegistryKey key = Registry.CurrentUser.CreateSubKey(Keypad.RegistryKeyName);
            key.SetValue("left", 5000, RegistryValueKind.DWord);
            key.SetValue("top", 20, RegistryValueKind.DWord);
            key.Close();
            Directory.CreateDirectory(Path.GetDirectoryName(Keypad.HistoryFile));
            File.WriteAllLines(Keypad.HistoryFile, new[] { "b", "a", "b" });

            using (Keypad keypad = new Keypad(fresh: false))
            {
                // The off-screen left resets to 0; a repeated line keeps its last place.
                Assert.Equal(0, keypad.Form.Left);
                Assert.Equal(20, keypad.Form.Top);
                Assert.Equal(new[] { "a", "b" }, keypad.History);
                Assert.True(keypad.Form.TopMost);
                Assert.Equal("ひらがな", keypad.Get<System.Windows.Forms.Label>("label_Status").Text);
                keypad.Tap("1", "ENTER");
                Assert.Equal("あ", keypad.Text);
            }
        }

        [Fact]
        public void StartWithoutSavedPositionOpensAtTheCorner()
        {
            using (Keypad keypad = new Keypad())
            {
                Assert.Equal(0, keypad.Form.Left);
                Assert.Equal(0, keypad.Form.Top);
                Assert.Empty(keypad.History);
            }
        }

        [Fact]
        public void CloseSavesPositionAndHistoryForTheNextStart()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "3", "ENTER");
                keypad.Form.Left = 30;
                keypad.Form.Top = 40;
            }
            Assert.Equal(new[] { "か", "さ" }, File.ReadAllLines(Keypad.HistoryFile));
            RegistryKey key = Registry.CurrentUser.OpenSubKey(Keypad.RegistryKeyName);
            Assert.Equal(30, key.GetValue("left"));
            Assert.Equal(40, key.GetValue("top"));
            key.Close();

            using (Keypad keypad = new Keypad(fresh: false))
            {
                Assert.Equal(new[] { "か", "さ" }, keypad.History);
                Assert.Equal(30, keypad.Form.Left);
                Assert.Equal(40, keypad.Form.Top);
            }
        }
    }
}
