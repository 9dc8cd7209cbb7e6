using System;
using System.Collections;
using System.Windows.Forms;

// Stand-in for the SaveListView snippet (a public ListViewSettings class not served by any registry) that
// PrinterSelect's PrinterListForm keeps its column layout in: only the settings object the code serializes.
namespace SaveListView
{
	/// <summary>
	/// The column layout of a ListView (order and width of each column), kept between sessions.
	/// </summary>
	[Serializable]
	public class ListViewSettings
	{
		private ArrayList _columns = new ArrayList();

		public ListViewSettings()
		{
		}

		/// <summary>
		/// Takes the width and display position of each column of the list view.
		/// </summary>
		public void Extract(ListView listView)
		{
			_columns.Clear();
			foreach (ColumnHeader column in listView.Columns)
			{
				_columns.Add(new ListViewColumn(column.Width, column.DisplayIndex));
			}
		}

		/// <summary>
		/// Gives the list view's columns the widths and positions kept, when they are of the same number.
		/// </summary>
		public void Apply(ListView listView)
		{
			if (_columns.Count != listView.Columns.Count)
				return;
			for (int i = 0; i < _columns.Count; i++)
			{
				ListViewColumn saved = (ListViewColumn) _columns[i];
				listView.Columns[i].Width = saved.Width;
				listView.Columns[i].DisplayIndex = saved.DisplayIndex;
			}
		}
	}

	[Serializable]
	public class ListViewColumn
	{
		public int Width;
		public int DisplayIndex;

		public ListViewColumn(int width, int displayIndex)
		{
			Width = width;
			DisplayIndex = displayIndex;
		}
	}
}
