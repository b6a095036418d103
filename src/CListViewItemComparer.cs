/*
 * Orders ListView items for a WinForms sort by comparing the text of one sub-item column, or each
 * item's check state, under a chosen mode and direction. The caller sets Column, which flips the
 * direction when the same column is chosen again, and can also set ColumnModes. The list view then
 * calls Compare for pairs of items. When ColumnModes has an entry for the current column, that
 * entry replaces Mode on each comparison, so per-column modes win over the single Mode value.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    public class CListViewItemComparer : IComparer
    {
        #region *** フィールド ***
        /// <summary>
        /// Index into SubItems used by every mode except CheckBox; it must be a valid sub-item
        /// index for both items being compared.
        /// </summary>
        private int _column;
        private SortOrder _order;
        private ComparerMode _mode;
        /// <summary>
        /// Optional modes indexed by column number; when null or shorter than the column index plus
        /// one, Mode is used as it stands.
        /// </summary>
        private ComparerMode[] _columnModes;
        #endregion

        #region -----  プロパティ  -----
        /// <summary>
        /// 並び替えを行うサブアイテムの数値を取得または設定します。
        /// 現在のソートと同じ列の場合は並び順が反転します。
        /// </summary>
        public int Column
        {
            get { return _column; }
            set
            {
                // Choosing the column that is already sorted toggles the direction, e.g. Ascending
                // becomes Descending; an order of None stays None. The new column is stored in
                // either case.
                if (_column == value)
                {
                    // 現在のソートと同じ場合は反転する 
                    if (_order == SortOrder.Ascending)
                    {
                        _order = SortOrder.Descending;
                    }
                    else if (_order == SortOrder.Descending)
                    {
                        _order = SortOrder.Ascending;
                    }
                }
                _column = value;
            }
        }

        /// <summary>
        /// 並び順を取得または設定します。
        /// </summary>
        public SortOrder Order
        {
            get { return _order; }
            set { _order = value; }
        }

        /// <summary>
        /// 比較モードを取得または設定します。
        /// </summary>
        public ComparerMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// 列ごとの比較モードを配列で取得または設定します。
        /// </summary>
        public ComparerMode[] ColumnModes
        {
            set { _columnModes = value; }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 並び替えを行うサブアイテムの数、並び順、比較モードを指定して
        /// CListViewItemComparerクラスの新しいインスタンスを初期化します。
        /// </summary>
        public CListViewItemComparer(int col, SortOrder ord, ComparerMode cmod)
        {
            _column = col;
            _order = ord;
            _mode = cmod;
        }

        /// <summary>
        /// 並び替えを行うサブアイテムの数に、0を指定し、
        /// 暗黙に昇順ソートにするCListViewItemComparerクラスの新しいインスタンスを初期化します。
        /// また、比較モードは文字列とします。
        /// </summary>
        public CListViewItemComparer()
        {
            _column = 0;
            _order = SortOrder.Ascending;
            _mode = ComparerMode.String;		// String
        }
        #endregion

        #region * IComparer メンバ
        /// <summary>
        /// オブジェクトの大小を比較します。
        /// </summary>
        /// <param name="x">
        /// 比較の対象となる0番目のListViewItemです。
        /// </param>
        /// <param name="y">
        /// 比較の対象となる1番目のListViewItemです。
        /// </param>
        /// <returns>
        /// CListViewオブジェクトの相対的な並び順を表す符号付き整数値で、結果の意味は次のとおりです。
        ///       値          意味
        ///       0未満       0番目のListViewのサブアイテムは、1番目のListViewのサブアイテムよりも小さい値をもつ。
        ///       0           0番目のListViewのサブアイテムは、1番目のListViewのサブアイテムと同じ値。
        ///       0より大     0番目のListViewのサブアイテムは、1番目のListViewのサブアイテムよりも大きい値。
        /// </returns>
        public int Compare(object x, object y)
        {
            int result = 0;
            ListViewItem lvi1 = (ListViewItem)x;
            ListViewItem lvi2 = (ListViewItem)y;
            // The per-column mode is written into _mode, so it remains the value of Mode after the
            // call.
            if ((null != _columnModes) && (_columnModes.Length > _column))
            {
                _mode = _columnModes[_column];
            }

            switch (_mode)
            {
                // 文字列モード 
                case ComparerMode.String:
                    // Compares the displayed text with string.Compare, which uses the current
                    // culture.
                    result = string.Compare(lvi1.SubItems[_column].Text, lvi2.SubItems[_column].Text);
                    break;
                // 数値モード 
                case ComparerMode.Integer:
                    int ix, iy;
                    // An empty cell counts as 0 and any other text must parse as Int32; e.g. "12"
                    // against "" gives 12 - 0 = 12, so the filled cell sorts after the empty one.
                    if (lvi1.SubItems[_column].Text == string.Empty)
                    {
                        ix = 0;
                    }
                    else
                    {
                        ix = Int32.Parse(lvi1.SubItems[_column].Text);
                    }
                    if (lvi2.SubItems[_column].Text == string.Empty)
                    {
                        iy = 0;
                    }
                    else
                    {
                        iy = Int32.Parse(lvi2.SubItems[_column].Text);
                    }
                    result = (ix - iy);
                    break;
                // DateTimeモード 
                case ComparerMode.DateTime:
                    DateTime dx, dy;
                    if (lvi1.SubItems[_column].Text == string.Empty)
                    {
                        // Empty cells take Program.DATETIME_MINVALUE and so compare as the
                        // earliest date; other text goes through DateTime.Parse with the current
                        // culture.
                        dx = Program.DATETIME_MINVALUE;
                    }
                    else
                    {
                        dx = DateTime.Parse(lvi1.SubItems[_column].Text);
                    }
                    if (lvi2.SubItems[_column].Text == string.Empty)
                    {
                        dy = Program.DATETIME_MINVALUE;
                    }
                    else
                    {
                        dy = DateTime.Parse(lvi2.SubItems[_column].Text);
                    }
                    result = DateTime.Compare(dx, dy);
                    break;
                // 残日数モード
                case ComparerMode.Days:
                    int dax, day;
                    // An empty cell counts as 0 and the text 無期限 as 181. Anything else has each 日
                    // removed before parsing, e.g. "30日" becomes 30. So 無期限 sorts above any day
                    // count below 181.
                    if (lvi1.SubItems[_column].Text == string.Empty)
                    {
                        dax = 0;
                    }
                    else if (lvi1.SubItems[_column].Text == "無期限")
                    {
                        dax = 181;
                    }
                    else
                    {
                        dax = Int32.Parse(lvi1.SubItems[_column].Text.Replace("日", string.Empty));
                    }
                    if (lvi2.SubItems[_column].Text == string.Empty)
                    {
                        day = 0;
                    }
                    else if (lvi2.SubItems[_column].Text == "無期限")
                    {
                        day = 181;
                    }
                    else
                    {
                        day = Int32.Parse(lvi2.SubItems[_column].Text.Replace("日", string.Empty));
                    }
                    result = (dax - day);
                    break;
                // CheckBoxモード
                case ComparerMode.CheckBox:
                    // Checked counts as 1 and unchecked as 0, so in ascending order unchecked
                    // items come first.
                    int cx = 0;
                    if (lvi1.Checked)
                    {
                        cx = 1;
                    }
                    int cy = 0;
                    if (lvi2.Checked)
                    {
                        cy = 1;
                    }
                    result = (cx - cy);
                    break;
            }
            // Descending negates the mode's result, while None makes every pair equal, so the sort
            // imposes no order.
            if (_order == SortOrder.Descending)
            {
                result = -result;  // 降順ソート 
            }
            else if (_order == SortOrder.None)
            {
                result = 0;
            }
            return result;
        }
        #endregion
    }
}
