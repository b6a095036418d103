/*
 * Adds or edits one phone number record and its group memberships in a modal dialog. The list-view
 * constructor picks insert mode and offers codes from the range bounded by
 * Program.PHONENUM_CODE_MIN and PHONENUM_CODE_MAX; the short constructor picks update mode for a
 * fixed code. Load fills the note choices from stored notes, reads the record when a code is set,
 * and loads the group selector, closing the form if a read fails. OK runs CheckRegistration, then
 * ExecuteRegistration writes the record and its checked groups in one transaction; on success
 * PhoneNumCode returns the saved code.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// 電話番号登録画面クラス
    /// </summary>
    public class frmRegPhoneNum : CDialogForm
    {
        /// <summary>
        /// Passed by ref to DuplicationCode during checking, so that call can replace it, and
        /// ExecuteRegistration writes with whatever value it then holds.
        /// </summary>
        private RowEditMode _Mode = RowEditMode.Invalid;    //登録モード
        /// <summary>
        /// Zero in insert mode until a save succeeds; GetPhoneNumInfo treats zero as no record to
        /// read, and ReadPhoneGroup receives it as is.
        /// </summary>
        private short _PhoneNumCode = 0;

        private IContainer components;

        //コントロール
        private GroupBox gbBasic;
        private Label lblPhoneNumCode;
        private Label lblPhoneNum;
        private TextBox txtPhoneNum;
        private TextBox txtDisplayName;
        private Label lblDisplayName;
        private Button btnOk;
        private Button btnCancel;
        private CCodeComboBox cboPhoneNumCode;
        private Label lblNote;
        private UCSelectList ucPhoneGroup;
        private ComboBox cboNote;
        private TextBox txtOperatorId;
        private Label lblOperatorId;

        public frmRegPhoneNum(ListView lvPhoneNum)
        {
            //デザイナで生成されたコードを初期化
            this.InitializeComponent();

            this._Mode = RowEditMode.Insert;    //登録モード(新規登録)
            // Passes the caller's list view of existing numbers with the configured code range;
            // the chosen text is parsed back to a short when checking and saving.
            this.cboPhoneNumCode.AddUnusedCodes(lvPhoneNum, Program.PHONENUM_CODE_MIN, Program.PHONENUM_CODE_MAX);
            this._PhoneNumCode = 0;
        }

        public frmRegPhoneNum(short phoneNumCode)
        {
            //デザイナで生成されたコードを初期化
            this.InitializeComponent();

            this._Mode = RowEditMode.Update;    //登録モード(更新)
            this.cboPhoneNumCode.SetEditCode(phoneNumCode);
            this._PhoneNumCode = phoneNumCode;
        }

        /// <summary>
        /// Read by the caller after the dialog closes: for a new record it is 0 unless OK
        /// succeeded, after which it holds the code just saved.
        /// </summary>
        public short PhoneNumCode
        {
            get { return this._PhoneNumCode; }
        }

        /// <summary>
        /// コントロール初期化(Load時)
        /// </summary>
        private void InitControls()
        {
            this.txtPhoneNum.Text = string.Empty;
            this.txtDisplayName.Text = string.Empty;
            // Empties the note list so it holds only the notes GetPhoneNumInfo reads from the
            // database.
            this.cboNote.Items.Clear();
        }

        /// <summary>
        /// 電話番号情報を取得してコントロールにセット
        /// </summary>
        /// <param name="db">データベース</param>
        /// <returns>取得成否</returns>
        private bool GetPhoneNumInfo(ref CSqlServer db)
        {
            CSqlTable_PhoneNum DB_PhoneNum = new CSqlTable_PhoneNum(db);

            DataTable wkTable = new DataTable();

            //NoteのComboBoxにDBにあるデータを入れる
            if (DB_PhoneNum.ReadNote(ref wkTable))
            {
                // Each stored note becomes a drop-down choice; if ReadNote fails the list stays
                // empty and loading goes on without an error.
                foreach (DataRow wkRow in wkTable.Rows)
                {
                    this.cboNote.Items.Add(wkRow["Note"]);
                }
            }

            if (this._PhoneNumCode == 0)
                return true;

            CSqlTable_PhoneNum.st_PhoneNum tnResult = new CSqlTable_PhoneNum.st_PhoneNum();
            if (!DB_PhoneNum.ReadPhoneNum(this._PhoneNumCode, ref tnResult))
            {
                MessageBox.Show(String.Format("電話番号情報の検索に失敗しました。\n{0}", db.ErrorMessage), 
                                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // False makes the Load handler close the form.
                return false;
            }

            this.txtPhoneNum.Text = tnResult.PhoneNum;
            this.txtDisplayName.Text = tnResult.DisplayName;
            this.txtOperatorId.Text = tnResult.OperatorId;
            // Setting Text rather than picking an item shows the stored note even when it is not
            // among the choices.
            this.cboNote.Text = tnResult.Note;
            return true;
        }

        /// <summary>
        /// 入力データチェック
        /// </summary>
        /// <param name="db">データベース</param>
        /// <returns>チェック結果(true:正常,false:エラーあり)</returns>
        private bool CheckRegistration(ref CSqlServer db)
        {
            // The checks run in screen order and stop at the first refusal; some return false with
            // no message from this method, others after a message or after the user answers No to
            // a warning.
            CDataCheck dataCheck = new CDataCheck(db, this._Mode, "t_PhoneNum");

            //電話番号ID
            if (!dataCheck.DuplicationCode(this.cboPhoneNumCode, "PhoneNumCode", ref this._Mode, Program.PHONENUM_CODE_MIN, Program.PHONENUM_CODE_MAX))
                return false;
            // Parsed only after DuplicationCode has accepted the entry; Int16.Parse throws on text
            // that is not a whole number within short range.
            short phoneNumCode = Int16.Parse(this.cboPhoneNumCode.Text);

            //電話番号
            if (!dataCheck.LengthCheck(this.txtPhoneNum, "PhoneNum", false))
                return false;

            //表示名
            if (!CheckText(ref dataCheck, this.txtDisplayName, "DisplayName", phoneNumCode))
                return false;

            //オペレータID
            if (!CheckText(ref dataCheck, this.txtOperatorId, "OperatorId", phoneNumCode))
                return false;

            //未入力メッセージ
            if ((this.txtPhoneNum.Text.Length + this.txtDisplayName.Text.Length + this.txtOperatorId.Text.Length) == 0)
            {
                // A sum of zero means all three boxes are empty; the question defaults to No, so
                // pressing Enter cancels the save.
                if (MessageBox.Show("電話番号情報が未入力です。\nこのまま登録してよろしいですか？", this.Text,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return false;
                }
            }

            // 備考
            if (!dataCheck.LengthCheck(this.cboNote.Text, "Note", false))
            {
                // This check gets the note text as a string, so this method itself shows the
                // message and puts the caret back in the combo.
                MessageBox.Show(dataCheck.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.cboNote.Focus();
                this.cboNote.SelectAll();
                return false;
            }

            //所属電話番号グループ
            if (this.ucPhoneGroup.lvSelect.Items.Count > 0 && this.ucPhoneGroup.lvSelect.CheckedItems.Count == 0)
            {
                // Asked only when groups exist but none is checked; with no groups listed the
                // record is saved without asking.
                if (MessageBox.Show("所属電話番号グループが設定されていません。\nこのまま登録してよろしいですか？", this.Text,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    this.ucPhoneGroup.lvSelect.Focus();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 入力テキストチェック
        /// </summary>
        /// <param name="dataCheck">データ入力チェッククラス</param>
        /// <param name="txtWork">対象テキストボックス</param>
        /// <param name="columnName">対象カラム名</param>
        /// <param name="codeVal">電話番号ID</param>
        /// <returns>チェック結果(true:正常,false:エラーあり)</returns>
        private bool CheckText(ref CDataCheck dataCheck, TextBox txtWork, string columnName, short codeVal)
        {
            // Empty text skips both checks, so a blank display name or operator ID is never
            // compared with other rows.
            if (txtWork.Text.Length > 0)
            {
                if (!dataCheck.LengthCheck(txtWork, columnName, false))
                    return false;
                // A duplicate is only a warning: the question appears when DuplicationData returns
                // false, and answering Yes lets the save go on; the && means no message when the
                // value is unique.
                if (!dataCheck.DuplicationData(txtWork.Text, columnName, "PhoneNumCode", codeVal) &&
                        MessageBox.Show(String.Format("{0}\nこのまま登録してよろしいですか？", dataCheck.ErrorMessage), this.Text,
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    txtWork.Focus();
                    txtWork.SelectAll();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 登録実行
        /// </summary>
        /// <param name="db">データベース</param>
        /// <returns>登録結果(true:正常,false:エラーあり)</returns>
        private bool ExecuteRegistration(ref CSqlServer db)
        {
            //更新値のセット
            CSqlTable_PhoneNum.st_PhoneNum wkPhoneNum = new CSqlTable_PhoneNum.st_PhoneNum();
            this.SetRegistValue(ref wkPhoneNum);

            //トランザクション
            CSqlTable_PhoneNum tnPhoneNum = new CSqlTable_PhoneNum(db);
            bool ret = db.StartTransaction();

            //電話番号情報
            if (ret)
            {
                // Runs only if the transaction began; the group step below runs only if this write
                // succeeded, and any failure rolls back both.
                ret = tnPhoneNum.RegistPhoneNum(this._Mode, wkPhoneNum);
            }
            //所属電話番号グループ情報(電話番号登録成功時)
            if (ret)
            {
                // The second column of each checked row holds the group ID, e.g. checked rows
                // showing 3 and 7 give {3, 7}; with none checked an empty array is still passed.
                short[] groupIdList = new short[this.ucPhoneGroup.lvSelect.CheckedItems.Count];
                for (int i = 0; i < this.ucPhoneGroup.lvSelect.CheckedItems.Count; i++)
                {
                    groupIdList[i] = Int16.Parse(this.ucPhoneGroup.lvSelect.CheckedItems[i].SubItems[1].Text);
                }
                CSqlTable_Group tnGroup = new CSqlTable_Group(db);
                ret = tnGroup.RegistGroupPhoneNum(wkPhoneNum.PhoneNumCode, groupIdList);
            }
            if (ret)
            {
                db.Commit();
            }
            else
            {
                MessageBox.Show(String.Format("装置情報の登録に失敗しました。\n{0}", db.ErrorMessage),
                                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                db.Rollback();
            }
            return ret;
        }

        /// <summary>
        /// テーブル更新値をセット
        /// </summary>
        /// <param name="phoneNumInfo">電話番号情報</param>
        private void SetRegistValue(ref CSqlTable_PhoneNum.st_PhoneNum phoneNumInfo)
        {
            // The code is parsed again from the combo and Seq is always written as 0, so the saved
            // key matches what CheckRegistration checked.
            phoneNumInfo.PhoneNumCode = Int16.Parse(this.cboPhoneNumCode.Text);
            phoneNumInfo.Seq = 0;
            phoneNumInfo.PhoneNum = this.txtPhoneNum.Text;
            phoneNumInfo.DisplayName = this.txtDisplayName.Text;
            phoneNumInfo.OperatorId = this.txtOperatorId.Text;
            phoneNumInfo.Note = this.cboNote.Text;
        }

        /// <summary>
        /// [画面Load]画面の初期化を行います
        /// </summary>
        /// <param name="sender">イベント元</param>
        /// <param name="e">イベント引数</param>
        private void frmRegPhoneNum_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            this.InitControls();

            //DB接続
            CSqlServer db = new CSqlServer();
            if (!db.SqlOpen())
            {
                MessageBox.Show(db.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }

            //表示データ取得
            bool rtVal = this.GetPhoneNumInfo(ref db);
            // The group list is loaded only if the record read succeeded; for a new record it gets
            // code 0.
            if (rtVal)
            {
                //所属電話番号グループセレクトボックスにデータ設定
                rtVal = this.ucPhoneGroup.ReadPhoneGroup(ref db, this._PhoneNumCode);
            }

            db.SqlClose(true);

            if (!rtVal)
                this.Close();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// [OK]ボタンクリック
        /// </summary>
        /// <param name="sender">イベント元</param>
        /// <param name="e">イベント引数</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            //DB接続
            CSqlServer db = new CSqlServer();
            if (!db.SqlOpen())
            {
                MessageBox.Show(db.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            //入力データチェック
            if (!this.CheckRegistration(ref db))
            {
                db.SqlClose(true);
                return;
            }

            //DB更新
            this.Cursor = Cursors.WaitCursor;
            bool ret = this.ExecuteRegistration(ref db);
            // ExecuteRegistration has already shown any error, so on failure the dialog simply
            // stays open for correction.
            db.SqlClose(true);

            if (ret)
            {
                // Parsed from the combo so an inserted record reports its new code through
                // PhoneNumCode.
                this._PhoneNumCode = Int16.Parse(this.cboPhoneNumCode.Text);
                this.DialogResult = DialogResult.OK;
            }

            this.Cursor = Cursors.Default;
        }


        #region Windows フォーム デザイナで生成されたコード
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
            this.gbBasic = new System.Windows.Forms.GroupBox();
            this.txtOperatorId = new System.Windows.Forms.TextBox();
            this.lblOperatorId = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.cboNote = new System.Windows.Forms.ComboBox();
            this.cboPhoneNumCode = new VR_SecurityUser.CCodeComboBox();
            this.txtPhoneNum = new System.Windows.Forms.TextBox();
            this.txtDisplayName = new System.Windows.Forms.TextBox();
            this.lblDisplayName = new System.Windows.Forms.Label();
            this.lblPhoneNumCode = new System.Windows.Forms.Label();
            this.lblPhoneNum = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ucPhoneGroup = new VR_SecurityUser.UCSelectList();
            this.gbBasic.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbBasic
            // 
            this.gbBasic.Controls.Add(this.txtOperatorId);
            this.gbBasic.Controls.Add(this.lblOperatorId);
            this.gbBasic.Controls.Add(this.lblNote);
            this.gbBasic.Controls.Add(this.cboNote);
            this.gbBasic.Controls.Add(this.cboPhoneNumCode);
            this.gbBasic.Controls.Add(this.txtPhoneNum);
            this.gbBasic.Controls.Add(this.txtDisplayName);
            this.gbBasic.Controls.Add(this.lblDisplayName);
            this.gbBasic.Controls.Add(this.lblPhoneNumCode);
            this.gbBasic.Controls.Add(this.lblPhoneNum);
            this.gbBasic.Location = new System.Drawing.Point(12, 12);
            this.gbBasic.Name = "gbBasic";
            this.gbBasic.Size = new System.Drawing.Size(308, 180);
            this.gbBasic.TabIndex = 0;
            this.gbBasic.TabStop = false;
            this.gbBasic.Text = "基本情報";
            // 
            // txtOperatorId
            // 
            this.txtOperatorId.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtOperatorId.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtOperatorId.Location = new System.Drawing.Point(92, 108);
            this.txtOperatorId.MaxLength = 32;
            this.txtOperatorId.Name = "txtOperatorId";
            this.txtOperatorId.Size = new System.Drawing.Size(186, 19);
            this.txtOperatorId.TabIndex = 11;
            // 
            // lblOperatorId
            // 
            this.lblOperatorId.AutoSize = true;
            this.lblOperatorId.Location = new System.Drawing.Point(16, 112);
            this.lblOperatorId.Name = "lblOperatorId";
            this.lblOperatorId.Size = new System.Drawing.Size(62, 12);
            this.lblOperatorId.TabIndex = 10;
            this.lblOperatorId.Text = "オペレータID";
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new System.Drawing.Point(16, 140);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(29, 12);
            this.lblNote.TabIndex = 12;
            this.lblNote.Text = "備考";
            // 
            // cboNote
            // 
            this.cboNote.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cboNote.FormattingEnabled = true;
            this.cboNote.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cboNote.Location = new System.Drawing.Point(92, 136);
            this.cboNote.MaxLength = 30;
            this.cboNote.Name = "cboNote";
            this.cboNote.Size = new System.Drawing.Size(202, 20);
            this.cboNote.TabIndex = 13;
            // 
            // cboPhoneNumCode
            // 
            this.cboPhoneNumCode.FormattingEnabled = true;
            this.cboPhoneNumCode.ItemHeight = 12;
            this.cboPhoneNumCode.Location = new System.Drawing.Point(92, 24);
            this.cboPhoneNumCode.MaxDropDownItems = 30;
            this.cboPhoneNumCode.Maximum = 3000;
            this.cboPhoneNumCode.Minimum = 1;
            this.cboPhoneNumCode.Name = "cboPhoneNumCode";
            this.cboPhoneNumCode.Size = new System.Drawing.Size(52, 20);
            this.cboPhoneNumCode.TabIndex = 1;
            // 
            // txtPhoneNum
            // 
            this.txtPhoneNum.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtPhoneNum.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtPhoneNum.Location = new System.Drawing.Point(92, 52);
            this.txtPhoneNum.MaxLength = 30;
            this.txtPhoneNum.Name = "txtPhoneNum";
            this.txtPhoneNum.Size = new System.Drawing.Size(186, 19);
            this.txtPhoneNum.TabIndex = 3;
            // 
            // txtDisplayName
            // 
            this.txtDisplayName.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtDisplayName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtDisplayName.Location = new System.Drawing.Point(92, 80);
            this.txtDisplayName.MaxLength = 30;
            this.txtDisplayName.Name = "txtDisplayName";
            this.txtDisplayName.Size = new System.Drawing.Size(186, 19);
            this.txtDisplayName.TabIndex = 7;
            // 
            // lblDisplayName
            // 
            this.lblDisplayName.AutoSize = true;
            this.lblDisplayName.Location = new System.Drawing.Point(16, 84);
            this.lblDisplayName.Name = "lblDisplayName";
            this.lblDisplayName.Size = new System.Drawing.Size(41, 12);
            this.lblDisplayName.TabIndex = 6;
            this.lblDisplayName.Text = "表示名";
            // 
            // lblPhoneNumCode
            // 
            this.lblPhoneNumCode.AutoSize = true;
            this.lblPhoneNumCode.Location = new System.Drawing.Point(16, 28);
            this.lblPhoneNumCode.Name = "lblPhoneNumCode";
            this.lblPhoneNumCode.Size = new System.Drawing.Size(64, 12);
            this.lblPhoneNumCode.TabIndex = 0;
            this.lblPhoneNumCode.Text = "電話番号ID";
            // 
            // lblPhoneNum
            // 
            this.lblPhoneNum.AutoSize = true;
            this.lblPhoneNum.Location = new System.Drawing.Point(16, 56);
            this.lblPhoneNum.Name = "lblPhoneNum";
            this.lblPhoneNum.Size = new System.Drawing.Size(53, 12);
            this.lblPhoneNum.TabIndex = 2;
            this.lblPhoneNum.Text = "電話番号";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(464, 412);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(91, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(576, 412);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(91, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ucPhoneGroup
            // 
            this.ucPhoneGroup.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.ucPhoneGroup.Location = new System.Drawing.Point(332, 12);
            this.ucPhoneGroup.MinimumSize = new System.Drawing.Size(284, 388);
            this.ucPhoneGroup.Mode = VR_SecurityUser.UCSelectList.ListMode.PhoneGroup;
            this.ucPhoneGroup.Name = "ucPhoneGroup";
            this.ucPhoneGroup.ShowPhoneNumButton = false;
            this.ucPhoneGroup.Size = new System.Drawing.Size(336, 388);
            this.ucPhoneGroup.TabIndex = 1;
            // 
            // frmRegPhoneNum
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(682, 451);
            this.Controls.Add(this.ucPhoneGroup);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gbBasic);
            this.Name = "frmRegPhoneNum";
            this.Text = "電話番号登録";
            this.Load += new System.EventHandler(this.frmRegPhoneNum_Load);
            this.gbBasic.ResumeLayout(false);
            this.gbBasic.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
