/*
 * Shows every stored phone number in a list view and opens the dialogs that add, edit, import,
 * export and delete them. Each path that can change data ends in SetListView, which clears and
 * refills the list from the database through GetPhoneNumList, reselects the code it is given and
 * resets the buttons. Each database step opens its own CSqlServer connection and closes it before
 * returning, and deletes run inside one transaction. The load handler must run before the first
 * fill, because it sets the column comparer and the total shown by the count label.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// Lists the phone numbers and opens the register, import, export and delete dialogs;
    /// every change reloads the whole list from the database.
    /// </summary>
    public class frmListPhoneNum : CDialogForm
    {

        #region Designer Members

        private IContainer components = null;
        /// <summary>
        /// The columns hold code, number, display name, operator ID, note and group count, in that
        /// order; GetPhoneNumList adds subitems and the load handler sets comparer modes to match
        /// it. The first column holds the code as text, which the handlers read back with
        /// short.Parse.
        /// </summary>
        private CListView lvPhoneNum;
        private ColumnHeader colPhoneNumCode;
        private ColumnHeader colPhoneNum;
        private ColumnHeader colDisplayName;
        private ColumnHeader colOperatorId;
        private ColumnHeader colNote;
        private ColumnHeader colGroupCount;
        private Button btnInsert;
        private Button btnUpdate;
        private Button btnDelete;
        private Button btnImport;
        private Button btnClose;
        private Button btnExport;
        /// <summary>
        /// Shows the listed count against the total set to CodeCount on load.
        /// </summary>
        private UCListItemCountLabel ucPhoneNumCount;

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmListPhoneNum()
            : base()
        {
            // InitializeComponent also hooks the Load handler, so the list is only read from the
            // database once the form is shown.
            InitializeComponent();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 登録できる電話番号数（コードの範囲）
        /// </summary>
        private static int CodeCount
        {
            // The code range is inclusive, hence the +1: bounds of 1 and 100, for example, give
            // 100 usable codes.
            get { return Program.PHONENUM_CODE_MAX - Program.PHONENUM_CODE_MIN + 1; }
        }

        /// <summary>
        /// フォーム表示
        /// </summary>
        /// <param name="phoneNumCode">対象電話番号コード（0:新規）</param>
        private void ShowRegForm(short phoneNumCode)
        {
            // New numbers take their code from the free codes of this list.
            using (frmRegPhoneNum frmReg = (phoneNumCode == 0) ? new frmRegPhoneNum(lvPhoneNum) : new frmRegPhoneNum(phoneNumCode))
            {
                // Only an OK result reloads the list; a cancelled dialog leaves it as it was.
                if (frmReg.ShowDialog(this) == DialogResult.OK)
                {
                    // Reloads and selects the code the dialog reports, so a newly added number
                    // ends up selected.
                    SetListView(frmReg.PhoneNumCode);
                }
            }
        }

        /// <summary>
        /// 電話番号一覧セット
        /// </summary>
        /// <param name="phoneNumCode">対象電話番号コード</param>
        private void SetListView(short phoneNumCode)
        {
            this.Cursor = Cursors.WaitCursor;

            // If the connection fails, GetPhoneNumList has already shown its own error, so the
            // user then sees two messages before the form closes.
            if (GetPhoneNumList(phoneNumCode) == false)
            {
                this.Cursor = Cursors.Default;

                MessageBox.Show("電話番号一覧の取得に失敗しました。",
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                // A failed read closes the whole list form instead of leaving a partial list.
                this.Close();
                return;
            }
            // Insert is disabled once every code of the range is used.
            btnInsert.Enabled     = lvPhoneNum.Items.Count < CodeCount;
            // Editing needs exactly one selected row; after a reload that is at most the row whose
            // code was requested.
            btnUpdate.Enabled     = lvPhoneNum.SelectedItems.Count == 1;
            btnDelete.Enabled     = lvPhoneNum.Items.Count > 0;
            lvPhoneNum.Focus();
            this.Cursor           = Cursors.Default;
        }

        /// <summary>
        /// 電話番号一覧取得
        /// </summary>
        /// <param name="phoneNumCode">対象電話番号コード</param>
        /// <returns>true:正常、false:異常</returns>
        private bool GetPhoneNumList(short phoneNumCode)
        {
            // Clearing comes first, so a failed read leaves the list empty.
            lvPhoneNum.Items.Clear();

            CSqlServer sqlServer = new CSqlServer();
            if (sqlServer.SqlOpen() == false)
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            CSqlTable_PhoneNum sqlPhoneNum = new CSqlTable_PhoneNum(sqlServer);

            DataTable phoneNumTbl = new DataTable();
            bool result = sqlPhoneNum.ReadPhoneNumList(ref phoneNumTbl);

            if (result == true)
            {
                // EndListRead below is passed whether a row was selected, so it can tell if one
                // needs bringing into view.
                lvPhoneNum.BeginListRead();

                bool bFocus = false;
                foreach (DataRow phoneNumRow in phoneNumTbl.Rows)
                {
                    CSqlTable_PhoneNum.st_PhoneNumList phoneNum = new CSqlTable_PhoneNum.st_PhoneNumList();
                    sqlPhoneNum.CastPhoneNumList(phoneNumRow, ref phoneNum);

                    ListViewItem item = lvPhoneNum.Items.Add(phoneNum.PhoneNumCode.ToString());
                    item.SubItems.Add(phoneNum.PhoneNum);
                    item.SubItems.Add(phoneNum.DisplayName);
                    item.SubItems.Add(phoneNum.OperatorId);
                    item.SubItems.Add(phoneNum.Note);
                    item.SubItems.Add(phoneNum.GroupCount.ToString());

                    // Only the first row with the requested code is selected; code 0, used as "no
                    // target", selects nothing unless a row actually has code 0.
                    if (!bFocus && phoneNum.PhoneNumCode == phoneNumCode)
                    {
                        item.Selected = true;
                        item.Focused = true;
                        bFocus = true;
                    }
                }
                lvPhoneNum.EndListRead(bFocus);
            }
            // Runs after a failed read too, showing 0, but not when the connection failed to open.
            ucPhoneNumCount.CheckedItemsCount = lvPhoneNum.Items.Count;

            // The connection is closed whether or not the read succeeded.
            sqlServer.SqlClose(true);

            return result;
        }

        /// <summary>
        /// 電話番号削除
        /// </summary>
        /// <returns>true:正常、false:異常</returns>
        private bool DeletePhoneNum()
        {
            CSqlServer sqlServer = new CSqlServer();
            if (sqlServer.SqlOpen() == false)
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            // The wait cursor is set only after the connection opens, so a connection error is
            // shown with the normal cursor.
            this.Cursor = Cursors.WaitCursor;

            // All selected numbers are deleted in one transaction, with their group links; the
            // first failure rolls back every delete already done.
            bool result = sqlServer.StartTransaction();
            // If the transaction cannot start, result stays false and control goes straight to the
            // warning and rollback.
            if (result == true)
            {
                CSqlTable_Group sqlGroup = new CSqlTable_Group(sqlServer);
                CSqlTable_PhoneNum sqlPhoneNum = new CSqlTable_PhoneNum(sqlServer);
                foreach (ListViewItem item in lvPhoneNum.SelectedItems)
                {
                    short phoneNumCode = short.Parse(item.Text);
                    // Passing an empty code array removes the number's group links before the
                    // number itself is deleted; && skips the delete when the group step fails.
                    result = sqlGroup.RegistGroupPhoneNum(phoneNumCode, new short[0])
                          && sqlPhoneNum.DeletePhoneNum(phoneNumCode);
                    if (result == false)
                    {
                        // Stopping at the first failure leaves the remaining rows untouched, and
                        // the rollback below undoes the earlier ones.
                        break;
                    }
                }
            }
            this.Cursor = Cursors.Default;
            if (result == true)
            {
                sqlServer.Commit();
            }
            else
            {
                MessageBox.Show(string.Format("電話番号の削除に失敗しました。\n{0}",
                    sqlServer.ErrorMessage), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                sqlServer.Rollback();
            }
            // The connection is closed after either commit or rollback.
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
        private void frmListPhoneNum_Load(object sender, EventArgs e)
        {
            // The count label shows how many of all possible codes are in use.
            ucPhoneNumCount.AllItemsCount = CodeCount;

            CListViewItemComparer comparer = new CListViewItemComparer();
            // Code and group count are compared as integers so that 10 sorts after 9; the other
            // columns compare as text.
            comparer.ColumnModes = new ComparerMode[] {
                ComparerMode.Integer, ComparerMode.String, ComparerMode.String,
                ComparerMode.String, ComparerMode.String, ComparerMode.Integer };
            lvPhoneNum.ItemComparer = comparer;

            // Code 0 means no row is to be selected after the first fill.
            SetListView(0);
        }

        /// <summary>
        /// リストビュー SelectedIndexChanged
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void lvPhoneNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnDelete.Enabled = ((ListView)sender).SelectedItems.Count > 0;
            btnUpdate.Enabled = ((ListView)sender).SelectedItems.Count == 1;
            // Enter opens the edit dialog when one row is selected, and the new dialog otherwise.
            this.AcceptButton = btnUpdate.Enabled ? btnUpdate : btnInsert;
        }

        /// <summary>
        /// リストビュー DoubleClick
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void lvPhoneNum_DoubleClick(object sender, EventArgs e)
        {
            if (((ListView)sender).SelectedItems.Count > 0)
            {
                // With several rows selected the update button is disabled, and PerformClick does
                // nothing on a disabled button.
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
            short phoneNumCode = 0;
            if (lvPhoneNum.SelectedItems.Count > 0)
            {
                // The first selected code is remembered so the same row can be reselected after
                // the import.
                phoneNumCode = short.Parse(lvPhoneNum.SelectedItems[0].Text);
            }

            using (frmCsvImport frmImport = new frmCsvImport("t_PhoneNum", "電話番号"))
            {
                frmImport.ShowDialog(this);
                // The list is reloaded whatever the import dialog returns.
                SetListView(phoneNumCode);
            }
        }

        /// <summary>
        /// エクスポートボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            using (frmCsvExport frmEx = new frmCsvExport("t_PhoneNum", "電話番号"))
            {
                // Export does not change data, so no reload follows.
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
            ShowRegForm(0);
        }

        /// <summary>
        /// 修正ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Relies on the update button being enabled only while exactly one row is selected.
            ShowRegForm(short.Parse(lvPhoneNum.SelectedItems[0].Text));
        }

        /// <summary>
        /// 削除ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The second button, No, is the default, so pressing Enter does not delete.
            if (MessageBox.Show("選択されている電話番号を削除します。\nよろしいですか？",
                this.Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            if (DeletePhoneNum() == true)
            {
                // The list is reloaded only after a committed delete; after a rollback the rows
                // shown still match the database.
                SetListView(0);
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
            // Disposes designer-held components only on an explicit dispose, not when called from
            // a finalizer.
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
            this.lvPhoneNum = new CListView();
            this.colPhoneNumCode = new ColumnHeader();
            this.colPhoneNum = new ColumnHeader();
            this.colDisplayName = new ColumnHeader();
            this.colOperatorId = new ColumnHeader();
            this.colNote = new ColumnHeader();
            this.colGroupCount = new ColumnHeader();
            this.btnInsert = new Button();
            this.btnUpdate = new Button();
            this.btnDelete = new Button();
            this.btnImport = new Button();
            this.btnClose = new Button();
            this.btnExport = new Button();
            this.ucPhoneNumCount = new UCListItemCountLabel();
            this.SuspendLayout();
            // 
            // lvPhoneNum
            // 
            this.lvPhoneNum.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.lvPhoneNum.Columns.AddRange(new ColumnHeader[] {
            this.colPhoneNumCode,
            this.colPhoneNum,
            this.colDisplayName,
            this.colOperatorId,
            this.colNote,
            this.colGroupCount});
            this.lvPhoneNum.FullRowSelect = true;
            this.lvPhoneNum.HideSelection = false;
            this.lvPhoneNum.Location = new Point(12, 12);
            this.lvPhoneNum.Name = "lvPhoneNum";
            this.lvPhoneNum.Size = new Size(724, 410);
            this.lvPhoneNum.TabIndex = 0;
            this.lvPhoneNum.UseCompatibleStateImageBehavior = false;
            this.lvPhoneNum.View = View.Details;
            this.lvPhoneNum.SelectedIndexChanged += new EventHandler(lvPhoneNum_SelectedIndexChanged);
            this.lvPhoneNum.DoubleClick += new EventHandler(lvPhoneNum_DoubleClick);
            // 
            // colPhoneNumCode
            // 
            this.colPhoneNumCode.Text = "電話番号ID";
            this.colPhoneNumCode.TextAlign = HorizontalAlignment.Right;
            this.colPhoneNumCode.Width = 80;
            // 
            // colPhoneNum
            // 
            this.colPhoneNum.Text = "電話番号";
            this.colPhoneNum.Width = 130;
            // 
            // colDisplayName
            // 
            this.colDisplayName.Text = "表示名";
            this.colDisplayName.Width = 150;
            // 
            // colOperatorId
            // 
            this.colOperatorId.Text = "オペレータID";
            this.colOperatorId.Width = 110;
            // 
            // colNote
            // 
            this.colNote.Text = "備考";
            this.colNote.Width = 130;
            // 
            // colGroupCount
            // 
            this.colGroupCount.Text = "グループ数";
            this.colGroupCount.TextAlign = HorizontalAlignment.Right;
            this.colGroupCount.Width = 70;
            // 
            // btnInsert
            // 
            this.btnInsert.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnInsert.Location = new Point(754, 36);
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
            this.btnUpdate.Location = new Point(754, 76);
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
            this.btnDelete.Location = new Point(754, 116);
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
            this.btnImport.Location = new Point(754, 196);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new Size(75, 23);
            this.btnImport.TabIndex = 4;
            this.btnImport.Text = "インポート";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new EventHandler(btnImport_Click);
            // 
            // btnExport
            // 
            this.btnExport.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnExport.Location = new Point(754, 236);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new Size(75, 23);
            this.btnExport.TabIndex = 5;
            this.btnExport.Text = "エクスポート";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new EventHandler(btnExport_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(754, 400);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // ucPhoneNumCount
            // 
            this.ucPhoneNumCount.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.ucPhoneNumCount.Location = new Point(738, 12);
            this.ucPhoneNumCount.Name = "ucPhoneNumCount";
            this.ucPhoneNumCount.Size = new Size(92, 12);
            this.ucPhoneNumCount.TabIndex = 7;
            this.ucPhoneNumCount.TabStop = false;
            // 
            // frmListPhoneNum
            // 
            this.AcceptButton = this.btnInsert;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(842, 436);
            this.Controls.Add(this.ucPhoneNumCount);
            this.Controls.Add(this.lvPhoneNum);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnInsert);
            this.Name = "frmListPhoneNum";
            this.Text = "電話番号一覧";
            this.Load += new EventHandler(frmListPhoneNum_Load);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
