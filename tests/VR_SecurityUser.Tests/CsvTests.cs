/*
 * Tests the user CSV import and export, the password history of CPasswordPolicy and the form that
 * checks the phone numbers of groups, all against the shared test database. Every fact is in the
 * "database" collection, so xUnit runs none of them in parallel with another. Most of the work
 * goes through three helpers. Columns reads a table's column descriptions through CSqlView_Table.
 * Import feeds CSV lines to CSqlImport on a connection from DatabaseFixture.Open. ReadSetting
 * loads the settings through CSqlTable_Setting and runs before any fact imports users or checks
 * passwords. Each fact works on its own user codes and phone-number codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VR_Cryptography;
using Xunit;

namespace VR_SecurityUser.Tests
{
    /// <summary>CSV import and export, the password history and the phone numbers of groups.</summary>
    [Collection("database")]
    public class CsvTests
    {
        /// <summary>
        /// Fills a DataTable from the table's CSqlView_Table and turns each row into st_TableInfo
        /// with CastTableInfo. With no names every column is kept; otherwise only the named ones
        /// are kept. The columns come back in the order of the view's rows, not the order of the
        /// names argument.
        /// </summary>
        private static CSqlView_Table.st_TableInfo[] Columns(string table, params string[] names)
        {
            CSqlView_Table view = new CSqlView_Table(table);
            Assert.True(view.SqlOpen(), view.ErrorMessage);
            DataTable dt = new DataTable();
            Assert.True(view.ExecFill(ref dt), view.ErrorMessage);
            List<CSqlView_Table.st_TableInfo> columns = new List<CSqlView_Table.st_TableInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                CSqlView_Table.st_TableInfo info = new CSqlView_Table.st_TableInfo();
                view.CastTableInfo(dr, ref info);
                if (names.Length == 0 || names.Contains(info.ColumnName)) columns.Add(info);
            }
            view.SqlClose(true);
            return columns.ToArray();
        }

        /// <summary>frmProgressImport's sequence: one transaction, CheckCode then ExecInUp for each line.</summary>
        private static List<string> Import(string table, CSqlView_Table.st_TableInfo[] columns, IEnumerable<string> lines, List<bool> results = null)
        {
            CSqlServer db = DatabaseFixture.Open();
            Assert.True(db.StartTransaction(), db.ErrorMessage);
            List<string> messages = new List<string>();
            foreach (string line in lines)
            {
                string msg = string.Empty;
                CSqlImport import = new CSqlImport(db, table, columns, Program.CsvToArrayList(line));
                bool ok = import.CheckCode(ref msg) && import.ExecInUp(ref msg);
                messages.Add(msg);
                if (results != null) results.Add(ok);
            }
            Assert.True(db.Commit(), db.ErrorMessage);
            db.SqlClose(true);
            return messages;
        }

        private static void ReadSetting()
        {
            CSqlServer db = DatabaseFixture.Open();
            Assert.True(new CSqlTable_Setting(db).ReadSetting(), db.ErrorMessage);
            db.SqlClose(true);
        }

        [Fact]
        public void Import_inserts_updates_with_a_new_password_and_rejects_a_line()
        {
            ReadSetting();
            // The six columns line up with the six comma-separated fields of every line below,
            // with PasswordAgeDays before Authority01.
            CSqlView_Table.st_TableInfo[] columns = Columns("t_User", "UserCode", "StartDate", "EndDate", "Password", "PasswordAgeDays", "Authority01");
            List<bool> results = new List<bool>();
            // Traced line by line: imp1 is inserted, then updated with a new password, 30 age days
            // and Authority01 0; imp2 gives "*" for the password on a new user; imp3's "short"
            // fails the password policy; imp4's start date lies after its end date. That gives
            // true, true, false, false, false.
            List<string> messages = Import("t_User", columns, new[]
            {
                "imp1,2021/01/01,2099/12/31,Pass111,0,1",
                "imp1,2021/01/01,2099/12/31,Pass222,30,0",
                "imp2,2021/01/01,2099/12/31,*,*,1",
                "imp3,2021/01/01,2099/12/31,short,0,1",
                "imp4,2099/12/31,2021/01/01,Pass444,0,1",
            }, results);
            Assert.Equal(new[] { true, true, false, false, false }, results.ToArray());
            Assert.Equal("登録に成功しました。(ID : imp1)", messages[0]);
            Assert.Equal("更新に成功しました。(ID : imp1)", messages[1]);
            Assert.Equal("新規登録時にパスワードを省略することは出来ません。", messages[2]);
            Assert.Equal("パスワードポリシーを満たしていません。", messages[3]);
            Assert.Contains("日付範囲が不正です。", messages[4]);

            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_User.st_User user = new CSqlTable_User.st_User();
            Assert.True(new CSqlTable_User(db).ReadUser("imp1", ref user), db.ErrorMessage);
            Assert.Equal("Pass222", user.Password);
            Assert.Equal((short)30, user.PasswordAgeDays);
            // The expected age is today's date plus PasswordAgeDays, so 30 days from
            // DateTime.Now.Date.
            Assert.Equal(DateTime.Now.Date.AddDays(30), user.PasswordAge);
            Assert.Equal("0", user.Authority01);
            // imp2 was refused, so no row exists and ReadUser returns false.
            Assert.False(new CSqlTable_User(db).ReadUser("imp2", ref user));
            db.SqlClose(true);

            // the update reset the history to the new password
            Assert.Equal(-1, new CPasswordPolicy().CheckPasswordHistory("imp1", CCryptography.EncryptString("Pass222")));

            // a sheet without EndDate and PasswordAgeDays names the missing one of each pair
            messages = Import("t_User", Columns("t_User", "UserCode", "StartDate", "Password"), new[] { "imp5,2021/01/01,Pass555", "imp6,*,Pass666" });
            // imp5 has a StartDate but the sheet has no EndDate column. imp6 has a Password but no
            // PasswordAgeDays column, and its "*" StartDate brings no date message.
            Assert.Equal("ユーザー有効期間（開始）とユーザー有効期間（終了）のどちらかを省略することは出来ません。", messages[0]);
            Assert.Equal("パスワードとパスワード有効期限日数のどちらかを省略することは出来ません。", messages[1]);

            // an empty file with its header line skipped counts no lines
            string file = Path.GetTempFileName();
            using (frmProgressImport form = new frmProgressImport("t_User", file, true, columns))
            {
                // For the empty temporary file, SetMaxCount must return true and leave the
                // prbExport progress bar at a maximum of 0.
                Assert.True((bool)Ui.Method(form, "SetMaxCount").Invoke(form, null));
                Assert.Equal(0, ((ProgressBar)Ui.Field(form, "prbExport")).Maximum);
            }
            File.Delete(file);
        }

        [Fact]
        public void Password_history_refuses_a_recent_password_until_reset()
        {
            // Trace for user "hist": a new password gives 0 and enters the history, and the same
            // password again gives -1. A second password gives 0. ResetPasswordHistory to the
            // second password gives 0, after which the first one is accepted again and the second
            // one is refused.
            ReadSetting();
            CPasswordPolicy policy = new CPasswordPolicy();
            byte[] first = CCryptography.EncryptString("first1"), second = CCryptography.EncryptString("second2");
            Assert.Equal(0, policy.CheckPasswordHistory("hist", first));
            Assert.Equal(-1, policy.CheckPasswordHistory("hist", first));
            Assert.Equal(0, policy.CheckPasswordHistory("hist", second));
            Assert.Equal(0, policy.ResetPasswordHistory("hist", second));
            Assert.Equal(0, policy.CheckPasswordHistory("hist", first));
            Assert.Equal(-1, policy.CheckPasswordHistory("hist", second));
        }

        [Fact]
        public void Export_reads_the_code_range_and_writes_what_the_import_reads_back()
        {
            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_PhoneNum phone = new CSqlTable_PhoneNum(db);
            // Codes 41 and 3001 are registered so the export below can show that 41 falls inside
            // the code range CSqlExport reads and 3001 falls outside it.
            foreach (short code in new short[] { 41, 3001 })
            {
                Assert.True(phone.RegistPhoneNum(RowEditMode.AddNew, new CSqlTable_PhoneNum.st_PhoneNum { PhoneNumCode = code, PhoneNum = "0" + code, DisplayName = "", OperatorId = "", Note = "" }), db.ErrorMessage);
            }
            // The quote in the code and password and the commas in the name and password test the
            // CSV quoting in both directions. EndDate and PasswordAge use
            // Program.DATETIME_MAXVALUE, which the round trip must keep unchanged.
            CSqlTable_User.st_User u = new CSqlTable_User.st_User
            {
                UserCode = "exp\"1", UserName = "名前, 付き", StartDate = new DateTime(2022, 2, 3), EndDate = Program.DATETIME_MAXVALUE,
                Password = "Pw,\"9x", PasswordAgeDays = 0, PasswordAge = Program.DATETIME_MAXVALUE,
                Authority01 = "1", Authority02 = "0", Authority03 = "1",
            };
            Assert.True(new CSqlTable_User(db).RegistUser(RowEditMode.Insert, u), db.ErrorMessage);
            db.SqlClose(true);

            ReadSetting();
            CSqlExport export = new CSqlExport("t_PhoneNum", new[] { "PhoneNumCode", "PhoneNum" });
            Assert.True(export.SqlOpen(), export.ErrorMessage);
            object count = null;
            Assert.True(export.GetCount(ref count), export.ErrorMessage);
            DataTable numbers = new DataTable();
            Assert.True(export.GetSelect(ref numbers), export.ErrorMessage);
            export.SqlClose(true);
            // GetCount must agree with the number of rows GetSelect returned for the same range.
            Assert.Equal(numbers.Rows.Count, (int)count);
            Assert.Contains(numbers.Rows.Cast<DataRow>(), r => (short)r["PhoneNumCode"] == 41);
            Assert.DoesNotContain(numbers.Rows.Cast<DataRow>(), r => (short)r["PhoneNumCode"] == 3001);

            // users out through frmProgressExport's writing, deleted, and in again through the import
            CSqlView_Table.st_TableInfo[] columns = Columns("t_User");
            string file = Path.GetTempFileName();
            // The header quotes each column's ColumnNotes; the first line of the written file must
            // match it exactly.
            string header = string.Join(",", columns.Select(c => "\"" + c.ColumnNotes + "\"").ToArray());
            CSqlExport users = new CSqlExport("t_User", columns.Select(c => c.ColumnName).ToArray());
            Assert.True(users.SqlOpen());
            DataTable rows = new DataTable();
            Assert.True(users.GetSelect(ref rows), users.ErrorMessage);
            users.SqlClose(true);
            using (frmProgressExport form = new frmProgressExport("t_User", file, header, columns.Select(c => c.ColumnName).ToArray()))
            {
                Assert.True((bool)Ui.Method(form, "WriteFile").Invoke(form, new object[] { rows }));
            }
            // The file is read back as Shift_JIS. A different encoding would garble the non-ASCII
            // name and could make the header comparison fail.
            string[] lines = File.ReadAllLines(file, Encoding.GetEncoding("Shift_JIS"));
            File.Delete(file);
            Assert.Equal(header, lines[0]);

            db = DatabaseFixture.Open();
            // The user is deleted first, so importing the exported line must report a new
            // registration rather than an update.
            Assert.True(new CSqlTable_User(db).DeleteUser("exp\"1"), db.ErrorMessage);
            db.SqlClose(true);
            // The exported line starts with the code quoted and its inner quote doubled, "exp""1".
            string line = lines.Single(l => l.StartsWith("\"exp\"\"1\""));
            Assert.Equal("登録に成功しました。(ID : exp\"1)", Import("t_User", columns, new[] { line })[0]);

            db = DatabaseFixture.Open();
            CSqlTable_User.st_User back = new CSqlTable_User.st_User();
            Assert.True(new CSqlTable_User(db).ReadUser("exp\"1", ref back), db.ErrorMessage);
            db.SqlClose(true);
            Assert.Equal(u.Password, back.Password);
            Assert.Equal(u.UserName, back.UserName);
            Assert.Equal(u.StartDate, back.StartDate);
            Assert.Equal(u.EndDate, back.EndDate);
            Assert.Equal("1", back.Authority03);
        }

        [Fact]
        public void Phone_numbers_of_the_chosen_groups_are_listed_once_each()
        {
            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_Group group = new CSqlTable_Group(db);
            CSqlTable_PhoneNum phone = new CSqlTable_PhoneNum(db);
            // Group 51 gets phones 53 and 51, and group 52 gets phone 51. Choosing both groups
            // must therefore list 51 once and 53 once. Phone 52 belongs to neither group, so it is
            // not listed.
            foreach (short code in new short[] { 53, 51, 52 })
            {
                Assert.True(phone.RegistPhoneNum(RowEditMode.AddNew, new CSqlTable_PhoneNum.st_PhoneNum { PhoneNumCode = code, PhoneNum = "05-" + code, DisplayName = "d" + code, OperatorId = "o" + code, Note = "n" }), db.ErrorMessage);
            }
            Assert.True(group.RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = 51, GroupName = "a" }));
            Assert.True(group.RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = 52, GroupName = "b" }));
            Assert.True(group.RegistGroupPhoneNum(new short[] { 53, 51 }, 51), db.ErrorMessage);
            Assert.True(group.RegistGroupPhoneNum(new short[] { 51 }, 52), db.ErrorMessage);
            // The total counts every row of t_PhoneNum, so AllItemsCount below is expected to
            // cover all phone numbers, not only the listed ones.
            object total = Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_PhoneNum]");
            db.SqlClose(true);

            using (frmCheckPhoneNum form = new frmCheckPhoneNum(new short[] { 51, 52 }))
            {
                Assert.Empty(Ui.Run(form.Show));
                UCPhoneNumList list = (UCPhoneNumList)Ui.Field(form, "ucPhoneNumList");
                Assert.Equal(new[] { "51", "53" }, list.lvPhoneNum.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray());
                // The subitems of the row for code 51 must be, in order: the code, the number, the
                // display name, the operator ID and the note.
                Assert.Equal(new[] { "51", "05-51", "d51", "o51", "n" }, list.lvPhoneNum.Items.Cast<ListViewItem>().First(i => i.Text == "51").SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray());
                Assert.Equal((int)total, list.AllItemsCount);
            }
        }
    }
}
