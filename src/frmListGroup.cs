/*
 * Every action opens its own CSqlServer connection and closes it before returning. SetListView is
 * the single refresh path: it reloads all groups through GetGroupList, reselects a given code and
 * resets the buttons, and it closes the form if loading fails. DeleteGroup wraps all selected
 * groups in one transaction. The code range in Program sets both the capacity shown and when
 * adding stops.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// Lists the phone-number groups and opens the register, import, export and delete dialogs;
    /// every change reloads the whole list from the database.
    /// </summary>
    public class frmListGroup : CDialogForm
    {

        #region Designer Members

        private IContainer components = null;
        private CListView lvGroup;
        private ColumnHeader colGroupCode;
        private ColumnHeader colGroupName;
        private ColumnHeader colPhoneNumCount;
        private Button btnInsert;
        private Button btnUpdate;
        private Button btnDelete;
        private Button btnImport;
        private Button btnClose;
        private Button btnExport;
        private UCListItemCountLabel ucGroupCount;

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmListGroup()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 登録できるグループ数（コードの範囲）
        /// </summary>
        private static int CodeCount
        {
            // With GROUP_CODE_MIN 1 and GROUP_CODE_MAX 300 this is 300 - 1 + 1 = 300. The short
            // operands are promoted to int, so the subtraction cannot wrap.
            get { return Program.GROUP_CODE_MAX - Program.GROUP_CODE_MIN + 1; }
        }

        /// <summary>
        /// フォーム表示
        /// </summary>
        /// <param name="groupCode">対象グループコード（0:新規）</param>
        private void ShowRegForm(short groupCode)
        {
            // New groups take their code from the free codes of this list.
            using (frmRegGroup frmReg = (groupCode == 0) ? new frmRegGroup(lvGroup) : new frmRegGroup(groupCode))
            {
                // Only OK reloads the list, selecting frmReg.GroupCode. A cancelled dialog leaves
                // the list untouched.
                if (frmReg.ShowDialog(this) == DialogResult.OK)
                {
                    SetListView(frmReg.GroupCode);
                }
            }
        }

        /// <summary>
        /// グループ一覧セット
        /// </summary>
        /// <param name="groupCode">対象グループコード</param>
        private void SetListView(short groupCode)
        {
            this.Cursor = Cursors.WaitCursor;

            // GetGroupList may already have shown a connection error, in which case this second
            // message follows before the form closes.
            if (GetGroupList(groupCode) == false)
            {
                this.Cursor = Cursors.Default;

                MessageBox.Show("電話番号グループ一覧の取得に失敗しました。",
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.Close();
                return;
            }
            // Insert is disabled once every code of the range is used.
            btnInsert.Enabled     = lvGroup.Items.Count < CodeCount;
            // The buttons are recalculated here because clearing and refilling the list drops the
            // previous selection.
            btnUpdate.Enabled     = lvGroup.SelectedItems.Count == 1;
            btnDelete.Enabled     = lvGroup.Items.Count > 0;
            lvGroup.Focus();
            this.Cursor           = Cursors.Default;
        }

        /// <summary>
        /// グループ一覧取得
        /// </summary>
        /// <param name="groupCode">対象グループコード</param>
        /// <returns>true:正常、false:異常</returns>
        private bool GetGroupList(short groupCode)
        {
            // Cleared before connecting, so a failed connection leaves an empty list and a count
            // of 0.
            lvGroup.Items.Clear();

            CSqlServer sqlServer = new CSqlServer();
            if (sqlServer.SqlOpen() == false)
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            CSqlTable_Group sqlGroup = new CSqlTable_Group(sqlServer);

            DataTable groupTbl = new DataTable();
            bool result = sqlGroup.ReadGroupList(ref groupTbl);

            if (result == true)
            {
                lvGroup.BeginListRead();

                bool bFocus = false;
                foreach (DataRow groupRow in groupTbl.Rows)
                {
                    CSqlTable_Group.st_GroupList group = new CSqlTable_Group.st_GroupList();
                    sqlGroup.CastGroupList(groupRow, ref group);

                    ListViewItem item = lvGroup.Items.Add(group.GroupCode.ToString());
                    item.SubItems.Add(group.GroupName);
                    item.SubItems.Add(group.PhoneNumCount.ToString());

                    // Only the first item with the requested code is selected. A code of 0 selects
                    // none as long as no group uses code 0.
                    if (!bFocus && group.GroupCode == groupCode)
                    {
                        item.Selected = true;
                        item.Focused = true;
                        bFocus = true;
                    }
                }
                lvGroup.EndListRead(bFocus);
            }
            ucGroupCount.CheckedItemsCount = lvGroup.Items.Count;

            // Closed on both outcomes of the read.
            sqlServer.SqlClose(true);

            return result;
        }

        /// <summary>
        /// グループ削除
        /// </summary>
        /// <returns>true:正常、false:異常</returns>
        private bool DeleteGroup()
        {
            CSqlServer sqlServer = new CSqlServer();
            if (sqlServer.SqlOpen() == false)
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            this.Cursor = Cursors.WaitCursor;

            // All selected groups are deleted in one transaction, with their phone numbers and
            // users; the first failure rolls back every delete already done.
            bool result = sqlServer.StartTransaction();
            if (result == true)
            {
                CSqlTable_Group sqlGroup = new CSqlTable_Group(sqlServer);
                foreach (ListViewItem item in lvGroup.SelectedItems)
                {
                    // The first column holds GroupCode.ToString() from GetGroupList, so parsing it
                    // gives back the code.
                    short groupCode = short.Parse(item.Text);
                    // Empty arrays clear the group's phone numbers and users before the group row
                    // itself goes, and && skips the later steps once one fails.
                    result = sqlGroup.RegistGroupPhoneNum(new short[0], groupCode)
                          && sqlGroup.RegistUserGroup(new string[0], groupCode)
                          && sqlGroup.DeleteGroup(groupCode);
                    if (result == false)
                    {
                        break;
                    }
                }
            }
            this.Cursor = Cursors.Default;
            // A failed StartTransaction also lands in the rollback branch and shows the warning.
            if (result == true)
            {
                sqlServer.Commit();
            }
            else
            {
                MessageBox.Show(string.Format("電話番号グループの削除に失敗しました。\n{0}",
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
        private void frmListGroup_Load(object sender, EventArgs e)
        {
            // The total is set to the capacity once, while each reload sets the checked count to
            // the number of groups listed.
            ucGroupCount.AllItemsCount = CodeCount;

            CListViewItemComparer comparer = new CListViewItemComparer();
            // One mode per column: code and phone count compare as integers, so 10 sorts after 9,
            // and the name compares as a string.
            comparer.ColumnModes = new ComparerMode[] {
                ComparerMode.Integer, ComparerMode.String, ComparerMode.Integer };
            lvGroup.ItemComparer = comparer;

            // Initial load with code 0, so nothing is selected.
            SetListView(0);
        }

        /// <summary>
        /// リストビュー SelectedIndexChanged
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void lvGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnDelete.Enabled = ((ListView)sender).SelectedItems.Count > 0;
            btnUpdate.Enabled = ((ListView)sender).SelectedItems.Count == 1;
            // Enter edits the group when exactly one is selected, and otherwise opens a new
            // registration.
            this.AcceptButton = btnUpdate.Enabled ? btnUpdate : btnInsert;
        }

        /// <summary>
        /// リストビュー DoubleClick
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void lvGroup_DoubleClick(object sender, EventArgs e)
        {
            if (((ListView)sender).SelectedItems.Count > 0)
            {
                // With several groups selected btnUpdate is disabled, and PerformClick does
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
            short groupCode = 0;
            if (lvGroup.SelectedItems.Count > 0)
            {
                // The first selected code is kept so the same group is selected again after the
                // reload.
                groupCode = short.Parse(lvGroup.SelectedItems[0].Text);
            }

            using (frmCsvImport frmImport = new frmCsvImport("t_PhoneGroup", "電話番号グループ"))
            {
                frmImport.ShowDialog(this);
                // The list reloads whatever the import dialog returned.
                SetListView(groupCode);
            }
        }

        /// <summary>
        /// エクスポートボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            using (frmCsvExport frmEx = new frmCsvExport("t_PhoneGroup", "電話番号グループ"))
            {
                // Export changes no data, so the list is not reloaded.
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
            // btnUpdate is enabled only when exactly one group is selected, so index 0 is that
            // group.
            ShowRegForm(short.Parse(lvGroup.SelectedItems[0].Text));
        }

        /// <summary>
        /// 削除ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The default button is No, so pressing Enter cancels the delete.
            if (MessageBox.Show("選択されている電話番号グループを削除します。\nよろしいですか？",
                this.Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            if (DeleteGroup() == true)
            {
                // After a successful delete the list reloads with nothing selected. After a
                // failure it keeps its items, which match the rolled-back data.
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
            this.lvGroup = new CListView();
            this.colGroupCode = new ColumnHeader();
            this.colGroupName = new ColumnHeader();
            this.colPhoneNumCount = new ColumnHeader();
            this.btnInsert = new Button();
            this.btnUpdate = new Button();
            this.btnDelete = new Button();
            this.btnImport = new Button();
            this.btnClose = new Button();
            this.btnExport = new Button();
            this.ucGroupCount = new UCListItemCountLabel();
            this.SuspendLayout();
            // 
            // lvGroup
            // 
            this.lvGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.lvGroup.Columns.AddRange(new ColumnHeader[] {
            this.colGroupCode,
            this.colGroupName,
            this.colPhoneNumCount});
            this.lvGroup.FullRowSelect = true;
            this.lvGroup.HideSelection = false;
            this.lvGroup.Location = new Point(12, 12);
            this.lvGroup.Name = "lvGroup";
            this.lvGroup.Size = new Size(420, 410);
            this.lvGroup.TabIndex = 0;
            this.lvGroup.UseCompatibleStateImageBehavior = false;
            this.lvGroup.View = View.Details;
            this.lvGroup.SelectedIndexChanged += new EventHandler(lvGroup_SelectedIndexChanged);
            this.lvGroup.DoubleClick += new EventHandler(lvGroup_DoubleClick);
            // 
            // colGroupCode
            // 
            this.colGroupCode.Text = "グループID";
            this.colGroupCode.TextAlign = HorizontalAlignment.Right;
            this.colGroupCode.Width = 80;
            // 
            // colGroupName
            // 
            this.colGroupName.Text = "グループ名";
            this.colGroupName.Width = 220;
            // 
            // colPhoneNumCount
            // 
            this.colPhoneNumCount.Text = "電話番号数";
            this.colPhoneNumCount.TextAlign = HorizontalAlignment.Right;
            this.colPhoneNumCount.Width = 80;
            // 
            // btnInsert
            // 
            this.btnInsert.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.btnInsert.Location = new Point(450, 36);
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
            this.btnUpdate.Location = new Point(450, 76);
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
            this.btnDelete.Location = new Point(450, 116);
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
            this.btnImport.Location = new Point(450, 196);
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
            this.btnExport.Location = new Point(450, 236);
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
            this.btnClose.Location = new Point(450, 400);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // ucGroupCount
            // 
            this.ucGroupCount.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.ucGroupCount.Location = new Point(434, 12);
            this.ucGroupCount.Name = "ucGroupCount";
            this.ucGroupCount.Size = new Size(92, 12);
            this.ucGroupCount.TabIndex = 7;
            this.ucGroupCount.TabStop = false;
            // 
            // frmListGroup
            // 
            this.AcceptButton = this.btnInsert;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(538, 436);
            this.Controls.Add(this.ucGroupCount);
            this.Controls.Add(this.lvGroup);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnInsert);
            this.Name = "frmListGroup";
            this.Text = "電話番号グループ一覧";
            this.Load += new EventHandler(frmListGroup_Load);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
