using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace MelraLin.Tests
{
	/// <summary>
	/// The portal as its users reach it: start.sh on a copy of site/ with free loopback ports
	/// (nginx, fastcgi-mono-server4, the SQL Server stand-in), stopped by stop.sh. The copy holds
	/// one more dashboard, dash_Broken, with a part whose component is missing and a part whose
	/// skin is missing; the database gets a second language, German (1031).
	/// </summary>
	public class PortalStack : IDisposable
	{
		public readonly string SiteDir, RunDir, Url;
		public readonly int DatabasePort;

		public PortalStack()
		{
			SiteDir = SiteHost.CopySite();
			string Content = Path.Combine(SiteDir, "Settings", "content.xml");
			File.WriteAllText(Content, File.ReadAllText(Content).Replace("</Dashboards>",
				"<Dashboard id=\"dash_Broken\" oid=\"0\"><Name>Broken</Name>"
				+ "<WebPart id=\"wp_NoComponent\" zone=\"1\"><Name>Missing</Name><Titles><Title lang=\"EN\">No component</Title></Titles><ShowTitle>1</ShowTitle><Path>Missing.ascx</Path></WebPart>"
				+ "<WebPart id=\"wp_NoSkin\" zone=\"2\"><Name>HtmlViewer</Name><Titles><Title lang=\"EN\">No skin</Title></Titles><StyleSheet>Missing</StyleSheet><Path>HtmlViewer.ascx</Path></WebPart>"
				+ "</Dashboard></Dashboards>"));
			RunDir = SiteDir + "-run";
			DatabasePort = FreePort();
			int Port = FreePort();
			Url = "http://127.0.0.1:" + Port + "/Portal/";

			ProcessStartInfo Start = new ProcessStartInfo("bash", "start.sh");
			Start.WorkingDirectory = SiteHost.RepositoryDir;
			Start.UseShellExecute = false;
			Start.RedirectStandardOutput = true;
			Start.EnvironmentVariables["PORT"] = Port.ToString();
			Start.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
			Start.EnvironmentVariables["DB_PORT"] = DatabasePort.ToString();
			Start.EnvironmentVariables["SITE_DIR"] = SiteDir;
			Start.EnvironmentVariables["RUN_DIR"] = RunDir;
			using (Process Starting = Process.Start(Start))
			{
				string Output = Starting.StandardOutput.ReadToEnd();
				if (!Starting.WaitForExit(120000) || Starting.ExitCode != 0)
					throw new Exception("start.sh failed: " + Output);
			}
			using (SqlConnection Connection = OpenDatabase())
				new SqlCommand("INSERT INTO Am_tbLanguage (LanguageID, WorkspaceID, Name, Identifier, Prefix, IsDefault) VALUES (2, 1, 'Deutsch', 1031, 'de', 0)", Connection).ExecuteNonQuery();
		}

		public SqlConnection OpenDatabase()
		{
			SqlConnection Connection = new SqlConnection("server=127.0.0.1," + DatabasePort + ";database=IxdaTo;uid=sa;pwd=test;");
			Connection.Open();
			return Connection;
		}

		static int FreePort()
		{
			TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
			Listener.Start();
			int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
			Listener.Stop();
			return Port;
		}

		public void Dispose()
		{
			ProcessStartInfo Stop = new ProcessStartInfo("bash", "stop.sh");
			Stop.WorkingDirectory = SiteHost.RepositoryDir;
			Stop.UseShellExecute = false;
			Stop.EnvironmentVariables["RUN_DIR"] = RunDir;
			using (Process Stopping = Process.Start(Stop))
				Stopping.WaitForExit(30000);
		}
	}

	[CollectionDefinition("Portal stack")]
	public class PortalStackCollection : ICollectionFixture<PortalStack>
	{
	}

	/// <summary>
	/// A browser session: a cookie jar, the last page, and postbacks of its form.
	/// </summary>
	public class Browser
	{
		readonly string BaseUrl;
		public readonly CookieContainer Cookies = new CookieContainer();
		public string Html = "";
		public HttpStatusCode Status;
		public string Location;

		public Browser(PortalStack Stack)
		{
			BaseUrl = Stack.Url;
		}

		public string Get(string Path)
		{
			return Send(Path, null);
		}

		/// <summary>
		/// Posts the last page's hidden fields back with the given fields, as a click would.
		/// </summary>
		public string PostBack(params string[] NamesAndValues)
		{
			Dictionary<string, string> Fields = new Dictionary<string, string>();
			foreach (Match Hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				Fields[Hidden.Groups[1].Value] = WebUtility.HtmlDecode(Hidden.Groups[2].Value);
			for (int i = 0; i < NamesAndValues.Length; i += 2)
				Fields[NamesAndValues[i]] = NamesAndValues[i + 1];
			StringBuilder Body = new StringBuilder();
			foreach (KeyValuePair<string, string> Field in Fields)
				Body.Append(Body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(Field.Key)).Append('=').Append(Uri.EscapeDataString(Field.Value));
			return Send("default.aspx", Body.ToString());
		}

		/// <summary>
		/// The postback of an image button: its name with click coordinates.
		/// </summary>
		public string Click(string ButtonName)
		{
			return PostBack(ButtonName + ".x", "1", ButtonName + ".y", "1");
		}

		string Send(string Path, string Body)
		{
			HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(BaseUrl + Path);
			Request.CookieContainer = Cookies;
			Request.AllowAutoRedirect = false;
			Request.Timeout = 60000;
			if (Body != null)
			{
				Request.Method = "POST";
				Request.ContentType = "application/x-www-form-urlencoded";
				byte[] Bytes = Encoding.UTF8.GetBytes(Body);
				using (Stream Stream = Request.GetRequestStream()) Stream.Write(Bytes, 0, Bytes.Length);
			}
			HttpWebResponse Response;
			try { Response = (HttpWebResponse)Request.GetResponse(); }
			catch (WebException ex) when (ex.Response != null) { Response = (HttpWebResponse)ex.Response; }
			using (Response)
			using (StreamReader Reader = new StreamReader(Response.GetResponseStream()))
			{
				Status = Response.StatusCode;
				Location = Response.Headers["Location"];
				Html = Reader.ReadToEnd();
			}
			return Html;
		}

		/// <summary>
		/// The markup of one layout cell, up to the next cell or the end of the layout.
		/// </summary>
		public string Cell(int Zone)
		{
			int Start = Html.IndexOf("<td id=\"Cell_" + Zone + "\"");
			Assert.True(Start >= 0, "no Cell_" + Zone);
			int End = Html.IndexOf("<td id=\"Cell_", Start + 1);
			return Html.Substring(Start, (End < 0 ? Html.Length : End) - Start);
		}

		public string Heading
		{
			get { return Regex.Match(Html, "<h1 class=\"Title\">(.*?)</h1>").Groups[1].Value; }
		}
	}
}
