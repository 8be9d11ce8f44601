/*
 * Keeps a DataGrid's sort column and direction across postbacks in view state, under
 * "DGS_SortColumn" and "DGS_SortDirection", and marks the sorted column's header with a direction
 * string. InitSortCommand loads the stored state or falls back to the defaults. It must run before
 * OnSortCommand, whose toggle compares against the loaded column. OnSortCommand has the signature
 * of the grid's SortCommand handler and saves the new state. InitDataGridColumns then refreshes
 * the header markers from the current state, and SortExpression gives the "column ASC" or "column
 * DESC" text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelraLin.Utils
{
	public class DataGridSorter 
	{
		protected DataGrid _DataGrid;
		protected StateBag _ViewState;

		protected string   _DefaultSortColumn;
		protected SortDirection _DefaultSortDirection = SortDirection.Ascending;

		protected SortPosition  _SortPosition = SortPosition.After;
		
		/// <summary>
		/// The marker appended or prepended to the sorted column's header; both markers are removed
		/// from every header before one is re-added.
		/// </summary>
		protected string _AscendingString  = "↓";
		protected string _DescendingString = "↑";

		protected string      _SortColumn;
		protected SortDirection _SortDirection;


		public DataGrid DataGrid
		{
			get { return _DataGrid; }
		}

		public StateBag ViewState
		{
			get { return _ViewState; }
		}

		#region public string DefaultSortColumn
		public string DefaultSortColumn
		{
			get { return _DefaultSortColumn; }
			set { _DefaultSortColumn = value; }
		}
		#endregion

		#region public SortDirection DefaultSortDirection
		public SortDirection DefaultSortDirection
		{
			get { return _DefaultSortDirection; }
			set { _DefaultSortDirection = value; }
		}
		#endregion

		#region public SortPosition SortPosition
		public SortPosition SortPosition
		{
			get { return _SortPosition; }
			set { _SortPosition = value; }
		}
		#endregion

		#region AscendingString
		public string AscendingString
		{
			get { return _AscendingString; }
			set { _AscendingString = value; }
		}
		#endregion

		#region DescendingString
		public string DescendingString
		{
			get { return _DescendingString; }
			set { _DescendingString = value; }
		}
		#endregion

		#region public string SortColumn
		public string SortColumn
		{
			get { return _SortColumn;	}			
		}
		#endregion

		#region public SortDirection SortDirection
		public SortDirection SortDirection
		{
			get { return _SortDirection;	}			
		}
		#endregion

		#region public string SortExpression
		/// <summary>
		/// Column "Name" sorted descending gives "Name DESC". A null column yields just " ASC" or "
		/// DESC".
		/// </summary>
		public string SortExpression
		{
			get
			{
				if (_SortDirection == SortDirection.Ascending) 	
					return _SortColumn + " ASC";
				else		
					return _SortColumn + " DESC";
			}
		}
		#endregion

		public DataGridSorter(DataGrid dg, StateBag sb)
		{
			_DataGrid = dg;
			_ViewState = sb;
		}

		public void InitSortCommand()
		{
			_SortColumn = (string)_ViewState["DGS_SortColumn"];
			object osd  = _ViewState["DGS_SortDirection"];

			if (_SortColumn == null)   
				_SortColumn = _DefaultSortColumn;
			
			if (osd == null)
				_SortDirection = _DefaultSortDirection;
			else
				_SortDirection = (SortDirection)osd;

			// Writing the values back stores the defaults too, so they persist on later postbacks.
			_ViewState["DGS_SortColumn"]    = _SortColumn;
			_ViewState["DGS_SortDirection"] = _SortDirection;
		}

		public void InitDataGridColumns()
		{
			foreach(DataGridColumn c in _DataGrid.Columns)
			{
				// Clearing both markers first keeps repeated calls from stacking arrows on a
				// header.
				c.HeaderText = c.HeaderText.Replace(_AscendingString, "");
				c.HeaderText = c.HeaderText.Replace(_DescendingString, "");

				// Columns are matched by their SortExpression, not by their header text.
				if (c.SortExpression == _SortColumn)
					c.HeaderText = AddSortString(c.HeaderText);
			}
		}

		private string AddSortString(string strHeaderText)
		{
			string sSortSymbol;
			string s;

			if (_SortDirection == SortDirection.Ascending)
				sSortSymbol = _AscendingString;
			else
				sSortSymbol = _DescendingString;

			if (_SortPosition == SortPosition.Before)
				s = sSortSymbol + strHeaderText;
			else
				s = strHeaderText + sSortSymbol;
			return s;			
		}


		public void OnSortCommand(object source, DataGridSortCommandEventArgs e)
		{
			// With Name sorted ascending, clicking Name switches it to descending. Clicking Date
			// instead starts Date at the default direction.
			if (_SortColumn == e.SortExpression)
			{
				if (_SortDirection == SortDirection.Ascending)
					_SortDirection = SortDirection.Descending;
				else
					_SortDirection = SortDirection.Ascending;
			}
			else
				_SortDirection = _DefaultSortDirection;

			_SortColumn = e.SortExpression;

			// Saved so that the next InitSortCommand picks up this state.
			_ViewState["DGS_SortColumn"] = _SortColumn;
			_ViewState["DGS_SortDirection"] = _SortDirection;
		}
	}
}
