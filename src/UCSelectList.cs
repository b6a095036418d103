/*
 * A user control that shows a checkable list of phone number groups, loggers, phone numbers or
 * users inside a titled group box, with check-all and uncheck-all buttons and a count label. The
 * columns exist only once the Mode setter has built them for the chosen kind of list, and
 * EndReadList later picks its sort rules from the same mode. Each Read method clears the list,
 * loads a DataTable through a table class built on the caller's CSqlServer and hands it to
 * AddList. AddList creates the rows, sets their check marks from a Selected column and finishes in
 * EndReadList. Check changes keep the checked count current, and the optional phone number button
 * is passed on through ShowButtonClick.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// 選択一覧ユーザーコントロールクラス
    /// </summary>
    public partial class UCSelectList : UserControl
    {
        /// <summary>
        /// TakeShowButtonClickイベントを表すデリゲート
        /// </summary>
        public delegate void ShowButtonClickEventHandler(object sender, EventArgs e);
        /// <summary>
        /// TakeShowButtonClickイベントを定義
        /// </summary>
        public event ShowButtonClickEventHandler ShowButtonClick;

        /// <summary>
        /// 画面モード
        /// </summary>
        public enum ListMode
        {
            UserPhoneGroup,              // 検索可能電話番号グループ
            UserLogger,                  // 検索可能装置
            PhoneGroup,                  // 所属電話番号グループ
            /// <summary>
            /// Only PhoneNum adds extra columns, and only User drops the name column; see the Mode
            /// setter.
            /// </summary>
            PhoneNum,                    // 所属電話番号
            User                         // 検索可能ユーザー
        }

        /// <summary>
        /// 一覧の表示モードを設定します。
        /// </summary>
        [Category("表示")]
        [Description("一覧の表示モードを設定します。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public ListMode Mode
        {
            set
            {
                // Every assignment rebuilds the column set from scratch (cleared, then the check,
                // ID and name headers re-added), so switching modes does not pile up columns; the
                // same three header objects are reused and only their Text changes.
                this._Mode = value;
                // ■変数初期化
                this.lvSelect.Columns.Clear();

                // ■デフォルトの項目を追加
                this.lvSelect.Columns.AddRange(new ColumnHeader[] { this.colSelect, this.colCode, this.colName });
                // The group box title changes only inside these cases, so Title reflects the last
                // mode assigned, or the designer's caption before any.
                switch (this._Mode)
                {
                    case ListMode.UserPhoneGroup:
                    case ListMode.PhoneGroup:
                        this.gbSelect.Text = "電話番号グループ";
                        this.colCode.Text = "グループID";
                        this.colName.Text = "グループ名";
                        break;

                    case ListMode.UserLogger:
                        this.gbSelect.Text = "通話録音装置";
                        this.colCode.Text = "装置ID";
                        this.colName.Text = "装置名";
                        break;

                    case ListMode.PhoneNum:
                        // PhoneNum mode creates three new headers on every assignment, giving six
                        // columns: check, ID, phone number, dial-in, display name, note.
                        this.colOther = new ColumnHeader[3];
                        for (int i = 0; i < colOther.Length; i++)
                        {
                            this.colOther[i] = new ColumnHeader();
                        }
                        this.lvSelect.Columns.AddRange(colOther);
                        this.gbSelect.Text = "所属電話番号";
                        this.colCode.Text = "電話番号ID";
                        this.colName.Text = "電話番号";
                        this.colOther[0].Text = "ダイヤルイン";
                        this.colOther[1].Text = "表示名";
                        this.colOther[2].Text = "備考";
                        break;

                    case ListMode.User:
                        this.gbSelect.Text = "検索可能ユーザー";
                        // User mode ends up with two columns, check and user ID; EndReadList's
                        // User sort modes have the same two entries.
                        this.colCode.Text = "ユーザーID";
                        // ユーザー名列を削除
                        this.lvSelect.Columns.Remove(this.colName);
                        break;
                }

                //------------------------------------------------------------
                // フィッティング
                //------------------------------------------------------------
                foreach (ColumnHeader ch in this.lvSelect.Columns)
                {
                    // Columns are fitted to their header text only; they are fitted again in
                    // EndReadList once data is loaded.
                    ch.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                }
            }
            get
            {
                return this._Mode;
            }

        }

        /// <summary>
        /// 「電話番号確認」ボタンの表示・非表示を設定します。
        /// </summary>
        [Category("表示")]
        [Description("「電話番号確認」ボタンの表示・非表示を設定します。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool ShowPhoneNumButton
        {
            set
            {
                this.btnShowPhoneNum.Visible = value;
            }
            get
            {
                return this.btnShowPhoneNum.Visible;
            }
        }

        /// <summary>
        /// ユーザーコントロールのタイトルを取得
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Title
        {
            get
            {
                return this.gbSelect.Text;
            }
        }

        /// <summary>
        /// 総アイテム数です。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int AllItemsCount
        {
            // Set-only, like CheckedItemsCount below: values go straight to the count label and
            // are not stored in this control.
            set
            {
                this.ucCheckCount.AllItemsCount = value;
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
                this.ucCheckCount.CheckedItemsCount = value;
            }
        }

        /// <summary>
        /// チェック列のヘッダ
        /// </summary>
        private ColumnHeader colSelect = new ColumnHeader();

        /// <summary>
        /// ID列のヘッダ
        /// </summary>
        private ColumnHeader colCode = new ColumnHeader();

		/// <summary>
		/// ユーザー名列のヘッダ
		/// </summary>
		private ColumnHeader colName = new ColumnHeader();

		/// <summary>
		/// 画面モード
		/// </summary>
		private ListMode _Mode;

		/// <summary>
		/// その他の列
		/// </summary>
		private ColumnHeader[] colOther;

		#region Constructor/初期化

		public UCSelectList()
        {
            InitializeComponent();

            this.SuspendLayout();

            //----------------------------------------------------------------
            // ■デザイン
            //----------------------------------------------------------------
            // ■選択列を設定
            this.colSelect.Text = "";
            // The check column's text and width are set once here; the Mode setter re-adds this
            // same header object each time.
            this.colSelect.Width = 28;

            // 変数初期化
            this.AllItemsCount = 0;
            // Both counts start at 0, so the label shows a defined state before any list is read.
            this.CheckedItemsCount = 0;

            this.ResumeLayout(false);
        }
        #endregion

        #region ManagementTable操作

		/// <summary>
		/// ユーザー グループ一覧を検索します
		/// </summary>
		/// <param name="db">ＳＱＬＳＥＲＶＥＲクラス</param>
		/// <param name="userCode">ユーザーコード</param>
		/// <returns>正常終了ならtrue</returns>
		public bool ReadUserPhoneGroup(ref CSqlServer db, string userCode)
        {
            // ■既存データ削除
            this.lvSelect.Items.Clear();

            // ■リストを取得
			CSqlTable_Group tbl = new CSqlTable_Group(db);
			DataTable dt = new DataTable();
			// The list is cleared before the query, so on failure it stays empty; the error text
			// is read from db, the object the table class was built on.
			if (!tbl.ReadUserPhoneGroup(userCode, ref dt))
			{
				MessageBox.Show("電話番号グループ一覧の検索に失敗しました。\n" + db.ErrorMessage, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// ■リストに追加
			AddList(dt);

			// ■結果
			return true;
        }

		/// <summary>
		/// ユーザー装置一覧を検索します
		/// </summary>
		/// <param name="db">ＳＱＬＳＥＲＶＥＲクラス</param>
		/// <param name="userCode">ユーザーコード</param>
		/// <returns>正常終了ならtrue</returns>
		public bool ReadUserLogger(ref CSqlServer db, string userCode)
        {
            // ■既存データ削除
            this.lvSelect.Items.Clear();

            // ■リストを取得
			CSqlTable_Logger tbl = new CSqlTable_Logger(db);
			DataTable dt = new DataTable();
			// Same pattern as ReadUserPhoneGroup: clear, query through a table class, report
			// db.ErrorMessage on failure, otherwise fill through AddList.
			if (!tbl.ReadUserLogger(userCode, ref dt))
			{
				MessageBox.Show("装置一覧の検索に失敗しました。\n" + db.ErrorMessage, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// ■リストに追加
			AddList(dt);

            // ■結果
            return true;
        }

		/// <summary>
		/// 電話番号が所属する電話番号グループを検索します
		/// </summary>
		/// <param name="db">ＳＱＬＳＥＲＶＥＲクラス</param>
		/// <param name="phoneNumCode">電話番号ID</param>
		/// <returns>正常終了ならtrue</returns>
		public bool ReadPhoneGroup(ref CSqlServer db, short phoneNumCode)
        {
            // ■既存データ削除
            this.lvSelect.Items.Clear();

            // ■リストを取得
			CSqlTable_Group tbl = new CSqlTable_Group(db);
			DataTable dt = new DataTable();
			// The phone number ID is passed as a short to ReadPhoneNumGroup; failure leaves the
			// list cleared and shows the group-list error.
			if (!tbl.ReadPhoneNumGroup(phoneNumCode, ref dt))
			{
				MessageBox.Show("電話番号グループ一覧の検索に失敗しました。\n" + db.ErrorMessage, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// ■リストに追加
			AddList(dt);

			// ■結果
			return true;
        }

		/// <summary>
		/// グループに所属するユーザーを検索します
		/// </summary>
		/// <param name="db">ＳＱＬＳＥＲＶＥＲクラス</param>
		/// <param name="groupCode">グループコード</param>
		/// <returns>正常終了ならtrue</returns>
		public bool ReadUser(ref CSqlServer db, short groupCode)
        {
            // ■既存データ削除
            this.lvSelect.Items.Clear();

			// ■リストを取得
			CSqlTable_User tbl = new CSqlTable_User(db);
			DataTable dt = new DataTable();
			// Lists the users of one group; the DataTable's column order decides which header each
			// value appears under.
			if (!tbl.ReadGroupUser(groupCode, ref dt))
			{
				MessageBox.Show("ユーザー一覧の検索に失敗しました。\n" + db.ErrorMessage, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			
            // ■リストに追加
			AddList(dt);

			// ■結果
			return true;
		}

        /// <summary>
        /// リストクラスに追加
        /// </summary>
        /// <param name="dt">データ ソース</param>
        private void AddList(DataTable dt)
        {
            //---------------------------------------------------------------
            // 表示
            //---------------------------------------------------------------
			this.lvSelect.BeginUpdate();
			// Each row becomes one item whose first cell is empty, for the check column, followed
			// by every other DataTable column except Selected in table order. A row GroupCode=3,
			// GroupName=Sales, Selected=1 gives the cells "", "3", "Sales" and a checked item, so
			// the query's column order has to match the headers Mode built.
			foreach (DataRow dr in dt.Rows)
            {
                bool Checked = false;

                ListViewItem lvItem = this.lvSelect.Items.Add("");
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (dt.Columns[i].ColumnName == "Selected")
                    {
                        // Only a value whose text is exactly 1 checks the row; any other value
                        // leaves it unchecked.
                        Checked =  dr["Selected"].ToString() == "1";
                    }
                    else
                    {
                        lvItem.SubItems.Add(dr[i].ToString());
                    }
                }
                // The check mark is applied after all subitems are added, to the item just
                // appended at the last index.
                this.lvSelect.Items[this.lvSelect.Items.Count - 1].Checked = Checked;
            }
            EndReadList();
        }
        /// <summary>
        /// リストへの追加終了
        /// </summary>
        private void EndReadList()
        {
            //---------------------------------------------------------------
            // 表示調整
            //---------------------------------------------------------------
			this.lvSelect.BackColorChange();
			this.lvSelect.EndUpdate();
            // The counts are read after the list is complete, so the total is the number of rows
            // and the checked count is the number of rows marked Selected = 1.
            this.AllItemsCount = this.lvSelect.Items.Count;
            this.CheckedItemsCount = this.lvSelect.CheckedItems.Count;
			foreach (ColumnHeader ch in this.lvSelect.Columns)
			{
				ch.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			}
	
            // ■ソートデリゲートを割り当てる
            CListViewItemComparer itemCompare = new CListViewItemComparer();
            // The sort modes follow the columns Mode built: check, integer ID, then text. PhoneNum
            // mode gets CheckBox, Integer and four String entries, and the group and logger modes
            // get CheckBox, Integer, String.
            switch (this._Mode)
            {
                case ListMode.UserPhoneGroup:   // ■ユーザーの電話番号グループ
                case ListMode.UserLogger:       // ■ユーザーの装置
				case ListMode.PhoneGroup:				// ■電話番号グループ
                case ListMode.PhoneNum:         // ■電話番号
					{
						ComparerMode[] modes = new ComparerMode[this.lvSelect.Columns.Count];
						modes[0] = ComparerMode.CheckBox;				                    // 0 : CheckBox
						modes[1] = ComparerMode.Integer;				                    // 1 : Integer
						for (int i = 2; i < this.lvSelect.Columns.Count; i++)               // 2 < : String
						{
							modes[i] = ComparerMode.String;
						}
						itemCompare.ColumnModes = modes;
						break;
					}

				case ListMode.User:             // ■ユーザー
					// User mode uses a two-entry array, so the user ID sorts as text rather than
					// as an integer.
					this.lvSelect.Columns.Remove(this.colName);
					itemCompare.ColumnModes = new ComparerMode[] {ComparerMode.CheckBox, ComparerMode.String};
					break;
            }

            // ■ソートにデリゲートを指定
			this.lvSelect.ItemComparer = itemCompare;
        }
		#endregion

		#region Control Event
		/// <summary>
		/// ItemChecked also fires for check marks set while AddList fills the list; while the list
		/// reports IsUpdating the recount is skipped, and EndReadList counts once at the end.
		/// </summary>
		private void lvSelect_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			//---------------------------------------------------------------
			// リスト作成中
			//---------------------------------------------------------------
			if (this.lvSelect.IsUpdating)
			{
				return;
			}

            //---------------------------------------------------------------
            // アイテム複数選択
            //---------------------------------------------------------------
			if ((this.lvSelect.SelectedItems.Count > 1) && (this.lvSelect.SelectedIndices[this.lvSelect.SelectedIndices.Count - 1] != e.Item.Index))
			{
				// With several rows selected, events for any row other than the last selected
				// index are ignored, and the count is taken only at that last one.
				return;
			}

			//---------------------------------------------------------------
			// チェック件数取得
			//---------------------------------------------------------------
			this.CheckedItemsCount = this.lvSelect.CheckedItems.Count;
		}

		private void ListViewCheckButton_Click(object sender, EventArgs e)
		{
			CListView.CheckType type;
			// The check type is chosen by the clicked button's Name: btnRelease unchecks all,
			// btnReverse inverts, and any other name, btnSelect included, checks all.
			switch (((Button)sender).Name)
			{
				case "btnReverse": type = CListView.CheckType.Reverse; break;
				case "btnRelease": type = CListView.CheckType.Release; break;
				default: type = CListView.CheckType.Select; break;
			}
			this.lvSelect.ChangeItemCheck(type);
			// The count is recomputed after the bulk change, so the label matches whatever
			// ChangeItemCheck did.
			this.CheckedItemsCount = this.lvSelect.CheckedItems.Count;
		}
        private void btnShowPhoneNum_Click(object sender, EventArgs e)
        {
            // The button is passed as sender; when no handler is attached, the click has no
            // effect.
            if (this.ShowButtonClick != null)
            {
                this.ShowButtonClick(sender, e);
            }
        }
		#endregion
    }
}
