/*
 * Changes the server login password for the user who is logged in. When the master user is logged
 * in, it instead resets the default user's login to a fixed value, with all three boxes disabled.
 * OK first checks that both new-password boxes match, then runs the change or the reset. The
 * dialog closes with OK only after the server accepts the statement, so a failure leaves it open.
 * Each statement is an ALTER LOGIN string: its values pass through Program.EditEscapeSequence, and
 * the login name also has ] doubled.
 */
using System;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// ログインユーザのパスワード変更ダイアログクラスです。
    /// </summary>
    public partial class frmRegPassword : CDialogForm
    {
        #region -- 定数定義 --

        /// <summary>
        /// {0} is the old password, {1} the new one and {2} the login name, which is the order of
        /// the Format arguments in ExecChangePassword.
        /// </summary>
        private const string SQL_EXEC_CHANGE_PASSWORD =
                "ALTER LOGIN [{2}] WITH PASSWORD='{1}' OLD_PASSWORD='{0}'";

        /// <summary>
        /// {0} is the new password and {1} the login name; no OLD_PASSWORD is sent.
        /// </summary>
        private const string SQL_EXEC_RESET_PASSWORD =
                "ALTER LOGIN [{1}] WITH PASSWORD='{0}'";
        #endregion

        #region -- コンストラクタ --

        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        public frmRegPassword()
        {
            InitializeComponent();

            //マスタユーザはパスワードリセット画面にする。
            if (Program.UserName == Program.MasterUserName)
            {
                this.Text = "パスワードリセット";
                // The boxes are disabled so the master user cannot edit the value the reset will
                // send.
                txtOldPassword.Enabled = false;
                txtNewPassword1.Enabled = false;
                txtNewPassword2.Enabled = false;
                // Both new-password boxes get the same result from the same call, so the match
                // check in btnOk_Click passes and ExecResetPassword sends that value.
                txtNewPassword1.Text = VR_Cryptography.CCryptography.DecryptBytes(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
                txtNewPassword2.Text = VR_Cryptography.CCryptography.DecryptBytes(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
            }
        }
        #endregion



        #region -- private 関数 --

        /// <summary>
        /// ログインユーザのパスワードを変更します。
        /// </summary>
        /// <returns>成功した場合は true，失敗した場合は false</returns>
        private bool ExecChangePassword()
        {
            // データベースへの接続を開始
            CSqlServer sqlSv = new CSqlServer();
            if (!sqlSv.SqlOpen())
            {
                MessageBox.Show(sqlSv.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Doubling ] keeps the name inside the bracketed identifier; for example, a]b becomes
            // [a]]b].
            string sqlCmd = string.Format(SQL_EXEC_CHANGE_PASSWORD,
                            Program.EditEscapeSequence(txtOldPassword.Text),
                            Program.EditEscapeSequence(txtNewPassword1.Text),
                            Program.EditEscapeSequence(Program.UserName).Replace("]", "]]"));

            bool blRet = sqlSv.ExecNonQuery(sqlCmd);
            if (blRet)
            {
                MessageBox.Show("成功しました。", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Program.Password takes the new value only after the server has accepted the
                // change.
                Program.Password = txtNewPassword1.Text;
            }
            else
            {
                MessageBox.Show(sqlSv.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // データベース接続を終了する
            sqlSv.SqlClose(true);

            return blRet;
        }

        /// <summary>
        /// ユーザのパスワードをデフォルトパスワードにリセットします。
        /// </summary>
        /// <returns>成功した場合は true，失敗した場合は false</returns>
        private bool ExecResetPassword()
        {
            // データベースへの接続を開始
            CSqlServer sqlSv = new CSqlServer();
            if (!sqlSv.SqlOpen())
            {
                MessageBox.Show(sqlSv.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The target is Program.DefaultUserName, not the logged-in master user.
            string sqlCmd = string.Format(SQL_EXEC_RESET_PASSWORD,
                                            Program.EditEscapeSequence(txtNewPassword1.Text),
                                            Program.EditEscapeSequence(Program.DefaultUserName).Replace("]", "]]"));

            bool blRet = sqlSv.ExecNonQuery(sqlCmd);
            if (blRet)
            {
                MessageBox.Show("成功しました。", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(sqlSv.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // データベース接続を終了する
            sqlSv.SqlClose(true);

            return blRet;
        }
        #endregion



        #region -- event処理 --

        /// <summary>
        /// ＯＫボタンがクリックされたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // ２行目の文字列１行目の文字列と一致しないとき
            if (txtNewPassword1.Text != txtNewPassword2.Text)
            {
                string strMsg = "新しいパスワードを確認できません。\n" +
                                "もう一度パスワードを入力してください。";

                // A mismatch stops the save before any connection is opened.
                MessageBox.Show(strMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // フォーカスを２行目の入力値に設定
                txtNewPassword2.Focus();
                // Focus goes to the confirmation box with its text selected, so it can be retyped
                // at once.
                txtNewPassword2.SelectAll();
                return;
            }

            //--現在のパスワードを確認後に設定する
            bool blRet = false;
            // The same master-user test as in the constructor chooses the reset path.
            if (Program.UserName == Program.MasterUserName)
            {
                blRet = ExecResetPassword();
            }
            else
            {
                blRet = ExecChangePassword();
            }

            if (blRet)
            {
                // btnOk has no DialogResult of its own, so the form closes only here, on success.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// テキストボックスに入力カーソルがきたときに発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        private void txtPassword_Enter(object sender, EventArgs e)
        {
            TextBox textBox = ((TextBox)sender);
            // The whole text is selected on entry, so typing replaces the existing password
            // instead of appending to it.
            textBox.SelectAll();
        }
        #endregion
    }
}
