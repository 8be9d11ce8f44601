/*
 * Tests for the kernel utilities: an ordered dictionary that allows duplicate keys,
 * culture-independent float parameters, user-agent parsing, modal notifications, web-part lookup,
 * path settings, style loading and workspace URLs. Each test builds its objects, drives them and
 * asserts the expected strings or values. Two tests change state shared beyond one test: the
 * thread culture, restored in a finally block, and the static Settings paths. The URL test runs
 * its builder inside SiteHost and returns plain strings, so the asserts run outside the hosted
 * site.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using MelraLin.Kernel;
using MelraLin.Utils;
using Parameter = MelraLin.Kernel.Parameter;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The kernel's small utilities.
	/// </summary>
	public class UtilityTests
	{
		[Fact]
		public void SimpleDictionaryEnumeratesInInsertionOrderAndTheFirstMatchWins()
		{
			SimpleDictionary Dictionary = new SimpleDictionary();
			// Add appends even when the key exists, so "b" is stored twice; the indexer setter
			// replaces the value of the first match ("a" 2 to 5) and appends only a new key ("c").
			Dictionary.Add("b", 1);
			Dictionary.Add("a", 2);
			Dictionary.Add("b", 3);
			Dictionary["c"] = 4;
			Dictionary["a"] = 5;

			string Entries = "";
			foreach (DictionaryEntry Entry in Dictionary)
				Entries += Entry.Key + "=" + Entry.Value + ";";
			Assert.Equal("b=1;a=5;b=3;c=4;", Entries);
			// With offset 1 the four entries fill indices 1 to 4, so the last one, "c", lands at
			// index 4.
			DictionaryEntry[] Copy = new DictionaryEntry[5];
			Dictionary.CopyTo(Copy, 1);
			Assert.Equal("c", Copy[4].Key);
			// Lookup returns the first match: "b" gives 1, not 3.
			Assert.Equal(1, Dictionary["b"]);
			Assert.Equal(new[] { "a", "b", "b", "c" }, (string[])Dictionary.SortedKeys);
			// Remove drops only the first "b", so the later entry with value 3 becomes the match.
			Dictionary.Remove("b");
			Assert.Equal(3, Dictionary["b"]);
			Assert.Null(Dictionary["z"]);
		}

		[Fact]
		public void AFloatParameterIsWrittenTheSameUnderEveryCulture()
		{
			CultureInfo Original = Thread.CurrentThread.CurrentCulture;
			// Under de-DE the decimal separator is a comma, so culture-sensitive formatting would
			// write "2,5"; the asserts expect a dot both ways.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				XmlDocument xdDocument = new XmlDocument();
				Assert.Equal("2.5", new Parameter("Ratio", 2.5f).GetXmlNode(xdDocument).InnerText);
				Assert.Equal("0.25", new Parameter("Share", 0.25).GetXmlNode(xdDocument).InnerText);
				XmlNode xnParam = xdDocument.CreateElement("Param");
				xnParam.InnerText = "2.5";
				CUtil.SetNodeAttribute(xnParam, "type", "float");
				Assert.Equal(2.5f, new Parameter(xnParam).Value);
				Assert.Equal(0.25, new Parameter(new Parameter("Share", 0.25).GetXmlNode(xdDocument)).Value);
				Assert.Equal(2.5f, new Parameter(new Parameter("Ratio", 2.5f).GetXmlNode(xdDocument)).Value);
			}
			finally
			{
				// Restored even on failure so later tests on this thread keep the original
				// culture.
				Thread.CurrentThread.CurrentCulture = Original;
			}
		}

		[Fact]
		public void UserAgentReadsOldMozillaStringsOnly()
		{
			UserAgent Agent = new UserAgent("Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)");
			Assert.Equal("MSIE 6.0", Agent.Browser);
			Assert.Equal("Windows NT 5.1", Agent.OS);
			Assert.Equal("Windows 98", new UserAgent("Mozilla/4.0 (compatible; MSIE 5.5; Windows 98)").OS);
			// A string without the "compatible" form is expected to give no browser rather than
			// throw.
			Assert.Null(new UserAgent("Mozilla/5.0 (X11; Linux x86_64)").Browser);
			Assert.Throws<ArgumentOutOfRangeException>(() => new UserAgent("Mozilla/4.0 compatible"));
		}

		[Fact]
		public void ModalControlRaisesItsEventsAndGathersMessages()
		{
			ModalControl Modal = new ModalControl();
			string Heard = "";
			Modal.OnSuccess += (sender, e) => Heard += e.Type + ":" + e.Message + ";";
			Modal.OnFail += (sender, e) => Heard += e.Type + ":" + e.Message + ";";
			Modal.RaiseSuccess("saved");
			Modal.RaiseFail("lost");
			Assert.Equal("Success:saved;Fail:lost;", Heard);

			Modal.AccumulateMessage(NotifyEventType.Success, "one", true);
			Modal.AccumulateMessage(NotifyEventType.Success, "two", true);
			Modal.AccumulateMessage(NotifyEventType.Fail, "x", true);
			// Passing false replaces the stored text, so "x" is lost; true appends with "<br/>".
			Modal.AccumulateMessage(NotifyEventType.Fail, "y", false);
			Assert.Equal("one<br/>two", Modal.SuccessMessage);
			Assert.Equal("y", Modal.FailMessage);
			Modal.ClearSuccess();
			Modal.ClearFail();
			Assert.Equal("", Modal.SuccessMessage + Modal.FailMessage);
		}

		[Fact]
		public void AnInnerControlFindsItsPart()
		{
			WebPartControl Part = new WebPartControl();
			Panel Panel = new Panel();
			InnerWebPartControl Inner = new InnerWebPartControl();
			Part.Controls.Add(Panel);
			Panel.Controls.Add(Inner);
			Assert.Same(Part, Inner.ParentWebPartControl);
			Assert.Same(Part.WebPart, Inner.ParentWebPart);

			InnerWebPartControl Alone = new InnerWebPartControl();
			// Alone has no WebPartControl ancestor, yet the test expects ParentWebPart to be
			// non-null.
			new Panel().Controls.Add(Alone);
			Assert.Null(Alone.ParentWebPartControl);
			Assert.NotNull(Alone.ParentWebPart);
		}

		[Fact]
		public void AnEmptyPathOverrideFallsBackToTheDefault()
		{
			// Settings is static, so these assignments persist into other tests.
			Settings.PalettesPath = "Skins/";
			Assert.Equal("Skins/", Settings.PalettesPath);
			Settings.PalettesPath = "";
			// An empty or null override falls back to the default path.
			Assert.Equal(Settings.DefaultPalettesPath, Settings.PalettesPath);
			Settings.WPStyleSettingsPath = null;
			Assert.Equal("WPStyleSettings/", Settings.WPStyleSettingsPath);
		}

		[Fact]
		public void StyleSettingsAreReadByTypeInDocumentOrder()
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml("<WebPartStyle><Title type='CSSClass'>T</Title><Title type='Font'>F</Title><Any>A</Any><Any type='IMG'>I</Any></WebPartStyle>");
			WebPartStyleLoader Style = new WebPartStyleLoader(xdDocument.DocumentElement);

			Assert.Equal("T", Style.CSSClass("Title"));
			Assert.Equal("F", Style.Font("Title", ""));
			// No Title carries type IMG, so the lookup gives "" instead of another type's value.
			Assert.Equal("", Style.IMG("Title"));
			// An untyped element matches any type, and the first in document order wins: "A"
			// before the IMG-typed "I".
			Assert.Equal("A", Style.IMG("Any"));
			Assert.Equal("", Style.CSSStyle("Missing"));
			Assert.Equal("", new WebPartStyleLoader(null).IMGUrl("Title"));
		}

		/// <summary>
		/// Runs inside the hosted site via SiteHost, so URLs resolve against the application path
		/// "/Portal/".
		/// </summary>
		static string[] PanelAndImages()
		{
			CommandPanel Panel = new CommandPanel("dash_About");
			Panel Root = new Panel();
			Panel Inner = new Panel();
			Image Relative = new Image();
			Relative.ImageUrl = "Images/a.gif";
			HtmlImage Rooted = new HtmlImage();
			Rooted.Src = "/Other/b.gif";
			HtmlInputImage Absolute = new HtmlInputImage();
			Absolute.Src = "http://example.invalid/c.gif";
			Root.Controls.Add(Inner);
			Inner.Controls.Add(Relative);
			Inner.Controls.Add(Rooted);
			Root.Controls.Add(Absolute);
			// The parser walks nested controls: only the relative URL gains the application
			// prefix; rooted and absolute URLs stay unchanged.
			Settings.RecurentImageParser(Root);
			return new[] { Panel.Content.Link, Panel.Layout.Link, Panel.Properties.Link, Panel.Help.Link,
				Panel.Help.Text + "|" + Panel.Help.Title + "|" + Panel.Properties.Text,
				Relative.ImageUrl + "|" + Rooted.Src + "|" + Absolute.Src };
		}

		[Fact]
		public void CommandPanelLinksAndImageUrlsSitUnderTheWorkspace()
		{
			// Result holds the four panel links, the help and properties texts, then the three
			// image URLs.
			string[] Result = SiteHost.Create().Run(PanelAndImages);

			Assert.Equal("http://127.0.0.1/Portal/default.aspx?name=PortalManager&PMCommand=DashContent&dashID=dash_About", Result[0]);
			Assert.Equal("http://127.0.0.1/Portal/default.aspx?name=LayoutManager&dashID=dash_About", Result[1]);
			Assert.Equal("http://127.0.0.1/Portal/default.aspx?name=PortalManager&PMCommand=DashEditProperties&dashID=dash_About", Result[2]);
			Assert.Equal("http://127.0.0.1/Portal/default.aspx?name=About&dashID=dash_About&HV_HtmlFile=dash_About.html", Result[3]);
			Assert.Equal("Help|Help|Settings", Result[4]);
			Assert.Equal("/Portal/Images/a.gif|/Other/b.gif|http://example.invalid/c.gif", Result[5]);
		}
	}
}
