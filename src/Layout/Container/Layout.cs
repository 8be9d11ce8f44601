/*
 * Represents a table in the layout tree. It is built from a Layout XML element by reading its
 * attributes and making one Row per child Row element, and it is rendered as an HtmlTable whose
 * rows come from those Rows in order. The lookup methods search the container's flat cell list,
 * which holds the cells of every layout parsed with that container, not only this table's rows.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using MelraLin.Kernel;
using MelraLin.Layout.Attributes;

namespace MelraLin.Layout.Container
{
	public class Layout: Item
	{
		protected LayoutAttribute _LayoutAttribute;
		protected ArrayList       _Rows = new ArrayList();

		public LayoutAttribute LayoutAttribute
		{
			get { return _LayoutAttribute; }
			set { _LayoutAttribute = value; }
		}

		public ArrayList Rows
		{
			get { return _Rows; }
			set { _Rows = value; }
		}

		public Layout()
		{
		}
		
		public Layout(XmlNode xnNode, LayoutContainer Container): base(Container)
		{
			_LayoutAttribute = new LayoutAttribute(xnNode);
			
			XmlNodeList xnlRows = xnNode.SelectNodes("Row");
			foreach(XmlNode i in xnlRows)
				_Rows.Add(new Row(i, _Container));
		}

		public XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			// Only the attributes are written; callers such as Matrix.GetXmlNode append the Row
			// elements.
			XmlNode xnLayout = xdDocument.CreateElement("Layout");
			if(_LayoutAttribute != null) _LayoutAttribute.Export(xnLayout);
			return xnLayout;
		}

		public HtmlTable GetHtmlTable()
		{
			HtmlTable t = new HtmlTable();

			//==================================================
			if(_LayoutAttribute.Width != "")       t.Width       = _LayoutAttribute.Width;
			// Padding and spacing are always applied. Outside Allocation mode the border, style,
			// class, colours and border-collapse are added as well.
			if(_LayoutAttribute.Height != "")      t.Height      = _LayoutAttribute.Height;
			t.CellPadding = _LayoutAttribute.CellPadding;
			t.CellSpacing = _LayoutAttribute.CellSpacing;
			
			if(_Container.Mode != LayoutMode.Allocation)
			{
				t.Border      = _LayoutAttribute.Border;
				if(_LayoutAttribute.Style != "")       t.Attributes["style"]         = _LayoutAttribute.Style;
				if(_LayoutAttribute.ClassName != "")   t.Attributes["class"]         = _LayoutAttribute.ClassName;
				if(_LayoutAttribute.BgColor != "")     t.BgColor     = _LayoutAttribute.BgColor;
				if(_LayoutAttribute.BorderColor != "") t.BorderColor = _LayoutAttribute.BorderColor;
				t.Style.Add("border-collapse", "collapse");
			}
			//==================================================

			foreach(Row r in _Rows)
				t.Rows.Add(r.GetHtmlRow());

			return t;
		}
		
		public Cell FindMaxCell()
		{
			Cell maxCell = null;
			// Only Zone-type cells count, meaning cells that are not empty and hold no nested
			// layout. Ties keep the first cell found, and the result is null when there are none.
			int max      = int.MinValue;
			
			foreach(Cell c in _Container.Cells)
				if(c.Type != Container.CellTypeEnum.Zone) continue;
				else 
					if(c.Zone > max)
					{
						maxCell = c;
						max = c.Zone;
					}
			return maxCell;
		}

		/// <summary>
		/// Returns the first cell with that zone number in parse order, or null.
		/// </summary>
		public Cell FindCell(int Zone)
		{
			foreach(Cell c in _Container.Cells)
				if(c.Zone == Zone) 
					return c;
			return null;
		}
	}
}
