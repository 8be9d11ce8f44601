using System;
using System.Xml;
using MelraLin.Kernel;

namespace MelraLin.Layout.Attributes
{
	public class LayoutAttribute
	{
		public LayoutAttribute (XmlNode xnNode) {
                  Import (xnNode);
		}

		#region Properties

		
		/// <summary>
		/// Attribute Width
		/// </summary>
		protected string _Width = "";
		/// <summary>
		/// Attribute Width
		/// </summary>
		public string Width
		{
			get { return this._Width; }
			set { this._Width = value; }
		}

		/// <summary>
		/// Attribute Height
		/// </summary>
		protected string _Height = "";
		/// <summary>
		/// Attribute Height
		/// </summary>
		public string Height
		{
			get { return this._Height; }
			set { this._Height = value; }
		}

		/// <summary>
		/// Attribute style for cell
		/// </summary>
		protected string _Style = "";
		/// <summary>
		/// Attribute style for cell
		/// </summary>
		public string Style
		{
			get { return this._Style; }
			set { this._Style = value; }
		}

		/// <summary>
		/// Attribute class
		/// </summary>
		/// <remarks>
		/// We don't call this property "Class" because "Class" is a keyword in C#
		/// </remarks>
		protected string _ClassName = "";
		/// <summary>
		/// Attribute class
		/// </summary>
		/// <remarks>
		/// We don't call this property "Class" because "Class" is a keyword in C#
		/// </remarks>
		public string ClassName
		{
			get { return this._ClassName; }
			set { this._ClassName = value; }
		}

		/// <summary>
		/// BGCOLOR attribute
		/// </summary>
		protected string _BgColor = "";
		/// <summary>
		/// BGCOLOR attribute
		/// </summary>
		public string BgColor
		{
			get { return this._BgColor; }
			set { this._BgColor = value; }
		}

		/// <summary>
		/// BORDERCOLOR attribute 
		/// </summary>
		protected string _BorderColor = "";
		/// <summary>
		/// BORDERCOLOR attribute 
		/// </summary>
		public string BorderColor
		{
			get { return this._BorderColor; }
			set { this._BorderColor = value; }
		}

		/// <summary>
		/// BORDER attribute 
		/// </summary>
		protected int _Border = -1;
		/// <summary>
		/// BORDER attribute 
		/// </summary>
		public int Border
		{
			get { return this._Border; }
			set { this._Border = value; }
		}

		/// <summary>
		/// CELLPADDING attribute 
		/// </summary>
		protected int _CellPadding = -1;
		/// <summary>
		/// CELLPADDING attribute 
		/// </summary>
		public int CellPadding
		{
			get { return this._CellPadding; }
			set { this._CellPadding = value; }
		}

		/// <summary>
		/// CELLSPACING attribute 
		/// </summary>
		protected int _CellSpacing = -1;
		/// <summary>
		/// CELLSPACING attribute 
		/// </summary>
		public int CellSpacing
		{
			get { return this._CellSpacing; }
			set { this._CellSpacing = value; }
		}

		#endregion
			
		#region Import and export
		

		/// <summary>
		/// Import attributes from an Xml node
		/// </summary>
		/// <param name="xnNode">Node for import</param>
		public void Import (XmlNode xnNode)
		{
			_Width = CUtil.GetNodeAttribute (xnNode, "width");
			_Height = CUtil.GetNodeAttribute (xnNode, "height");
			_Style = CUtil.GetNodeAttribute (xnNode, "style");
			_ClassName = CUtil.GetNodeAttribute (xnNode, "class");
			// Absent or non-numeric values leave the field at its previous value (-1 for border,
			// cellspacing and cellpadding on a new instance), since parse failures are swallowed.
			try
			{
				_Border = int.Parse (CUtil.GetNodeAttribute (xnNode, "border"));
			}
			catch{}
			// Colors are read after border, but order does not matter: each attribute is read
			// independently.
			_BgColor = CUtil.GetNodeAttribute (xnNode, "bgcolor");
			_BorderColor = CUtil.GetNodeAttribute (xnNode, "bordercolor");
			try
			{
				_CellSpacing = int.Parse (CUtil.GetNodeAttribute (xnNode, "cellspacing"));
			}
			catch{}
			try
			{
				_CellPadding = int.Parse (CUtil.GetNodeAttribute (xnNode, "cellpadding"));
			}
			catch{}
		}


		/// <summary>
        /// Export attributes into Xml node
		/// </summary>
		/// <param name="xnNode">Node for export</param>
		public void Export (XmlNode xnNode)
		{
			if (_Width != "")
				CUtil.SetNodeAttribute (xnNode, "width", _Width);
			if (_Height != "")
				CUtil.SetNodeAttribute (xnNode, "height", _Height);
			if (_Style != "")
				CUtil.SetNodeAttribute (xnNode, "style", _Style);
			if (_ClassName != "")
				CUtil.SetNodeAttribute (xnNode, "class", _ClassName);
			// -1 means "no border attribute"; 0 is a real value and is exported.
			if (_Border != -1)
				CUtil.SetNodeAttribute (xnNode, "border", _Border.ToString ());
			if (_BgColor != "")
				CUtil.SetNodeAttribute (xnNode, "bgcolor", _BgColor);
			if (_BorderColor != "")
				CUtil.SetNodeAttribute (xnNode, "bordercolor", _BorderColor);
			// -1 means "no cellspacing or cellpadding attribute", as for border.
			if (_CellSpacing != -1)
				CUtil.SetNodeAttribute (xnNode, "cellspacing", _CellSpacing.ToString ());
			if (_CellPadding != -1)
				CUtil.SetNodeAttribute (xnNode, "cellpadding", _CellPadding.ToString ());
		}

		#endregion
	}
}
