/*
 * Tests component templates in two ways. PartStorageWrapper turns part storage XML into parameter
 * objects chosen by each Param's display or type and writes them back through GetXmlNode, checked
 * by parsing the written copy again. Template loads from a wrapper name and from a web part's
 * stored parameters; that test runs LoadTemplates inside a site made by SiteHost and compares the
 * strings it returns.
 */
using System;
using System.IO;
using System.Xml;
using MelraLin.Kernel;
using MelraLin.Kernel.Component;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// Component templates: ControlWrapper.xml and part storage read into typed parameter
	/// descriptions, and written back.
	/// </summary>
	public class ComponentTemplateTests
	{
		/// <summary>
		/// Flag has no display attribute and comes back as a CheckBox by its Boolean type. Size has
		/// no title, so its Title falls back to its name. Look carries its description as an
		/// attribute, not an element.
		/// </summary>
		const string Storage = "<PartStorage><Parameters>"
			+ "<Param name='Text' title='Caption' type='String' display='TextBox' required='1'><Description>Shown on top</Description><Value>Hello</Value></Param>"
			+ "<Param name='Flag' type='Boolean'><Value>true</Value></Param>"
			+ "<Param name='Size' display='SelectGroup'><Option>S</Option><Option selected='1'>M</Option><Option>L</Option></Param>"
			+ "<Param name='Back' display='ColorBox'><Value>#fff</Value></Param>"
			+ "<Param name='Look' display='CSSBox' description='Extra rules'><Value>a{}</Value></Param>"
			+ "</Parameters></PartStorage>";

		[Fact]
		public void TheWrapperBuildsTypedParametersAndWritesThemBack()
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml(Storage);
			PartStorageWrapper Wrapper = new PartStorageWrapper(xdDocument.DocumentElement);

			TextBox Text = Assert.IsType<TextBox>(Wrapper.Parameters[0]);
			Assert.Equal("Caption", Text.Title);
			Assert.Equal("Shown on top", Text.Description);
			Assert.Equal("Hello", Text.DefaultValue);
			Assert.True(Text.IsRequired);
			Assert.True(Assert.IsType<CheckBox>(Wrapper.Parameters[1]).DefaultValue);
			SelectGroup Size = Assert.IsType<SelectGroup>(Wrapper.Parameters[2]);
			Assert.Equal(new[] { "S", "M", "L" }, Size.Items);
			// The option marked selected='1' is the second of three, so SelectedIndex is 1.
			Assert.Equal(1, Size.SelectedIndex);
			Assert.Equal("Size", Size.Title);
			Assert.Equal("#fff", Assert.IsType<ColorBox>(Wrapper.Parameters[3]).DefaultValue);
			Assert.Equal("Extra rules", Assert.IsType<CSSBox>(Wrapper.GetParamByName("Look")).Description);

			XmlDocument Written = new XmlDocument();
			// The wrapper is written into a fresh document and parsed again, so each value, the
			// display attribute and the selection must survive the round trip.
			Written.AppendChild(Wrapper.GetXmlNode(Written));
			PartStorageWrapper Again = new PartStorageWrapper(Written.DocumentElement);
			Assert.Equal("Hello", ((TextBox)Again.Parameters[0]).DefaultValue);
			Assert.Equal("TextBox", Written.SelectSingleNode("//Param[@name='Text']/@display").Value);
			Assert.True(((CheckBox)Again.Parameters[1]).DefaultValue);
			Assert.Equal(new[] { "S", "M", "L" }, ((SelectGroup)Again.Parameters[2]).Items);
			Assert.Equal(1, ((SelectGroup)Again.Parameters[2]).SelectedIndex);
			Assert.Equal("#fff", ((ColorBox)Again.Parameters[3]).DefaultValue);
			Assert.Equal("a{}", Assert.IsType<CSSBox>(Again.Parameters[4]).DefaultValue);

			// An unknown display value such as Slider still yields one parameter, a TextBox with
			// the Param's name.
			xdDocument.LoadXml("<PartStorage><Parameters><Param name='Odd' display='Slider' /></Parameters></PartStorage>");
			Assert.Equal("Odd", Assert.IsType<TextBox>(Assert.Single(new PartStorageWrapper(xdDocument.DocumentElement).Parameters)).Name);
		}

		static string[] LoadTemplates()
		{
			// A wrapper name with no template yields null, the first result.
			Template Missing = Template.LoadFromWrapper("Missing");
			Template Viewer = Template.LoadFromWrapper("HtmlViewer");
			TextBox Page = (TextBox)Viewer.PartStorageWrapper.GetParamByName("HtmlFile");
			string Read = Viewer.Description + "|" + Viewer.MainControl + "|" + Page.DefaultValue + "|" + Page.IsRequired;

			Viewer.Description = "Changed";
			// Save persists the changed description, so the two fresh loads that follow read
			// "Changed" while the HtmlFile default stays Welcome.html.
			Viewer.Save();
			string Saved = Template.LoadFromWrapper("HtmlViewer").Description + "|" + ((TextBox)Template.LoadFromWrapper("HtmlViewer").PartStorageWrapper.Parameters[0]).DefaultValue;

			WebPart Part = Portal.Current.FindWebPartByID("wp_News");
			// Once parameters are stored for wp_News, LoadFromWebPart returns the HtmlViewer
			// template carrying the stored News.html; after Delete removes the storage it returns
			// null.
			new PartStorage(Part).Save("<Parameters><Param name=\"HtmlFile\" type=\"String\" display=\"TextBox\"><Value>News.html</Value></Param></Parameters>");
			Template FromPart = Template.LoadFromWebPart(Part);
			new PartStorage(Part).Delete();
			return new[] { (Missing == null).ToString(), Read, Saved, FromPart.Name + "|" + ((TextBox)FromPart.PartStorageWrapper.Parameters[0]).DefaultValue, (Template.LoadFromWebPart(Part) == null).ToString() };
		}

		[Fact]
		public void TemplatesLoadFromTheWrapperFileAndFromPartStorage()
		{
			string[] Result = SiteHost.Create().Run(LoadTemplates);

			Assert.Equal("True", Result[0]);
			// The description, main control, HtmlFile default and required flag as HtmlViewer's
			// wrapper file holds them.
			Assert.Equal("Shows a page from Content/UserPages/.|HtmlViewer.ascx|Welcome.html|True", Result[1]);
			Assert.Equal("Changed|Welcome.html", Result[2]);
			Assert.Equal("HtmlViewer|News.html", Result[3]);
			Assert.Equal("True", Result[4]);
		}
	}
}
