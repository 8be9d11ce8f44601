/*
 * Represents one table row. Its constructor makes one Cell per child Cell element and adds each
 * cell both to the row's own list and to the container's flat Cells list that Layout searches.
 * GetXmlNode writes an empty Row element, and GetHtmlRow renders the cells in order.
 */
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace MelraLin.Layout.Container
{
	public class Row: Item
	{
		protected ArrayList _Cells = new ArrayList();
		protected string    Align;
		protected string    VAlign;

		public ArrayList Cells
		{
			get { return _Cells; }
			set { _Cells = value; }
		}

		public Row()
		{
		}

		public Row(XmlNode xnNode, LayoutContainer Container): base(Container)
		{
			XmlNodeList xnlCells = xnNode.SelectNodes("Cell");
			Cell        tmpCell;
			
			foreach(XmlNode i in xnlCells)
			{
				tmpCell = new Cell(i, _Container);
				_Cells.Add(tmpCell);
				_Container.Cells.Add(tmpCell);                
			}
		}

		public XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnRow = xdDocument.CreateElement("Row");
			return xnRow;
		}

		public HtmlTableRow GetHtmlRow()
		{
			HtmlTableRow row   = new HtmlTableRow();

			foreach(Cell tmpCell in _Cells)
				row.Cells.Add(tmpCell.GetHtmlCell());

			return row;
		}
	}
}
