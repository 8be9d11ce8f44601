/*
 * Carries a layout Cell and the HtmlTableCell rendered from it to handlers of the container's cell
 * event, which may change the rendered cell.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace MelraLin.Layout.Container
{
	public class CellEventArgs: EventArgs
	{	
		protected Container.Cell     _Cell;
		protected HtmlTableCell _HtmlCell;

		public Container.Cell Cell
		{
			get { return _Cell; }
			set { _Cell = value;}
		}

		public HtmlTableCell HtmlCell
		{
			get { return _HtmlCell; }
			set { _HtmlCell = value;}
		}

		public CellEventArgs()
		{
		}
	}
}
