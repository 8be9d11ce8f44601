using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace MelraLin.Utils
{
	public enum StringMode { Equals, Like }

	/// <summary>
	/// Drop-down of the column captions plus a value box, used to filter a DataView. The filter
	/// survives postbacks through ViewState.
	/// </summary>
	public abstract class SearchByControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.DropDownList ddlSearchBy;
		protected System.Web.UI.WebControls.TextBox txtValue;
		protected System.Web.UI.WebControls.Button bSearch;
		protected System.Web.UI.WebControls.Button bRefresh;
		protected System.Web.UI.WebControls.Label lblValue;
		protected System.Web.UI.WebControls.Label lblSearchBy;

		protected int SelectedIndexOfddl = 0;
		public DataView DataView;
		protected DataTable dt;
		protected int numColumns;
		protected DataGridFilter dgFilter = new DataGridFilter();

		protected StringMode _StringMode = Utils.StringMode.Like;
		public StringMode StringMode
		{
			get { return _StringMode; }
			set { _StringMode = value; }
		}

		// ExcludeIndexes;
		public ArrayList ExcludedIndexes = new ArrayList();

		// ExcludedColumns;
		public ArrayList ExcludedNames = new ArrayList();

			// EH to SearchBtn
		public event System.EventHandler SearchApply;

			// EH to RefreshBtn
		public event System.EventHandler RefreshApply;

		#region Web Form pages

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			dgFilter.StringMode = this.StringMode;

			// DataView must be assigned before Load, or the list is never bound.
			if ( DataView != null )
				Apply();
		}

		/// <summary>
		/// Only the first column with this name is renamed. An unknown name does nothing.
		/// </summary>
		public void RenameColumn( string ColumnName, string NewColumnName )
		{
			GetNumColumns();

			for ( int i = 0 ; i < numColumns; i++ )
			{
				DataColumn dc = dt.Columns[i];

				if ( dc.ColumnName == ColumnName )
				{
					dc.ColumnName = NewColumnName;
					break;

				}
			}
		}

		/// <summary>
		/// Needs dt to have been set already by BindData or RenameColumn; before that, dt is null.
		/// </summary>
		public void RenameColumnAt( int index, string ColumnName )
		{
			dt.Columns[index].ColumnName = ColumnName;
		}


		protected void GetNumColumns()
		{
			dt = DataView.Table;

			numColumns = dt.Columns.Count;
		}
		#endregion

		#region Public

		/// <summary>
		/// The user's drop-down choice is saved before DataBind rebuilds the items, and restored
		/// afterwards. It falls back to the first column if reading it fails.
		/// </summary>
		public void Apply()
		{
			SelectedIndexOfddl = 0;

			try
			{
				SelectedIndexOfddl = ddlSearchBy.SelectedIndex;
			}
			catch ( Exception )
			{
			}

			this.BindData();

			Trace.Warn( "SelectedIndex1 = " + SelectedIndexOfddl );
			ddlSearchBy.SelectedIndex = SelectedIndexOfddl;
		}

		public void BindData()
		{
			// Get number of column in the dataset
			GetNumColumns();

			// AddItems
			ArrayList lst = new ArrayList();
			for ( int colIndex = 0 ; colIndex < numColumns; colIndex ++ )
			{
				// Ignore
				if ( ExcludedIndexes.Contains( colIndex ) )
					continue;

				// Columns excluded by index or by name are left out. The list shows captions,
				// which can differ from column names, and its values are the column names.
				if ( ExcludedNames.Contains( dt.Columns[colIndex].ColumnName ) )
					continue;

				// Get Column Caption
				lst.Add( new ListItem( dt.Columns[colIndex].Caption, dt.Columns[colIndex].ColumnName ) );
			}

			// Reapplies the filter saved on an earlier postback so the view stays filtered.
			if ( ViewState["SearchByFilter"] != null )
			{
				dgFilter.RowFilter = ViewState["SearchByFilter"].ToString();
				dgFilter.DataView = DataView;
				dgFilter.Apply();
				DataView = dgFilter.DataView;
			}
			
			ddlSearchBy.DataTextField = "Text";
			ddlSearchBy.DataValueField = "Value";
			ddlSearchBy.DataSource = lst;
			
			this.DataBind();
		}

		public void OnSearch(object sender, CommandEventArgs e )
		{
			dgFilter.DataView = this.DataView;
			// A new search replaces the filter of the one before.
			dgFilter.RowFilter = "";
			try
			{
				// A bad filter expression is only traced, and it is dropped from the view and from
				// the RowFilter saved to ViewState. SearchApply is still raised.
				dgFilter.AddFilter( ddlSearchBy.SelectedItem.Value, txtValue.Text );
				dgFilter.Apply();
				DataView = dgFilter.DataView;
			}
			catch (Exception ex)
			{
				Trace.Warn("dddd"+ex.Message + dgFilter.RowFilter);
				dgFilter.RowFilter = "";
				if ( DataView != null )
					DataView.RowFilter = "";
			}

			Trace.Warn( "RowFilter",  dgFilter.RowFilter  );
			ViewState["SearchByFilter"] = dgFilter.RowFilter;

			if ( SearchApply != null )
				SearchApply( this ,System.EventArgs.Empty );
		}

		/// <summary>
		/// Clears the saved filter and the DataView's RowFilter before RefreshApply is raised.
		/// </summary>
		public void OnRefresh(object sender, CommandEventArgs e )
		{
			txtValue.Text = "";
			ViewState["SearchByFilter"] = null;

			if ( DataView != null )
				DataView.RowFilter = "";

			if ( RefreshApply != null )
				RefreshApply( this ,System.EventArgs.Empty );
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
