/*
 * Lists every user row read through CSqlTable_User in a sortable view and lets the operator add,
 * edit, delete, import and export users. Every change reloads the whole list through SetListView,
 * which calls GetUserList to refill the view row by row through AddUserListView and then sets the
 * button states from the new item and selection counts. Editing goes through a modal frmRegUser,
 * and all selected users are deleted in one database transaction. Load must install the comparer
 * before the first fill so that each column sorts in its own mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    public class frmListUser : CDialogForm
    {

        #region Designer Members

        private IContainer components = null;
        /// <summary>
        /// The subitem order written by AddUserListView must match the column order added in
        /// InitializeComponent.
        /// </summary>
        private CListView lvUser;
        private ColumnHeader colUserCode;
        private ColumnHeader colLoggerCount;
        private ColumnHeader colGroupCount;
        private ColumnHeader colPasswordAgeDays;
        private ColumnHeader colPasswordAge;
        private ColumnHeader colLastDateTime;
        private ColumnHeader colStartDate;
        private ColumnHeader colEndDate;
        private Button btnInsert;
        private Button btnUpdate;
        private Button btnDelete;
        private Button btnImport;
        private Button btnClose;
        private Button btnExport;
        /// <summary>
        /// Shows the listed user count against Program.USER_MAX_COUNT, which the Load handler sets.
        /// </summary>
        private UCListItemCountLabel ucUserCount;

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmListUser()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// フォーム表示
        /// </summary>
        /// <param name="userCode">対象ユーザーコード</param>
        private void ShowRegForm(string userCode)
        {
            // An empty code opens the dialog for a new user, and a non-empty one opens it for that
            // existing user.
            using (frmRegUser frmReg = new frmRegUser(userCode))
            {
                if (frmReg.ShowDialog(this) == DialogResult.OK)
                {
                    // Reloads only on OK and selects the code the dialog reports, so the saved
                    // user is selected after the refresh.
                    SetListView(frmReg.UserCode);
                }
            }
        }

        /// <summary>
        /// ユーザー一覧セット
        /// </summary>
        /// <param name="userCode">対象ユーザーコード</param>
        private void SetListView(string userCode)
        {
            this.Cursor = Cursors.WaitCursor;

            // GetUserList clears the view before reading, so a failed load leaves it empty and the
            // form is closed after the error box.
            if (GetUserList(userCode) == false)
            {
                this.Cursor = Cursors.Default;

                MessageBox.Show("ユーザー一覧の取得に失敗しました。",
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.Close();
                return;
            }
            // Insert stays enabled only while the row count is below USER_MAX_COUNT, so with a
            // limit of 100 and 100 rows it is disabled. Update needs exactly one selected row,
            // while Delete here only needs rows to exist and is narrowed by the selection handler
            // later.
            btnInsert.Enabled     = lvUser.Items.Count < Program.USER_MAX_COUNT;
            btnUpdate.Enabled     = lvUser.SelectedItems.Count == 1;
            btnDelete.Enabled     = lvUser.Items.Count > 0;
            lvUser.Focus();
            this.Cursor           = Cursors.Default;
        }

        /// <summary>
        /// ユーザー一覧取得
        /// </summary>
        /// <param name="userCode">対象ユーザーコード</param>
        /// <returns>true:正常、false:異常</returns>
        private bool GetUserList(string userCode)
        {
            // Clearing first keeps a reload from appending to old rows.
            lvUser.Items.Clear();

            CSqlServer sqlServer = new CSqlServer();
            // A failed open returns before the column resize and count update, so the count label
            // keeps its previous value.
            if (sqlServer.SqlOpen() == false)
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            CSqlTable_User sqlUser = new CSqlTable_User(sqlServer);

            DataTable userTbl = new DataTable();
            bool result = sqlUser.ReadUserList(ref userTbl);

            if (result == true)
            {
                lvUser.BeginListRead();

                bool bFocus = false;
                foreach (DataRow userRow in userTbl.Rows)
                {
                    CSqlTable_User.st_UserList user = new CSqlTable_User.st_UserList();
                    sqlUser.CastUserInfo(userRow, ref user);

                    int index = AddUserListView(user);

                    // Only the first row whose code matches is selected, because userCode is
                    // emptied after the match; an empty code selects nothing.
                    if (userCode.Length > 0 && lvUser.Items[index].Text == userCode)
                    {
                        lvUser.Items[index].Selected = true;
                        lvUser.Items[index].Focused = true;
                        userCode = string.Empty;
                        bFocus = true;
                    }
                }
                lvUser.EndListRead(bFocus);
            }
            // Runs even after a failed read, and then the count becomes zero because no rows were
            // added.
            lvUser.Columns[lvUser.Columns.Count - 1].AutoResize(
                ColumnHeaderAutoResizeStyle.HeaderSize);
            ucUserCount.CheckedItemsCount = lvUser.Items.Count;

            // The connection is closed on both the success path and the failed-read path.
            sqlServer.SqlClose(true);

            return result;
        }

        /// <summary>
        /// リストビューデータ追加
        /// </summary>
        /// <param name="userRow">ユーザー情報DataRow</param>
        /// <returns>リストビュー配列インデックス</returns>
        private int AddUserListView(CSqlTable_User.st_UserList userRow)
        {
            // Subitems follow column order: code, logger count, group count, password days,
            // password expiry, last login, start date, end date. The returned index Count - 1
            // relies on Add placing the item last.
            ListViewItem item = lvUser.Items.Add(userRow.UserCode);
            item.SubItems.Add(string.Format("{0}", userRow.LoggerCount));
            item.SubItems.Add(string.Format("{0}", userRow.GroupCount));

            // A zero day count is shown as 無期限, and any other count gets the 日 suffix, so 90
            // becomes 90日.
            if (userRow.PasswordAgeDays == 0)
            {
                item.SubItems.Add("無期限");
            }
            else
            {
                item.SubItems.Add(string.Format("{0}日", userRow.PasswordAgeDays));
            }
            // Either boundary value leaves the expiry cell blank, and any other value is shown as
            // a date only.
            if (userRow.PasswordAge == Program.DATETIME_MINVALUE ||
                userRow.PasswordAge == Program.DATETIME_MAXVALUE)
            {
                item.SubItems.Add(string.Empty);
            }
            else
            {
                item.SubItems.Add(userRow.PasswordAge.ToString("yyyy/MM/dd"));
            }

            // The last login and start date cells are blank only at the minimum value, and the end
            // date cell is blank only at the maximum value.
            if (userRow.LastDateTime == Program.DATETIME_MINVALUE)
            {
                item.SubItems.Add(string.Empty);
            }
            else
            {
                item.SubItems.Add(userRow.LastDateTime.ToString("yyyy/MM/dd HH:mm"));
            }

            if (userRow.StartDate == Program.DATETIME_MINVALUE)
            {
                item.SubItems.Add(string.Empty);
            }
            else
            {
                item.SubItems.Add(userRow.StartDate.ToString("yyyy/MM/dd"));
            }
            if (userRow.EndDate == Program.DATETIME_MAXVALUE)
            {
                item.SubItems.Add(string.Empty);
            }
            else
            {
                item.SubItems.Add(userRow.EndDate.ToString("yyyy/MM/dd"));
            }

            //項番
            return (lvUser.Items.Count - 1);
        }

        /// <summary>
        /// ユーザー情報削除
        /// </summary>
        /// <returns>true:正常、false:異常</returns>
        private bool DeleteUser()
        {
            CSqlServer sqlServer = new CSqlServer();
            if (sqlServer.SqlOpen() == false)
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            this.Cursor = Cursors.WaitCursor;

            // If the transaction cannot start, result is false and the code goes straight to the
            // error box and Rollback with no deletes.
            bool result = sqlServer.StartTransaction();
            if (result == true)
            {
                CSqlTable_User sqlUser = new CSqlTable_User(sqlServer);
                foreach (ListViewItem item in lvUser.SelectedItems)
                {
                    //ユーザー削除
                    result = sqlUser.DeleteUser(item.Text);
                    // The first failed delete ends the loop, so the selected users are either
                    // committed together or rolled back together.
                    if (result == false)
                    {
                        break;
                    }
                }
            }
            // The cursor is restored before any message box.
            this.Cursor = Cursors.Default;
            if (result == true)
            {
                sqlServer.Commit();
            }
            else
            {
                MessageBox.Show(string.Format("ユーザー情報の削除に失敗しました。\n{0}",
                    sqlServer.ErrorMessage), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                sqlServer.Rollback();
            }
            sqlServer.SqlClose(true);

            return result;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// 画面ロード
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void frmListUser_Load(object sender, EventArgs e)
        {
            ucUserCount.AllItemsCount = Program.USER_MAX_COUNT;

            CListViewItemComparer comparer = new CListViewItemComparer();
            // The modes follow column order, so the password day column, which holds text such as
            // 90日 or 無期限, compares in Days mode and the date columns in DateTime mode rather than
            // as plain strings.
            comparer.ColumnModes = new ComparerMode[] {
                ComparerMode.String, ComparerMode.Integer, ComparerMode.Integer,
                ComparerMode.Days, ComparerMode.DateTime, ComparerMode.DateTime,
                ComparerMode.DateTime };

            lvUser.ItemComparer = comparer;

            SetListView(string.Empty);
        }

        /// <summary>
        /// リストビュー SelectedIndexChanged
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void lvUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            //削除ボタン有効
            btnDelete.Enabled = ((ListView)sender).SelectedItems.Count > 0;

            //修正ボタン有効
            btnUpdate.Enabled = ((ListView)sender).SelectedItems.Count == 1;
            // With one row selected Enter opens the edit dialog, and with none or several it opens
            // the new-user dialog.
            if (btnUpdate.Enabled == true)
            {
                this.AcceptButton = btnUpdate;
            }
            else
            {
                this.AcceptButton = btnInsert;
            }
        }

        /// <summary>
        /// リストビュー DoubleClick
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void lvUser_DoubleClick(object sender, EventArgs e)
        {
            if (((ListView)sender).SelectedItems.Count > 0)
            {
                // PerformClick does nothing while btnUpdate is disabled, so a double-click with
                // several rows selected opens no editor.
                btnUpdate.PerformClick();
            }
        }

        /// <summary>
        /// インポートボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnImport_Click(object sender, EventArgs e)
        {
            string userCode = string.Empty;
            // The first selected code is kept so that the same user is selected again after the
            // reload, which runs whatever the import dialog returned.
            if (lvUser.SelectedItems.Count > 0)
            {
                userCode = lvUser.SelectedItems[0].Text;
            }

            using (frmCsvImport frmImport = new frmCsvImport("t_User", "ユーザー"))
            {
                frmImport.ShowDialog(this);

                SetListView(userCode);
            }
        }

        /// <summary>
        /// エクスポートボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            using (frmCsvExport frmEx = new frmCsvExport("t_User", "ユーザー"))
            {
                frmEx.ShowDialog(this);
            }
        }

        /// <summary>
        /// 新規ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            ShowRegForm(string.Empty);
        }

        /// <summary>
        /// 修正ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Reads only the first selected row, because the button is enabled only while exactly
            // one row is selected.
            ShowRegForm(lvUser.SelectedItems[0].Text);
        }

        /// <summary>
        /// 削除ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Button2 makes No the default, so pressing Enter cancels the deletion.
            if (MessageBox.Show("選択されているユーザーを削除します。\nよろしいですか？",
                this.Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            if (DeleteUser() == true)
            {
                // A failed delete leaves the list as it was.
                SetListView(string.Empty);
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.lvUser = new CListView();
            this.colUserCode = new ColumnHeader();
            this.colLoggerCount = new ColumnHeader();
            this.colGroupCount = new ColumnHeader();
            this.colPasswordAgeDays = new ColumnHeader();
            this.colPasswordAge = new ColumnHeader();
            this.colLastDateTime = new ColumnHeader();
            this.colStartDate = new ColumnHeader();
            this.colEndDate = new ColumnHeader();
            this.btnInsert = new Button();
            this.btnUpdate = new Button();
            this.btnDelete = new Button();
            this.btnImport = new Button();
            this.btnClose = new Button();
            this.btnExport = new Button();
            this.ucUserCount = new UCListItemCountLabel();
            this.SuspendLayout();
            // 
            // lvUser
            // 
            this.lvUser.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.lvUser.Columns.AddRange(new ColumnHeader[] {
            this.colUserCode,
            this.colLoggerCount,
            this.colGroupCount,
            this.colPasswordAgeDays,
            this.colPasswordAge,
            this.colLastDateTime,
            this.colStartDate,
            this.colEndDate});
            this.lvUser.FullRowSelect = true;
            this.lvUser.HideSelection = false;
            this.lvUser.Location = new Point(12, 12);
            this.lvUser.Name = "lvUser";
            this.lvUser.ShowItemToolTips = true;
            this.lvUser.Size = new Size(824, 410);
            this.lvUser.TabIndex = 0;
            this.lvUser.UseCompatibleStateImageBehavior = false;
            this.lvUser.View = View.Details;
            this.lvUser.SelectedIndexChanged += new EventHandler(lvUser_SelectedIndexChanged);
            this.lvUser.DoubleClick += new EventHandler(lvUser_DoubleClick);
            // 
            // colUserCode
            // 
            this.colUserCode.Text = "ユーザーID";
            this.colUserCode.Width = 168;
            // 
            // colLoggerCount
            // 
            this.colLoggerCount.Text = "装置数";
            this.colLoggerCount.TextAlign = HorizontalAlignment.Right;
            this.colLoggerCount.Width = 62;
            // 
            // colGroupCount
            // 
            this.colGroupCount.Text = "グループ数";
            this.colGroupCount.TextAlign = HorizontalAlignment.Right;
            this.colGroupCount.Width = 62;
            // 
            // colPasswordAgeDays
            // 
            this.colPasswordAgeDays.Text = "パスワード日数";
            this.colPasswordAgeDays.TextAlign = HorizontalAlignment.Center;
            this.colPasswordAgeDays.Width = 86;
            // 
            // colPasswordAge
            // 
            this.colPasswordAge.Text = "パスワード期限";
            this.colPasswordAge.TextAlign = HorizontalAlignment.Center;
            this.colPasswordAge.Width = 86;
            // 
            // colLastDateTime
            // 
            this.colLastDateTime.Text = "最終ログイン日時";
            this.colLastDateTime.TextAlign = HorizontalAlignment.Center;
            this.colLastDateTime.Width = 116;
            // 
            // colStartDate
            // 
            this.colStartDate.Text = "ログイン可能開始日";
            this.colStartDate.TextAlign = HorizontalAlignment.Center;
            this.colStartDate.Width = 112;
            // 
            // colEndDate
            // 
            this.colEndDate.Text = "ログイン可能期限";
            this.colEndDate.TextAlign = HorizontalAlignment.Center;
            this.colEndDate.Width = 112;
            // 
            // btnInsert
            // 
            this.btnInsert.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnInsert.Location = new Point(854, 36);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new Size(75, 23);
            this.btnInsert.TabIndex = 1;
            this.btnInsert.Text = "新規";
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new EventHandler(btnInsert_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnUpdate.Location = new Point(854, 76);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(75, 23);
            this.btnUpdate.TabIndex = 2;
            this.btnUpdate.Text = "修正";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(btnUpdate_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnDelete.Location = new Point(854, 116);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(75, 23);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "削除";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(btnDelete_Click);
            // 
            // btnImport
            // 
            this.btnImport.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnImport.Location = new Point(854, 196);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new Size(75, 23);
            this.btnImport.TabIndex = 4;
            this.btnImport.Text = "インポート";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new EventHandler(btnImport_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(854, 400);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnExport
            // 
            this.btnExport.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnExport.Location = new Point(854, 236);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new Size(75, 23);
            this.btnExport.TabIndex = 5;
            this.btnExport.Text = "エクスポート";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new EventHandler(btnExport_Click);
            // 
            // ucUserCount
            // 
            this.ucUserCount.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.ucUserCount.Location = new Point(838, 12);
            this.ucUserCount.Name = "ucUserCount";
            this.ucUserCount.Size = new Size(92, 12);
            this.ucUserCount.TabIndex = 7;
            this.ucUserCount.TabStop = false;
            // 
            // frmListUser
            // 
            this.AcceptButton = this.btnInsert;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(942, 436);
            this.Controls.Add(this.ucUserCount);
            this.Controls.Add(this.lvUser);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnInsert);
            this.Name = "frmListUser";
            this.Text = "ユーザー一覧";
            this.Load += new EventHandler(frmListUser_Load);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
