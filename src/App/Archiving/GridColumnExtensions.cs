using a;
using DriveSnap;
using System.Windows.Forms;

namespace App.Archiving
{
	/// <summary>
	/// Contains methods to initialize columns in a grid view.
	/// </summary>
	internal static class GridColumnExtensions
	{
		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddIconColumn(this BetterGridView grid, ref int column)
		{
			// Returns the new column's index through the ref argument so callers can refer to it
			// later.
			column = grid.AddColumn(string.Empty, 20, DataGridViewImageCellLayout.Normal);
			// The icon column is fixed at 20 pixels with no header text.
			grid.AddToolTip(column, false);
			grid.SetColumnHeaderText(column, UiText.fyv());
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddFirstDataColumn(this BetterGridView grid, ref int column)
		{
			// Data columns take a header, a width in pixels, a format and an optional alignment;
			// these centred ones are usually short values.
			column = grid.AddColumn(UiText.fcs(), 100, UiText.fyw(), DataGridViewContentAlignment.MiddleCenter);
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddSecondDataColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fct(), 100, UiText.fyx());
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddThirdDataColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fcu(), 100, UiText.fyy());
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddFourthDataColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fcv(), 100, UiText.fyz());
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddFifthDataColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fcw(), 100, UiText.fza());
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddFirstNarrowColumn(this BetterGridView grid, ref int column)
		{
			// The narrow columns are 60 pixels wide against 100 for the data columns and are all
			// centred.
			column = grid.AddColumn(UiText.fzb(), 60, UiText.fzc(), DataGridViewContentAlignment.MiddleCenter);
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddSecondNarrowColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fzd(), 60, UiText.fze(), DataGridViewContentAlignment.MiddleCenter);
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddThirdNarrowColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fzf(), 60, UiText.fzg(), DataGridViewContentAlignment.MiddleCenter);
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddSixthDataColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fzh(), 100, UiText.fzi());
		}

		/// <summary>
		/// Define which columns are displayed in the grid and their default sizes and format.  Also get the columns of interest.
		/// </summary>
		internal static void AddSeventhDataColumn(this BetterGridView grid, ref int column)
		{
			column = grid.AddColumn(UiText.fzj(), 100, UiText.fzk());
		}
	}
}
