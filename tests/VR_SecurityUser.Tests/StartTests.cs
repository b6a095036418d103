/*
 * Covers Program's private settings step, called by reflection, and the group and phone-number
 * list forms with their delete buttons. Each list test seeds rows through the CSqlTable classes
 * and closes that connection, then shows the form and checks the rows in its own code range. It
 * then deletes the selected rows through the handler while Ui answers the confirmation, and
 * reopens the database to show that the link rows were deleted too.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VR_SecurityUser.Tests
{
    /// <summary>The start's settings step and the group and phone-number lists.</summary>
    [Collection("database")]
    public class StartTests
    {
        /// <summary>
        /// ReadSetting is private and static and takes message by ref; Invoke writes the ref result
        /// back into the args array, so it is read from there afterwards.
        /// </summary>
        private static bool ReadSetting(ref string message)
        {
            object[] args = { message };
            bool ok = (bool)typeof(Program).GetMethod("ReadSetting", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
            message = (string)args[0];
            return ok;
        }

        [Fact]
        public void Settings_step_fills_Program()
        {
            string message = string.Empty;
            // The three values are zeroed first, so the asserts can only pass if ReadSetting
            // filled them in.
            Program.USER_MAX_COUNT = 0;
            Program.PHONENUM_CODE_MAX = 0;
            Program.PASSWORD_GENERATION = 0;
            Assert.True(ReadSetting(ref message), message);
            Assert.Equal(1000, Program.USER_MAX_COUNT);
            // PHONENUM_CODE_MAX is a short, so the expected value is cast to match.
            Assert.Equal((short)3000, Program.PHONENUM_CODE_MAX);
            Assert.Equal(3, Program.PASSWORD_GENERATION);
        }

        private static string[][] Rows(ListView list, int from, int to)
        {
            // Only items whose code parses into from..to are kept, so rows added by other tests do
            // not upset the comparison; each row becomes the texts of its cells.
            return list.Items.Cast<ListViewItem>().Where(i => int.Parse(i.Text) >= from && int.Parse(i.Text) <= to)
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
        }

        private static void Select(ListView list, params string[] codes)
        {
            // Every item's Selected is set, so exactly the given codes end up selected.
            foreach (ListViewItem item in list.Items) item.Selected = codes.Contains(item.Text);
        }

        [Fact]
        public void Group_list_shows_the_groups_and_deletes_the_selected_with_their_links()
        {
            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_Group group = new CSqlTable_Group(db);
            foreach (short code in new short[] { 61, 62, 63 })
            {
                // Group codes 61 to 63 are used only by this test, so the range filter in Rows
                // sees just these groups.
                Assert.True(group.RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = code, GroupName = "list " + code }), db.ErrorMessage);
            }
            // Phone codes 61 and 62 are both linked to group 61, giving it "2" in its third cell;
            // group 62 gets only a user link and still shows "0", so that cell counts phone
            // numbers.
            Assert.True(group.RegistGroupPhoneNum(new short[] { 61, 62 }, 61), db.ErrorMessage);
            Assert.True(group.RegistUserGroup(new[] { "someone" }, 62), db.ErrorMessage);
            db.SqlClose(true);

            using (frmListGroup form = new frmListGroup())
            {
                // Loading the list raises no box.
                Assert.Empty(Ui.Run(form.Show));
                ListView list = (ListView)Ui.Field(form, "lvGroup");
                Assert.Equal(new[] { new[] { "61", "list 61", "2" }, new[] { "62", "list 62", "0" }, new[] { "63", "list 63", "0" } }, Rows(list, 61, 63));

                Select(list, "61", "62");
                // The confirmation is the only box; answered Yes, it deletes both selected groups
                // and leaves 63.
                Assert.Equal(new[] { "選択されている電話番号グループを削除します。\nよろしいですか？" }, Ui.Run(form, "btnDelete_Click", form, EventArgs.Empty));
                Assert.Equal(new[] { new[] { "63", "list 63", "0" } }, Rows(list, 61, 63));
            }

            db = DatabaseFixture.Open();
            // The phone links of group 61 and the user links of group 62 are deleted with their
            // groups.
            Assert.Equal(0, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_PhoneGroup_PhoneNum] WHERE [GroupCode] = @p01", (short)61));
            Assert.Equal(0, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_User_PhoneGroup] WHERE [GroupCode] = @p01", (short)62));
            db.SqlClose(true);
        }

        [Fact]
        public void Phone_number_list_shows_the_numbers_and_deletes_the_selected_with_their_links()
        {
            CSqlServer db = DatabaseFixture.Open();
            CSqlTable_PhoneNum phone = new CSqlTable_PhoneNum(db);
            foreach (short code in new short[] { 71, 72 })
            {
                // Phone numbers are added with RowEditMode.AddNew, while the groups above use
                // Regist.
                Assert.True(phone.RegistPhoneNum(RowEditMode.AddNew, new CSqlTable_PhoneNum.st_PhoneNum { PhoneNumCode = code, PhoneNum = "07-" + code, DisplayName = "名" + code, OperatorId = "op" + code, Note = "メモ" }), db.ErrorMessage);
            }
            Assert.True(new CSqlTable_Group(db).RegistGroup(RowEditMode.Regist, new CSqlTable_Group.st_Group { GroupCode = 71, GroupName = "g" }), db.ErrorMessage);
            // Linking phone 71 to group 71 makes its last cell read "1", while 72 shows "0".
            Assert.True(new CSqlTable_Group(db).RegistGroupPhoneNum(new short[] { 71 }, 71), db.ErrorMessage);
            db.SqlClose(true);

            using (frmListPhoneNum form = new frmListPhoneNum())
            {
                Assert.Empty(Ui.Run(form.Show));
                ListView list = (ListView)Ui.Field(form, "lvPhoneNum");
                Assert.Equal(new[] { new[] { "71", "07-71", "名71", "op71", "メモ", "1" }, new[] { "72", "07-72", "名72", "op72", "メモ", "0" } }, Rows(list, 71, 72));

                Select(list, "71");
                // The delete raises exactly one box, which Ui answers, and only row 71 is removed.
                Assert.Single(Ui.Run(form, "btnDelete_Click", form, EventArgs.Empty));
                Assert.Equal(new[] { "72" }, Rows(list, 71, 72).Select(r => r[0]).ToArray());
            }

            db = DatabaseFixture.Open();
            // The group link of phone 71 is deleted along with it.
            Assert.Equal(0, Sql.Scalar(db, "SELECT COUNT(*) FROM [VR-700-Setting]..[t_PhoneGroup_PhoneNum] WHERE [PhoneNumCode] = @p01", (short)71));
            db.SqlClose(true);
        }
    }
}
