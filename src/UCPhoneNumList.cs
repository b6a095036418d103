/*
 * A user control that lists phone numbers in a details ListView, with a note filter combo and an
 * item count label above it. The host fills the combo by passing an open CSqlServer to
 * ReadNoteList. It fills the list either from the database through ReadPhoneNumInGroup, which
 * opens and closes its own CSqlProcedure connection, or by assigning ready-made items to
 * PhoneNums. Both fill paths refit the columns and update the count label, and the PhoneNums path
 * also installs a comparer for column sorting. Combo and list selection changes are passed on
 * through the two public events, and BeginListItemMove and EndListItemMove bracket bulk edits that
 * callers make through the public lvPhoneNum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// 電話番号一覧ユーザーコントロールクラス
    /// </summary>
    public partial class UCPhoneNumList : UserControl
    {
        /// <summary>
        /// TakeNoteComboSelectIndexChangedイベントを表すデリゲート
        /// </summary>
        public delegate void NoteComboSelectIndexChangeEventHandler(object sender, EventArgs e);
        /// <summary>
        /// TakeNoteComboSelectIndexChangedイベントを定義
        /// </summary>
        public event NoteComboSelectIndexChangeEventHandler NoteComboSelectIndexChanged;

        /// <summary>
        /// TakeListViewSelectIndexChangedイベントを表すデリゲート
        /// </summary>
        public delegate void ListViewSelectIndexChangeEventHandler(object sender, EventArgs e);
        /// <summary>
        /// TakeListViewSelectIndexChangedイベントを定義
        /// </summary>
        public event ListViewSelectIndexChangeEventHandler ListViewSelectIndexChanged;

        /// <summary>
        /// 備考コンボの表示・非表示を設定します。
        /// </summary>
        [Category("表示")]
        [Description("備考コンボの表示・非表示を設定します。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool NoteComboVisible
        {
            // The label and the combo are always shown or hidden together, but the getter reads
            // only the combo's visibility.
            set
            {
                this.lblNote.Visible = value;
                this.cboNote.Visible = value;
            }
            get
            {
                return this.cboNote.Visible;
            }
        }

        /// <summary>
        /// アイテム数ラベルの表示・非表示を設定します。
        /// </summary>
        [Category("表示")]
        [Description("アイテム数ラベルの表示・非表示を設定します。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool CountLabelVisible
        {
            set
            {
                this.ucPhoneNumCount.Visible = value;
            }
            get
            {
                return this.ucPhoneNumCount.Visible;
            }
        }

        /// <summary>
        /// 電話番号の一覧です。
        /// </summary>
        [Category("動作")]
        [Description("電話番号の一覧です。")]
        public ListViewItem[] PhoneNums
        {
            // Assigning replaces the whole list with clones of the given items (see ListCopy), so
            // later changes to the caller's items do not show here.
            set
            {
                ListCopy(value);
            }
            get
            {
                // Each call returns a new array, but its elements are the ListViewItem objects
                // still held by lvPhoneNum, not copies.
                ListViewItem[] lvItems = new ListViewItem[this.lvPhoneNum.Items.Count];
                this.lvPhoneNum.Items.CopyTo(lvItems, 0);
                return lvItems;
            }
        }
        
        /// <summary>
        /// 総アイテム数です。
        /// </summary>
		int _AllItemsCount;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int AllItemsCount
        {
            set
            {
                // The total is kept in _AllItemsCount so the getter can return it; the label only
                // receives the value.
                _AllItemsCount = value;
                this.ucPhoneNumCount.AllItemsCount = value;
            }
            get
            {
                return _AllItemsCount;
            }
        }

        /// <summary>
        /// チェックアイテム数です。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CheckedItemsCount
        {
            set
            {
                // Set-only: the value goes straight to the count label and is not stored, so it
                // cannot be read back from this control.
                this.ucPhoneNumCount.CheckedItemsCount = value;
            }
        }

        /// <summary>
        /// 備考の表示列番号です。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int NotesColNumber
        {
            get
            {
                // DisplayIndex follows the on-screen column order, so it can differ from the note
                // column's position 4 in Columns if the columns are reordered.
                return this.colNote.DisplayIndex;
            }
        }

        #region Constructor/初期化

        public UCPhoneNumList()
        {
            InitializeComponent();

            // Both counts are pushed to the label as 0, so it shows a defined state before any
            // data is read.
            this.SuspendLayout();

            // 変数初期化
            this.AllItemsCount = 0;
            this.CheckedItemsCount = 0;

            this.ResumeLayout(false);
        }
        #endregion


        #region ManagementTable操作

		/// <summary>
		/// 電話番号テーブルから備考を重複なしで検索するSQLです。
		/// </summary>
		private const string SQL_SELECT_NOTE = "SELECT DISTINCT [{2}] FROM [{0}]..[{1}] ORDER BY [{2}]";

		/// <summary>
		/// 件数を取得するSQLです。
		/// </summary>
		private const string SQL_SELECT_COUNT = "SELECT COUNT([{2}]) FROM [{0}]..[{1}]";

        /// <summary>
		/// 備考一覧の「すべて」項目テキストです。
		/// </summary>
		public const string NOTETEXT_ALL = "（すべて）";
        /// <summary>
        /// Combo text used in place of an empty note, so a blank value still appears as a visible,
        /// selectable entry.
        /// </summary>
        public const string NOTETEXT_SPACE = "（空白）";

		/// <summary>
		/// 電話番号備考一覧を取得します。
		/// </summary>
		/// <param name="db">ＣＳＱｌＳｅｒｖｅｒ</param>
		/// <returns>結果</returns>
		public bool ReadNoteList(ref CSqlServer db)
		{
			// ■最初に全項目を追加しておく
			this.cboNote.Items.Clear();
			// The all-notes entry always sits at index 0, ahead of the database values, and stays
			// in the combo even if the query fails.
			this.cboNote.Items.Add(NOTETEXT_ALL);

            // ■リストを取得
            DataTable dt = new DataTable();
			// The format fills in database, table and column, giving SELECT DISTINCT [Note] FROM
			// [VR-700-Setting]..[t_PhoneNum] ORDER BY [Note]; the square brackets are what let the
			// hyphenated database name parse.
			bool bRet = db.ExecFill(string.Format(SQL_SELECT_NOTE, "VR-700-Setting", "t_PhoneNum", "Note"), ref dt);
            // On success the combo is set to index 0 even when no rows came back; moving from -1
            // to 0 raises SelectedIndexChanged and so NoteComboSelectIndexChanged.
            if (bRet)
            {
                // ■取得結果を追加
                if (dt.Rows.Count > 0)
                {
                    // ■リストを再描画しない
                    this.cboNote.BeginUpdate();

                    // ■全備考をコンボボックスにセット
                    foreach (DataRow dr in dt.Rows)
                    {
                        string note = "";
                        // Cast fills note from the column value; a note that is still empty
                        // afterwards is listed as NOTETEXT_SPACE.
                        db.Cast(ref note, dr["Note"]);
                        if (note == "")
                        {
                            note = NOTETEXT_SPACE;
                        }
                        this.cboNote.Items.Add(note);
                    }

                    this.cboNote.EndUpdate();          // ■リスト再描画許可
                }
                // 備考リスト更新後は、全項目を選択
                this.cboNote.SelectedIndex = 0;

            }
            else
            {
                // On failure the combo holds only the all-notes entry and no index is selected;
                // the message box caption is taken from the form that hosts this control.
                MessageBox.Show("備考一覧の検索に失敗しました。\n" + db.ErrorMessage, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // ■結果
            return bRet ;
        }

        /// <summary>
        /// ストアドプロシージャー実行クラス
        /// </summary>
        /// <remarks>
        /// SQLServerのストアドプロシージャーを扱うクラスです。
        /// </remarks>
        public class CSqlProcedure :
			CSqlServer
        {
			/// <summary>
			/// ●ストアドプロシージャー [SEL_PhoneNumInGroup] を実行します
			/// </summary>
			/// <param name="dt">グループコード一覧</param>
			/// <returns>実行結果</returns>
			public bool ExecPhoneNumInGroup(DataTable dt)
			{
				// ■SqlCommandを生成
				SqlCommand cmd = new SqlCommand();

				// ■ストアドプロシージャーの設定
				cmd.CommandText = "[SEL_PhoneNumInGroup]";
				// The command text is a procedure name rather than SQL, so CommandType has to be
				// StoredProcedure.
				cmd.CommandType = CommandType.StoredProcedure;

				// ■パラメータの設定
				SqlParameter sqlParam = cmd.Parameters.AddWithValue("@GroupCodes", SqlDbType.Structured);
				// TypeName names the table type the DataTable is sent as; dt supplies its rows,
				// one GroupCode per row as built by ReadPhoneNumInGroup.
				sqlParam.TypeName = "TypeGroupCode";
				// After ExecReader returns, ReadPhoneNumInGroup reads the result through FetchNext
				// and GetColumnData on this same object.
				sqlParam.Value = dt;

				// ■実行
				return ExecReader(cmd);
			}
        }

        #endregion


		#region List操作

		/// <summary>
		/// ●リストビューに電話番号グループ内の電話番号を追加します。
		/// </summary>
		/// <param name="groupCodes">電話番号グループコードズ配列</param>
		public bool ReadPhoneNumInGroup(short[] groupCodes)
		{
			// ■リストを初期化
            this.lvPhoneNum.Items.Clear();

			// ■テーブル作成
			DataTable dtGroup = new DataTable();
			// A one-column Int16 table matches the short group codes; an empty groupCodes array
			// still produces an empty table, which is sent as is.
			dtGroup.Columns.Add("GroupCode", Type.GetType("System.Int16"));

			// ■グループコードを追加
			foreach (short groupCode in groupCodes)
			{
				DataRow dataRow = dtGroup.NewRow();
				dataRow["GroupCode"] = groupCode;
				dtGroup.Rows.Add(dataRow);
			}

			// ■取得
			CSqlProcedure db = new CSqlProcedure();

			// ■ＤＢオープン
			if (!db.SqlOpen())
			{
				// The list was already cleared above, so if the connection cannot open it stays
				// empty.
				MessageBox.Show(db.ErrorMessage, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			//-----------------------------------------------------------
			// 総件数取得
			//-----------------------------------------------------------
			string sql = string.Format(SQL_SELECT_COUNT, "VR-700-Setting", "t_PhoneNum", "PhoneNumCode");
			// The total counts non-null PhoneNumCode values across all of t_PhoneNum, not just the
			// requested groups, so the label shows the listed rows against every phone number in
			// the table.
			object cnt = null;
			if (db.ExecScalar(sql, ref cnt))
			{
				// ■件数がない
				if (cnt == null)
				{
					// A null scalar means no row came back. The list stays empty.
					MessageBox.Show(string.Format("{0} 件数が存在しません。", "電話番号"), this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					db.SqlClose(true);
					return false ;
				}
				// SQL Server's COUNT yields an int, which is why the boxed scalar is unboxed as
				// int; the label total is set before the list is filled.
				this.AllItemsCount = (int)cnt;
			}
			else
			{
				MessageBox.Show(string.Format("{1} 件数チェックに失敗しました。\n{0}", db.ErrorMessage, "電話番号"), this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// Each early exit closes the connection itself before returning false.
				db.SqlClose(true);
				return false;
			}

			//-----------------------------------------------------------
			// 取得実行
			//-----------------------------------------------------------

			// ■ストアドプロシージャ実行
			bool bRet = db.ExecPhoneNumInGroup(dtGroup);
			// If the procedure fails, no rows are added, but the code below still refits columns,
			// updates the count and closes the connection before false is returned.
			if (bRet)
			{
				this.lvPhoneNum.BeginListRead();
				while (db.FetchNext())
				{
					// 電話番号ID 0 のデータは追加しない
					if ((short)db.GetColumnData("PhoneNumCode") != 0)
					{
						// After the ID, the subitems follow the designer's column order: phone
						// number, display name, operator ID, note; each value becomes text through
						// ToString.
						ListViewItem lvItem = this.lvPhoneNum.Items.Add(db.GetColumnData("PhoneNumCode").ToString());
                        lvItem.SubItems.Add(db.GetColumnData("PhoneNum").ToString());
						lvItem.SubItems.Add(db.GetColumnData("DisplayName").ToString());
						lvItem.SubItems.Add(db.GetColumnData("OperatorId").ToString());
                        lvItem.SubItems.Add(db.GetColumnData("Note").ToString());
					}
				}

				//----------------------------------------------------------
				// リスト表示
				//----------------------------------------------------------
				this.lvPhoneNum.EndListRead(false);
			}

			//----------------------------------------------------------
			// 余白調整
			//----------------------------------------------------------
			for (int i = 1; i < this.lvPhoneNum.Columns.Count; i++)
			{
				// Starting at 1 skips the ID column, so it keeps its designer width of 74 while
				// the other columns fit their header text.
				this.lvPhoneNum.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			}

			// The checked count is set to the number of rows shown, so the label reports listed
			// rows against the table total from the count query.
			this.ucPhoneNumCount.CheckedItemsCount = this.lvPhoneNum.Items.Count;

			// ■ＤＢクローズ
			db.SqlClose(true);

			// ■戻り
			return bRet;
		}

		/// <summary>
		/// 電話番号一覧を表示します。
		/// </summary>
		/// <param name="items">ListViewItem配列</param>
		private void ListCopy(ListViewItem[] items)
		{
			this.lvPhoneNum.BeginUpdate();
			//---------------------------------------------------------------
			// データコピー
			//---------------------------------------------------------------
			this.lvPhoneNum.Items.Clear();
			ArrayList newLvItems = new ArrayList();
			foreach (ListViewItem item in items)
			{
				// Items are cloned because a ListViewItem can belong to only one ListView; adding
				// the caller's own items, such as ones taken from another list's PhoneNums, would
				// fail while they are still in that list.
				newLvItems.Add((ListViewItem)item.Clone());
			}

			// The whole set is added in one AddRange call; an empty input array leaves the list
			// empty.
			this.lvPhoneNum.Items.AddRange((ListViewItem[])newLvItems.ToArray(typeof(ListViewItem)));

			this.lvPhoneNum.EndUpdate();

            //---------------------------------------------------------------
            // 件数チェック
            //---------------------------------------------------------------
            this.CheckedItemsCount = this.lvPhoneNum.Items.Count;

			//---------------------------------------------------------------
			// 余白調整
			//---------------------------------------------------------------
			foreach (ColumnHeader ch in this.lvPhoneNum.Columns)
			{
				// Unlike ReadPhoneNumInGroup, this refits every column, the ID column included, to
				// its header text.
				ch.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			}

            //---------------------------------------------------------------
            // ソート
            //---------------------------------------------------------------
            // ■ソートモード設定
            CListViewItemComparer itemCompare = new CListViewItemComparer();
            // With the designer's five columns this gives Integer for the ID and String for the
            // other four, so IDs sort numerically (2 before 10) while the rest sort as text.
            ComparerMode[] modes = new ComparerMode[this.lvPhoneNum.Columns.Count];
            modes[0] = ComparerMode.Integer;                   // 0 : Integer
			for (int i = 1; i < this.lvPhoneNum.Columns.Count; i++) // 1 <  : String    
            {
                modes[i] = ComparerMode.String;
            }
            itemCompare.ColumnModes = modes;

            // ■ソートにデリゲートを指定
            this.lvPhoneNum.ItemComparer = itemCompare;
		}
		#endregion

		#region Control Event

		private void cboNote_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A SelectedIndex of -1, meaning nothing is selected, is not passed on to the host.
			if (this.cboNote.SelectedIndex < 0)
			{
				return;
			}

            // The ComboBox itself is passed as sender, which is how handlers reach the selected
            // note, since cboNote is private.
            if (this.NoteComboSelectIndexChanged != null)
            {
                this.NoteComboSelectIndexChanged(sender, e);
            }
		}

		private void lvPhoneNum_SelectedIndexChanged(object sender, EventArgs e)
		{
			//---------------------------------------------------------------
			// 選択無
			//---------------------------------------------------------------
			if (((ListView)sender).SelectedItems.Count < 0)
			{
				return;
			}

			//---------------------------------------------------------------
			// 外部イベント
			//---------------------------------------------------------------
			if (this.ListViewSelectIndexChanged != null)
			{
				// The inner ListView is passed as sender, so handlers receive lvPhoneNum rather
				// than this control.
				this.ListViewSelectIndexChanged(sender, e);
			}
		}
        #endregion

        /// <summary>
        /// 変更開始宣言
        /// </summary>
        public void BeginListItemMove()
        {
            // Must be paired with EndListItemMove, which makes the matching EndUpdate call; until
            // then the list does not repaint.
            this.lvPhoneNum.BeginUpdate();
        }

        /// <summary>
        /// 変更終了宣言
        /// </summary>
        public void EndListItemMove()
        {
            // Rows are recoloured through BackColorChange and columns refitted while still in
            // update mode; only then is redrawing resumed and the count refreshed.
            this.lvPhoneNum.BackColorChange();

            //---------------------------------------------------------------
            // 余白調整
            //---------------------------------------------------------------
			foreach (ColumnHeader ch in this.lvPhoneNum.Columns)
			{
				ch.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			}
			this.lvPhoneNum.EndUpdate();

            //---------------------------------------------------------------
            // 件数チェック
            //---------------------------------------------------------------
            this.CheckedItemsCount = this.lvPhoneNum.Items.Count;
        }
	}
}
