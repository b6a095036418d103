/*
 * Label that reveals the text of a linked password TextBox while the pointer is over it, but only
 * when the signed-in user is the master user. The text is shown in ControlDark and switched to the
 * Control color on leave.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace VR_SecurityUser
{
    public class CPasswordViewLabel : System.Windows.Forms.Label
    {
        /// <summary>
        /// パスワードを入力するテキストボックスを設定します。
        /// </summary>
        [Category("動作")]
        [Description("パスワードを入力するテキストボックスを設定します。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public TextBox PasswordTextBox
        {
            get { return _PasswordTextBox; }
            set { _PasswordTextBox = value; }
        }
        private TextBox _PasswordTextBox;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // 自動
            AutoSize = false;

            Text = string.Empty;
            // 右寄せ
            TextAlign = ContentAlignment.TopRight;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // The text is copied on each entry, so it shows the box's current content; nothing
            // happens for other users or while no box is linked.
            if (Program.UserName == Program.MasterUserName && null != _PasswordTextBox)
            {
                this.Text = _PasswordTextBox.Text;
                this.ForeColor = SystemColors.ControlDark;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (Program.UserName == Program.MasterUserName && null != _PasswordTextBox)
            {
                // The copied text stays in the label after leaving; only the color changes.
                this.ForeColor = SystemColors.Control;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // サイズ固定
            Size = new Size(165, 12);
        }
    }
}
