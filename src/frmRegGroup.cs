/*
 * Dialog that creates or edits a phone group: its code, its name, its assigned phone numbers and
 * its member users. The constructor chosen sets the mode. Load then fills the name, user list and
 * phone list from the database. OK runs CheckRegistration, and if it passes, ExecuteRegistration
 * writes the group row and both link sets in one transaction. The GroupCode property returns the
 * saved code after a successful OK.
 */
namespace VR_SecurityUser
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmRegGroup : CDialogForm
    {
        private IContainer components = null;
        private RowEditMode _Mode;
        /// <summary>
        /// Zero marks a new group throughout the form. After a successful OK it holds the saved
        /// code.
        /// </summary>
        private short _GroupCode;
        private Button btnCancel;
        private Button btnOk;
        private CCodeComboBox cboGroupCode;
        private GroupBox gbBasic;
        private Label lblGroupCode;
        private Label lblGroupName;
        private TextBox txtGroupName;
        private UCPhoneNumList ucPhoneNumList;
        private UCSelectList ucUserList;
        private GroupBox gbPhoneNumList;
        private Button btnPhoneNumList;

        /// <summary>
        /// Insert mode: the combo box gets the codes from lvGroup within
        /// GROUP_CODE_MIN..GROUP_CODE_MAX to choose from. Zero here tells Load there is no existing
        /// group to read.
        /// </summary>
        public frmRegGroup(ListView lvGroup)
        {
            this.InitializeComponent();
            this._Mode = RowEditMode.Insert;
            this.cboGroupCode.AddUnusedCodes(lvGroup, Program.GROUP_CODE_MIN, Program.GROUP_CODE_MAX);
            this._GroupCode = 0;
        }

        public frmRegGroup(short groupCode)
        {
            this.InitializeComponent();
            this._Mode = RowEditMode.Update;
            this.cboGroupCode.SetEditCode(groupCode);
            this._GroupCode = groupCode;
        }

        /// <summary>
        /// Checks stop at the first failure, in this order: code, duplicate name, name length, then
        /// two confirmations. _Mode is passed by ref, so DuplicationCode can change it before
        /// ExecuteRegistration uses it.
        /// </summary>
        private bool CheckRegistration(ref CSqlServer db)
        {
            CDataCheck check = new CDataCheck(db, this._Mode, "t_PhoneGroup");
            if (!check.DuplicationCode(this.cboGroupCode, "GroupCode", ref this._Mode, Program.GROUP_CODE_MIN, Program.GROUP_CODE_MAX))
            {
                return false;
            }
            // The combo text is parsed only after DuplicationCode has accepted it.
            short groupCode = short.Parse(this.cboGroupCode.Text);
            if (!check.DuplicationData(this.txtGroupName, "GroupName", "GroupCode", groupCode))
            {
                return false;
            }
            if (!check.LengthCheck(this.txtGroupName, "GroupName", false))
            {
                return false;
            }
            // Asks only when phone numbers exist at all but none is assigned. No is the default,
            // and answering No focuses the list and cancels saving.
            if ((this.ucPhoneNumList.AllItemsCount > 0) && ((this.ucPhoneNumList.lvPhoneNum.Items.Count == 0) && (MessageBox.Show("所属電話番号が設定されていません。\nこのまま登録してよろしいですか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)))
            {
                this.ucPhoneNumList.lvPhoneNum.Focus();
                return false;
            }
            // Only checked users count as members. With users listed but none checked, the same
            // confirmation rule applies.
            if ((this.ucUserList.lvSelect.Items.Count > 0) && ((this.ucUserList.lvSelect.CheckedItems.Count == 0) && (MessageBox.Show("所属ユーザーが設定されていません。\nこのまま登録してよろしいですか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)))
            {
                this.ucUserList.lvSelect.Focus();
                return false;
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The group row, phone links and user links are written in one transaction. Any failing
        /// step skips the rest, shows db.ErrorMessage and rolls back. The caller owns opening and
        /// closing the connection.
        /// </summary>
        private bool ExecuteRegistration(ref CSqlServer db)
        {
            CSqlTable_Group.st_Group groupInfo = new CSqlTable_Group.st_Group();
            this.SetRegistValue(ref groupInfo);
            CSqlTable_Group group = new CSqlTable_Group(db);
            bool result = db.StartTransaction();
            if (result)
            {
                result = group.RegistGroup(this._Mode, groupInfo);
            }
            if (result)
            {
                // Every item in lvPhoneNum is saved, not only the selected or checked ones, and
                // each item's Text must parse as a short.
                short[] phoneNumCodes = new short[this.ucPhoneNumList.lvPhoneNum.Items.Count];
                for (int i = 0; i < phoneNumCodes.Length; i++)
                {
                    phoneNumCodes[i] = short.Parse(this.ucPhoneNumList.lvPhoneNum.Items[i].Text);
                }
                result = group.RegistGroupPhoneNum(phoneNumCodes, groupInfo.GroupCode);
            }
            if (result)
            {
                // The user code is taken from the second column of each checked row.
                string[] userCodes = new string[this.ucUserList.lvSelect.CheckedItems.Count];
                for (int j = 0; j < this.ucUserList.lvSelect.CheckedItems.Count; j++)
                {
                    userCodes[j] = this.ucUserList.lvSelect.CheckedItems[j].SubItems[1].Text;
                }
                result = group.RegistUserGroup(userCodes, groupInfo.GroupCode);
            }
            if (result)
            {
                db.Commit();
                return result;
            }
            MessageBox.Show(string.Format("グループ情報の登録に失敗しました。\n{0}", db.ErrorMessage), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            db.Rollback();
            return result;
        }

        /// <summary>
        /// Nothing is read for a new group, which counts as success.
        /// </summary>
        private bool GetGroupInfo(ref CSqlServer db)
        {
            if (this._GroupCode == 0)
            {
                return true;
            }
            CSqlTable_Group group = new CSqlTable_Group(db);
            CSqlTable_Group.st_Group groupInfo = new CSqlTable_Group.st_Group();
            bool result = group.ReadGroup(this._GroupCode, ref groupInfo);
            if (!result)
            {
                MessageBox.Show(string.Format("グループ情報の検索に失敗しました。\n{0}", db.ErrorMessage), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                this.txtGroupName.Text = groupInfo.GroupName;
            }
            return result;
        }

        /// <summary>
        /// Clears the designer's sample name and both lists before loading.
        /// </summary>
        private void InitControls()
        {
            this.txtGroupName.Text = string.Empty;
            this.ucPhoneNumList.lvPhoneNum.Items.Clear();
            this.ucUserList.lvSelect.Items.Clear();
        }

        private void InitializeComponent()
        {
            this.gbBasic = new GroupBox();
            this.cboGroupCode = new CCodeComboBox();
            this.txtGroupName = new TextBox();
            this.lblGroupCode = new Label();
            this.lblGroupName = new Label();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.ucUserList = new UCSelectList();
            this.ucPhoneNumList = new UCPhoneNumList();
            this.gbPhoneNumList = new GroupBox();
            this.btnPhoneNumList = new Button();
            this.gbBasic.SuspendLayout();
            this.gbPhoneNumList.SuspendLayout();
            base.SuspendLayout();
            this.gbBasic.Controls.Add(this.cboGroupCode);
            this.gbBasic.Controls.Add(this.txtGroupName);
            this.gbBasic.Controls.Add(this.lblGroupCode);
            this.gbBasic.Controls.Add(this.lblGroupName);
            this.gbBasic.Location = new Point(12, 12);
            this.gbBasic.Name = "gbBasic";
            this.gbBasic.Size = new Size(292, 88);
            this.gbBasic.TabIndex = 0;
            this.gbBasic.TabStop = false;
            this.gbBasic.Text = "基本情報";
            this.cboGroupCode.FormattingEnabled = true;
            this.cboGroupCode.Location = new Point(88, 24);
            this.cboGroupCode.MaxDropDownItems = 30;
            this.cboGroupCode.Maximum = 300;
            this.cboGroupCode.Minimum = 1;
            this.cboGroupCode.Name = "cboGroupCode";
            this.cboGroupCode.Size = new Size(52, 20);
            this.cboGroupCode.TabIndex = 1;
            this.txtGroupName.Font = new Font("ＭＳ ゴシック", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.txtGroupName.ImeMode = ImeMode.Off;
            this.txtGroupName.Location = new Point(88, 52);
            this.txtGroupName.MaxLength = 30;
            this.txtGroupName.Name = "txtGroupName";
            this.txtGroupName.Size = new Size(186, 19);
            this.txtGroupName.TabIndex = 3;
            this.txtGroupName.Text = "123456789012345678901234567890";
            this.lblGroupCode.AutoSize = true;
            this.lblGroupCode.Location = new Point(16, 28);
            this.lblGroupCode.Name = "lblGroupCode";
            this.lblGroupCode.Size = new Size(54, 12);
            this.lblGroupCode.TabIndex = 0;
            this.lblGroupCode.Text = "グループID";
            this.lblGroupName.AutoSize = true;
            this.lblGroupName.Location = new Point(16, 56);
            this.lblGroupName.Name = "lblGroupName";
            this.lblGroupName.Size = new Size(55, 12);
            this.lblGroupName.TabIndex = 2;
            this.lblGroupName.Text = "グループ名";
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.Location = new Point(670, 444);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(91, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(782, 444);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(91, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.ucUserList.ImeMode = ImeMode.Disable;
            this.ucUserList.Location = new Point(12, 108);
            this.ucUserList.MinimumSize = new Size(284, 300);
            this.ucUserList.Mode = VR_SecurityUser.UCSelectList.ListMode.User;
            this.ucUserList.Name = "ucUserList";
            this.ucUserList.ShowPhoneNumButton = false;
            this.ucUserList.Size = new Size(292, 324);
            this.ucUserList.TabIndex = 1;
            this.ucPhoneNumList.AllItemsCount = 0;
            this.ucPhoneNumList.CountLabelVisible = true;
            this.ucPhoneNumList.ImeMode = ImeMode.Disable;
            this.ucPhoneNumList.Location = new Point(16, 16);
            this.ucPhoneNumList.MinimumSize = new Size(300, 200);
            this.ucPhoneNumList.Name = "ucPhoneNumList";
            this.ucPhoneNumList.NoteComboVisible = false;
            this.ucPhoneNumList.PhoneNums = new ListViewItem[0];
            this.ucPhoneNumList.Size = new Size(524, 388);
            this.ucPhoneNumList.TabIndex = 1;
            this.gbPhoneNumList.Controls.Add(this.btnPhoneNumList);
            this.gbPhoneNumList.Controls.Add(this.ucPhoneNumList);
            this.gbPhoneNumList.Location = new Point(316, 12);
            this.gbPhoneNumList.Name = "gbPhoneNumList";
            this.gbPhoneNumList.Size = new Size(556, 420);
            this.gbPhoneNumList.TabIndex = 2;
            this.gbPhoneNumList.TabStop = false;
            this.gbPhoneNumList.Text = "所属電話番号";
            this.btnPhoneNumList.Location = new Point(16, 20);
            this.btnPhoneNumList.Name = "btnPhoneNumList";
            this.btnPhoneNumList.Size = new Size(75, 23);
            this.btnPhoneNumList.TabIndex = 0;
            this.btnPhoneNumList.Text = "設定";
            this.btnPhoneNumList.UseVisualStyleBackColor = true;
            this.btnPhoneNumList.Click += new EventHandler(this.btnPhoneNumList_Click);
            base.AcceptButton = this.btnOk;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.btnCancel;
            base.ClientSize = new Size(888, 481);
            base.Controls.Add(this.gbPhoneNumList);
            base.Controls.Add(this.ucUserList);
            base.Controls.Add(this.gbBasic);
            base.Controls.Add(this.btnOk);
            base.Controls.Add(this.btnCancel);
            base.Name = "frmRegGroup";
            this.Text = "グループ登録";
            base.Load += new EventHandler(this.frmRegGroup_Load);
            this.gbBasic.ResumeLayout(false);
            this.gbBasic.PerformLayout();
            this.gbPhoneNumList.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The connection is closed on every path after it opens. A failed check or save leaves the
        /// dialog open for correction, while success returns OK, which closes the modal dialog.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            CSqlServer db = new CSqlServer();
            if (!db.SqlOpen())
            {
                MessageBox.Show(db.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (this.CheckRegistration(ref db))
            {
                this.Cursor = Cursors.WaitCursor;
                bool result = this.ExecuteRegistration(ref db);
                db.SqlClose(true);
                if (result)
                {
                    this._GroupCode = short.Parse(this.cboGroupCode.Text);
                    base.DialogResult = DialogResult.OK;
                }
                this.Cursor = Cursors.Default;
            }
            else
            {
                db.SqlClose(true);
            }
        }

        private void btnPhoneNumList_Click(object sender, EventArgs e)
        {
            using (frmRegGroup_PhoneNum phoneNum = new frmRegGroup_PhoneNum())
            {
                phoneNum.EntryPhoneNums = this.ucPhoneNumList.PhoneNums;
                if (phoneNum.ShowDialog(this) != DialogResult.Cancel)
                {
                    this.ucPhoneNumList.PhoneNums = phoneNum.EntryPhoneNums;
                }
            }
        }

        /// <summary>
        /// For a new group, the user list is read with a code one above GROUP_CODE_MAX, outside the
        /// valid group range. The phone list is read after the connection is closed, with
        /// _GroupCode, which is 0 for a new group. Any failed read closes the dialog.
        /// </summary>
        private void frmRegGroup_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            this.InitControls();
            short userGroupCode = this._GroupCode;
            if (this._GroupCode == 0)
            {
                userGroupCode = (short)(Program.GROUP_CODE_MAX + 1);
            }
            CSqlServer db = new CSqlServer();
            if (!db.SqlOpen())
            {
                MessageBox.Show(db.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Close();
            }
            else
            {
                bool success = this.GetGroupInfo(ref db);
                if (success)
                {
                    success = this.ucUserList.ReadUser(ref db, userGroupCode);
                }
                db.SqlClose(true);
                if (success)
                {
                    success = this.ucPhoneNumList.ReadPhoneNumInGroup(new short[] { this._GroupCode });
                }
                if (!success)
                {
                    this.Close();
                }
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// In Insert mode the code comes from the combo box choice, not from _GroupCode, which is
        /// still 0.
        /// </summary>
        private void SetRegistValue(ref CSqlTable_Group.st_Group groupInfo)
        {
            groupInfo.GroupCode = short.Parse(this.cboGroupCode.Text);
            groupInfo.GroupName = this.txtGroupName.Text;
        }

        /// <summary>
        /// Meaningful to the caller only after DialogResult.OK; for a new group it is otherwise 0.
        /// </summary>
        public short GroupCode
        {
            get
            {
                return this._GroupCode;
            }
        }
    }
}
