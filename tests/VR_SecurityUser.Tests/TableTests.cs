/*
 * These xUnit tests drive the user, group, phone-number, setting, data-check and column-view
 * classes against the "database" collection's SQL Server catalog [VR-700-Setting]. Each test opens
 * its own CSqlServer through DatabaseFixture.Open, seeds rows with direct SQL or the classes'
 * Regist methods, and reads them back through the list, read and Cast methods. The assertions show
 * the expected behaviour: how link tables are replaced, how 'Selected' flags and counts come out,
 * and how CDataCheck reports codes, duplicates and byte lengths. Other tests share these tables,
 * so counts are checked against fixed codes or filtered to them.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace VR_SecurityUser.Tests
{
    /// <summary>The CSqlTable_* classes, CDataCheck and CSqlView_Table on the stand-in.</summary>
    [Collection("database")]
    public class TableTests
    {
        /// <summary>
        /// Builds a user with every field the round trip checks set to a distinct value, so a
        /// swapped or dropped column shows up on read. PasswordAge carries seconds, so the stored
        /// value must keep full time precision to compare equal.
        /// </summary>
        private static CSqlTable_User.st_User NewUser(string code, string password)
        {
            CSqlTable_User.st_User u = new CSqlTable_User.st_User();
            u.UserCode = code;
            u.UserName = string.Empty;
            u.StartDate = new DateTime(2020, 4, 1);
            u.EndDate = Program.DATETIME_MAXVALUE;
            u.Password = password;
            u.PasswordAgeDays = 30;
            u.PasswordAge = new DateTime(2031, 1, 2, 3, 4, 5);
            u.Authority01 = "1";
            u.Authority02 = "0";
            return u;
        }

        private static DataRow Find(DataTable dt, string column, object value)
        {
            // Rows are matched on ToString, so an int such as 11 matches a column holding 11 of
            // any numeric type. Single throws when no row or more than one row matches, which
            // fails the test.
            return dt.Rows.Cast<DataRow>().Single(r => r[column].ToString() == value.ToString());
        }

        [Fact]
        public void User_is_registered_read_listed_updated_and_deleted_with_its_links()
        {
            CSqlServer db = DatabaseFixture.Open();
            // Seeds three recorder rows, the third flagged [Delete] = 1. The user-logger list
            // later must leave that row out.
            Sql.Exec(db, "INSERT INTO [VR-700-Setting]..[t_Logger] ([ID], [LoggerName], [Delete]) VALUES (@p01, @p02, @p03), (@p04, @p05, @p06), (@p07, @p08, @p09)",
                     11, "rec 11", 0, 12, "rec 12", 0, 13, "old 13", 1);
            CSqlTable_Group group = new CSqlTable_Group(db);
            foreach (short code in new short[] { 11, 12 })
            {
                Assert.True(group.RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = code, GroupName = "users " + code }), db.ErrorMessage);
            }

            CSqlTable_User user = new CSqlTable_User(db);
            // Registration and both link writes run in one transaction. Nothing is visible to the
            // reads below until Commit succeeds.
            Assert.True(db.StartTransaction());
            // The apostrophe in the password must come back unchanged from ReadUser.
            Assert.True(user.RegistUser(RowEditMode.Insert, NewUser("u-reg", "Secret'1")), db.ErrorMessage);
            Assert.True(user.RegistUserLogger(new[] { 11, 12 }, "u-reg"), db.ErrorMessage);
            Assert.True(user.RegistUserGroup(new short[] { 11 }, "u-reg"), db.ErrorMessage);
            Assert.True(db.Commit(), db.ErrorMessage);

            CSqlTable_User.st_User read = new CSqlTable_User.st_User();
            Assert.True(user.ReadUser("u-reg", ref read), db.ErrorMessage);
            Assert.Equal("Secret'1", read.Password);
            Assert.Equal(new DateTime(2020, 4, 1), read.StartDate);
            Assert.Equal(Program.DATETIME_MAXVALUE, read.EndDate);
            Assert.Equal(new DateTime(2031, 1, 2, 3, 4, 5), read.PasswordAge);
            Assert.Equal((short)30, read.PasswordAgeDays);
            Assert.Equal("1", read.Authority01);
            // NewUser sets only Authority01 and Authority02, so the test expects an untouched
            // authority such as Authority20 to read as "0".
            Assert.Equal("0", read.Authority20);

            DataTable list = new DataTable();
            Assert.True(user.ReadUserList(ref list), db.ErrorMessage);
            CSqlTable_User.st_UserList row = new CSqlTable_User.st_UserList();
            // CastUserInfo fills the row from a list row. Two linked recorders and one group give
            // the counts checked next. A user just registered lists LastDateTime as
            // Program.DATETIME_MINVALUE.
            user.CastUserInfo(Find(list, "UserCode", "u-reg"), ref row);
            Assert.Equal(2, row.LoggerCount);
            Assert.Equal(1, row.GroupCount);
            Assert.Equal(Program.DATETIME_MINVALUE, row.LastDateTime);

            // the recorders in use, with the user's ones selected
            DataTable loggers = new DataTable();
            Assert.True(new CSqlTable_Logger(db).ReadUserLogger("u-reg", ref loggers), db.ErrorMessage);
            Assert.Equal("1", Find(loggers, "ID", 11)["Selected"].ToString());
            Assert.DoesNotContain(loggers.Rows.Cast<DataRow>(), r => r["ID"].ToString() == "13");

            // update: new password and one recorder; the group's users
            CSqlTable_User.st_User changed = NewUser("u-reg", "Other2");
            changed.Authority01 = "0";
            Assert.True(user.RegistUser(RowEditMode.Update, changed), db.ErrorMessage);
            // Passing only {12} must leave one recorder link, as the next count shows, so
            // RegistUserLogger replaces the user's recorder set rather than adding to it.
            Assert.True(user.RegistUserLogger(new[] { 12 }, "u-reg"), db.ErrorMessage);
            Assert.True(user.ReadUser("u-reg", ref read));
            Assert.Equal("Other2", read.Password);
            Assert.Equal("0", read.Authority01);
            list = new DataTable();
            Assert.True(user.ReadUserList(ref list));
            user.CastUserInfo(Find(list, "UserCode", "u-reg"), ref row);
            Assert.Equal(1, row.LoggerCount);
            DataTable members = new DataTable();
            // ReadGroupUser marks each user "1" or "0" by membership in the given group. u-reg was
            // linked only to group 11.
            Assert.True(user.ReadGroupUser(11, ref members), db.ErrorMessage);
            Assert.Equal("1", Find(members, "UserCode", "u-reg")["Selected"].ToString());
            members = new DataTable();
            Assert.True(user.ReadGroupUser(12, ref members));
            Assert.Equal("0", Find(members, "UserCode", "u-reg")["Selected"].ToString());

            // a stored password that this cipher did not write reads as a full-width message
            Sql.Exec(db, "UPDATE [VR-700-Setting]..[t_User] SET [Password] = @p01 WHERE [UserCode] = @p02", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, "u-reg");
            Assert.True(user.ReadUser("u-reg", ref read));
            // LenB differs from Length only when the text holds wide characters, which is how the
            // test detects the full-width message.
            Assert.NotEqual(read.Password.Length, Program.LenB(read.Password));

            Assert.True(user.DeleteUser("u-reg"), db.ErrorMessage);
            // ReadUser returns false once the row is gone.
            Assert.False(user.ReadUser("u-reg", ref read));
            // DeleteUser must also remove the user's recorder and group links.
            Assert.Equal(0, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_User_Logger] WHERE [UserCode] = @p01", "u-reg"));
            Assert.Equal(0, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_User_PhoneGroup] WHERE [UserCode] = @p01", "u-reg"));
            db.SqlClose(true);
        }

        [Fact]
        public void Groups_and_phone_numbers_are_registered_linked_listed_and_deleted()
        {
            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_Group group = new CSqlTable_Group(db);
            CSqlTable_PhoneNum phone = new CSqlTable_PhoneNum(db);
            CSqlTable_User user = new CSqlTable_User(db);
            Assert.True(user.RegistUser(RowEditMode.Insert, NewUser("u-grp", "pw")), db.ErrorMessage);
            Assert.True(group.RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = 21, GroupName = "first" }), db.ErrorMessage);
            Assert.True(group.RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = 22, GroupName = "second" }), db.ErrorMessage);
            // Update mode on an existing code changes only its name, as read back next.
            Assert.True(group.RegistGroup(RowEditMode.Update, new CSqlTable_Group.st_Group { GroupCode = 22, GroupName = "renamed" }), db.ErrorMessage);
            CSqlTable_Group.st_Group g = new CSqlTable_Group.st_Group();
            Assert.True(group.ReadGroup(22, ref g), db.ErrorMessage);
            Assert.Equal("renamed", g.GroupName);
            // ReadGroup returns false for a code with no row.
            Assert.False(group.ReadGroup(29, ref g));

            short[] codes = { 23, 21, 22 };
            // Code 23 gets Seq 1, and 21 and 22 share Seq 2. The list order 23, 21, 22 therefore
            // shows sorting by Seq first, then by code. Only code 23 has an empty note.
            short[] seqs = { 1, 2, 2 };
            for (int i = 0; i < codes.Length; i++)
            {
                CSqlTable_PhoneNum.st_PhoneNum p = new CSqlTable_PhoneNum.st_PhoneNum
                {
                    PhoneNumCode = codes[i], PhoneNum = "03-0000-00" + codes[i], DisplayName = "表示" + codes[i],
                    OperatorId = "op" + codes[i], Note = i == 0 ? "" : "備考A", Seq = seqs[i],
                };
                Assert.True(phone.RegistPhoneNum(RowEditMode.AddNew, p), db.ErrorMessage);
            }
            CSqlTable_PhoneNum.st_PhoneNum edited = new CSqlTable_PhoneNum.st_PhoneNum();
            Assert.True(phone.ReadPhoneNum(22, ref edited), db.ErrorMessage);
            edited.DisplayName = "変更後";
            Assert.True(phone.RegistPhoneNum(RowEditMode.Update, edited), db.ErrorMessage);
            Assert.True(phone.ReadPhoneNum(22, ref edited));
            Assert.Equal("変更後", edited.DisplayName);
            // Updating the display name leaves Seq at the value it was added with.
            Assert.Equal((short)2, edited.Seq);

            // links both ways
            Assert.True(group.RegistGroupPhoneNum(new short[] { 21, 22 }, 21), db.ErrorMessage);
            // The short cast selects the other overload, which links phone number 22 to groups 21
            // and 22. Group 21 keeps two numbers and group 22 gets one, as the counts below
            // expect.
            Assert.True(group.RegistGroupPhoneNum((short)22, new short[] { 21, 22 }), db.ErrorMessage);
            Assert.True(group.RegistUserGroup(new[] { "u-grp" }, 22), db.ErrorMessage);

            DataTable groups = new DataTable();
            Assert.True(group.ReadGroupList(ref groups), db.ErrorMessage);
            CSqlTable_Group.st_GroupList gl = new CSqlTable_Group.st_GroupList();
            group.CastGroupList(Find(groups, "GroupCode", 21), ref gl);
            Assert.Equal(2, gl.PhoneNumCount);
            group.CastGroupList(Find(groups, "GroupCode", 22), ref gl);
            Assert.Equal(1, gl.PhoneNumCount);

            // ORDER BY [GroupCode] beside the joined GroupCode
            DataTable userGroups = new DataTable();
            // u-grp belongs only to group 22, so its row is selected and group 21's is not.
            Assert.True(group.ReadUserPhoneGroup("u-grp", ref userGroups), db.ErrorMessage);
            Assert.Equal(userGroups.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["GroupCode"])).OrderBy(c => c),
                         userGroups.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["GroupCode"])));
            Assert.Equal("1", Find(userGroups, "GroupCode", 22)["Selected"].ToString());
            Assert.Equal("0", Find(userGroups, "GroupCode", 21)["Selected"].ToString());
            DataTable phoneGroups = new DataTable();
            // Phone number 21 was linked only to group 21.
            Assert.True(group.ReadPhoneNumGroup(21, ref phoneGroups), db.ErrorMessage);
            Assert.Equal("1", Find(phoneGroups, "GroupCode", 21)["Selected"].ToString());
            Assert.Equal("0", Find(phoneGroups, "GroupCode", 22)["Selected"].ToString());

            // phone numbers by Seq then code, with their group counts
            DataTable numbers = new DataTable();
            Assert.True(phone.ReadPhoneNumList(ref numbers), db.ErrorMessage);
            // Rows from other tests may share the table, so only codes 21 to 23 are compared.
            short[] order = numbers.Rows.Cast<DataRow>().Select(r => (short)r["PhoneNumCode"]).Where(c => c >= 21 && c <= 23).ToArray();
            Assert.Equal(new short[] { 23, 21, 22 }, order);
            CSqlTable_PhoneNum.st_PhoneNumList pl = new CSqlTable_PhoneNum.st_PhoneNumList();
            phone.CastPhoneNumList(Find(numbers, "PhoneNumCode", 22), ref pl);
            // Phone number 22 sits in groups 21 and 22. Number 23 was never linked, so its count
            // is 0.
            Assert.Equal(2, pl.GroupCount);
            phone.CastPhoneNumList(Find(numbers, "PhoneNumCode", 23), ref pl);
            Assert.Equal(0, pl.GroupCount);

            DataTable notes = new DataTable();
            Assert.True(phone.ReadNote(ref notes), db.ErrorMessage);
            Assert.Contains(notes.Rows.Cast<DataRow>(), r => r["Note"].ToString() == "備考A");
            DataTable selected = new DataTable();
            // Filtering by note returns only the two numbers carrying it, in code order. A null
            // note returns every number.
            Assert.True(phone.ReadPhoneNumSelect("備考A", ref selected), db.ErrorMessage);
            Assert.Equal(new short[] { 21, 22 }, selected.Rows.Cast<DataRow>().Select(r => (short)r["PhoneNumCode"]).ToArray());
            DataTable all = new DataTable();
            Assert.True(phone.ReadPhoneNumSelect(null, ref all), db.ErrorMessage);
            Assert.True(all.Rows.Count >= 3);

            // After deletion both reads report a missing row.
            Assert.True(group.DeleteGroup(22), db.ErrorMessage);
            Assert.True(phone.DeletePhoneNum(23), db.ErrorMessage);
            Assert.False(group.ReadGroup(22, ref g));
            Assert.False(phone.ReadPhoneNum(23, ref edited));
            db.SqlClose(true);
        }

        [Fact]
        public void Security_authentication_is_updated_and_read_into_Program()
        {
            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_Setting setting = new CSqlTable_Setting(db);
            // ReadSecurity copies the stored value into the static Program.Authentication. The
            // value is set back to 0 so other tests start from that setting.
            Assert.True(setting.UpdateSecurity(2), db.ErrorMessage);
            Assert.True(setting.ReadSecurity(), db.ErrorMessage);
            Assert.Equal(2, Program.Authentication);
            Assert.True(setting.UpdateSecurity(0));
            db.SqlClose(true);
        }

        [Fact]
        public void DataCheck_finds_duplicates_values_and_the_user_count()
        {
            CSqlServer db = DatabaseFixture.Open();
            Assert.True(new CSqlTable_Group(db).RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = 31, GroupName = "taken" }), db.ErrorMessage);

            // CodeExists answers by mode. In Insert mode an existing code gives InsertExists and a
            // free one NewRow. In Update mode the same codes give Exists and UpdateNewRow.
            CDataCheck insert = new CDataCheck(db, RowEditMode.Insert, "t_PhoneGroup");
            Assert.Equal(ResultRowExists.InsertExists, insert.CodeExists((short)31, "GroupCode"));
            Assert.Equal(ResultRowExists.NewRow, insert.CodeExists((short)32, "GroupCode"));
            CDataCheck update = new CDataCheck(db, RowEditMode.Update, "t_PhoneGroup");
            Assert.Equal(ResultRowExists.Exists, update.CodeExists((short)31, "GroupCode"));
            Assert.Equal(ResultRowExists.UpdateNewRow, update.CodeExists((short)32, "GroupCode"));

            // The name "taken" belongs to code 31. Checking it for code 32 fails with the
            // duplicate-name message. Checking it for code 31 passes, because the match is the
            // same row, and a free name passes.
            Assert.False(insert.DuplicationData("taken", "GroupName", "GroupCode", (short)32));
            Assert.Equal("入力されたグループ名はすでに存在しています。", insert.ErrorMessage);
            Assert.True(insert.DuplicationData("taken", "GroupName", "GroupCode", (short)31));
            Assert.True(insert.DuplicationData("free", "GroupName", "GroupCode", (short)32));

            object value = null;
            // SelectValue reads one column by key. For a missing key it returns false and names
            // the code in its message.
            Assert.True(insert.SelectValue("t_PhoneGroup", "GroupCode", (short)31, "GroupName", ref value), insert.ErrorMessage);
            Assert.Equal("taken", value);
            Assert.False(insert.SelectValue("t_PhoneGroup", "GroupCode", (short)33, "GroupName", ref value));
            Assert.Equal("グループID：33 が存在しません。", insert.ErrorMessage);

            object count = null;
            Assert.True(insert.GetUserCount(ref count), insert.ErrorMessage);
            // The user count must equal a direct COUNT over t_User.
            Assert.Equal(Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_User]"), count);

            // lengths in Shift_JIS bytes, full-width where only half-width may stand
            CDataCheck users = new CDataCheck(db, RowEditMode.Insert, "t_User");
            // 21 ASCII characters are 21 bytes, one over UserCode's limit, and the message names
            // the 20-byte limit. Ten 'あ' pass, since each is two Shift_JIS bytes, making exactly
            // 20.
            Assert.False(users.LengthCheck(new string('a', 21), "UserCode", false));
            Assert.Contains("20バイト", users.ErrorMessage);
            Assert.True(users.LengthCheck(new string('あ', 10), "UserCode", false));
            // With the flag true, a full-width character is rejected even when the length fits.
            Assert.False(users.LengthCheck("pass表", "Password", true));
            // A character with no Shift_JIS encoding fails with the unusable-character message. An
            // unknown column also fails.
            Assert.False(users.LengthCheck("\u00e9", "UserCode", false));
            Assert.Equal("使用できない文字が含まれています。", users.ErrorMessage);
            Assert.False(users.LengthCheck("x", "NoSuchColumn", false));
            db.SqlClose(true);
        }

        [Fact]
        public void Column_information_lists_the_import_columns_and_finds_PasswordAge()
        {
            CSqlView_Table view = new CSqlView_Table("t_User");
            Assert.True(view.SqlOpen(), view.ErrorMessage);
            DataTable dt = new DataTable();
            // ExecFill returns one row per importable column, and CastTableInfo turns each row
            // into an st_TableInfo.
            Assert.True(view.ExecFill(ref dt), view.ErrorMessage);
            CSqlView_Table.st_TableInfo[] columns = new CSqlView_Table.st_TableInfo[dt.Rows.Count];
            for (int i = 0; i < columns.Length; i++) view.CastTableInfo(dt.Rows[i], ref columns[i]);
            view.SqlClose(true);

            Assert.Equal("UserCode", columns[0].ColumnName);
            // PasswordAge is absent from the import list, yet GetColumnInfo below still finds it.
            // StartDate and EndDate share one Seq, and so do Password and PasswordAgeDays.
            Assert.DoesNotContain(columns, c => c.ColumnName == "PasswordAge");
            CSqlView_Table.st_TableInfo start = columns.Single(c => c.ColumnName == "StartDate");
            Assert.Equal(DbType.DateTime, start.Type);
            Assert.Equal(start.Seq, columns.Single(c => c.ColumnName == "EndDate").Seq);
            Assert.Equal(columns.Single(c => c.ColumnName == "Password").Seq, columns.Single(c => c.ColumnName == "PasswordAgeDays").Seq);
            Assert.Equal(DbType.Binary, columns.Single(c => c.ColumnName == "Password").Type);

            CSqlView_Table.st_TableInfo info = new CSqlView_Table.st_TableInfo();
            string msg = string.Empty;
            Assert.True(new CSqlView_Table("t_User").GetColumnInfo("PasswordAge", ref info, ref msg), msg);
            Assert.Equal(DbType.DateTime, info.Type);
            // A failed column lookup returns false and puts the column name in the message.
            Assert.False(new CSqlView_Table("t_User").GetColumnInfo("NoSuchColumn", ref info, ref msg));
            Assert.Contains("NoSuchColumn", msg);
        }
    }
}
