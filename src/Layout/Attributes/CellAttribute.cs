using System;
using System.Xml;
using MelraLin.Kernel;

namespace MelraLin.Layout.Attributes
{
	public class CellAttribute
	{
		public CellAttribute(XmlNode xnNode) {
            Import(xnNode);
		}

		#region Properties

		/// <summary>
		/// Name for cell
		/// </summary>
		protected string _Name = "";
		/// <summary>
		/// Name for cell
		/// </summary>
		public string Name
		{
			get { return this._Name; }
			set { this._Name = value; }
		}

		/// <summary>
		/// Attribute Align
		/// </summary>
		protected string _Align = "";
		/// <summary>
		/// Attribute Align
		/// </summary>
		public string Align
		{
			get { return this._Align; }
			set { this._Align = value; }
		}

		/// <summary>
		/// Attribute VAlign
		/// </summary>
		protected string _VAlign = "";
		/// <summary>
		/// Attribute VAlign
		/// </summary>
		public string VAlign
		{
			get { return this._VAlign; }
			set { this._VAlign = value; }
		}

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
		/// Attribute nowrap
		/// </summary>
		protected bool _NoWrap = false;
		/// <summary>
		/// Attribute nowrap
		/// </summary>
		public bool NoWrap
		{
			get { return this._NoWrap; }
			set { this._NoWrap = value; }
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
		/// Background graphics for cell
		/// </summary>
		protected string _Background = "";
		/// <summary>
		/// Background graphics for cell
		/// </summary>
		public string Background
		{
			// Background is neither imported nor exported, so it does not survive an XML round
			// trip.
			get { return this._Background; }
			set { this._Background = value; }
		}

		#endregion
			
		#region Import and export

	/// <summary>
        /// Import attributes from an XML node
	/// </summary>
	/// <param name="xnNode">Node for import</param>
		public void Import (XmlNode xnNode)
		{
			// Every field is overwritten on import, so missing attributes reset earlier values to
			// whatever CUtil returns for an absent attribute.
			this._Name = CUtil.GetNodeAttribute (xnNode, "name");
			_Align = CUtil.GetNodeAttribute (xnNode, "align");
			_VAlign = CUtil.GetNodeAttribute (xnNode, "valign");
			_Width = CUtil.GetNodeAttribute (xnNode, "width");
			_Height = CUtil.GetNodeAttribute (xnNode, "height");
			// Only the literal "1" turns nowrap on; "true" or "nowrap" are read as false.
			_NoWrap = CUtil.GetNodeAttribute (xnNode, "nowrap") == "1";
			_Style = CUtil.GetNodeAttribute (xnNode, "style");
			_ClassName = CUtil.GetNodeAttribute (xnNode, "class");
		}
		/// <summary>
		/// Export attributes into xml node
		/// </summary>
		/// <param name="xnNode">Node for export</param>
		public void Export (XmlNode xnNode)
		{
			// Empty values are skipped, so export followed by import round-trips without adding
			// empty attributes.
			if (_Name != "")
				CUtil.SetNodeAttribute (xnNode, "name", _Name);
			if (_Align != "")
				CUtil.SetNodeAttribute (xnNode, "align", _Align);
			if (_VAlign != "")
				CUtil.SetNodeAttribute (xnNode, "valign", _VAlign);
			if (_Width != "")
				CUtil.SetNodeAttribute (xnNode, "width", _Width);
			if (_Height != "")
				CUtil.SetNodeAttribute (xnNode, "height", _Height);
			// Export writes "1", matching the only value Import accepts.
			if (_NoWrap)
				CUtil.SetNodeAttribute (xnNode, "nowrap", "1");
			if (_Style != "")
				CUtil.SetNodeAttribute (xnNode, "style", _Style);
			if (_ClassName != "")
				CUtil.SetNodeAttribute (xnNode, "class", _ClassName);
		}
		#endregion
	}
}
