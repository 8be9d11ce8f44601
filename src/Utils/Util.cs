using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using System.Text.RegularExpressions;


namespace MelraLin.Utils
{
	/// <summary>
	/// Summary description for Util.
	/// </summary>

	public enum SortDirection {	Ascending, Descending }

	public enum SortPosition { Before, After }

	/// <summary>
	/// Reads the browser and OS from a user agent string. Only strings beginning with "Mozilla/4.0"
	/// are parsed; otherwise both stay null.
	/// </summary>
	public class UserAgent
	{
		protected string _OS;
		public string OS
		{
			get { return _OS; }
			set { _OS = value; }
		}

		protected string _Browser;
		public string Browser
		{
			get { return _Browser; }
			set { _Browser = value; }
		}

		protected string _UserAgentStr;
		public UserAgent(string _UserAgentStr)
		{
			this._UserAgentStr = _UserAgentStr;
			ParseUserAgentStr();
		}

		protected void ParseUserAgentStr()
		{
			if (_UserAgentStr.StartsWith("Mozilla/4.0"))
			{
				// Throws if there is no "(". The text from "(" on is split at each ";" and at the
				// closing ")", so the token after the first semicolon becomes the Browser.
				string info = _UserAgentStr.Substring(_UserAgentStr.IndexOf("("));
				Regex r = new	Regex(@"(?<1>.*?)[;)]");
				MatchCollection mcol = r.Matches(info);

				ArrayList ts = new ArrayList();

				for (int i = 0; i < mcol.Count; i++)
				{
					string v = mcol[i].Groups["1"].Value;
					ts.Add(v);
				}

				// Needs at least three segments.
				if (ts.Count >= 3)
				{
					Browser = ts[1].ToString().Trim();
					OS = ts[2].ToString().Trim();
				}
			}
		}
	}
}
