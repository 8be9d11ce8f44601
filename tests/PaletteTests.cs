/*
 * Tests Palette editing on the repository's default palette file, and, inside a SiteHost site, the
 * portal's current palette and the Color.asp rules DesignManager.RefreshPalette writes from it.
 */
using System.IO;
using MelraLin.Design;
using MelraLin.Utils;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// Palettes: load, edit, save; the portal's palette and the style rules made from it.
	/// </summary>
	public class PaletteTests
	{
		static string Describe(Palette Palette)
		{
			string Result = "";
			foreach (PaletteClass Class in Palette.Classes)
				Result += Class.ID + "/" + Class.Name + "/" + Class.Color + "/" + Class.BGColor + ";";
			return Result;
		}

		[Fact]
		public void APaletteIsLoadedEditedAndSavedBack()
		{
			Palette Palette = new Palette(Path.Combine(SiteHost.RepositoryDir, "site", "UI", "Palettes", "Default.xml"));
			Assert.Equal("WPTitlePlain/Part title/#ffffff/#336699;Banner/Banner/#333333/#eeeeee;TitleLink/TitleLink/#336699/;", Describe(Palette));

			// The four-argument AddClass sets name, color and background, while the shorter forms
			// leave the name empty. Link is added twice, RemoveClass takes away one entry, and the
			// blue one remains.
			Palette.AddClass("Note", "Notes", "red", "white");
			Palette.AddClass("Warn", "orange", "black");
			Palette.AddClass("Link", "blue");
			Palette.AddClass("Link", "navy");
			Assert.True(Palette.RemoveClass("Link"));
			Assert.False(Palette.RemoveClass("Missing"));
			Assert.True(Palette.RemoveClass("Banner"));
			string Saved = Path.GetTempFileName();
			Assert.True(Palette.Save(Saved));

			string Expected = "WPTitlePlain/Part title/#ffffff/#336699;TitleLink/TitleLink/#336699/;Note/Notes/red/white;Warn//orange/black;Link//blue/;";
			Assert.Equal(Expected, Describe(Palette));
			Assert.Equal(Expected, Describe(new Palette(Saved)));
			Palette.Clear();
			Assert.Empty(Palette.Classes);
			// Save returns false rather than throwing when the target folder does not exist.
			Assert.False(Palette.Save(Path.Combine(Saved, "no-folder", "x.xml")));
		}

		static string[] CurrentAndRefresh()
		{
			DesignManager.RefreshPalette();
			return new[] { Describe(Palette.Current) };
		}

		[Fact]
		public void ThePortalsPaletteBecomesStyleRules()
		{
			SiteHost Host = SiteHost.Create();
			string[] Result = Host.Run(CurrentAndRefresh);

			Assert.StartsWith("WPTitlePlain/Part title/#ffffff/#336699;Banner/", Result[0]);
			// Each class becomes a rule with color and background-color; an empty background, as
			// for TitleLink, leaves that declaration out.
			Assert.Equal(".WPTitlePlain { color: #ffffff; background-color: #336699; }\n.Banner { color: #333333; background-color: #eeeeee; }\n.TitleLink { color: #336699; }\n",
				File.ReadAllText(Path.Combine(Host.SiteDir, "Settings", "Color.asp")));
		}
	}
}
