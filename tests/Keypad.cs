using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeitaiKeyBoard.Tests
{
    /// <summary>
    /// FormMain as Program starts it, shown, with its buttons pressed as a click would.
    /// A fresh keypad starts with no saved position and no history file.
    /// </summary>
    sealed class Keypad : IDisposable
    {
        public const string RegistryKeyName = "SOFTWARE\\cyvoDex\\KeitaiKeyBoard";
        public static readonly string HistoryFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "cyvoDex", "KeitaiKeyboard", "history.txt");

        public readonly FormMain Form;

        public Keypad(bool fresh = true)
        {
            if (fresh)
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryKeyName, false);
                File.Delete(HistoryFile);
            }
            Form = new FormMain();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string field)
        {
            return (T)typeof(FormMain).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(Form);
        }

        /// <summary>
        /// Presses buttons by the end of their names: "2" is noFocusButton_2, "ENTER" noFocusButton_ENTER.
        /// </summary>
        public void Tap(params string[] buttons)
        {
            foreach (string button in buttons)
            {
                Raise(Get<Control>("noFocusButton_" + button), "OnClick");
            }
        }

        public static void Raise(Control control, string method)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        public TextBox TextBox { get { return Get<TextBox>("imeTextBox_Text"); } }

        public string Text { get { return TextBox.Text; } }

        public ListView HistoryList { get { return Get<ListView>("listView_History"); } }

        public string[] History
        {
            get { return HistoryList.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray(); }
        }

        public void Dispose()
        {
            Tap("AllClear");
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
