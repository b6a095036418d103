/*
 * Drives the login, user registration, user list and password policy forms through their own click
 * handlers against the shared database, checking the boxes they raise and what reaches the
 * database, the settings file or Program's static fields. Each test puts back what it changes (the
 * server name and login, or the four policy settings) in a finally block, because Program's
 * statics and the database outlive a single test.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VR_Cryptography;
using Xunit;

namespace VR_SecurityUser.Tests
{
    /// <summary>The login, user, and password policy screens, as their buttons run them.</summary>
    [Collection("database")]
    public class FormTests
    {
        private static T Control<T>(Form form, string name)
        {
            // The control is read from the form's private field of that name, so these tests
            // depend on the forms' field names; a name that is not found gives null.
            return (T)Ui.Field(form, name);
        }

        [Fact]
        public void Login_saves_the_settings_after_a_successful_test_and_stays_open_on_a_failure()
        {
            // The fixture's server name is kept so finally can restore it after the login form and
            // the reload below have changed it.
            string server = Program.ServerName;
            try
            {
                using (frmLogin form = new frmLogin())
                {
                    // the stored login is offered in the boxes
                    Ui.Run(form.Show);
                    Assert.Equal(Program.MasterUserName, Control<TextBox>(form, "txtUserName").Text);
                    Control<TextBox>(form, "txtServerName").Text = server;
                    Control<RadioButton>(form, "rdoAuthenSql").Checked = true;
                    Control<TextBox>(form, "txtUserName").Text = Program.MasterUserName;
                    Control<TextBox>(form, "txtPassword").Text = "wrong";
                    // A wrong password raises exactly one box, carrying the server's "Login
                    // failed" text, and DialogResult is left unset so the form stays open.
                    Assert.Contains("Login failed", Ui.Run(form, "btnLogin_Click", form, EventArgs.Empty).Single());
                    Assert.NotEqual(DialogResult.OK, form.DialogResult);

                    Control<TextBox>(form, "txtPassword").Text = DatabaseFixture.MasterPassword;
                    // With the right password no box is raised and DialogResult becomes OK.
                    Assert.Empty(Ui.Run(form, "btnLogin_Click", form, EventArgs.Empty));
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // what Save wrote, read back from the user's settings file
                Program.ServerName = "changed";
                // ServerName is overwritten first, so only a reload of what was saved can bring
                // the tested value back; Settings.Default is reached by reflection through the
                // type's full name.
                System.Configuration.ApplicationSettingsBase settings = (System.Configuration.ApplicationSettingsBase)typeof(Program).Assembly
                    .GetType("VR_SecurityUser.Properties.Settings").GetProperty("Default").GetValue(null);
                // Reload drops the in-memory values and rereads the saved ones, so the asserts
                // below see what btnLogin_Click saved.
                settings.Reload();
                Assert.Equal(server, Program.ServerName);
                Assert.False(Program.WindowsAuthentication);
            }
            finally
            {
                // The server and the master login are both restored so later tests in the
                // collection connect as before.
                Program.ServerName = server;
                DatabaseFixture.LogIn(Program.MasterUserName, DatabaseFixture.MasterPassword);
            }
        }

        [Fact]
        public void User_is_registered_and_edited_through_its_form_and_deleted_from_the_list()
        {
            CSqlServer db = DatabaseFixture.Open();
            // ReadSetting loads the database settings into Program before the forms below use
            // them.
            Assert.True(new CSqlTable_Setting(db).ReadSetting());
            // Recorder 81 is added with Delete set to 0 so that it appears in the form's recorder
            // list, where it is later picked by its ID.
            Sql.Exec(db, "INSERT INTO [VR-700-Setting]..[t_Logger] ([ID], [LoggerName], [Delete]) VALUES (@p01, @p02, @p03)", 81, "form rec", 0);
            db.SqlClose(true);

            // An empty user code opens the form for a new user.
            using (frmRegUser form = new frmRegUser(string.Empty))
            {
                Ui.Run(form.Show);
                Control<TextBox>(form, "txtUserCode").Text = "form-user";
                Control<TextBox>(form, "txtPassword1").Text = "abcdef1";
                Control<TextBox>(form, "txtPassword2").Text = "abcdef2";
                // Passwords that differ raise exactly one box and nothing is saved.
                Assert.Contains("新しいパスワードを確認できません", Ui.Run(form, "btnOk_Click", form, EventArgs.Empty).Single());

                Control<TextBox>(form, "txtPassword2").Text = "abcdef1";
                Control<CheckBox>(form, "chkAuthority02").Checked = true;
                // The second cell of each recorder row holds its ID as text; Single fails the test
                // if recorder 81 is missing or listed twice.
                ListViewItem recorder = Control<UCSelectList>(form, "ucLoggerList").lvSelect.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "81");
                recorder.Checked = true;
                Ui.Run(form, "btnOk_Click", form, EventArgs.Empty);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // Passing an existing code opens the form for that user, with the stored values loaded
            // into its controls.
            using (frmRegUser form = new frmRegUser("form-user"))
            {
                Ui.Run(form.Show);
                Assert.Equal("abcdef1", Control<TextBox>(form, "txtPassword1").Text);
                Assert.True(Control<CheckBox>(form, "chkAuthority02").Checked);
                Control<TextBox>(form, "txtPassword1").Text = "ghijkl2";
                Control<TextBox>(form, "txtPassword2").Text = "ghijkl2";
                Ui.Run(form, "btnOk_Click", form, EventArgs.Empty);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            db = DatabaseFixture.Open();
            CSqlTable_User.st_User user = new CSqlTable_User.st_User();
            Assert.True(new CSqlTable_User(db).ReadUser("form-user", ref user));
            db.SqlClose(true);
            Assert.Equal("ghijkl2", user.Password);
            // The history check is given the encrypted form of the new password, and the test
            // expects -1 for it.
            Assert.Equal(-1, new CPasswordPolicy().CheckPasswordHistory("form-user", CCryptography.EncryptString("ghijkl2")));

            using (frmListUser form = new frmListUser())
            {
                Ui.Run(form.Show);
                ListView list = Control<ListView>(form, "lvUser");
                ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.Text == "form-user");
                // The row is found by the code in its first cell, and its first four cells must
                // read exactly as listed.
                Assert.Equal(new[] { "form-user", "1", "0", "無期限" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text).ToArray());
                // Every row's Selected is set, so only the new user ends selected and nothing else
                // is deleted.
                foreach (ListViewItem item in list.Items) item.Selected = item == row;
                // The delete's confirmation box is answered Yes by Ui.Run, so the delete goes
                // ahead.
                Ui.Run(form, "btnDelete_Click", form, EventArgs.Empty);
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.Text == "form-user");
            }
        }

        [Fact]
        public void Password_policy_writes_its_four_settings()
        {
            CSqlServer db = DatabaseFixture.Open();
            // This connection and setting object stay open until finally, which uses them to put
            // the policy back.
            CSqlTable_Setting setting = new CSqlTable_Setting(db);
            Assert.True(setting.ReadSetting());
            try
            {
                using (frmRegPasswordPolicy form = new frmRegPasswordPolicy())
                {
                    Ui.Run(form.Show);
                    Control<CheckBox>(form, "chkChangePassword").Checked = false;
                    Control<CheckBox>(form, "chkComplexityRequire").Checked = true;
                    Control<NumericUpDown>(form, "nudMinLength").Value = 10;
                    Control<NumericUpDown>(form, "nudPasswordGeneration").Value = 5;
                    Assert.Empty(Ui.Run(form, "btnOk_Click", form, EventArgs.Empty));
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // The minimum length is cleared first, so the value 10 below can only come from
                // rereading the database.
                Program.PASSWORD_MIN_LENGTH = 0;
                Assert.True(setting.ReadSetting());
                Assert.False(Program.PASSWORD_CHANGE);
                Assert.True(Program.COMPLEXITY_REQUIRE);
                Assert.Equal(10, Program.PASSWORD_MIN_LENGTH);
                Assert.Equal(5, Program.PASSWORD_GENERATION);
            }
            finally
            {
                // SetUpdateParam appends one st_Setting per key to the list; the numbers are
                // decimals such as 6m, the type NumericUpDown.Value holds, and PasswordGeneration
                // 3 is the value the settings test in StartTests expects.
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                setting.SetUpdateParam("Security", "ChangePassword", true, ref al);
                setting.SetUpdateParam("PasswordPolicy", "ComplexityRequire", false, ref al);
                setting.SetUpdateParam("PasswordPolicy", "MinLength", 6m, ref al);
                setting.SetUpdateParam("PasswordPolicy", "PasswordGeneration", 3m, ref al);
                // UpdateSetting takes a typed array, so the ArrayList is converted with
                // ToArray(typeof(...)).
                Assert.True(setting.UpdateSetting((CSqlTable_Setting.st_Setting[])al.ToArray(typeof(CSqlTable_Setting.st_Setting))));
                // Rereading puts the restored values back into Program for the tests that follow.
                Assert.True(setting.ReadSetting());
                db.SqlClose(true);
            }
        }
    }
}
