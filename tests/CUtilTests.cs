/*
 * Checks CUtil's XML helpers and CutLongString on small in-memory documents: absent attributes and
 * elements read as "", SetNodeValue creates, replaces or removes child elements depending on
 * IsAddEmpty, and strings at their limit stay whole.
 */
using System.Xml;
using MelraLin.Kernel;
using Xunit;

namespace MelraLin.Tests
{
	public class CUtilTests
	{
		[Fact]
		public void AbsentAttributesAndElementsReadAsEmpty()
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml("<Item a='1'><Name>N</Name></Item>");
			XmlNode xnItem = xdDocument.DocumentElement;

			Assert.Equal("1", CUtil.GetNodeAttribute(xnItem, "a"));
			Assert.Equal("", CUtil.GetNodeAttribute(xnItem, "b"));
			Assert.Equal("N", CUtil.GetNodeValue(xnItem, "Name"));
			Assert.Equal("", CUtil.GetNodeValue(xnItem, "Title"));
		}

		[Fact]
		public void SetNodeValueReplacesAndWritesNullAsEmptyUnlessToldNotTo()
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml("<Item><Name>Old</Name></Item>");
			XmlNode xnItem = xdDocument.DocumentElement;

			CUtil.SetNodeValue(xnItem, "Name", "New");
			// A null value with the default IsAddEmpty still writes an element, which is the empty
			// Width in the expected XML.
			CUtil.SetNodeValue(xnItem, "Width", null);
			// With IsAddEmpty false a null value writes nothing, so no Icon element appears.
			CUtil.SetNodeValue(xnItem, "Icon", null, false);
			CUtil.SetNodeValue(xnItem, "URL", "u", false);
			CUtil.SetNodeAttribute(xnItem, "id", "x");
			// SetNamedItem replaces the earlier id attribute, so only y remains.
			CUtil.SetNodeAttribute(xnItem, "id", "y");

			Assert.Equal("<Item id=\"y\"><Name>New</Name><Width></Width><URL>u</URL></Item>", xnItem.OuterXml);
			// An empty value with IsAddEmpty false removes the URL element that already exists.
			CUtil.SetNodeValue(xnItem, "URL", "", false);
			Assert.Null(xnItem.SelectSingleNode("URL"));
		}

		[Fact]
		public void CutLongStringCutsOnlyPastItsLimit()
		{
			Assert.Equal("12345", CUtil.CutLongString("12345", 5, "..."));
			Assert.Equal("12345...", CUtil.CutLongString("123456", 5, "..."));
		}
	}
}
