/*
 * Checks rules that run without the database: password complexity against Program's minimum length
 * and complexity flag, CListViewItemComparer's ordering for each column mode, and the free codes
 * CCodeComboBox lists. The assembly attribute turns off parallel runs for the whole test assembly,
 * because these tests and the database collection all write Program's static fields.
 */
using System.Collections;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VR_SecurityUser.Tests
{
    /// <summary>
    /// The rules the jobs rest on that need no database.
    /// </summary>
    public class LogicTests
    {
        [Fact]
        public void CheckComplexity_length_then_three_of_four_categories()
        {
            CPasswordPolicy policy = new CPasswordPolicy();
            // Both rules are static on Program, so they are set here before the checks that depend
            // on them.
            Program.PASSWORD_MIN_LENGTH = 8;
            Program.COMPLEXITY_REQUIRE = true;
            Assert.False(policy.CheckComplexity("Ab1!"));          // too short
            Assert.False(policy.CheckComplexity("abcdefg1"));      // two categories
            Assert.True(policy.CheckComplexity("abcdef1!"));       // lower, digit, symbol
            Assert.True(policy.CheckComplexity("ABCdefgh1"));      // upper, lower, digit
            Assert.False(policy.CheckComplexity("ああああ1a"));     // full-width counts toward length only

            Program.COMPLEXITY_REQUIRE = false;
            // With complexity off only the length counts: eight letters pass and seven fail.
            Assert.True(policy.CheckComplexity("abcdefgh"));
            Assert.False(policy.CheckComplexity("abcdefg"));
        }

        private static int Compare(ComparerMode mode, string x, string y, SortOrder order = SortOrder.Ascending)
        {
            // The comparer sorts on column 1 with String as its default, and ColumnModes then
            // gives column 1 the mode under test; column 0 holds an empty cell.
            CListViewItemComparer comparer = new CListViewItemComparer(1, order, ComparerMode.String);
            comparer.ColumnModes = new[] { ComparerMode.String, mode };
            return comparer.Compare(new ListViewItem(new[] { "", x }), new ListViewItem(new[] { "", y }));
        }

        [Fact]
        public void ListViewItemComparer_compares_by_column_mode()
        {
            Assert.True(Compare(ComparerMode.String, "abc", "abd") < 0);
            Assert.True(Compare(ComparerMode.Integer, "10", "9") > 0);
            // An empty cell sorts before any number, and likewise before any date below.
            Assert.True(Compare(ComparerMode.Integer, "", "1") < 0);
            Assert.True(Compare(ComparerMode.DateTime, "2020/01/02", "2020/01/01 23:59") > 0);
            Assert.True(Compare(ComparerMode.DateTime, "", "2000/01/02") < 0);
            // The test expects this text to sort after any day count, and day counts compare by
            // number, so "30日" sorts after "5日".
            Assert.True(Compare(ComparerMode.Days, "無期限", "180日") > 0);
            Assert.True(Compare(ComparerMode.Days, "30日", "5日") > 0);
            // Descending reverses the sign: 10 against 9 gives a negative result.
            Assert.True(Compare(ComparerMode.Integer, "10", "9", SortOrder.Descending) < 0);

            CListViewItemComparer checks = new CListViewItemComparer();
            checks.ColumnModes = new[] { ComparerMode.CheckBox };
            // A checked item sorts after an unchecked one.
            Assert.True(checks.Compare(new ListViewItem("a") { Checked = true }, new ListViewItem("b")) > 0);

            // the same column again flips the order
            checks.Column = 0;
            Assert.Equal(SortOrder.Descending, checks.Order);
        }

        [Fact]
        public void AddUnusedCodes_lists_free_codes_in_range()
        {
            using (ListView used = new ListView())
            using (CCodeComboBox combo = new CCodeComboBox())
            {
                used.Items.Add("5");
                used.Items.Add("2");
                // Codes 1 to 6 with 2 and 5 taken leave 1, 3, 4 and 6, listed in ascending order
                // and padded to three digits, though the used list held 5 before 2.
                combo.AddUnusedCodes(used, 1, 6);
                Assert.Equal(new object[] { "001", "003", "004", "006" }, new ArrayList(combo.Items).ToArray());
            }
        }
    }
}
