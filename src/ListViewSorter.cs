/*
 * Sorts a ListView's items by the text of one column, using a separate IComparer per column, and
 * shows the sort arrow in the header. Assigning ListView hooks ColumnClick and installs this
 * object as the list's ListViewItemSorter. A click calls SetSorting, which updates the header's
 * format flags through Win32 messages, records the column and calls Sort, which in turn calls
 * Compare on pairs of items. Replacing an entry in Comparers changes how that column orders, and a
 * null entry makes it unsortable.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DiskAudit
{
	internal class ListViewSorter : IComparer
	{
		private ListView m_listView;
		private IComparer[] m_columnComparers;
		/// <summary>
		/// -1 means no column has been sorted yet.
		/// </summary>
		private int m_columnIndex;

		public ListViewSorter(ListView list)
		{
			ListView = list;
		}

		public void SetSorting(ColumnHeader column, bool ascending)
		{
			SetSorting(column.Index, ascending);
		}

		public void SetSorting(int columnIndex, bool ascending)
		{
			// A column with a null comparer cannot be sorted; the call then does nothing.
			if (m_columnComparers[columnIndex] != null)
			{
				// set ListView's sorting order to the requested direction
				m_listView.Sorting = ascending ? SortOrder.Ascending : SortOrder.Descending;

				// obtain header control
				NativeMethods.HDITEM headerItem;
				// LVM_GETHEADER returns the handle of the list's header control, which owns the
				// column arrows.
				IntPtr header = NativeMethods.SendMessage(m_listView.Handle, NativeMethods.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

				// remove previous sorting triangle from its icon
				IntPtr indexPtr;
				// The arrow is cleared only on a different previous column; on the same column it
				// is overwritten below.
				if (m_columnIndex != -1 && m_columnIndex != columnIndex)
				{
					indexPtr = new IntPtr(m_columnIndex);
					headerItem = new NativeMethods.HDITEM();
					headerItem.mask = NativeMethods.HDI_FORMAT;
					NativeMethods.SendMessage(header, NativeMethods.HDM_GETITEM, indexPtr, ref headerItem);
					// Each change reads the format first and alters only the sort bits, so other
					// format bits are kept.
					headerItem.fmt &= ~(NativeMethods.HDF_SORTDOWN | NativeMethods.HDF_SORTUP);
					NativeMethods.SendMessage(header, NativeMethods.HDM_SETITEM, indexPtr, ref headerItem);
				}

				// apply correct sorting triangle to new column icon
				indexPtr = new IntPtr(columnIndex);
				headerItem = new NativeMethods.HDITEM();
				headerItem.mask = NativeMethods.HDI_FORMAT;
				NativeMethods.SendMessage(header, NativeMethods.HDM_GETITEM, indexPtr, ref headerItem);
				if (ascending)
				{
					headerItem.fmt &= ~NativeMethods.HDF_SORTDOWN;
					headerItem.fmt |= NativeMethods.HDF_SORTUP;
				}
				else
				{
					headerItem.fmt &= ~NativeMethods.HDF_SORTUP;
					headerItem.fmt |= NativeMethods.HDF_SORTDOWN;
				}
				NativeMethods.SendMessage(header, NativeMethods.HDM_SETITEM, indexPtr, ref headerItem);

				// instruct ListView control to sort its contents; match class' last index
				m_columnIndex = columnIndex;
				// m_columnIndex must be updated before Sort, because Compare reads it.
				m_listView.Sort();
			}
		}

		public int Compare(object x, object y)
		{
			// comparison sorting with correct order direction
			int result = 0;
			// Until a column is chosen, or while Sorting is None, every pair compares equal.
			if (m_listView != null && m_listView.Sorting != SortOrder.None && m_columnIndex >= 0)
			{
				ListViewItem itemX = x as ListViewItem;
				ListViewItem itemY = y as ListViewItem;
				// An item with fewer sub-items than the column index counts as an empty cell.
				string textX = m_columnIndex < itemX.SubItems.Count ? itemX.SubItems[m_columnIndex].Text : "";
				string textY = m_columnIndex < itemY.SubItems.Count ? itemY.SubItems[m_columnIndex].Text : "";
				result = m_columnComparers[m_columnIndex].Compare(textX, textY);
				// Negating the comparer's result reverses the order.
				if (m_listView.Sorting == SortOrder.Descending)
					result = -result;
			}
			return result;
		}

		public ListView ListView
		{
			get { return m_listView; }
			set
			{
				if (m_listView != value)
				{
					if (m_listView != null)
					{
						m_listView.ColumnClick -= new ColumnClickEventHandler(Column_Click);
						m_listView.ListViewItemSorter = null;
					}
					m_listView = value;
					// One case-insensitive comparer is created for each column the list has at
					// this moment.
					m_columnIndex = -1;
					if (m_listView == null)
						m_columnComparers = null;
					else
					{
						m_columnComparers = new IComparer[m_listView.Columns.Count];
						for (int index = 0; index < m_listView.Columns.Count; index++)
							m_columnComparers[index] = new CaseInsensitiveComparer();
						// Sorting None keeps Compare returning 0 until the first column click.
						m_listView.Sorting = SortOrder.None;
						m_listView.ColumnClick += new ColumnClickEventHandler(Column_Click);
						m_listView.ListViewItemSorter = this;
					}
				}
			}
		}
		public IComparer[] Comparers { get { return m_columnComparers; } }

		private void Column_Click(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking a new column sorts ascending; clicking the column that is already ascending
			// passes false and sorts descending, and the next click goes back to ascending.
			SetSorting(e.Column, ((m_columnIndex != e.Column) || (m_listView.Sorting != SortOrder.Ascending)));
		}
	}
}
