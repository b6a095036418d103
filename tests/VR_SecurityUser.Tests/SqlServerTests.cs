/*
 * Exercises CSqlServer's transaction and reader calls against the shared server, then
 * frmRegPassword changing a login's password. Transactions are checked with t_Logger rows on a
 * single connection. The password test switches Program's login several times and puts the master
 * login back in finally, since later tests connect with whatever Program holds.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using VR_Cryptography;
using Xunit;

namespace VR_SecurityUser.Tests
{
    /// <summary>CSqlServer against the stand-in, and the login passwords (frmRegPassword).</summary>
    [Collection("database")]
    public class SqlServerTests
    {
        [Fact]
        public void Rollback_undoes_and_commit_keeps_and_marks_the_login_state()
        {
            CSqlServer db = DatabaseFixture.Open();
            // The state is reset to 0 first, so the later read of 1 can only come from the commit.
            Sql.Exec(db, "UPDATE [VR-700-Setting]..[t_LoginState] SET [State] = @p01", 0);
            Assert.True(db.StartTransaction(), db.ErrorMessage);
            Sql.Exec(db, "INSERT INTO [VR-700-Setting]..[t_Logger] ([ID], [LoggerName]) VALUES (@p01, @p02)", 901, "rolled back");
            Assert.True(db.Rollback(), db.ErrorMessage);
            // After Rollback the inserted row is gone; the count comes back as a boxed int, so it
            // is compared with 0 as an int.
            Assert.Equal(0, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_Logger] WHERE [ID] = @p01", 901));

            Assert.True(db.StartTransaction(), db.ErrorMessage);
            Sql.Exec(db, "INSERT INTO [VR-700-Setting]..[t_Logger] ([ID], [LoggerName]) VALUES (@p01, @p02)", 902, "committed");
            Assert.True(db.Commit(), db.ErrorMessage);
            Assert.Equal(1, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_Logger] WHERE [ID] = @p01", 902));
            // After Commit the login state reads 1.
            Assert.Equal(1, Sql.Scalar(db, "SELECT [State] FROM [VR-700-Setting]..[t_LoginState]"));

            // no transaction left to end
            Assert.False(db.Rollback());
            db.SqlClose(true);
        }

        [Fact]
        public void ExecReader_fetches_rows_and_columns()
        {
            CSqlServer db = DatabaseFixture.Open();
            // A plain SqlCommand with a named parameter is passed to ExecReader as built here.
            SqlCommand cmd = new SqlCommand("SELECT [Section], [KeyName], [KeyValue] FROM [VR-700-Setting]..[t_Setting] WHERE [Section] = @s ORDER BY [KeyName]");
            cmd.Parameters.AddWithValue("@s", "PasswordPolicy");
            Assert.True(db.ExecReader(cmd), db.ErrorMessage);
            // FetchNext moves to the next row and returns false past the last; sorted by KeyName,
            // the rows start ComplexityRequire, then MinLength, then one more, read either by
            // column name or by zero-based index.
            Assert.True(db.FetchNext());
            Assert.Equal("ComplexityRequire", db.GetColumnData("KeyName"));
            Assert.Equal("PasswordPolicy", db.GetColumnData(0));
            Assert.True(db.FetchNext());
            Assert.Equal("MinLength", db.GetColumnData(1));
            Assert.True(db.FetchNext());
            Assert.False(db.FetchNext());
            // An unknown column gives an empty string, and the failure shows only as a non-zero
            // ErrorCode.
            Assert.Equal(string.Empty, db.GetColumnData("NoSuchColumn"));
            Assert.NotEqual(0, db.ErrorCode);
            db.CloseReader();
            db.SqlClose(true);
        }

        [Fact]
        public void Login_changes_its_own_password_and_master_resets_the_default_login()
        {
            try
            {
                // the default login, with a wrong old password, then the right one
                DatabaseFixture.LogIn(Program.DefaultUserName, DatabaseFixture.DefaultPassword);
                // The form works on the login currently in Program, so the LogIn above decides
                // whose password it changes.
                using (frmRegPassword form = new frmRegPassword())
                {
                    ((TextBox)Ui.Field(form, "txtOldPassword")).Text = "not it";
                    ((TextBox)Ui.Field(form, "txtNewPassword1")).Text = "New'Pass1";
                    ((TextBox)Ui.Field(form, "txtNewPassword2")).Text = "New'Pass1";
                    // A wrong old password raises a box with the server's "Cannot alter the login"
                    // text, and the form stays open.
                    Assert.Contains("Cannot alter the login", Ui.Run(form, "btnOk_Click", form, EventArgs.Empty)[0]);
                    Assert.NotEqual(DialogResult.OK, form.DialogResult);

                    ((TextBox)Ui.Field(form, "txtOldPassword")).Text = DatabaseFixture.DefaultPassword;
                    Assert.Equal(new[] { "成功しました。" }, Ui.Run(form, "btnOk_Click", form, EventArgs.Empty));
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // After the change Program.Password holds the new password, quote included, and
                // opening a connection proves the login accepts it.
                Assert.Equal("New'Pass1", Program.Password);
                DatabaseFixture.Open().SqlClose(true);

                // the master login resets it to the value of the form's own call
                DatabaseFixture.LogIn(Program.MasterUserName, DatabaseFixture.MasterPassword);
                // As master with no boxes filled in, the button resets the default login rather
                // than changing the master's own password.
                using (frmRegPassword form = new frmRegPassword())
                {
                    Assert.Equal(new[] { "成功しました。" }, Ui.Run(form, "btnOk_Click", form, EventArgs.Empty));
                }
                DatabaseFixture.Open().SqlClose(true);

                DatabaseFixture.LogIn(Program.DefaultUserName, CCryptography.DecryptBytes(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }));
                DatabaseFixture.Open().SqlClose(true);
                // Pooled connections could be reused under the old credentials, so the pools are
                // cleared to make the next open sign in again.
                SqlConnection.ClearAllPools();
                DatabaseFixture.LogIn(Program.DefaultUserName, "New'Pass1");
                // The password set through the form no longer works after the reset.
                Assert.False(new CSqlServer().SqlOpen());
            }
            finally
            {
                // Put back the master login for whatever test runs next.
                DatabaseFixture.LogIn(Program.MasterUserName, DatabaseFixture.MasterPassword);
            }
        }
    }
}
