/*
 * Owns one layout tree. The constructor parses the whole XML into the root Layout, and during
 * parsing every Row adds its cells to Cells, so the flat list is complete when the constructor
 * returns. Mode starts as Default and controls whether styling is rendered. GetHtmlTable renders
 * the root, and each cell rendered passes through FireCellEvent.
 */
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace MelraLin.Layout.Container
{
	public class LayoutContainer
	{
		protected ArrayList    _Cells = new ArrayList();
		protected LayoutMode   _Mode;
		protected Layout       _Layout;

		public ArrayList Cells
		{
			get { return _Cells; }
			set { _Cells = value; }
		}

		public LayoutMode Mode
		{
			get { return _Mode; }
			set { _Mode = value; }
		}

		public Layout Layout
		{
			get { return _Layout; }
			set { _Layout = value; }
		}

		//===================================================
		//===================================================
		//===================================================
		#region CellEvent

		public event CellEventDelegate OnCellEvent;

		/// <summary>
		/// Called by Cell.GetHtmlCell once per rendered cell, with the container as sender; it does
		/// nothing when no handler is attached.
		/// </summary>
		internal void FireCellEvent(Cell Cell, HtmlTableCell HtmlCell)
		{
			CellEventArgs e = new CellEventArgs();
			e.Cell     = Cell;
			e.HtmlCell = HtmlCell; 
			if(OnCellEvent != null) OnCellEvent(this, e);
		}
		#endregion

		//===================================================
		//===================================================
		//===================================================
		public LayoutContainer(XmlNode xnNode)
		{
			_Mode    = LayoutMode.Default;
			_Layout  = new Layout(xnNode, this);
		}

		public HtmlTable GetHtmlTable()
		{
			return _Layout.GetHtmlTable();
		}
	}
}
