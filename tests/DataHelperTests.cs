/*
 * Tests the list helpers parts build on: DataGridFilter turning typed values into a DataView
 * RowFilter, SearchByControl loaded from its .ascx inside a SiteHost site, DataListPager clamping
 * its page index, and DataGridSorter keeping column and direction in a StateBag that a second
 * sorter can read. All but the search test run on plain objects.
 */
using System.Collections;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using MelraLin.Utils;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The rules under the data helpers that parts use: filter expressions, page clamping, sorting.
	/// </summary>
	public class DataHelperTests
	{
		/// <summary>
		/// An empty table is enough: only the column types decide how a value is written, and only
		/// the RowFilter text is compared.
		/// </summary>
		static DataGridFilter Filter(StringMode Mode)
		{
			DataTable Table = new DataTable();
			Table.Columns.Add("ID", typeof(int));
			Table.Columns.Add("Name", typeof(string));
			Table.Columns.Add("Price", typeof(double));
			DataGridFilter Filter = new DataGridFilter(Table.DefaultView);
			Filter.StringMode = Mode;
			return Filter;
		}

		[Fact]
		public void FilterExpressionsFollowTheColumnTypeAndJoin()
		{
			DataGridFilter Like = Filter(StringMode.Like);
			Like.AddFilter("ID", "42");
			// "forty" cannot be an int, so this clause is dropped and the filter stays "[ID] =
			// 42".
			Like.AddFilter("ID", "forty", DataGridFilter.Operation.AND);
			Assert.Equal("[ID] = 42", Like.RowFilter);
			// Column 1 is Name; in Like mode a string becomes LIKE '*...*' with its apostrophe
			// doubled, calls without an operation join with OR, and "cheap" for the double column
			// is dropped.
			Like.AddFilter(1, "O'Brien", DataGridFilter.Operation.AND);
			Like.AddFilter("Price", "2.5");
			Like.AddFilter("Price", "cheap");
			Assert.Equal("[ID] = 42 AND [Name] LIKE '*O''Brien*' OR [Price] = 2.5", Like.RowFilter);

			DataGridFilter Equals = Filter(StringMode.Equals);
			Equals.AddFilter("Name", "O'Brien");
			Assert.Equal("[Name] = 'O''Brien'", Equals.RowFilter);

			CultureInfo Original = Thread.CurrentThread.CurrentCulture;
			// Under German culture "2,5" parses as 2.5 and is written with a dot, as DataView
			// expressions need; the finally restores the thread's culture for the tests that
			// follow.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				DataGridFilter German = Filter(StringMode.Like);
				German.AddFilter("Price", "2,5");
				Assert.Equal("[Price] = 2.5", German.RowFilter);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = Original;
			}
		}

		static string SearchByCaption()
		{
			DataTable Table = new DataTable();
			// The caption differs from the column name, so the dropdown must show Object while the
			// filter works on ObjectValue.
			Table.Columns.Add("ObjectValue", typeof(string)).Caption = "Object";
			Table.Rows.Add("dash_Home");
			Table.Rows.Add("wp_News");
			SearchByControl Search = (SearchByControl)new Page().LoadControl("~/UI/Controls/SearchByControl.ascx");
			Search.DataView = Table.DefaultView;
			Search.BindData();
			((TextBox)Search.FindControl("txtValue")).Text = "News";
			// OnSearch is called directly with null sender and args; of the two rows only wp_News
			// matches "News".
			Search.OnSearch(null, null);
			return ((DropDownList)Search.FindControl("ddlSearchBy")).SelectedItem.Text + "|" + Search.DataView.Count + "|" + Search.DataView[0][0];
		}

		[Fact]
		public void SearchByFiltersTheColumnBehindItsCaption()
		{
			Assert.Equal("Object|1|wp_News", SiteHost.Create().Run(SearchByCaption));
		}

		[Fact]
		public void ThePagerClampsItsPageIndex()
		{
			DataListPager Pager = new DataListPager(new StateBag());
			ArrayList Items = new ArrayList { 1, 2, 3, 4, 5, 6, 7 };
			// Seven items at three per page make pages 0 to 2, so the index 9 set before Init is
			// clamped to 2, whose page holds only item 7.
			Pager.CurrentPageIndex = 9;
			Pager.Init(Items, Items.Count, 3);
			Assert.Equal(2, Pager.CurrentPageIndex);
			Assert.Equal(new object[] { 7 }, ((ArrayList)Pager.DataSource).ToArray());

			// With no items the index clamps to 0 and the page is empty.
			Pager.Init(new ArrayList(), 0, 3);
			Assert.Equal(0, Pager.CurrentPageIndex);
			Assert.Empty((ArrayList)Pager.DataSource);
		}

		static DataGridSortCommandEventArgs SortBy(string Column)
		{
			// Builds the arguments a header click raises, with Column as the command argument.
			return new DataGridSortCommandEventArgs(null, new DataGridCommandEventArgs(null, null, new CommandEventArgs("Sort", Column)));
		}

		[Fact]
		public void TheSorterStartsAtItsDefaultAndFlipsOnTheSameColumn()
		{
			DataGrid Grid = new DataGrid();
			BoundColumn Name = new BoundColumn();
			Name.HeaderText = "Name";
			Name.SortExpression = "Name";
			Grid.Columns.Add(Name);
			StateBag State = new StateBag();
			DataGridSorter Sorter = new DataGridSorter(Grid, State);
			Sorter.DefaultSortColumn = "ID";
			Sorter.DefaultSortDirection = MelraLin.Utils.SortDirection.Descending;

			// With nothing in the state yet, the default column and direction apply: ID DESC.
			Sorter.InitSortCommand();
			Assert.Equal("ID DESC", Sorter.SortExpression);
			// A click on a new column keeps the current direction, DESC; a second click on the
			// same column flips it to ASC.
			Sorter.OnSortCommand(null, SortBy("Name"));
			Assert.Equal("Name DESC", Sorter.SortExpression);
			Sorter.OnSortCommand(null, SortBy("Name"));
			Assert.Equal("Name ASC", Sorter.SortExpression);

			// A second sorter on the same StateBag picks up Name ASC, as a later postback would
			// from view state.
			DataGridSorter Next = new DataGridSorter(Grid, State);
			Next.InitSortCommand();
			Assert.Equal("Name ASC", Next.SortExpression);
			// Running the header setup twice still leaves one arrow, so the marker is not appended
			// again; ascending shows as ↓.
			Next.InitDataGridColumns();
			Next.InitDataGridColumns();
			Assert.Equal("Name↓", Name.HeaderText);
		}
	}
}
