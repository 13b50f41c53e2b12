using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace KeitaiKeyBoard.Tests
{
    /// <summary>コピー, 貼り付け, 全クリア, Web検索 and Version.</summary>
    public class ButtonTests
    {
        [Fact]
        public void CopyPutsTheTextOnTheClipboardAndAnEmptyTextCopiesNothing()
        {
            using (Keypad keypad = new Keypad())
            {
                Clipboard.SetText("before");
                keypad.Tap("TextCopy");
                Assert.Equal("before", Clipboard.GetText());
                keypad.Tap("2", "3", "ENTER", "TextCopy");
                Assert.Equal("かさ", Clipboard.GetText());
            }
        }

        [Fact]
        public void PasteCopiesTheTextAndSendsCtrlVToTheWindowUsedBefore()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "Paste");
                Assert.Equal("か", Clipboard.GetText());
                // Under the stand-in the window used before is the keypad's own, whose text box
                // takes the Ctrl+V.
                Assert.Equal("かか", keypad.Text);
            }
        }

        [Fact]
        public void AllClearEmptiesTheTextAndTheComposition()
        {
            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "ENTER", "3", "AllClear");
                Assert.Equal("", keypad.Text);
                keypad.Tap("ENTER");
                Assert.Equal(new[] { "か" }, keypad.History);
            }
        }

        [Fact]
        public void WebSearchOpensTheBrowserOnTheEncodedText()
        {
            string dir = Path.Combine(Path.GetTempPath(), "keitaikeyboard-browser");
            Directory.CreateDirectory(dir);
            string browser = Path.Combine(dir, "browser.sh"), opened = Path.Combine(dir, "url.txt");
            File.Delete(opened);
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
            Environment.SetEnvironmentVariable("BROWSER", browser);

            using (Keypad keypad = new Keypad())
            {
                keypad.Tap("2", "2", "2", "3", "ENTER", "WebSearch");
            }
            for (int i = 0; i < 100 && !File.Exists(opened); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("https://www.google.com/search?q=%e3%81%8f%e3%81%95", File.ReadAllText(opened).Trim());
        }

        [Fact]
        public void VersionShowsTheProgramsNameAndVersion()
        {
            using (Keypad keypad = new Keypad())
            {
                string caption = null, message = null;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != keypad.Form);
                    if (box != null)
                    {
                        timer.Stop();
                        caption = box.Text;
                        message = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                        box.Close();
                    }
                };
                timer.Start();
                Keypad.Raise(keypad.Get<Control>("button_Version"), "OnClick");
                Assert.Equal("Version", caption);
                Assert.Equal("cyvoDex けーたい きーぼーど\nVersion 1.0.0", message);
            }
        }
    }
}
