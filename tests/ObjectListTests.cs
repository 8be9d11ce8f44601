/*
 * Drives the Data dashboard's object list part through a Browser on the shared portal stack,
 * posting form fields and event targets and reading the rendered HTML. The list shows five rows a
 * page out of seventeen objects; search, navigator and grid controls are addressed by post names
 * under wp_Objects$WP$. The tests cover searching and paging across postbacks, header sorting, the
 * organize button and part commands that switch the dashboard.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The example component on the Data dashboard: search, sort and page the workspace's objects,
	/// organize, and web part commands.
	/// </summary>
	[Collection("Portal stack")]
	public class ObjectListTests
	{
		/// <summary>
		/// Post name prefixes of the search box, the pager and the grid, joined to control IDs to
		/// form field names.
		/// </summary>
		const string Search = "wp_Objects$WP$sbObjects$", Navigator = "wp_Objects$WP$navObjects$", Grid = "wp_Objects$WP$dgObjects$";
		readonly PortalStack Stack;

		public ObjectListTests(PortalStack Stack)
		{
			this.Stack = Stack;
		}

		Browser Open()
		{
			Browser Browser = new Browser(Stack);
			Browser.Get("default.aspx?ID=dash_Data");
			return Browser;
		}

		static string PageInfo(Browser Browser)
		{
			// The page info label's text, with &nbsp; turned back into spaces.
			return Regex.Match(Browser.Html, "lblPageInfo\">(.*?)</span>").Groups[1].Value.Replace("&nbsp;", " ");
		}

		static string Rows(Browser Browser)
		{
			// Link texts of the grid rows' first column; the lookahead leaves out links under
			// ctl00, and the pattern relies on the postback link's HTML-encoded quotes.
			return string.Join(",", Regex.Matches(Browser.Html, "dgObjects\\$ctl(?!00)\\d\\d\\$ctl00&#39;,&#39;&#39;\\)\">(\\w+)</a>").Cast<Match>().Select(m => m.Groups[1].Value));
		}

		[Fact]
		public void SearchFiltersAcrossPostbacksAndTheNavigatorPages()
		{
			Browser Browser = Open();
			Assert.Equal("Items 1 - 5 Of 17", PageInfo(Browser));
			Assert.Equal("dash_Home,dash_Products,dash_About,dash_Private,__Shared__", Rows(Browser));

			Browser.PostBack(Search + "ddlSearchBy", "Name", Search + "txtValue", "Viewer", Search + "bSearch", "Search");
			// Searching Name for "Viewer" leaves 9 objects, paged as 5 and 4; on the last page
			// Next renders disabled.
			Assert.Equal("Items 1 - 5 Of 9", PageInfo(Browser));
			Browser.Click(Navigator + "ibNextPage");
			Assert.Equal("Items 6 - 9 Of 9", PageInfo(Browser));
			Assert.Equal("wp_About,wp_Secret,wp_Banner,wp_Expired", Rows(Browser));
			Assert.Contains("title=\"Next Page\" class=\"aspNetDisabled\"", Browser.Html);

			// A single match hides the navigator.
			Browser.PostBack(Search + "ddlSearchBy", "ObjectValue", Search + "txtValue", "dash_Home", Search + "bSearch", "Search");
			Assert.Equal("dash_Home", Rows(Browser));
			Assert.DoesNotContain("tblNavigator", Browser.Html);

			// No match shows the error label and no rows.
			Browser.PostBack(Search + "ddlSearchBy", "Name", Search + "txtValue", "zzz", Search + "bSearch", "Search");
			Assert.Equal("", Rows(Browser));
			Assert.Contains("lblError\">No object matches the search.</span>", Browser.Html);

			// A search for "[" leaves the full list of 17.
			Browser.PostBack(Search + "ddlSearchBy", "Name", Search + "txtValue", "[", Search + "bSearch", "Search");
			Assert.Equal("Items 1 - 5 Of 17", PageInfo(Browser));

			// Refresh clears the search, so the navigator pages all 17: the last page holds 16 and
			// 17, and Previous from there shows 11 to 15.
			Browser.PostBack(Search + "bRefresh", "Refresh");
			Browser.Click(Navigator + "ibLastPage");
			Assert.Equal("Items 16 - 17 Of 17", PageInfo(Browser));
			Browser.Click(Navigator + "ibPrevPage");
			Assert.Equal("Items 11 - 15 Of 17", PageInfo(Browser));
			Browser.Click(Navigator + "ibFirstPage");
			Assert.Equal("Items 1 - 5 Of 17", PageInfo(Browser));
			Assert.DoesNotContain("lblError\">No object", Browser.Html);
		}

		[Fact]
		public void AHeaderClickSortsAndASecondOneFlips()
		{
			Browser Browser = Open();
			Assert.Contains(">ID↓</a>", Browser.Html);

			// Posting the Object header link sorts by that column; the arrow moves from ID to
			// Object.
			Browser.PostBack("__EVENTTARGET", Grid + "ctl00$ctl01");
			Assert.Contains(">Object↓</a>", Browser.Html);
			Assert.Contains(">ID</a>", Browser.Html);
			Assert.Equal("__Shared__,dash_About,dash_Data,dash_Home,dash_Private", Rows(Browser));

			// A second click on the same header flips to descending order.
			Browser.PostBack("__EVENTTARGET", Grid + "ctl00$ctl01");
			Assert.Contains(">Object↑</a>", Browser.Html);
			Assert.Equal("wp_Welcome,wp_Secret,wp_Objects,wp_News,wp_Links", Rows(Browser));
		}

		[Fact]
		public void OrganizeAndWebPartCommandsReachTheirParts()
		{
			Browser Browser = Open();
			// Only wp_Objects renders an organize button; wp_Banner has none.
			Assert.Contains("name=\"wp_Objects$ibOrganize\"", Browser.Html);
			Assert.DoesNotContain("wp_Banner$ibOrganize", Browser.Html);

			Browser.Click("wp_Objects$ibOrganize");
			Assert.Contains("lblStatus\">Organize: search, sort and page the list", Browser.Html);

			// This event target selects the row for dash_About, reported in the status label.
			Browser.PostBack("__EVENTTARGET", Grid + "ctl03$ctl00");
			Assert.Contains("lblStatus\">Selected dash_About</span>", Browser.Html);

			// The help link switches the page to the About dashboard, whose first cell holds the
			// part's help, and the Home text is gone.
			Browser.PostBack("__EVENTTARGET", "wp_Objects$WP$lbHelp");
			Assert.Equal("About", Browser.Heading);
			Assert.Contains("The objects of the workspace", Browser.Cell(1));
			Assert.DoesNotContain("A portal kernel on ASP.NET Web Forms.", Browser.Html);

			// The switched dashboard lasts across postbacks, not into a new request.
			Browser.PostBack();
			Assert.Equal("About", Browser.Heading);
			Browser.Get("default.aspx?ID=dash_Home");
			Assert.Equal("Home", Browser.Heading);
		}
	}
}
