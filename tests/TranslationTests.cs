/*
 * Exercises Translation inside a site host. SetCulture turns a Language into the thread's culture,
 * and Translation.Globale gives the global translations for that culture. Translate returns the
 * text for the culture, falls back to the default culture's text, and adds unknown keys to the
 * file with the given default. A second scenario truncates the file to show that a failed load is
 * neither saved over nor kept once the file is readable again.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Xml;
using MelraLin.Kernel;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// Texts looked up in Translations/&lt;name&gt;.xml by culture, with the default culture behind.
	/// </summary>
	public class TranslationTests
	{
		static string[] Lookups()
		{
			// The culture is saved so it can be put back before returning, since it is set on the
			// running thread.
			CultureInfo Original = Thread.CurrentThread.CurrentUICulture;
			Language German = new Language();
			German.Name = "Deutsch";
			German.Identifier = 1031;
			Translation.SetCulture(German);
			string Culture = Thread.CurrentThread.CurrentUICulture.Name;
			Translation Global = Translation.Globale;
			string[] Result = {
				Culture,
				Global.Translate("You_are_here", "?"),
				Global.Translate("nvg_FirstPage", "?"),
				Global.Translate("Added_Key", "Added text"),
				Global.Translate("Added_Key"),
				new Translation("").Translate("Any", "default"),
			};
			// A request in another culture leaves the instance this one holds in German.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
			Translation.Globale.Translate("You_are_here", "?");
			// The instance fetched under German keeps answering in German after the culture
			// changes.
			string Held = Global.Translate("You_are_here", "?");
			// -5 matches no culture, so SetCulture leaves the invariant culture, whose Name is "".
			German.Identifier = -5;
			Translation.SetCulture(German);
			string Invariant = Thread.CurrentThread.CurrentUICulture.Name;
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Original;
			return new[] { string.Join("|", Result), Invariant, Held };
		}

		[Fact]
		public void TextsComeFromTheCurrentCultureThenTheDefaultAndUnknownKeysAreAdded()
		{
			SiteHost Host = SiteHost.Create();
			string[] Result = Host.Run(Lookups);

			Assert.Equal("de-DE|Sie sind hier:|First Page|Added text|Added text|default", Result[0]);
			Assert.Equal("", Result[1]);
			Assert.Equal("Sie sind hier:", Result[2]);
			XmlDocument File = new XmlDocument();
			File.Load(Path.Combine(Host.SiteDir, "Translations", "GlobalTranslations.xml"));
			Assert.Equal("Added text", File.SelectSingleNode("/Items/Item[@name='Added_Key']/en").InnerText);
			Assert.False(System.IO.File.Exists(Path.Combine(Host.SiteDir, "Translations", ".xml")));
		}

		static string[] BrokenFile()
		{
			string FilePath = HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.TranslationsPath + Settings.GlobalTranslationsFileName + ".xml");
			// Cutting the file in half makes its XML unloadable.
			string Whole = File.ReadAllText(FilePath), Half = Whole.Substring(0, Whole.Length / 2);
			File.WriteAllText(FilePath, Half);
			Translation Global = new Translation(Settings.GlobalTranslationsFileName, "en");
			// While the file is broken, lookups return their defaults ("?|u"), and the unknown key
			// is not written over the half file.
			string During = Global.Translate("You_are_here", "?") + "|" + Global.Translate("Unknown_Key", "u");
			string Left = File.ReadAllText(FilePath);
			File.WriteAllText(FilePath, Whole);
			// After the file is restored, the same instance reads it again and gives "You are
			// here:".
			return new[] { During, (Left == Half).ToString(), Global.Translate("You_are_here", "?") };
		}

		[Fact]
		public void AFileThatFailsToLoadIsNotSavedOverAndIsReadAgain()
		{
			Assert.Equal(new[] { "?|u", "True", "You are here:" }, SiteHost.Create().Run(BrokenFile));
		}
	}
}
