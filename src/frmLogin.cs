/*
 * Collects the database server name, the authentication mode and SQL Server credentials, copies
 * them into Program's shared settings, and closes with OK only after a connection test succeeds.
 * Load fills the fields from Program and Settings. The server name and the Windows-authentication
 * choice are data-bound to Settings.Default, and only a successful login saves those settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VR_SecurityUser.Properties;

namespace VR_SecurityUser
{
    public class frmLogin : CDialogForm
    {

        #region Designer Members

        private IContainer components = null;
        /// <summary>
        /// Bound to Settings.Default.ServerName and updated on each change.
        /// </summary>
        private TextBox txtServerName;
        private Button btnCancel;
        private Button btnLogin;
        private Label lblServerName;
        private Panel pnlUserName;
        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private Panel pnlAuthen;
        private RadioButton rdoAuthenWin;
        private RadioButton rdoAuthenSql;

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmLogin()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// フォームロード
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void frmLogin_Load(object sender, EventArgs e)
        {

            //Window認証選択
            if (Program.WindowsAuthentication == true)
            {
                rdoAuthenWin.Checked = true;
            }
            else
            {
                rdoAuthenSql.Checked = true;
            }
            // Called directly because the handler only runs on a change, so this sets the initial
            // text box states, for example leaving user and password disabled under Windows
            // authentication.
            rdoAuthen_CheckedChanged(rdoAuthenWin, new EventArgs());

            txtUserName.Text = Program.UserName;
            txtPassword.Text = Program.Password;
            // The stored credentials are cleared once they are in the text boxes; btnLogin_Click
            // sets them again from the boxes.
            Program.UserName = "";
            Program.Password = "";

            //初回起動
            if (txtServerName.Text.Length == 0)
            {
                // On first start, with no saved server name, the form is shown before focusing,
                // since a hidden control cannot take focus.
                this.Show();
                txtServerName.Focus();
            }
        }

        /// <summary>
        /// 認証方式 CheckedChanged
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void rdoAuthen_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, so user name and password are editable only
            // while SQL Server authentication is chosen.
            txtUserName.Enabled = rdoAuthenSql.Checked;
            txtPassword.Enabled = rdoAuthenSql.Checked;
        }

        /// <summary>
        /// ログインボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The values are stored in Program before Program.ConnectionString is read for the
            // test, and they stay there even when the test fails.
            Program.ServerName        = txtServerName.Text;
            Program.WindowsAuthentication = rdoAuthenWin.Checked;
            Program.UserName          = txtUserName.Text;
            Program.Password          = txtPassword.Text;

            this.Cursor     = Cursors.WaitCursor;

            CSqlServer sqlServer = new CSqlServer();
            // Success saves Settings.Default with the bound server name and authentication choice,
            // and the OK result closes the form when it was opened with ShowDialog. On failure the
            // form stays open for another try.
            if (sqlServer.SqlOpenTest(Program.ConnectionString) == true)
            {
                //設定を保存
                Settings.Default.Save();

                //OKボタンに設定して閉じる
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(sqlServer.ErrorMessage,
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Cursor = Cursors.Default;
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
            this.txtServerName = new TextBox();
            this.btnCancel = new Button();
            this.btnLogin = new Button();
            this.lblServerName = new Label();
            this.pnlUserName = new Panel();
            this.lblUserName = new Label();
            this.txtUserName = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.pnlAuthen = new Panel();
            this.rdoAuthenWin = new RadioButton();
            this.rdoAuthenSql = new RadioButton();
            this.pnlUserName.SuspendLayout();
            this.pnlAuthen.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtServerName
            // 
            this.txtServerName.DataBindings.Add(new Binding("Text", Settings.Default, "ServerName", true, DataSourceUpdateMode.OnPropertyChanged));
            this.txtServerName.Location = new Point(76, 12);
            this.txtServerName.MaxLength = 255;
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new Size(208, 19);
            this.txtServerName.TabIndex = 4;
            this.txtServerName.Text = Settings.Default.ServerName;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(208, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new Point(120, 160);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(75, 24);
            this.btnLogin.TabIndex = 1;
            this.btnLogin.Text = "ログイン";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler(btnLogin_Click);
            // 
            // lblServerName
            // 
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new Point(12, 16);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new Size(47, 12);
            this.lblServerName.TabIndex = 3;
            this.lblServerName.Text = "サーバ名";
            // 
            // pnlUserName
            // 
            this.pnlUserName.Controls.Add(this.lblUserName);
            this.pnlUserName.Controls.Add(this.txtUserName);
            this.pnlUserName.Controls.Add(this.lblPassword);
            this.pnlUserName.Controls.Add(this.txtPassword);
            this.pnlUserName.Location = new Point(32, 96);
            this.pnlUserName.Name = "pnlUserName";
            this.pnlUserName.Size = new Size(252, 48);
            this.pnlUserName.TabIndex = 0;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new Point(0, 4);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new Size(45, 12);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "ユーザー";
            // 
            // txtUserName
            // 
            this.txtUserName.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.txtUserName.Location = new Point(64, 0);
            this.txtUserName.MaxLength = 20;
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(188, 19);
            this.txtUserName.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(0, 32);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new Size(52, 12);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "パスワード";
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.txtPassword.Location = new Point(64, 28);
            this.txtPassword.MaxLength = 20;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.ShortcutsEnabled = false;
            this.txtPassword.Size = new Size(188, 19);
            this.txtPassword.TabIndex = 3;
            // 
            // pnlAuthen
            // 
            this.pnlAuthen.Controls.Add(this.rdoAuthenWin);
            this.pnlAuthen.Controls.Add(this.rdoAuthenSql);
            this.pnlAuthen.Location = new Point(12, 44);
            this.pnlAuthen.Name = "pnlAuthen";
            this.pnlAuthen.Size = new Size(172, 40);
            this.pnlAuthen.TabIndex = 5;
            // 
            // rdoAuthenWin
            // 
            this.rdoAuthenWin.AutoSize = true;
            this.rdoAuthenWin.Checked = global::VR_SecurityUser.Properties.Settings.Default.AuthenWin;
            this.rdoAuthenWin.DataBindings.Add(new Binding("Checked", Settings.Default, "AuthenWin", true, DataSourceUpdateMode.OnPropertyChanged));
            this.rdoAuthenWin.Location = new Point(0, 0);
            this.rdoAuthenWin.Name = "rdoAuthenWin";
            this.rdoAuthenWin.Size = new Size(143, 16);
            this.rdoAuthenWin.TabIndex = 0;
            this.rdoAuthenWin.TabStop = true;
            this.rdoAuthenWin.Text = "Windows認証を使用する";
            this.rdoAuthenWin.UseVisualStyleBackColor = true;
            this.rdoAuthenWin.CheckedChanged += new EventHandler(rdoAuthen_CheckedChanged);
            // 
            // rdoAuthenSql
            // 
            this.rdoAuthenSql.AutoSize = true;
            this.rdoAuthenSql.Location = new Point(0, 24);
            this.rdoAuthenSql.Name = "rdoAuthenSql";
            this.rdoAuthenSql.Size = new Size(157, 16);
            this.rdoAuthenSql.TabIndex = 1;
            this.rdoAuthenSql.TabStop = true;
            this.rdoAuthenSql.Text = "SQL Server認証を使用する";
            this.rdoAuthenSql.UseVisualStyleBackColor = true;
            this.rdoAuthenSql.CheckedChanged += new EventHandler(rdoAuthen_CheckedChanged);
            // 
            // frmLogin
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(296, 196);
            this.Controls.Add(this.txtServerName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.lblServerName);
            this.Controls.Add(this.pnlUserName);
            this.Controls.Add(this.pnlAuthen);
            this.Name = "frmLogin";
            this.Text = "データベース　ログイン";
            this.Load += new EventHandler(frmLogin_Load);
            this.pnlUserName.ResumeLayout(false);
            this.pnlUserName.PerformLayout();
            this.pnlAuthen.ResumeLayout(false);
            this.pnlAuthen.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
