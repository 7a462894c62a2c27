// Stands in for MonoMac.AppKit.NSOutlineView: rows and the selected ones, held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSOutlineView", true)]
	public class NSOutlineView : NSView
	{
		readonly List<int> selectedRows = new List<int> ();

		// The rows that the view's data source gives.
		public int RowCount { get; set; }

		public int SelectedRowCount {
			get { return selectedRows.Count; }
		}

		// The last row selected, -1 when none is.
		public int SelectedRow {
			get { return selectedRows.Count == 0 ? -1 : selectedRows [selectedRows.Count - 1]; }
		}

		public void SelectRow (int row, bool byExtendingSelection)
		{
			if (row < 0 || row >= RowCount)
				throw new ArgumentOutOfRangeException ("row");
			if (!byExtendingSelection)
				selectedRows.Clear ();
			selectedRows.Remove (row);
			selectedRows.Add (row);
		}

		// In memory every row is on screen.
		public void ScrollRowToVisible (int row)
		{
		}
	}
}
