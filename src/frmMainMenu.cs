/*
 * The menu runs every administration screen through one click handler. The handler picks the form
 * by which button raised the event, shows it modally over the menu and disposes it when it
 * returns. The exit button is also the form's CancelButton, so pressing Escape clicks it and
 * closes the menu the same way a click does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// Main menu: opens each administration screen modally; 終了 ends the program.
    /// </summary>
    public class frmMainMenu : CDialogForm
    {
        #region Designer Members

        private System.ComponentModel.IContainer components = null;
        private Button btnUser;
        private Button btnGroup;
        private Button btnPhoneNum;
        private Button btnPasswordPolicy;
        private Button btnPassword;
        private Button btnExit;

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmMainMenu()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// メニューボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnMenu_Click(object sender, EventArgs e)
        {
            Form form;
            // Senders are compared by reference with the button fields. Anything unmatched falls
            // to the last branch, so a button newly wired to this handler without its own branch
            // opens frmRegPassword.
            if (sender == btnUser)
            {
                form = new frmListUser();
            }
            else if (sender == btnGroup)
            {
                form = new frmListGroup();
            }
            else if (sender == btnPhoneNum)
            {
                form = new frmListPhoneNum();
            }
            else if (sender == btnPasswordPolicy)
            {
                form = new frmRegPasswordPolicy();
            }
            else
            {
                form = new frmRegPassword();
            }

            // A modal form is hidden, not disposed, when it closes, so the using block disposes it
            // as soon as ShowDialog returns. Each click therefore builds a fresh screen.
            using (form)
            {
                // With the menu as owner, the screen stays above it and the menu takes no input
                // until the screen closes.
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// 終了ボタン クリック
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs型</param>
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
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
            this.btnUser = new Button();
            this.btnGroup = new Button();
            this.btnPhoneNum = new Button();
            this.btnPasswordPolicy = new Button();
            this.btnPassword = new Button();
            this.btnExit = new Button();
            this.SuspendLayout();
            // 
            // btnUser
            // 
            this.btnUser.Location = new Point(24, 20);
            this.btnUser.Name = "btnUser";
            this.btnUser.Size = new Size(200, 30);
            this.btnUser.TabIndex = 0;
            this.btnUser.Text = "ユーザー";
            this.btnUser.UseVisualStyleBackColor = true;
            this.btnUser.Click += new EventHandler(btnMenu_Click);
            // 
            // btnGroup
            // 
            this.btnGroup.Location = new Point(24, 60);
            this.btnGroup.Name = "btnGroup";
            this.btnGroup.Size = new Size(200, 30);
            this.btnGroup.TabIndex = 1;
            this.btnGroup.Text = "電話番号グループ";
            this.btnGroup.UseVisualStyleBackColor = true;
            this.btnGroup.Click += new EventHandler(btnMenu_Click);
            // 
            // btnPhoneNum
            // 
            this.btnPhoneNum.Location = new Point(24, 100);
            this.btnPhoneNum.Name = "btnPhoneNum";
            this.btnPhoneNum.Size = new Size(200, 30);
            this.btnPhoneNum.TabIndex = 2;
            this.btnPhoneNum.Text = "電話番号";
            this.btnPhoneNum.UseVisualStyleBackColor = true;
            this.btnPhoneNum.Click += new EventHandler(btnMenu_Click);
            // 
            // btnPasswordPolicy
            // 
            this.btnPasswordPolicy.Location = new Point(24, 150);
            this.btnPasswordPolicy.Name = "btnPasswordPolicy";
            this.btnPasswordPolicy.Size = new Size(200, 30);
            this.btnPasswordPolicy.TabIndex = 3;
            this.btnPasswordPolicy.Text = "パスワードポリシー";
            this.btnPasswordPolicy.UseVisualStyleBackColor = true;
            this.btnPasswordPolicy.Click += new EventHandler(btnMenu_Click);
            // 
            // btnPassword
            // 
            this.btnPassword.Location = new Point(24, 190);
            this.btnPassword.Name = "btnPassword";
            this.btnPassword.Size = new Size(200, 30);
            this.btnPassword.TabIndex = 4;
            this.btnPassword.Text = "パスワード変更";
            this.btnPassword.UseVisualStyleBackColor = true;
            this.btnPassword.Click += new EventHandler(btnMenu_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new Point(24, 240);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new Size(200, 30);
            this.btnExit.TabIndex = 5;
            this.btnExit.Text = "終了";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new EventHandler(btnExit_Click);
            // 
            // frmMainMenu
            // 
            this.CancelButton = this.btnExit;
            this.ClientSize = new Size(248, 290);
            this.Controls.Add(this.btnUser);
            this.Controls.Add(this.btnGroup);
            this.Controls.Add(this.btnPhoneNum);
            this.Controls.Add(this.btnPasswordPolicy);
            this.Controls.Add(this.btnPassword);
            this.Controls.Add(this.btnExit);
            this.Name = "frmMainMenu";
            this.ShowInTaskbar = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "メインメニュー";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
