/*
 * Lets the user pick which phone numbers belong to a group by moving rows between a candidate
 * list, ucSelect, and a list of numbers already set, ucEntry. The caller fills and reads ucEntry
 * through EntryPhoneNums. Each change of the note combo clears ucSelect and reloads it from the
 * database through SetListViewItem, which uses the nested comparer to skip any code already in
 * ucEntry. The add and remove buttons move selected rows between the lists and refresh button
 * states. _NoteText, set on each combo change, decides whether a row removed from ucEntry goes
 * back into ucSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// 所属電話番号編集ダイアログクラスです。
    /// </summary>
    public partial class frmRegGroup_PhoneNum : CDialogForm
    {
        /// <summary>
        /// 設定済み電話番号リスト（外部）です。
        /// </summary>
        public ListViewItem[] EntryPhoneNums
        {
            // Passes straight through to ucEntry.PhoneNums; rows in ucSelect are never exposed to
            // the caller.
            get { return ucEntry.PhoneNums; }
            set { ucEntry.PhoneNums = value; }
        }

        // 電話番号一覧メモ文字列
        private string _NoteText = string.Empty;


        #region -- コンストラクタ --

        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        public frmRegGroup_PhoneNum()
        {
            InitializeComponent();
        }

        #endregion

        #region -- private 関数 --

        /// <summary>
        /// 選択対象リストにデータを追加します。
        /// </summary>
        /// <param name="noteText">電話番号一覧メモ文字列</param>
        private void SetListViewItem(string noteText)
        {
            // データベースへの接続を開始
            CSqlServer sqlSv = new CSqlServer();
            // If the connection fails, ucSelect stays empty, because the combo handler cleared it
            // before calling here.
            if (!sqlSv.SqlOpen())
            {
                MessageBox.Show(sqlSv.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            bool blRet = false;
            CSqlTable_PhoneNum tbPhoneNum = new CSqlTable_PhoneNum(sqlSv);
            DataTable dtbl = new DataTable();

            //「（すべて）」選択時は削除済みの電話番号も含めて表示
            switch (noteText)
            {
                case "（すべて）":
                    // A null filter is used only for this choice. Only this branch, and only when
                    // the query succeeds, sets AllItemsCount on both lists from the returned row
                    // count.
                    blRet = tbPhoneNum.ReadPhoneNumSelect(null, ref dtbl);

                    if (!blRet)
                        break;

                    ucSelect.AllItemsCount = dtbl.Rows.Count;
                    ucEntry.AllItemsCount = dtbl.Rows.Count;
                    break;
                case "（空白）":
                    blRet = tbPhoneNum.ReadPhoneNumSelect(string.Empty, ref dtbl);
                    break;
                default:
                    // Any other text, including an empty string, is passed on unchanged as the
                    // note filter.
                    blRet = tbPhoneNum.ReadPhoneNumSelect(noteText, ref dtbl);
                    break;
            }

            // データベース接続を終了する
            sqlSv.SqlClose(true);


            // The connection is already closed at this point, and ErrorMessage is read from sqlSv
            // after the close.
            if (!blRet)
            {
                MessageBox.Show(string.Format("設定対象の電話番号一覧の検索に失敗しました。\n{0}", sqlSv.ErrorMessage),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The comparer snapshots the codes currently in ucEntry, so rows already set are left
            // out of ucSelect. For example, with entry codes 3 and 7, rows 2, 3, 5, 7 and 9 give a
            // candidate list of 2, 5 and 9.
            CListItemCompare listItemComp = new CListItemCompare(ucEntry.lvPhoneNum);
            ArrayList lstItem = new ArrayList();

            // 検索結果からリストアイテムを作成する
            foreach (DataRow row in dtbl.Rows)
            {
                CSqlTable_PhoneNum.st_PhoneNum stPhoneNum = new CSqlTable_PhoneNum.st_PhoneNum();
                tbPhoneNum.CastPhoneNumList(row, ref stPhoneNum);
                // A row whose code comes out as 0 is skipped and never listed.
                if (stPhoneNum.PhoneNumCode == 0)
                    continue;

                ListViewItem item = new ListViewItem();

                //電話番号を追加する
                item.Text = stPhoneNum.PhoneNumCode.ToString();
                // Subitems run number, display name, operator id, note. ListEntryToSelect reads
                // the note back through ucSelect.NotesColNumber, so that index must match this
                // order.
                item.SubItems.Add(stPhoneNum.PhoneNum);
                item.SubItems.Add(stPhoneNum.DisplayName);
                item.SubItems.Add(stPhoneNum.OperatorId);
                item.SubItems.Add(stPhoneNum.Note);

                // Each row is tested once, in query order. The comparer's cursor only moves
                // forward, so its matches rely on rows arriving in ascending code order.
                if (listItemComp.IsAddSelectList(stPhoneNum.PhoneNumCode))
                    lstItem.Add(item);
            }

            // Filtered rows are added in a single call, and CheckedItemsCount is then set to the
            // full number of listed rows.
            ucSelect.lvPhoneNum.Items.AddRange((ListViewItem[])lstItem.ToArray(typeof(ListViewItem)));
            ucSelect.CheckedItemsCount = ucSelect.lvPhoneNum.Items.Count;

            // 列の幅を合わせる
            for (int i = 1; i < ucSelect.lvPhoneNum.Columns.Count; i++)
                ucSelect.lvPhoneNum.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

            // Add buttons are enabled only when at least one candidate was loaded.
            btnAdd.Enabled    = (ucSelect.lvPhoneNum.Items.Count > 0);
            btnAddAll.Enabled = (ucSelect.lvPhoneNum.Items.Count > 0);
        }

        /// <summary>
        /// 電話番号（選択リスト）から電話番号（設定済みリスト）へ移動します。
        /// </summary>
        private void ListSelectToEntry()
        {
            this.Cursor = Cursors.WaitCursor;

            // Both lists are bracketed with Begin/EndListItemMove, and the End calls come only
            // after every remove and the AddRange.
            ucSelect.BeginListItemMove();
            ucEntry.BeginListItemMove();

            ArrayList lstMoveItem = new ArrayList();
            foreach (ListViewItem item in ucSelect.lvPhoneNum.SelectedItems)
            {
                // A clone is queued and the original is removed, because a ListViewItem that still
                // belongs to one ListView cannot be added to another.
                lstMoveItem.Add((ListViewItem)item.Clone());
                ucSelect.lvPhoneNum.Items.Remove(item);
            }

            ucEntry.lvPhoneNum.Items.AddRange((ListViewItem[])lstMoveItem.ToArray(typeof(ListViewItem)));

            ucSelect.EndListItemMove();
            ucEntry.EndListItemMove();

            // Only the all-buttons are refreshed here. btnAdd and btnDel follow the
            // selection-change handlers.
            btnAddAll.Enabled = (ucSelect.lvPhoneNum.Items.Count > 0);
            btnDelAll.Enabled = (ucEntry.lvPhoneNum.Items.Count > 0);

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 電話番号（設定済みリスト）から電話番号（選択リスト）へ移動します。
        /// </summary>
        private void ListEntryToSelect()
        {
            this.Cursor = Cursors.WaitCursor;

            ucSelect.BeginListItemMove();
            ucEntry.BeginListItemMove();

            ArrayList lstMoveItem = new ArrayList();
            foreach (ListViewItem item in ucEntry.lvPhoneNum.SelectedItems)
            {
                // A removed row returns to ucSelect only if it matches the current filter. With
                // filter A, a row whose note is B leaves ucEntry but is not shown. It reappears
                // when B's list is reloaded, since it is no longer in ucEntry.
                if (_NoteText == "（すべて）" ||
                    _NoteText == item.SubItems[ucSelect.NotesColNumber].Text)
                {
                    lstMoveItem.Add((ListViewItem)item.Clone());
                }
                // The row leaves ucEntry whether or not it was queued for ucSelect.
                ucEntry.lvPhoneNum.Items.Remove(item);
            }

            ucSelect.lvPhoneNum.Items.AddRange((ListViewItem[])lstMoveItem.ToArray(typeof(ListViewItem)));

            ucSelect.EndListItemMove();
            ucEntry.EndListItemMove();

            btnAddAll.Enabled = (ucSelect.lvPhoneNum.Items.Count > 0);
            btnDelAll.Enabled = (ucEntry.lvPhoneNum.Items.Count > 0);

            this.Cursor = Cursors.Default;
        }

        #endregion

        #region -- eventコントロールイベント --

        /// <summary>
        /// フォームがロードされたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void frmRegGroup_PhoneNum_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // データベースへの接続を開始
            CSqlServer sqlSv = new CSqlServer();
            if (!sqlSv.SqlOpen())
            {
                MessageBox.Show(sqlSv.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The form closes when no connection can be opened.
                Close();
                return;
            }

            //既存のコンボストリングを追加する
            if (!ucSelect.ReadNoteList(ref sqlSv))
            {
                // If the note list cannot be read, the form closes without enabling anything.
                Close();
                return;
            }
            ucEntry.lvPhoneNum.EndListRead(false);

            // Add buttons depend on ucSelect's rows and delete buttons on ucEntry's rows, so each
            // pair starts disabled when its list is empty.
            btnAdd.Enabled    = (ucSelect.lvPhoneNum.Items.Count > 0);
            btnAddAll.Enabled = (ucSelect.lvPhoneNum.Items.Count > 0);
            btnDel.Enabled    = (ucEntry.lvPhoneNum.Items.Count > 0);
            btnDelAll.Enabled = (ucEntry.lvPhoneNum.Items.Count > 0);

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 所属コンボボックスの値変更後に発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void ucSelect_NoteComboSelectIndexChanged(object sender, EventArgs e)
        {
            // The checked count is reset before the clear, so it never reports rows that are no
            // longer listed.
            ucSelect.CheckedItemsCount = 0;

            ucSelect.lvPhoneNum.BeginListRead();
            ucSelect.lvPhoneNum.Items.Clear();
            // The combo text is kept in _NoteText so later removals from ucEntry can be compared
            // against it.
            _NoteText = ((ComboBox)sender).Text;

            // The blank choice is stored as an empty string, matching the empty note text on rows,
            // so the comparison in ListEntryToSelect works.
            if (_NoteText == "（空白）")
                _NoteText = string.Empty;

            SetListViewItem(_NoteText);
            ucSelect.lvPhoneNum.EndListRead(false);
        }

        /// <summary>
        /// リストの選択アイテムが変更後に発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void ucSelect_ListViewSelectIndexChanged(object sender, EventArgs e)
        {
            // Add follows the current selection in ucSelect.
            btnAdd.Enabled = (ucSelect.lvPhoneNum.SelectedItems.Count > 0);
        }

        /// <summary>
        /// リストの選択アイテムが変更後に発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void ucEntry_ListViewSelectIndexChanged(object sender, EventArgs e)
        {
            // Delete follows the current selection in ucEntry.
            btnDel.Enabled = (ucEntry.lvPhoneNum.SelectedItems.Count > 0);
        }

        /// <summary>
        /// 追加ボタンがクリックされたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            ListSelectToEntry();
        }

        /// <summary>
        /// 削除ボタンがクリックされたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void btnDel_Click(object sender, EventArgs e)
        {
            ListEntryToSelect();
        }

        /// <summary>
        /// すべて追加ボタンがクリックされたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void btnAddAll_Click(object sender, EventArgs e)
        {
            // すべてのアイテムを選択状態にする
            foreach (ListViewItem item in ucSelect.lvPhoneNum.Items)
            {
                // Selecting every row lets the single-move path handle the add-all case.
                item.Selected = true;
            }

            ListSelectToEntry();
        }

        /// <summary>
        /// すべて削除ボタンがクリックされたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void btnDelAll_Click(object sender, EventArgs e)
        {
            // すべてのアイテムを選択状態にする
            foreach (ListViewItem item in ucEntry.lvPhoneNum.Items)
            {
                // Selecting every row lets the single-move path handle the delete-all case, with
                // the same note filter deciding which rows return.
                item.Selected = true;
            }

            ListEntryToSelect();
        }

        #endregion

        #region -- ListViewItem比較オブジェクトクラス --

        /// <summary>
        /// 追加対象のListViewItem比較オブジェクトクラスです。
        /// </summary>
        private class CListItemCompare
        {

            // 設定済み電話番号コード配列（ソート済み）
            private int[] _EntryCodes;
            /// <summary>
            /// Index into _EntryCodes where the next comparison starts. It only increases over the
            /// comparer's life.
            /// </summary>
            private int   _RowPos;


            #region -- パブリックメソッド --

            /// <summary>
            /// 設定済みの電話番号リストを取得します。
            /// </summary>
            /// <param name="lvEntry">設定済み電話番号リスト</param>
            public CListItemCompare(CListView lvEntry)
            {
                ArrayList lstItem = new ArrayList();

                //設定済みリストから対象のコードを取得する
                for (int i = 0; i < lvEntry.Items.Count; i++)
                {
                    // int.Parse expects each entry row's text to be a whole-number code, the same
                    // form SetListViewItem writes into item.Text.
                    lstItem.Add(int.Parse(lvEntry.Items[i].Text));
                }
                //設定済みリストを電話番号コード順にソートする
                lstItem.Sort();

                // Sorted ascending, so the last element is the largest code and IsAddSelectList
                // can walk forward with _RowPos.
                _EntryCodes = (int[])lstItem.ToArray(typeof(int));
            }

            /// <summary>
            /// 選択リストに追加するかどうかを判断します。
            /// </summary>
            /// <param name="phoneNumCode">選択リストに追加対象のリストアイテム</param>
            /// <returns>選択リストに追加する場合は true、しない場合は false</returns>
            public bool IsAddSelectList(int phoneNumCode)
            {
                //　設定済みリストが 0 件の場合は追加する（選択リスト登録あり）
                if (_EntryCodes.Length == 0)
                    return true;

                //　電話番号コードが、設定済みリストの最大のコードより大きければ追加する
                if (phoneNumCode > _EntryCodes[_EntryCodes.Length - 1])
                    return true;

                //　選択リストにある電話番号コードが、設定済み電話番号コードと一致する場合は追加しない
                //  （※ここで、比較開始位置をインクリメントする）
                if (phoneNumCode == _EntryCodes[_RowPos])
                {
                    // The matched code is consumed so the next, larger row compares against the
                    // following entry code.
                    _RowPos++;
                    return false;
                }

                // 比較開始位置のコードよりも選択リストの電話番号コードが小さい場合は追加する
                if (phoneNumCode < _EntryCodes[_RowPos])
                    return true;

                // 選択リストの電話番号コードが、設定済みリストに含まれていておらず、
                // 比較開始行位置に一致しなかった場合は、比較開始行位置以降で再比較する
                for (int i = _RowPos; i < _EntryCodes.Length; i++)
                {
                    // 初めて選択リストの電話番号コード以上のコードが見つかった時点で比較開始行位置を設定する
                    if (phoneNumCode <= _EntryCodes[i])
                    {
                        // phoneNumCode is not above the largest code, so some index must match.
                        // For example, with codes 3, 7, 10 and _RowPos 0, code 8 stops at index 2.
                        // The recursive call then returns true because 8 < 10.
                        _RowPos = i;
                        break;
                    }
                }

                // After the cursor moves, the retry ends in either the equal branch or the
                // less-than branch.
                return IsAddSelectList(phoneNumCode);
            }
            #endregion
        }
        #endregion
    }
}
