using System.Windows.Forms;

namespace KeitaiKeyBoard
{
    /// <summary>
    /// フォーカスを取らないボタン。押してもテキストボックスがフォーカスと IME の未確定文字列を持ち続ける。
    /// </summary>
    class NoFocusButton : Button
    {
        public NoFocusButton()
        {
            SetStyle(ControlStyles.Selectable, false);
        }
    }

    /// <summary>
    /// 押すとフォーカスを取るボタン (全クリア)
    /// </summary>
    class FocusButton : Button
    {
        public FocusButton()
        {
            SetStyle(ControlStyles.Selectable, true);
        }
    }
}
