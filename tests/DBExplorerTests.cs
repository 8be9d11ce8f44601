/*
 * Exercises DBExplorer's static database helpers and InstanceCreator against the database opened
 * by SiteHost.OpenDatabase. Each test instance creates three tables under a random eight-character
 * suffix: groups with two rows inserted out of key order, items whose identity key starts at 1 and
 * references the groups, and a history table with the items' columns. The helpers are checked for
 * inserted IDs, column types, foreign key discovery, single-field lookups, history copies, error
 * propagation and option list filling.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using MelraLin.Kernel;
using MelraLin.Utils;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// DBExplorer's helpers and InstanceCreator on tables each test makes in the workspace database.
	/// </summary>
	public class DBExplorerTests
	{
		readonly string Groups, Items, History;

		public DBExplorerTests()
		{
			// xUnit builds a new instance for each test, so each test gets its own set of tables.
			string Suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			Groups = "grp_" + Suffix;
			Items = "itm_" + Suffix;
			History = "hst_" + Suffix;
			using (SqlConnection Conn = SiteHost.OpenDatabase())
			{
				DBExplorer.db_Execute(Conn, "CREATE TABLE " + Groups + " (GroupID int PRIMARY KEY, GroupName nvarchar(50))");
				DBExplorer.db_Execute(Conn, "CREATE TABLE " + Items + " (ItemID int IDENTITY(1,1) PRIMARY KEY, Title nvarchar(50), GroupID int REFERENCES " + Groups + "(GroupID))");
				DBExplorer.db_Execute(Conn, "CREATE TABLE " + History + " (ItemID int, Title nvarchar(50), GroupID int)");
				// Groups go in as 2 then 1, so the expected order 1, 2 in FillsOptionLists comes
				// from the helpers' ordering, not from insert order.
				DBExplorer.db_Execute(Conn, "INSERT INTO " + Groups + " (GroupID, GroupName) VALUES (2, 'Second'); INSERT INTO " + Groups + " (GroupID, GroupName) VALUES (1, 'First')");
			}
		}

		[Fact]
		public void InsertsAndReadsRowsAndRelations()
		{
			using (SqlConnection Conn = SiteHost.OpenDatabase())
			{
				// The identity key starts at 1, so the two inserts return 1 and 2, and getLastID
				// then reads 2.
				Assert.Equal(1, DBExplorer.insertAndGetID("INSERT INTO " + Items + " (Title, GroupID) VALUES ('a', 1)", "ItemID", Items, Conn));
				Assert.Equal(2, DBExplorer.insertAndGetID("INSERT INTO " + Items + " (Title, GroupID) VALUES ('b', 2)", "ItemID", Items, Conn));
				Assert.Equal(2, DBExplorer.getLastID("ItemID", Items, Conn));
				DataSet Rows = DBExplorer.db_Execute(Conn, "SELECT ItemID, Title FROM " + Items + " ORDER BY ItemID");
				// db_Execute returns a DataSet whose columns keep their database types, here int
				// for ItemID.
				Assert.Equal(typeof(int), Rows.Tables[0].Columns["ItemID"].DataType);
				Assert.Equal("b", Rows.Tables[0].Rows[1]["Title"]);

				// The items table has exactly one foreign key; its display field is GroupName, the
				// groups table's string column, and the lookup by field name matches "groupid"
				// regardless of case.
				ArrayList Relations = DBExplorer.getRelations(Items, Conn);
				TableForeignKey Key = (TableForeignKey)Assert.Single(Relations);
				Assert.Equal(Groups, Key.PKTable);
				Assert.Equal("GroupID", Key.PKName);
				Assert.Equal("GroupID", Key.FKName);
				Assert.Equal("GroupName", Key.FieldForDBGrid);
				Assert.Equal("String", Key.TypeOfFieldForDBGrid);
				Assert.Same(Key, DBExplorer.getForeignKeyForFild("groupid", Relations));

				Assert.Equal("Second", DBExplorer.getAnyField("GroupID", "2", Groups, "GroupName", Conn));
				// A key with no row reads as "" rather than throwing.
				Assert.Equal("", DBExplorer.getAnyField("GroupID", "9", Groups, "GroupName", Conn));
				Assert.True(DBExplorer.isExistRecord("GroupID", "1", Groups, Conn));
				Assert.False(DBExplorer.isExistRecord("GroupID", "9", Groups, Conn));
				// getField reads from data the workspace database already holds: "admin" gives
				// "True" for isadmin, and an unknown name gives "".
				Assert.Equal("True", DBExplorer.getField("admin", "isadmin", Conn));
				Assert.Equal("", DBExplorer.getField("nobody", "isadmin", Conn));

				// makeHistory copies the item row with ID 2 into the history table, where its
				// Title b can be read back.
				DBExplorer.makeHistory("ItemID", "2", Items, History, Conn);
				Assert.Equal("b", DBExplorer.getAnyField("ItemID", "2", History, "Title", Conn));
			}
		}

		[Fact]
		public void DatabaseErrorsReachTheCaller()
		{
			using (SqlConnection Conn = SiteHost.OpenDatabase())
			{
				// Bad column names raise SqlException to the caller; the makeHistory call fails
				// because a groups row does not match the history table's columns.
				Assert.Throws<SqlException>(() => DBExplorer.db_Execute(Conn, "SELECT Missing FROM " + Groups));
				Assert.Throws<SqlException>(() => DBExplorer.isExistRecord("Missing", "1", Groups, Conn));
				Assert.Throws<SqlException>(() => DBExplorer.makeHistory("GroupID", "1", Groups, History, Conn));
			}
		}

		[Fact]
		public void FillsOptionLists()
		{
			ListItemCollection List = new ListItemCollection();
			List.Add("stale");
			using (SqlConnection Conn = SiteHost.OpenDatabase())
			{
				// The list is cleared first, dropping "stale", and each option shows "ID - Name"
				// with the ID as its value.
				DBExplorer.getOptionValues(Conn, "", Groups, "GroupID", "GroupName", List);
				Assert.Equal(new[] { "1 - First", "2 - Second" }, new[] { List[0].Text, List[1].Text });
				Assert.Equal("1", List[0].Value);

				// This variant appends, so two more rows join the two already there, with bare
				// names as text.
				DBExplorer.getOptionValuesWithoutClear(Conn, "", Groups, "GroupID", "GroupName", List);
				Assert.Equal(4, List.Count);
				Assert.Equal("First", List[2].Text);

				// This variant takes an order clause, here GroupName DESC, and replaces the list,
				// so Second comes first and keeps value 2.
				DBExplorer.getOptionValuesWithoutIDs(Conn, "", Groups, "GroupID", "GroupName", "GroupName DESC", List);
				Assert.Equal(new[] { "Second", "First" }, new[] { List[0].Text, List[1].Text });
				Assert.Equal("2", List[0].Value);
			}
		}

		[Fact]
		public void InstanceCreatorOpensAndClosesTheWorkspaceConnection()
		{
			// The test only checks that Open and Close move the creator's connection between the
			// Open and Closed states.
			InstanceCreator Creator = new InstanceCreator("server=" + SiteHost.DatabaseServer + ";database=IxdaTo;uid=sa;pwd=test;", 1);
			Creator.Open();
			Assert.Equal(ConnectionState.Open, Creator.Conn.State);
			Creator.Close();
			Assert.Equal(ConnectionState.Closed, Creator.Conn.State);
		}
	}
}
