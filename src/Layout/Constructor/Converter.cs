/*
 * Builds the Root XML element for a container layout. Convert stores the grid steps, writes them
 * and the overall width and height as attributes, then has LayoutConverter turn the layout into a
 * Constructor element and appends it as the only child. The grid fields are zero until Convert
 * runs.
 */
using System;
using System.Xml;
using MelraLin.Kernel;
using MelraLin.Layout.Container;

namespace MelraLin.Layout.Constructor
{
	public class Converter
	{
		public Converter (Container.Layout Layout, double Width, double Height)
		{
			_Layout = Layout;
			_Width = Width;
			_Height = Height;

		}

		public XmlNode Convert (XmlDocument xdDocument, int gridx, int gridy)
		{
			_gridx = gridx;
			_gridy = gridy;
			XmlNode Result = xdDocument.CreateElement ("Root");
			CUtil.SetNodeAttribute (Result, "gridx", _gridx.ToString ());
			CUtil.SetNodeAttribute (Result, "gridy", _gridy.ToString ());

			// Width and height are doubles, so their text follows the current culture's number
			// format.
			CUtil.SetNodeAttribute (Result, "width", _Width.ToString ());
			CUtil.SetNodeAttribute (Result, "height", _Height.ToString ());

			LayoutConverter C = new LayoutConverter (_Layout, _Width, _Height,
			                                         _gridx, _gridy);
			Result.AppendChild (C.Convert (xdDocument));
			return Result;
		}

		protected Container.Layout _Layout;
		protected int _gridx;
		protected int _gridy;
		protected double _Width;
		protected double _Height;
	}
}
