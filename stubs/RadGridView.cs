// Stand-in for Telerik's RadGridView: shows its ItemsSource by its columns, with a new-row editor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls
{
	public class GridViewDataColumn
	{
		public object Header { get; set; }
		public Binding DataMemberBinding { get; set; }
		public Type DataType { get; set; }
		internal string Error { get; set; }
	}

	public class RadGridView : FrameworkElement
	{
		private object inserting;
		public PagedCollectionView ItemsSource { get; set; }
		public List<GridViewDataColumn> Columns { get; } = new List<GridViewDataColumn>();

		public void BeginInsert()
		{
			Columns.ForEach(c => c.Error = null);
			inserting = ItemsSource.AddNew();
		}

		public void CommitEdit()
		{
			ItemsSource.CommitNew();
			inserting = null;
		}

		// The typed text is converted to the column's DataType; a value that is refused leaves its message on the cell.
		public void SetCellValue(string header, string text)
		{
			var column = Columns.First(c => Equals(c.Header, header));
			column.Error = null;
			try { inserting.GetType().GetProperty(column.DataMemberBinding.Path).SetValue(inserting, Convert.ChangeType(text, column.DataType)); }
			catch (Exception e) { column.Error = $" ({e.GetBaseException().Message})"; }
		}

		public override string ToString() => string.Join("\n", ItemsSource.Cast<object>().Select(Row)
			.Prepend(string.Join(" | ", Columns.Select(c => $"{c.Header} ({c.DataType?.Name})")))
			.Concat(inserting == null ? new string[0] : new[] { "new: " + Row(inserting) + string.Concat(Columns.Select(c => c.Error)) }));

		private string Row(object item) => string.Join(" | ", Columns.Select(c => item.GetType().GetProperty(c.DataMemberBinding.Path).GetValue(item)));
	}
}
