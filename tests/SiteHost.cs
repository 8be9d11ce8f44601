using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using MelraLin.Kernel;

namespace MelraLin.Tests
{
	/// <summary>
	/// Runs code inside an ASP.NET application hosted in-process on a fresh copy of site/, with a
	/// request context (MapPath, Session, Cache, Trace) and the workspace readied the way the start
	/// page readies it: Settings.SetDefault(), English as the only language, the database server
	/// taken from PORTAL_DB_SERVER (set by tests/run to the stand-in it starts).
	/// </summary>
	public class SiteHost : MarshalByRefObject
	{
		public static string RepositoryDir
		{
			get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..")); }
		}

		public static string DatabaseServer
		{
			get { return Environment.GetEnvironmentVariable("PORTAL_DB_SERVER") ?? "(local)"; }
		}

		public static SqlConnection OpenDatabase()
		{
			SqlConnection Connection = new SqlConnection("server=" + DatabaseServer + ";database=IxdaTo;uid=sa;pwd=test;");
			Connection.Open();
			return Connection;
		}

		public static string CopySite()
		{
			string SiteDir = Path.Combine(Path.GetTempPath(), "portal-site-" + Guid.NewGuid().ToString("N"));
			CopyDirectory(Path.Combine(RepositoryDir, "site"), SiteDir);
			Directory.CreateDirectory(Path.Combine(SiteDir, "bin"));
			foreach (string File in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				System.IO.File.Copy(File, Path.Combine(SiteDir, "bin", Path.GetFileName(File)), true);
			return SiteDir;
		}

		static void CopyDirectory(string Source, string Target)
		{
			Directory.CreateDirectory(Target);
			foreach (string File in Directory.GetFiles(Source))
				System.IO.File.Copy(File, Path.Combine(Target, Path.GetFileName(File)));
			foreach (string Folder in Directory.GetDirectories(Source))
				if (Path.GetFileName(Folder) != "bin")
					CopyDirectory(Folder, Path.Combine(Target, Path.GetFileName(Folder)));
		}

		/// <summary>
		/// A host on its own copy of the site; SiteDir says where, for reading what the code wrote.
		/// </summary>
		public static SiteHost Create()
		{
			string SiteDir = CopySite();
			SiteHost Host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/Portal", SiteDir);
			Host.Init(SiteDir, DatabaseServer);
			return Host;
		}

		public string SiteDir;
		string _DatabaseServer;
		HttpSessionStateContainer _Session;

		public void Init(string SiteDir, string DatabaseServer)
		{
			this.SiteDir = SiteDir;
			_DatabaseServer = DatabaseServer;
			_Session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
		}

		/// <summary>
		/// Runs Action in a request for default.aspx?Query; the session lasts for the host's life.
		/// </summary>
		public T Run<T>(Func<T> Action, string Query = "")
		{
			HttpContext Context = new HttpContext(new SimpleWorkerRequest("default.aspx", Query, new StringWriter()));
			SessionStateUtility.AddHttpSessionStateToContext(Context, _Session);
			HttpContext.Current = Context;
			try
			{
				if (Workspace.Current.ID == 0)
				{
					Settings.SetDefault();
					Workspace.Current.Connection.ServerName = _DatabaseServer;
					Language English = new Language();
					English.ID = 1;
					English.Name = "English";
					English.Identifier = 1033;
					English.Prefix = "en";
					English.SystemPrefix = LanguageSet.GetSystemPrefix(1033);
					Workspace.Current.LanguageSet.Languages.Add(English);
					Workspace.Current.LanguageSet.Default = English;
					Workspace.Current.LanguageSet.IsLoaded = true;
					User.Current.Language = English;
				}
				return Action();
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
