/*
 * Shows the stored password policy in a modal dialog and saves edits back. Load copies four values
 * from static fields on Program into two check boxes and two numeric boxes, and toggling the
 * complexity box moves the minimum-length lower bound between 1 and 3. OK writes the four values
 * as setting rows in one transaction, and only after a commit copies them back into the Program
 * fields and sets DialogResult.OK; Cancel closes through the designer-bound CancelButton without
 * writing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// パスワードポリシー登録画面クラス
    /// </summary>
    public class frmRegPasswordPolicy : CDialogForm
    {
        private IContainer components;

        //コントロール
        private CheckBox chkChangePassword;
        private CheckBox chkComplexityRequire;
        private Label lblMinLength;
        private NumericUpDown nudMinLength;
        private Button btnOk;
        private Button btnCancel;
        private Label lblPasswordHistory;
        private NumericUpDown nudPasswordGeneration;


        #region 各種イベント
        /// <summary>
        /// コンストラクタ処理
        /// </summary>
        public frmRegPasswordPolicy()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// [画面Load]画面の初期化を行います
        /// </summary>
        /// <param name="sender">イベント元</param>
        /// <param name="e">イベント引数</param>
        private void frmRegPasswordPolicy_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            this.chkChangePassword.Checked = Program.PASSWORD_CHANGE;
            // Set before the length value, so the CheckedChanged handler has already moved the
            // lower bound; the stored length must then lie between that bound and the designer
            // maximum of 14, or NumericUpDown throws.
            this.chkComplexityRequire.Checked = Program.COMPLEXITY_REQUIRE;
            this.nudMinLength.Value = Program.PASSWORD_MIN_LENGTH;
            this.nudPasswordGeneration.Value = Program.PASSWORD_GENERATION;

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// [複雑さの要件チェック]最小文字数の下限を切り替えます
        /// </summary>
        /// <param name="sender">イベント元</param>
        /// <param name="e">イベント引数</param>
        private void chkComplexityRequire_CheckedChanged(object sender, EventArgs e)
        {
            //「複雑さの要件を満たす」がONなら「パスワードの最小文字数」下限規制を3、
            //OFFならば「パスワードの最小文字数」下限規制を1に変更
            if (((CheckBox)sender).Checked)
            {
                // Raising Minimum also lifts a smaller current Value, so a length of 1 becomes 3;
                // turning the box off lowers only the bound and leaves the value as it is.
                this.nudMinLength.Minimum = 3;
            }
            else
            {
                this.nudMinLength.Minimum = 1;
            }
        }

        /// <summary>
        /// [OK]ボタンクリック
        /// </summary>
        /// <param name="sender">イベント元</param>
        /// <param name="e">イベント引数</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // Moving focus off the numeric boxes makes them take in any text still being typed
            // before their values are read.
            this.btnOk.Focus();

            // Casting to int drops any fractional part, e.g. 8.6 is put back as 8, so the saved
            // setting and the Program field hold the same whole number.
            this.nudMinLength.Value = (int)this.nudMinLength.Value;

            //DB接続
            CSqlServer db = new CSqlServer();
            CSqlTable_Setting dbSetting = new CSqlTable_Setting(db);
            if (!db.SqlOpen())
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(db.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The four SetUpdateParam calls build up this list through ref; ToArray with the
            // struct type needs every element to be an st_Setting.
            ArrayList al = new ArrayList();
            dbSetting.SetUpdateParam(CSqlTable_Setting.CATEGORY_SECURITY, CSqlTable_Setting.KEY_CHANGE_PASSWORD, this.chkChangePassword.Checked, ref al);
            dbSetting.SetUpdateParam(CSqlTable_Setting.CATEGORY_PASSWORDPOLICY, CSqlTable_Setting.KEY_COMPLEXITY_REQUIRE, this.chkComplexityRequire.Checked, ref al);
            dbSetting.SetUpdateParam(CSqlTable_Setting.CATEGORY_PASSWORDPOLICY, CSqlTable_Setting.KEY_MIN_LENGTH, this.nudMinLength.Value, ref al);
            dbSetting.SetUpdateParam(CSqlTable_Setting.CATEGORY_PASSWORDPOLICY, CSqlTable_Setting.KEY_PASSWORD_GENERATION, this.nudPasswordGeneration.Value, ref al);
            CSqlTable_Setting.st_Setting[] settingList = (CSqlTable_Setting.st_Setting[])al.ToArray(typeof(CSqlTable_Setting.st_Setting));

            //DB更新
            bool ret = db.StartTransaction();
            // The update runs only if the transaction started, and a false result from either step
            // leads to Rollback instead of Commit.
            if (ret)
            {
                ret = dbSetting.UpdateSetting(settingList);
            }
            if (ret)
            {
                db.Commit();
            }
            else
            {
                db.Rollback();
            }
            db.SqlClose(true);

            this.Cursor = Cursors.Default;

            if (ret)
            {
                // Program's copies change only after a successful commit, so a failed save leaves
                // them matching what is still stored; setting DialogResult ends the modal dialog,
                // while on failure it stays open for another try.
                Program.PASSWORD_CHANGE = this.chkChangePassword.Checked;
                Program.COMPLEXITY_REQUIRE = this.chkComplexityRequire.Checked;
                Program.PASSWORD_MIN_LENGTH = (int)this.nudMinLength.Value;
                Program.PASSWORD_GENERATION = (int)this.nudPasswordGeneration.Value;
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(String.Format("パスワードポリシーの更新に失敗しました。\n{0}", db.ErrorMessage),
                                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.chkChangePassword = new System.Windows.Forms.CheckBox();
            this.chkComplexityRequire = new System.Windows.Forms.CheckBox();
            this.lblMinLength = new System.Windows.Forms.Label();
            this.nudMinLength = new System.Windows.Forms.NumericUpDown();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPasswordHistory = new System.Windows.Forms.Label();
            this.nudPasswordGeneration = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPasswordGeneration)).BeginInit();
            this.SuspendLayout();
            // 
            // chkChangePassword
            // 
            this.chkChangePassword.AutoSize = true;
            this.chkChangePassword.Location = new System.Drawing.Point(16, 16);
            this.chkChangePassword.Name = "chkChangePassword";
            this.chkChangePassword.Size = new System.Drawing.Size(197, 16);
            this.chkChangePassword.TabIndex = 0;
            this.chkChangePassword.Text = "ユーザーのパスワード変更を許可する";
            this.chkChangePassword.UseVisualStyleBackColor = true;
            // 
            // chkComplexityRequire
            // 
            this.chkComplexityRequire.AutoSize = true;
            this.chkComplexityRequire.Location = new System.Drawing.Point(16, 48);
            this.chkComplexityRequire.Name = "chkComplexityRequire";
            this.chkComplexityRequire.Size = new System.Drawing.Size(187, 16);
            this.chkComplexityRequire.TabIndex = 1;
            this.chkComplexityRequire.Text = "パスワードの複雑さの要件を満たす";
            this.chkComplexityRequire.UseVisualStyleBackColor = true;
            this.chkComplexityRequire.CheckedChanged += new System.EventHandler(this.chkComplexityRequire_CheckedChanged);
            // 
            // lblMinLength
            // 
            this.lblMinLength.AutoSize = true;
            this.lblMinLength.Location = new System.Drawing.Point(20, 84);
            this.lblMinLength.Name = "lblMinLength";
            this.lblMinLength.Size = new System.Drawing.Size(122, 12);
            this.lblMinLength.TabIndex = 2;
            this.lblMinLength.Text = "パスワードの最小文字数";
            // 
            // nudMinLength
            // 
            this.nudMinLength.Location = new System.Drawing.Point(168, 80);
            this.nudMinLength.Maximum = new decimal(new int[] {
            14,
            0,
            0,
            0});
            this.nudMinLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudMinLength.Name = "nudMinLength";
            this.nudMinLength.Size = new System.Drawing.Size(48, 19);
            this.nudMinLength.TabIndex = 3;
            this.nudMinLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudMinLength.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(12, 153);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(91, 23);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(124, 153);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(91, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblPasswordHistory
            // 
            this.lblPasswordHistory.AutoSize = true;
            this.lblPasswordHistory.Location = new System.Drawing.Point(20, 115);
            this.lblPasswordHistory.Name = "lblPasswordHistory";
            this.lblPasswordHistory.Size = new System.Drawing.Size(98, 12);
            this.lblPasswordHistory.TabIndex = 4;
            this.lblPasswordHistory.Text = "パスワードの履歴数";
            // 
            // nudPasswordGeneration
            // 
            this.nudPasswordGeneration.Location = new System.Drawing.Point(167, 113);
            this.nudPasswordGeneration.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.nudPasswordGeneration.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudPasswordGeneration.Name = "nudPasswordGeneration";
            this.nudPasswordGeneration.Size = new System.Drawing.Size(48, 19);
            this.nudPasswordGeneration.TabIndex = 5;
            this.nudPasswordGeneration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudPasswordGeneration.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // frmRegPasswordPolicy
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(230, 191);
            this.Controls.Add(this.nudPasswordGeneration);
            this.Controls.Add(this.lblPasswordHistory);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.nudMinLength);
            this.Controls.Add(this.lblMinLength);
            this.Controls.Add(this.chkComplexityRequire);
            this.Controls.Add(this.chkChangePassword);
            this.Name = "frmRegPasswordPolicy";
            this.Text = "パスワードポリシー設定";
            this.Load += new System.EventHandler(this.frmRegPasswordPolicy_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudMinLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPasswordGeneration)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
