using System.Collections.Generic;

namespace KeitaiKeyBoard
{
    /// <summary>
    /// 履歴の一件。Order は履歴ファイルの行番号、または確定した順番。
    /// </summary>
    class HistoryInfo
    {
        public string HistoryString;
        public int Order;
    }

    /// <summary>
    /// 履歴を Order の小さい順に並べる
    /// </summary>
    class HistoryCompare : IComparer<KeyValuePair<string, HistoryInfo>>
    {
        public int Compare(KeyValuePair<string, HistoryInfo> x, KeyValuePair<string, HistoryInfo> y)
        {
            return x.Value.Order.CompareTo(y.Value.Order);
        }
    }
}
