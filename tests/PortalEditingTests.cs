/*
 * Edits the live portal inside a site host, then checks two records of those edits. One is the
 * Objects table of the workspace database, read by ReadObject over its own connection. The other
 * is the content.xml that Portal.Save writes into the host's copy of the site. Each scenario runs
 * through SiteHost.Run and returns the generated IDs and OIDs, which the test uses as lookup keys.
 * A limit scenario shows that a refused Add changes neither the portal nor the database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using MelraLin.Kernel;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// Adding, deleting and moving dashboards and web parts, recorded in the workspace database,
	/// and the portal written back to its content file.
	/// </summary>
	public class PortalEditingTests
	{
		/// <summary>
		/// Returns null when no Objects row has this ObjectValue. Otherwise each selected column
		/// comes back as a string keyed by column name: Convert.ToString turns numbers into "1" and
		/// bits into "True".
		/// </summary>
		static Dictionary<string, string> ReadObject(string ObjectValue)
		{
			using (SqlConnection Connection = SiteHost.OpenDatabase())
			{
				SqlCommand Command = new SqlCommand("SELECT ObjectID, ObjectTypeID, ParentID, Name, Path, IsHidden FROM Objects WHERE ObjectValue = @Value", Connection);
				Command.Parameters.AddWithValue("@Value", ObjectValue);
				using (SqlDataReader Reader = Command.ExecuteReader())
				{
					if (!Reader.Read()) return null;
					Dictionary<string, string> Row = new Dictionary<string, string>();
					for (int i = 0; i < Reader.FieldCount; i++)
						Row[Reader.GetName(i)] = Convert.ToString(Reader[i]);
					return Row;
				}
			}
		}

		/// <summary>
		/// The order matters. Sales is added at the top level, with Region and Gone under it and a
		/// hidden part in zone 2. Gone is then deleted, the part is moved to dash_Home, and After
		/// is added last so that its OID can be compared with the part's.
		/// </summary>
		static string[] AddDeleteMoveAndSave()
		{
			Portal Portal = Portal.Current;
			Dashboard Sales = new Dashboard();
			Sales.Name = "Sales.Team";
			Portal.Add(Sales);

			Dashboard Region = new Dashboard();
			Region.Name = "Region";
			Sales.Add(Region);
			Dashboard Gone = new Dashboard();
			Gone.Name = "Gone";
			Sales.Add(Gone);

			WebPart Part = new WebPart();
			Part.Name = "HtmlViewer";
			Part.Path = "HtmlViewer.ascx";
			Part.Zone = 2;
			Part.Visible = false;
			Sales.Add(Part);

			Sales.Delete(Gone);
			// After the move, the part sits in dash_Home but keeps the same OID, both in the file
			// and in its database row.
			Dashboard.Move(Sales, Portal.FindDashboardByID("dash_Home"), Part);
			Dashboard After = new Dashboard();
			After.Name = "After";
			Sales.Add(After);
			// Save writes Settings/content.xml in this host's site copy, which the test reloads.
			Portal.Save();
			return new[] { Sales.ID, Sales.OID, Region.ID, Region.OID, Gone.ID, Part.ID, Part.OID, After.OID };
		}

		[Fact]
		public void EditsAreRecordedAndSavedToTheContentFile()
		{
			SiteHost Host = SiteHost.Create();
			string[] IDs = Host.Run(AddDeleteMoveAndSave);
			string SalesID = IDs[0], SalesOID = IDs[1], RegionID = IDs[2], RegionOID = IDs[3], GoneID = IDs[4], PartID = IDs[5];

			// IDs are a prefix plus the name with its dot removed plus hex digits: "Sales.Team"
			// gives DB_SalesTeam and three hex digits, and a part gives WP_ and six.
			Assert.Matches("^DB_SalesTeam[0-9a-f]{3}$", SalesID);
			Assert.Matches("^WP_HtmlViewer[0-9a-f]{6}$", PartID);
			Dictionary<string, string> Sales = ReadObject(SalesID);
			Assert.Equal(SalesOID, Sales["ObjectID"]);
			// Dashboards are recorded with type 1 and parts with type 2. A top-level dashboard has
			// ParentID 0, and Region's ParentID is Sales's OID.
			Assert.Equal("1", Sales["ObjectTypeID"]);
			Assert.Equal("0", Sales["ParentID"]);
			Assert.Equal("SalesTeam", Sales["Name"]);
			Dictionary<string, string> Region = ReadObject(RegionID);
			Assert.Equal(RegionOID, Region["ObjectID"]);
			Assert.Equal(SalesOID, Region["ParentID"]);
			// The deleted dashboard leaves no row and no node in the saved file.
			Assert.Null(ReadObject(GoneID));

			XmlDocument Content = new XmlDocument();
			Content.Load(Path.Combine(Host.SiteDir, "Settings", "content.xml"));
			Portal Saved = new Portal(Content.DocumentElement);
			Dashboard SavedSales = Saved.FindDashboardByID(SalesID);
			Assert.Equal(SalesOID, SavedSales.OID);
			Assert.Equal(RegionID, ((Dashboard)SavedSales.Dashboards[0]).ID);
			Assert.Null(Saved.FindDashboardByID(GoneID));
			WebPart Part = Saved.FindWebPartByID(PartID);
			Assert.Equal("dash_Home", Part.Dashboard.ID);
			Assert.Equal(IDs[6], Part.OID);
			Assert.Equal(IDs[6], ReadObject(PartID)["ObjectID"]);
			// OIDs grow with each addition: After, added after the part, has the larger number.
			Assert.True(int.Parse(IDs[7]) > int.Parse(IDs[6]));
			Assert.Equal(2, Part.Zone);
			Assert.False(Part.Visible);
			Assert.Equal("UI/Components/HtmlViewer/HtmlViewer.ascx", Part.ControlUrl);
		}

		static string[] DefaultTitles()
		{
			// Passing true as the first argument adds the resolved titles, such as "News" for
			// wp_News. The default call adds no Title under dash_Home.
			XmlDocument WithTitles = Portal.Current.GetXmlDocument(true, false);
			XmlDocument Plain = Portal.Current.GetXmlDocument();
			return new[] {
				WithTitles.SelectSingleNode("/Dashboards/Dashboard[@id='dash_Home']/WebPart[@id='wp_News']/Title").InnerText,
				(Plain.SelectSingleNode("//Dashboard[@id='dash_Home']/Title") == null).ToString() };
		}

		[Fact]
		public void TheContentCarriesResolvedTitlesOnlyWhenAsked()
		{
			Assert.Equal(new[] { "News", "True" }, SiteHost.Create().Run(DefaultTitles));
		}

		static string[] AddWebPartRecordsItsFields()
		{
			WebPart Part = new WebPart();
			Part.Name = "HtmlViewer";
			Part.Path = "HtmlViewer.ascx";
			Part.Visible = false;
			Portal.Current.FindDashboardByID("dash_About").Add(Part);
			return new[] { Part.ID, Part.OID };
		}

		[Fact]
		public void AnAddedWebPartIsRecordedUnderItsDashboard()
		{
			string[] IDs = SiteHost.Create().Run(AddWebPartRecordsItsFields);

			Dictionary<string, string> Row = ReadObject(IDs[0]);
			Assert.Equal(IDs[1], Row["ObjectID"]);
			Assert.Equal("2", Row["ObjectTypeID"]);
			// The parent is dash_About's object row. Path is stored as given, and Visible false is
			// recorded as IsHidden "True".
			Assert.Equal("3", Row["ParentID"]);
			Assert.Equal("HtmlViewer.ascx", Row["Path"]);
			Assert.Equal("True", Row["IsHidden"]);
		}

		static string AddPastTheLimit()
		{
			Portal Portal = Portal.Current;
			int Count = Portal.Dashboards.Count;
			// Capping the limit at the current count makes the next Add exceed it.
			Portal.MaxDashboardCount = Count;
			Dashboard Extra = new Dashboard();
			Extra.Name = "OverTheLimit";
			try
			{
				Portal.Add(Extra);
				return "added";
			}
			catch (Exception ex)
			{
				return ex.Message + "|" + (Portal.Dashboards.Count == Count);
			}
			finally
			{
				// The limit is lifted again whether or not Add threw, so the portal is not left
				// capped.
				Portal.MaxDashboardCount = int.MaxValue;
			}
		}

		[Fact]
		public void AddingPastTheDashboardLimitThrowsAndRecordsNothing()
		{
			// "True" means the dashboard count did not change. The query that follows shows no row
			// was inserted either.
			Assert.Equal("Dashboard Count has been reached maximum|True", SiteHost.Create().Run(AddPastTheLimit));
			using (SqlConnection Connection = SiteHost.OpenDatabase())
				Assert.Equal(0, (int)new SqlCommand("SELECT COUNT(*) FROM Objects WHERE Name = 'OverTheLimit'", Connection).ExecuteScalar());
		}
	}
}
