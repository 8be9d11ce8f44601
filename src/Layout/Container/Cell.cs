/*
 * Represents one layout table cell, which can be read from a Cell XML element, written back to
 * one, or rendered as an HTML table cell. The XML constructor parses zone, spans, offsets and the
 * empty flag, keeping the field defaults when a number fails to parse. It also builds one nested
 * Layout per child Layout element, which lets tables nest. GetHtmlCell applies spans and
 * attributes, renders the nested tables inside, and finally raises the container's cell event so
 * handlers can change the finished cell.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections;
using MelraLin.Kernel;
using MelraLin.Layout.Attributes;

namespace MelraLin.Layout.Container
{
	public class Cell: Item
	{
		/// <summary>
		/// -1 is kept when no zone can be read from the XML.
		/// </summary>
		protected int    _Zone     = -1;
		protected int    _RowSpan  =  1;
		protected int    _ColSpan  =  1;
		protected double _DX       =  0.0;
		protected double _DY       =  0.0;
		protected bool   _IsEmpty;
		
		protected CellAttribute   _CellAttribute;
		/// <summary>
		/// Nested tables rendered inside this cell; a non-empty list makes Type report Container.
		/// </summary>
		protected ArrayList _Layouts = new ArrayList();

		public int Zone
		{
			get { return _Zone; }
			set { _Zone = value; }
		}

		public int RowSpan
		{
			get { return _RowSpan; }
			set { _RowSpan = value; }
		}

		public int ColSpan
		{
			get { return _ColSpan; }
			set { _ColSpan = value; }
		}

		public double DX
		{
			get { return _DX; }
			set { _DX = value; }
		}

		public double DY
		{
			get { return _DY; }
			set { _DY = value; }
		}

		/// <summary>
		/// Returns the <tt>CellTypeEnum</tt> value of the current cell.
		/// </summary>
		public Container.CellTypeEnum Type
		{ 
			get 
			{
				// The order matters: an empty cell reports Vacuum even when it has nested layouts.
				if(_IsEmpty)            return CellTypeEnum.Vacuum;
				if(_Layouts.Count != 0) return CellTypeEnum.Container;
				return                         CellTypeEnum.Zone;
			}
		}

		public bool IsEmpty
		{
			get { return _IsEmpty; }
			set { _IsEmpty = value; }
		}

		public bool HasInnerLayout
		{ 
			get 
			{
				return _Layouts.Count!=0;
			}
		}

		public CellAttribute CellAttribute
		{
			get { return _CellAttribute; }
			set { _CellAttribute =value; }
		}

		public ArrayList Layouts
		{
			get { return _Layouts; }
			set { _Layouts = value; }
		}

		public Cell()
		{
		}

		public Cell(XmlNode xnNode, LayoutContainer Container) 
			: base(Container)
		{
			// Each try leaves the field default in place when parsing throws, for example on a
			// missing or non-numeric attribute.
			try{_Zone    = Int32.Parse(CUtil.GetNodeAttribute(xnNode, "zone"   ));}catch{}
			try{_RowSpan = Int32.Parse(CUtil.GetNodeAttribute(xnNode, "rowspan"));}catch{}
			try{_ColSpan = Int32.Parse(CUtil.GetNodeAttribute(xnNode, "colspan"));}catch{}
			
			// Fixing "." as the separator makes "1.5" parse the same under any server culture, and
			// GetXmlNode writes with the same format so values round-trip.
			System.Globalization.NumberFormatInfo tNFI = new System.Globalization.NumberFormatInfo();
			tNFI.NumberDecimalSeparator = ".";

			try{_DX = Double.Parse(CUtil.GetNodeAttribute(xnNode, "dx"), tNFI);}catch{}
			try{_DY = Double.Parse(CUtil.GetNodeAttribute(xnNode, "dy"), tNFI);}catch{}

			// Only the exact text "1" marks the cell as empty.
			_IsEmpty =  CUtil.GetNodeAttribute(xnNode, "isEmpty")=="1";
		
			_CellAttribute    = new CellAttribute(xnNode);

			// The relative XPath selects only direct child Layout elements; deeper ones are built
			// by those layouts in turn.
			XmlNodeList xnlLayouts = xnNode.SelectNodes("Layout");
			foreach(XmlNode i in xnlLayouts)
				_Layouts.Add(new Layout(i, _Container));
		}
		
		/// <summary>
		/// Nested layouts are not written here. isEmpty is emitted only when true, which the reader
		/// treats the same as absent.
		/// </summary>
		public XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnCell = xdDocument.CreateElement("Cell");
			CUtil.SetNodeAttribute(xnCell, "zone",    _Zone.ToString());
			CUtil.SetNodeAttribute(xnCell, "rowspan", _RowSpan.ToString());
			CUtil.SetNodeAttribute(xnCell, "colspan", _ColSpan.ToString());
			
			System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";
		
			CUtil.SetNodeAttribute(xnCell, "dx", _DX.ToString(nfi));
			CUtil.SetNodeAttribute(xnCell, "dy", _DY.ToString(nfi));
			if(_IsEmpty) CUtil.SetNodeAttribute(xnCell, "isEmpty", "1");

			if(_CellAttribute != null)    _CellAttribute.Export(xnCell);
			
			return xnCell;
		}

		public HtmlTableCell GetHtmlCell()
		{
			// Needs CellAttribute to be set; the parameterless constructor leaves it null, so
			// assign it before rendering.
			HtmlTableCell cell  = new HtmlTableCell();

			//==========================================
			if(_RowSpan>1)              cell.RowSpan = _RowSpan;
			// Spans of 1 are left unset on the HTML cell.
			if(_ColSpan>1)              cell.ColSpan = _ColSpan;
			//==========================================			
			if(_CellAttribute.Width != "")          cell.Width   = _CellAttribute.Width;	
			if(_CellAttribute.Height != "")         cell.Height  = _CellAttribute.Height;
			if(_CellAttribute.Align != "")          cell.Align   = _CellAttribute.Align;
			if(_CellAttribute.VAlign != "")         cell.VAlign  = _CellAttribute.VAlign;
			//==========================================
			if(_Container.Mode != LayoutMode.Allocation)
			{
				// In Allocation mode only geometry is rendered; style, background and class are
				// skipped.
				if(_CellAttribute.Style != "")          cell.Attributes["style"]      = _CellAttribute.Style;
				if(_CellAttribute.Background != "")     cell.Attributes["background"] = _CellAttribute.Background;
				if(_CellAttribute.ClassName != "")      cell.Attributes["class"]      = _CellAttribute.ClassName;
			}
			//==========================================
			cell.NoWrap     = _CellAttribute.NoWrap;
			// The ID comes from the zone, so zone 3 gives "Cell_3"; cells sharing a zone share an
			// ID.
			cell.ID         = "Cell_" + _Zone;
			//==========================================
			if(IsEmpty)     cell.InnerHtml  = "&nbsp;";
			//==========================================
			if(_Layouts.Count!=0)
			{
				foreach(Layout l in _Layouts)
					cell.Controls.Add(l.GetHtmlTable());
			}
			//==========================================
			_Container.FireCellEvent(this, cell);
			//==========================================
			
			return cell;	
		}	
	}
}
