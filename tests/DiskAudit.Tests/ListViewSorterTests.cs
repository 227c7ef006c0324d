/*
 * Drives a ListViewSorter through simulated header clicks on a real WinForms ListView, then reads
 * back the row order. A first click on a column sorts it ascending with that column's comparer, a
 * second click on the same column reverses the order, and a click on another column sorts by that
 * column afresh. A column with no registered comparer is expected to sort as text without regard
 * to case.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DiskAudit.Tests
{
    public class ListViewSorterTests
    {
        /// <summary>
        /// A list whose column headers can be clicked from the test.
        /// </summary>
        class ClickableListView : ListView
        {
            /// <summary>
            /// OnColumnClick is protected, so this subclass exposes it to raise ColumnClick the way
            /// a real header click would.
            /// </summary>
            public void ClickColumn(int column)
            {
                OnColumnClick(new ColumnClickEventArgs(column));
            }
        }

        static string[] Column(ListView list, int column)
        {
            // Reads one column of every row in the current display order.
            return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void ClickingAHeaderSortsByValueThenReverses()
        {
            using (ClickableListView list = new ClickableListView())
            {
                list.Columns.Add("Name");
                list.Columns.Add("Size");
                foreach (string[] row in new[] { new[] { "b", "9" }, new[] { "A", "10" }, new[] { "C", "?" } })
                    list.Items.Add(new ListViewItem(row));
                ListViewSorter sorter = new ListViewSorter(list);
                // Column 1 gets a NumericComparer: "?" is not a number and must come before 9, and
                // 10 must follow 9, unlike text order.
                sorter.Comparers[1] = new NumericComparer();

                list.ClickColumn(1);
                Assert.Equal(new[] { "?", "9", "10" }, Column(list, 1));
                list.ClickColumn(1);
                Assert.Equal(new[] { "10", "9", "?" }, Column(list, 1));
                // Switching to column 0 sorts ascending again; that column has no comparer, and
                // the expected A, b, C shows that case is ignored.
                list.ClickColumn(0);
                Assert.Equal(new[] { "A", "b", "C" }, Column(list, 0));
            }
        }

        [Fact]
        public void AnItemWithoutTheColumnSortsAsAnEmptyCell()
        {
            using (ClickableListView list = new ClickableListView())
            {
                list.Columns.Add("Name");
                list.Columns.Add("Size");
                list.Items.Add(new ListViewItem(new[] { "b", "9" }));
                // This row has only one subitem, so column 1 is absent; it must sort as an empty
                // cell ahead of 9 rather than throw.
                list.Items.Add(new ListViewItem("a"));
                ListViewSorter sorter = new ListViewSorter(list);
                sorter.Comparers[1] = new NumericComparer();

                list.ClickColumn(1);
                Assert.Equal(new[] { "a", "b" }, Column(list, 0));
            }
        }
    }
}
