/*
 * Checks how Portal reads a content file and writes it back with GetXmlDocument, with no site host
 * involved. LoadData reads a file from the Data folder beside the test assembly, and a Portal is
 * built from its root element. ReadBack reparses written XML into a new document, so the second
 * Portal shares no nodes with the first. The checks cover round-tripped properties, zone order,
 * the hidden dashboards added at load, and the depth-first finders.
 */
using System;
using System.IO;
using System.Xml;
using MelraLin.Kernel;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The content file read by Portal, Dashboard and WebPart and written back by GetXmlDocument.
	/// </summary>
	public class PortalContentTests
	{
		public static XmlDocument LoadData(string Name)
		{
			XmlDocument xdDocument = new XmlDocument();
			// The path is built from the assembly's base directory, so the Data files must be
			// copied to the build output.
			xdDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", Name));
			return xdDocument;
		}

		static Portal ReadBack(XmlDocument xdDocument)
		{
			XmlDocument xdCopy = new XmlDocument();
			// Going through OuterXml text gives the new Portal a document of its own rather than
			// nodes of the written one.
			xdCopy.LoadXml(xdDocument.OuterXml);
			return new Portal(xdCopy.DocumentElement);
		}

		[Fact]
		public void ContentFileRoundTripKeepsWhatWentIn()
		{
			Portal Source = new Portal(LoadData("content.xml").DocumentElement);
			// With both flags false, the hidden dashboards are left out of the written document,
			// which has 2 dashboards against 5 from the default call.
			XmlDocument Written = Source.GetXmlDocument(false, false);
			Portal Portal = ReadBack(Written);

			Assert.Equal("Dashboards", Written.DocumentElement.Name);
			// Writing the read-back portal yields identical XML, so a second round trip changes
			// nothing.
			Assert.Equal(Written.OuterXml, Portal.GetXmlDocument(false, false).OuterXml);
			Assert.Equal("portal", Portal.ID);
			Assert.Equal("Round trip", Portal.Description);
			Assert.Equal("Default", Portal.StyleSet);
			Assert.Equal("Simple", Portal.StyleSheet);
			Assert.Equal("Plain", Portal.WPStylePreset);
			Assert.True(Portal.IsLanguageDriven);
			// Keywords keep their stored order.
			Assert.Equal(new object[] { "portal", "kernel" }, Portal.Keywords.ToArray());

			Dashboard Home = Portal.FindDashboardByID("dash_Home");
			Assert.Equal("10", Home.OID);
			Assert.Equal("Home", Home.Name);
			Assert.Equal("Home", Home.Titles["EN"]);
			Assert.Equal("Start", Home.Titles["DE"]);
			Assert.Equal("home.gif", Home.Icon);
			Assert.Equal("", Home.URL);
			Assert.True(Home.IsStandalone);
			Assert.Equal(3, Home.WebParts.Count);

			Dashboard Child = Portal.FindDashboardByID("dash_Child");
			// Nesting in the file becomes a Parent link to the very same Dashboard instance.
			Assert.Same(Home, Child.Parent);
			Assert.True(Child.IsCorporative);
			Assert.Equal("http://example.invalid/", Child.URL);
			Assert.Equal("Child", Child.Titles["EN"]);

			WebPart Late = Portal.FindWebPartByID("wp_Late");
			Assert.Equal("Spaet", Late.Titles["DE"]);
			Assert.True(Late.ShowTitle);
			Assert.True(Late.AllowMinimize);
			Assert.True(Late.AllowOrganize);
			Assert.True(Late.Visible);
			Assert.Equal("UI/Components/HtmlViewer/HtmlViewer.ascx", Late.ControlUrl);

			WebPart Early = Portal.FindWebPartByID("wp_Early");
			Assert.Equal("50%", Early.Width);
			Assert.False(Early.AllowOrganize);
			Assert.False(Early.Visible);
			Assert.False(Early.ShowTitle);
			Assert.Equal("UI/Components/Other/ui/", Portal.FindWebPartByID("wp_Left").FolderPath);
		}

		[Fact]
		public void ZonesAreSortedByOrder()
		{
			Dashboard Home = new Portal(LoadData("content.xml").DocumentElement).FindDashboardByID("dash_Home");

			// Zones come out as 2 then 1, not in numeric order; within zone 2, wp_Early precedes
			// wp_Late.
			Assert.Equal(new[] { 2, 1 }, new[] { ((Zone)Home.Zones[0]).Number, ((Zone)Home.Zones[1]).Number });
			Zone Zone = Home.FindZone(2);
			Assert.Equal("wp_Early", ((WebPart)Zone.WebParts[0]).ID);
			Assert.Equal("wp_Late", ((WebPart)Zone.WebParts[1]).ID);
		}

		[Fact]
		public void HiddenDashboardsAreAddedAndLeftOutOnRequest()
		{
			Portal Portal = new Portal(LoadData("content.xml").DocumentElement);

			// 5 counts the file's top-level dashboards plus the shared, parking and modal hidden
			// ones, each reachable by its fixed ID.
			Assert.Equal(5, Portal.Dashboards.Count);
			Assert.Equal(DashboardType.Hidden, Portal.SharedDashboard.Type);
			Assert.Same(Portal.SharedDashboard, Portal.FindDashboardByID(Dashboard.SharedDashboardID));
			Assert.Same(Portal.ParkingDashboard, Portal.FindDashboardByID(Dashboard.ParkingDashboardID));
			Assert.Same(Portal.ModalDashboard, Portal.FindDashboardByID(Dashboard.ModalDashboardID));

			Assert.Equal(5, Portal.GetXmlDocument().DocumentElement.SelectNodes("Dashboard").Count);
			Assert.Equal(2, Portal.GetXmlDocument(false, false).DocumentElement.SelectNodes("Dashboard").Count);

			// A stored shared dashboard is kept, not added twice.
			Portal Again = ReadBack(Portal.GetXmlDocument());
			// The count is still 5 after reading back a document that already holds the hidden
			// dashboards.
			Assert.Equal(5, Again.Dashboards.Count);
		}

		[Fact]
		public void FindersSearchDepthFirstAndTheFirstMatchWins()
		{
			Portal Portal = new Portal(LoadData("content.xml").DocumentElement);

			// Two dashboards share the name Twin. The name lookup returns dash_Twin, the first
			// match in depth-first order, and the twin is reached only by its ID.
			Assert.Equal("dash_Twin", Portal.FindDashboardByName("Twin").ID);
			Assert.Equal("dash_Twin2", Portal.FindDashboardByID("dash_Twin2").ID);
			Assert.Equal("Other", Portal.FindWebPartByID("wp_Left").Name);
			Assert.Equal("wp_Left", Portal.FindWebPartByName("Other").ID);
			// wp_Deep is found by descending into the child dashboard, and its Dashboard is that
			// child.
			Assert.Equal("dash_Child", Portal.FindWebPartByID("wp_Deep").Dashboard.ID);
			// Empty or unknown keys give null rather than an exception.
			Assert.Null(Portal.FindDashboardByID(""));
			Assert.Null(Portal.FindDashboardByName("Missing"));
			Assert.Null(Portal.FindWebPartByName(""));
			Assert.Null(Portal.FindWebPartByID("wp_Missing"));
		}
	}
}
