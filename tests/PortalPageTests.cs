/*
 * Drives the running portal over HTTP through the PortalStack fixture, which the "Portal stack"
 * collection shares. Each test makes a Browser with its own cookie jar and last page, so cookies
 * and postbacks do not leak between tests. Pages are checked by status, h1 heading, layout cell
 * and raw markup. The cases cover zones and breadcrumbs, choosing a dashboard from the query,
 * redirects, minimize postbacks, language cookies, paths holding a tilde, and parts that fail to
 * load.
 */
using System.Net;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The start page over HTTP, as a browser sees it.
	/// </summary>
	[Collection("Portal stack")]
	public class PortalPageTests
	{
		/// <summary>
		/// xUnit injects this from the collection fixture, so one started stack serves every test
		/// in the collection.
		/// </summary>
		readonly PortalStack Stack;

		public PortalPageTests(PortalStack Stack)
		{
			this.Stack = Stack;
		}

		[Fact]
		public void HomeDrawsItsPartsInTheirZonesWithTheSharedOne()
		{
			Browser Browser = new Browser(Stack);
			Browser.Get("default.aspx");

			Assert.Equal(HttpStatusCode.OK, Browser.Status);
			Assert.Contains("<title>Home</title>", Browser.Html);
			Assert.Equal("Home", Browser.Heading);
			Assert.Contains("class=\"PortalLayout\"", Browser.Html);
			// Cell(n) cuts the markup from one layout cell to the next. Here the banner is in the
			// first cell, News and Welcome in that order in the second, and Links in the third,
			// while the hidden part is not rendered.
			Assert.Contains("wp_Banner_WPZone", Browser.Cell(0));
			string Main = Browser.Cell(1);
			Assert.True(Main.IndexOf("wp_News_WPZone") >= 0 && Main.IndexOf("wp_News_WPZone") < Main.IndexOf("wp_Welcome_WPZone"));
			Assert.Contains("<span id=\"wp_Welcome_lblTitle\">Welcome</span>", Main);
			Assert.Contains("Welcome to the demo portal.", Main);
			Assert.Contains("wp_Links_WPZone", Browser.Cell(2));
			Assert.DoesNotContain("wp_Hidden", Browser.Html);
			Assert.Contains("src=\"/Portal/Images/Kernel/minus.gif\"", Browser.Html);
			Assert.Contains("You are here: <a class='TitleLink' href='default.aspx?ID=dash_Home' title='Home'>Home</a></div>", Browser.Html);
		}

		/// <summary>
		/// A dashboard is chosen by ID, name or dbname, or by a part's ID, which leads to the
		/// dashboard holding that part. An unknown ID falls back to Home. An HV_HtmlFile value
		/// changes which file the viewer shows.
		/// </summary>
		[Theory]
		[InlineData("default.aspx?ID=dash_About", "About")]
		[InlineData("default.aspx?name=About", "About")]
		[InlineData("default.aspx?dbname=About", "About")]
		[InlineData("default.aspx?wpID=wp_Catalog", "Home/Products")]
		[InlineData("default.aspx?ID=dash_Unknown", "Home")]
		[InlineData("default.aspx?name=About&HV_HtmlFile=News.html", "About")]
		public void TheRequestPicksTheDashboard(string Path, string Heading)
		{
			Browser Browser = new Browser(Stack);
			Browser.Get(Path);

			Assert.Equal(Heading, Browser.Heading);
			if (Path.Contains("HV_HtmlFile"))
				Assert.Contains("No news today.", Browser.Cell(1));
		}

		[Fact]
		public void AChildDashboardShowsTheWayHomeAndAnUnreadableOneRedirects()
		{
			Browser Browser = new Browser(Stack);
			Browser.Get("default.aspx?ID=dash_Products");
			Assert.Contains("<a class='TitleLink' href='default.aspx?ID=dash_Home' title='Home'>Home</a> <label class='TitleLink'>&gt;</label> ", Browser.Html);
			Assert.Contains("<a class='TitleLink' href='default.aspx?ID=dash_Products' title='Products'>Products</a></div>", Browser.Html);
			Assert.Contains("The product catalog.", Browser.Html);

			// A dashboard the visitor may not read answers 302 to dash_SessionExpired without its
			// content, and that target page is headed "Not available".
			Browser.Get("default.aspx?ID=dash_Private");
			Assert.Equal(HttpStatusCode.Found, Browser.Status);
			Assert.EndsWith("/Portal/default.aspx?ID=dash_SessionExpired", Browser.Location);
			Assert.DoesNotContain("Only for those who may read it.", Browser.Html);
			Browser.Get("default.aspx?ID=dash_SessionExpired");
			Assert.Equal("Not available", Browser.Heading);
		}

		[Fact]
		public void TheMinimizeButtonHidesTheContentAndBringsItBack()
		{
			Browser Browser = new Browser(Stack);
			Browser.Get("default.aspx");

			// Click posts back the page's hidden fields plus the button's .x/.y coordinates. The
			// first click hides the News content and swaps in the Maximize image, the other parts
			// stay, and a second click restores it.
			Browser.Click("wp_News$ibMinimize");
			Assert.DoesNotContain("No news today.", Browser.Html);
			Assert.Contains("title=\"Maximize\" src=\"/Portal/Images/Kernel/plus.gif\"", Browser.Html);
			Assert.Contains("Welcome to the demo portal.", Browser.Html);

			Browser.Click("wp_News$ibMinimize");
			Assert.Contains("No news today.", Browser.Html);
			Assert.Contains("id=\"wp_News_ibMinimize\" title=\"Minimize\" src=\"/Portal/Images/Kernel/minus.gif\"", Browser.Html);
		}

		[Theory]
		[InlineData("1031", "Startseite", "Sie sind hier:")]
		[InlineData("1049", "Home", "You are here:")]
		public void TheLanguageCookiePicksAWorkspaceLanguage(string Cookie, string Heading, string YouAreHere)
		{
			Browser Browser = new Browser(Stack);
			// The cookie is scoped to the stack's base URL so that it goes with the request.
			Browser.Cookies.Add(new System.Uri(Stack.Url), new Cookie("Portal_CurrentLanguage", Cookie));
			Browser.Get("default.aspx");

			Assert.Equal(Heading, Browser.Heading);
			Assert.Contains("<div class=\"TitleLinks\">" + YouAreHere, Browser.Html);
		}

		[Fact]
		public void APathHoldingTildeServesTheApplicationRootPage()
		{
			Browser Browser = new Browser(Stack);
			// Everything up to and including the tilde is dropped, so the About dashboard is
			// served from the application root.
			Browser.Get("any/where/~/default.aspx?ID=dash_About");

			Assert.Equal(HttpStatusCode.OK, Browser.Status);
			Assert.Equal("About", Browser.Heading);
		}

		[Fact]
		public void PartsThatFailToLoadShowTheirErrorsAndStylesAreReplaced()
		{
			Browser Browser = new Browser(Stack);
			// dash_Broken is added by the stack: a part with a missing component in the first zone
			// and a part with a missing skin in the second. Each part's error is shown in its own
			// cell.
			Browser.Get("default.aspx?ID=dash_Broken");

			Assert.Contains("Error Loading Control:", Browser.Cell(1));
			Assert.Contains("Error Loading WebSnippet: <b>No skin</b> (wp_NoSkin)", Browser.Cell(2));
			Assert.Contains("<b>Error</b>: Loading StyleSheet [Missing]", Browser.Cell(2));

			// The title and zone markup use the Plain preset, and no "Style." class name is left
			// in the page.
			Assert.Contains("<p class=\"WPTitlePlain\"><img src=\"Images/Kernel/part.gif\" alt=\"\" class=\"WPTitlePlain\" /> Demo Portal</p>", Browser.Cell(0));
			Assert.Contains("<div class='WPZonePlain'>", Browser.Html);
			Assert.Contains("<div style='padding:2px'>", Browser.Html);
			Assert.DoesNotContain("Style.", Browser.Html);
		}
	}
}
