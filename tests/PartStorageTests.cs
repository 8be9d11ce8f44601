/*
 * Runs PartStorage edits inside an in-process site host. Each scenario is a static method that
 * SiteHost.Run executes inside a request whose workspace is already set up. The scenario gathers
 * its observations as strings and returns them, and the test method then asserts them by index.
 * One scenario edits, saves, reloads, replaces data nodes, saves raw XML and deletes. The other
 * shows that the user's language changes the folder prefix only when IsMultyPartStorage is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelraLin.Kernel;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// A part's parameters and data under PartStorage/&lt;SystemPrefix&gt;/&lt;part id&gt;.xml.
	/// </summary>
	public class PartStorageTests
	{
		/// <summary>
		/// Each step appends to Result in a fixed order, so the indices asserted in the test depend
		/// on the order of these Adds.
		/// </summary>
		static string[] EditSaveAndReadBack()
		{
			WebPart Part = Portal.Current.FindWebPartByID("wp_Welcome");
			PartStorage Storage = new PartStorage(Part);
			List<string> Result = new List<string>();
			Result.Add((string)Storage.GetParam("HtmlFile"));
			// Adding a name that already exists throws. Its message becomes Result[1].
			try { Storage.AddParam("HtmlFile", "Other.html"); }
			catch (Exception ex) { Result.Add(ex.Message); }

			Storage.AddParam("Count", 3);
			Storage.AddParam("Visible", true);
			Storage.UpdateParam("HtmlFile", "News.html");
			// Updating a name that is not present adds nothing: after the reload,
			// Exists("Missing") is False.
			Storage.UpdateParam("Missing", 1);
			Storage.DeleteParam("Visible");
			Storage.Save();
			// A fresh PartStorage sees the edits only because Save ran first. The expected
			// "News.html|3|Int32|True|False" shows that Count keeps its Int32 type and that the
			// deleted Visible reads back as null.
			PartStorage Again = new PartStorage(Part);
			Result.Add(Again.GetParam("HtmlFile") + "|" + Again.GetParam("Count") + "|" + Again.GetParam("Count").GetType().Name + "|" + (Again.GetParam("Visible") == null) + "|" + Again.Exists("Missing"));

			// The second ChangeNode replaces the first rather than adding to it: one Note with
			// "second" remains, and the parameters survive ("1|second|News.html").
			Again.ChangeNode("<Note>first</Note>");
			Again.ChangeNode("<Note>second</Note>");
			PartStorage Changed = new PartStorage(Part);
			Result.Add(Changed.xnDataSection.SelectNodes("Note").Count + "|" + Changed.xnDataSection.SelectSingleNode("Note").InnerText + "|" + Changed.GetParam("HtmlFile"));

			// Saving raw XML replaces the stored content. With two Params named A, the later
			// String one ("five") is what reads back.
			Storage.Save("<Parameters><Param name=\"A\" type=\"Int32\">5</Param><Param name=\"A\" type=\"String\">five</Param></Parameters>");
			Result.Add("" + new PartStorage(Part).GetParam("A"));
			Result.Add(Storage.GetPath());
			Storage.Delete();
			// After Delete the file is gone, and a new storage on the same part starts with zero
			// parameters.
			Result.Add(File.Exists(Storage.GetPath()) + "|" + new PartStorage(Part).Parameters.Count);
			return Result.ToArray();
		}

		[Fact]
		public void ParametersAndDataAreEditedSavedAndReadBack()
		{
			SiteHost Host = SiteHost.Create();
			string[] Result = Host.Run(EditSaveAndReadBack);

			Assert.Equal("Welcome.html", Result[0]);
			Assert.Equal("This Parameter just exist in the PartStorage.", Result[1]);
			Assert.Equal("News.html|3|Int32|True|False", Result[2]);
			Assert.Equal("1|second|News.html", Result[3]);
			Assert.Equal("five", Result[4]);
			// EN is the system prefix of the English language that SiteHost.Run sets for the user.
			Assert.Equal(Path.Combine(Host.SiteDir, "PartStorage", "EN", "wp_Welcome.xml"), Result[5]);
			Assert.Equal("False|0", Result[6]);
		}

		static string[] LanguageFolders()
		{
			Language German = new Language();
			German.Identifier = 1031;
			German.SystemPrefix = LanguageSet.GetSystemPrefix(1031);
			User.Current.Language = German;
			WebPart Part = Portal.Current.FindWebPartByID("wp_News");
			string Shared = new PartStorage(Part).Prefix;
			// The flag is set back to false before returning, so the part is left as it was found.
			Part.IsMultyPartStorage = true;
			string Own = new PartStorage(Part).Prefix;
			Part.IsMultyPartStorage = false;
			return new[] { Shared, Own };
		}

		[Fact]
		public void OnlyMultiLanguagePartsReadTheUsersLanguageFolder()
		{
			// Although the user is German, the shared storage stays in EN. Only the multi-storage
			// part uses DE.
			Assert.Equal(new[] { "EN", "DE" }, SiteHost.Create().Run(LanguageFolders));
		}
	}
}
