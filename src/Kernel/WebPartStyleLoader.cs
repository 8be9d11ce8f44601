using System;
using System.Xml;

namespace MelraLin.Kernel
{
	/// <summary>
	/// CSS and IMG impot from Patterns
	/// </summary>
	public class WebPartStyleLoader
	{
		/// <summary>
		/// Construnctor
		/// </summary>
		/// <param name="WebPartStyleSettings">XmlNode for &lt;WebPartStyle/&gt; node</param>
            public WebPartStyleLoader (XmlNode WebPartStyleSettings)
            {
                  this.WebPartStyleSettings = WebPartStyleSettings;
            }
		
		/// <summary>
		/// XmlNode for &lt;WebPartStyle/&gt; node
		/// </summary>
		protected XmlNode _WebPartStyleSettings = null;
		/// <summary>
		/// XmlNode for &lt;WebPartStyle/&gt; node
		/// </summary>
		public XmlNode WebPartStyleSettings
		{
			get { return this._WebPartStyleSettings; }
			set { this._WebPartStyleSettings = value; }
		}
		// --------------------------------------------------------------------------------
		/// <summary>
			/// Reload and retrieve CSS style value for node "CSSStyle"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		/// <param name="Description">Description value, not used</param>
		public string CSSStyle (string Name, string Description)
		{	return GetCssStyleParam ("CSSStyle", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
			/// Reload and retrieve CSS class value for node "CSSClass"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		/// <param name="Description">Description value, not used</param>
		public string CSSClass (string Name, string Description)
		{	return GetCssStyleParam ("CSSClass", Name);
		}
		// --------------------------------------------------------------------------------
	/// <summary>
		/// Reload and retrieve CSS style value for node "IMG"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		/// <param name="Description">Description value, not used</param>
		public string IMG (string Name, string Description)
		{	return GetCssStyleParam ("IMG", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve CSS style value for node "Font"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		/// <param name="Description">Description value, not used</param>
		public string Font (string Name, string Description)
		{	return GetCssStyleParam ("Font", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve IMG URL value for node "IMGUrl"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		/// <param name="Description">Description value, not used</param>
		public string IMGUrl (string Name, string Description)
		{	return GetCssStyleParam ("IMGUrl", Name);
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve CSS style value for node "CSSStyle"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		public string CSSStyle (string Name)
		{
			// The Description overloads give the same result; all of these only select the type
			// passed to GetCssStyleParam.
			return GetCssStyleParam ("CSSStyle", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve CSS class value for node "CSSClass"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		public string CSSClass (string Name)
		{
			return GetCssStyleParam ("CSSClass", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve CSS style value for node "IMG"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		public string IMG (string Name)
		{
			return GetCssStyleParam ("IMG", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve CSS style value for node "Font"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		public string Font (string Name)
		{
			return GetCssStyleParam ("Font", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve IMG URL value for node "IMGUrl"
		/// </summary>
		/// <param name="Name">Name of required parameter</param>
		public string IMGUrl (string Name)
		{
			return GetCssStyleParam ("IMGUrl", Name);
		}
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Reload and retrieve CSS style\ class\ img url parameter value for node node
		/// </summary>
		/// <param name="Type">Required value of the "type" attribute</param>
		/// <param name="Name">Node name</param>
		/// <returns>From WebPartStyleSettings: text of the first element NAME that has no "type" attribute or has the requested type; empty string otherwise</returns>
		public string GetCssStyleParam (string Type, string Name)
		{
			// With no settings node every lookup yields an empty string, so callers never see
			// null.
			if (WebPartStyleSettings == null)
				return "";
                  // Name is used as an XPath expression relative to the settings node, so it may
                  // hold a path, not only an element name.
                  XmlNodeList Nodes = WebPartStyleSettings.SelectNodes (Name);
                  if (Nodes.Count == 0)
						return "";
                        // Document order decides: the first untyped element wins even when a later
                        // one matches Type exactly, so untyped entries act as a catch-all only
                        // when placed after the typed ones.
                        foreach (XmlElement El in Nodes)
						{
							if (El.Attributes ["type"] == null)
								return El.InnerText;
							// The type comparison is ordinal and case-sensitive; "cssstyle" does
							// not match "CSSStyle".
							if (El.Attributes ["type"].Value == Type)
								return El.InnerText;
						}
                  // Reached when every element carries a type that differs from the requested one.
                  return "";
		}
		// --------------------------------------------------------------------------------
		
	}
}
