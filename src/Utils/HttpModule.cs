/*
 * An HTTP module that rewrites any request path containing "~/", resolving what follows the first
 * occurrence against the application root. The rewrite is hooked on BeginRequest; the EndRequest
 * handler and Dispose do nothing.
 */
using System;
using System.Web;
using System.Web.UI;

namespace MelraLin.Utils
{
	public class HttpModule: IHttpModule
	{
		public const string appPattern = "~/";

		public void Init(HttpApplication context)
		{
			context.BeginRequest += new System.EventHandler(Application_BeginRequest);
			context.EndRequest   += new System.EventHandler(Application_EndRequest);
		}

		private void Application_BeginRequest(Object source, EventArgs e)
		{
			HttpContext app = ((HttpApplication)source).Context;
			string      Path = app.Request.Path;
			
			int    PatternPosition = Path.IndexOf(appPattern);
			
			if (PatternPosition != -1)
			{
				// Example: in an application at /app, the path "/x/~/a.aspx" becomes
				// "/app/a.aspx"; at the site root it becomes "/a.aspx".
				Path = VirtualPathUtility.AppendTrailingSlash(app.Request.ApplicationPath) + Path.Substring(PatternPosition+appPattern.Length);
				// RewritePath changes the path the rest of the pipeline serves, while the browser
				// keeps the URL it requested.
				app.RewritePath(Path);
			}
		}


		private void Application_EndRequest(Object source, EventArgs e)
		{
		}

		public void Dispose()
		{
		}
	}
}
