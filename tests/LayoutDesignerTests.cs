/*
 * Round-trips layouts through the designer back end inside a SiteHost site. Converter places each
 * zone of a LayoutContainer's layout as a pixel block on a given area and grid, and Constructor
 * rebuilds a layout from those blocks. Describe reduces cells to zone, spans, fractional sizes,
 * class and nested layout count, so the source and the rebuilt layout can be compared as strings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using MelraLin.Layout.Constructor;
using MelraLin.Layout.Container;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The layout designer's back end: Converter turns a layout into blocks, Constructor turns
	/// blocks back into a layout.
	/// </summary>
	public class LayoutDesignerTests
	{
		/// <summary>
		/// Zone 1 spans two columns, zone 2 two rows, zone 4 is an empty cell, and zone 5 spans the
		/// full width and holds a nested two-cell layout.
		/// </summary>
		const string Source =
			"<Layout width='100%' border='0'>"
			+ "<Row><Cell zone='1' colspan='2' class='Top' /><Cell zone='2' rowspan='2' /></Row>"
			+ "<Row><Cell zone='3' /><Cell zone='4' isEmpty='1' /></Row>"
			+ "<Row><Cell zone='5' colspan='3'><Layout><Row><Cell zone='6' /><Cell zone='7' /></Row></Layout></Cell></Row>"
			+ "</Layout>";

		/// <summary>
		/// Zone 5 is listed after its nested cells 6 and 7, in the order Container.Cells yields
		/// them.
		/// </summary>
		static string Describe(LayoutContainer Container)
		{
			List<string> Cells = new List<string>();
			foreach (Cell Cell in Container.Cells)
				Cells.Add(string.Format(CultureInfo.InvariantCulture, "{0}:{1}x{2}:{3:0.###}x{4:0.###}:{5}:{6}",
					Cell.IsEmpty ? "empty" : Cell.Zone.ToString(), Cell.RowSpan, Cell.ColSpan, Cell.DX, Cell.DY, Cell.CellAttribute.ClassName, Cell.Layouts.Count));
			return string.Join(" ", Cells);
		}

		static string[] ConvertAndConstruct()
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml(Source);
			LayoutContainer Container = new LayoutContainer(xdDocument.DocumentElement);
			// On a 600 by 300 area, left and top are pixel positions and w and h are one less than
			// the cell's share: zone 1 has two thirds of 600, so w is 399. The empty zone 4 gets
			// no block, and nested blocks are sized against the full area again.
			XmlNode Blocks = new Converter(Container.Layout, 600, 300).Convert(xdDocument, 10, 10);
			XmlNode Layout = new Constructor(Blocks.SelectSingleNode("Constructor"), 10, 10).GetXmlNode(xdDocument);

			xdDocument.LoadXml("<Layout><Row><Cell zone='1' /><Cell zone='2' /><Cell zone='3' /></Row></Layout>");
			// Thirds of 1000 do not fall on the 10-pixel grid: the middle cell starts at 330 and
			// is 339 wide, so the rebuilt fractions are 0.33, 0.34 and 0.33.
			XmlNode Thirds = new Converter(new LayoutContainer(xdDocument.DocumentElement).Layout, 1000, 100).Convert(xdDocument, 10, 10);
			XmlNode ThirdsLayout = new Constructor(Thirds.SelectSingleNode("Constructor"), 10, 10).GetXmlNode(xdDocument);
			xdDocument.LoadXml("<Layout width='100%' />");
			// A layout with no rows converts to an empty Constructor that keeps its width
			// attribute.
			XmlNode Empty = new Converter(new LayoutContainer(xdDocument.DocumentElement).Layout, 600, 300).Convert(xdDocument, 10, 10);
			return new[] { Blocks.OuterXml, Describe(Container), Describe(new LayoutContainer(Layout)), Thirds.InnerXml, Describe(new LayoutContainer(ThirdsLayout)), Empty.InnerXml };
		}

		[Fact]
		public void ALayoutConvertedToBlocksAndConstructedAgainKeepsItsZonesSpansAndSizes()
		{
			string[] Result = SiteHost.Create().Run(ConvertAndConstruct);
			Assert.Equal("<Root gridx=\"10\" gridy=\"10\" width=\"600\" height=\"300\"><Constructor width=\"100%\" border=\"0\">"
				+ "<Block id=\"\" zone=\"1\" left=\"0\" top=\"0\" w=\"399\" h=\"99\" class=\"Top\" />"
				+ "<Block id=\"\" zone=\"2\" left=\"400\" top=\"0\" w=\"199\" h=\"199\" />"
				+ "<Block id=\"\" zone=\"3\" left=\"0\" top=\"100\" w=\"199\" h=\"99\" />"
				+ "<Block id=\"\" zone=\"5\" left=\"0\" top=\"200\" w=\"599\" h=\"99\"><Constructor>"
				+ "<Block id=\"\" zone=\"6\" left=\"0\" top=\"0\" w=\"299\" h=\"299\" /><Block id=\"\" zone=\"7\" left=\"300\" top=\"0\" w=\"299\" h=\"299\" />"
				+ "</Constructor></Block></Constructor></Root>", Result[0]);
			Assert.Equal("1:1x2:0.667x0.333:Top:0 2:2x1:0.333x0.667::0 3:1x1:0.333x0.333::0 empty:1x1:0.333x0.333::0 6:1x1:0.5x1::0 7:1x1:0.5x1::0 5:1x3:1x0.333::1", Result[1]);
			Assert.Equal(Result[1], Result[2]);
			Assert.Contains("left=\"330\" top=\"0\" w=\"339\"", Result[3]);
			Assert.Equal("1:1x1:0.33x1::0 2:1x1:0.34x1::0 3:1x1:0.33x1::0", Result[4]);
			Assert.Equal("<Constructor width=\"100%\" />", Result[5]);
		}
	}
}
