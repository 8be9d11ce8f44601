using System.Web;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using MelraLin.Kernel;

namespace MelraLin.Design
{
	/// <summary>
	/// Summary description for DesignManager.
	/// </summary>
	public class DesignManager
	{
		public DesignManager()
		{
		}

		/// <summary>
		/// Rebuilds Color.asp by running the selected palette's XML through Palette.xsl;
		/// FileMode.Create truncates any existing output before the transform writes.
		/// </summary>
		public static void RefreshPalette()
		{
			// get portal settings
			string strPalette = Portal.Current.PaletteName;
			string strWorkspaceRoot = Settings.WorkspaceRoot;
			HttpServerUtility Server = HttpContext.Current.Server;

			// compose file paths
			string PaletteFile = Server.MapPath(strWorkspaceRoot + Settings.PalettesPath + strPalette + ".xml");
			string ColorsFile = Server.MapPath(strWorkspaceRoot + Settings.PortalSettingsPath + "Palette.xsl");
			string ColorASP = Server.MapPath(strWorkspaceRoot + Settings.PortalSettingsPath + "Color.asp");

			// load palette Xml data source
			XmlDocument PaletteDoc = new XmlDocument();
			// With no resolver, external entities and DTD references in the palette file are not
			// fetched.
			PaletteDoc.XmlResolver = null;
			PaletteDoc.Load(PaletteFile);
			
			//load the Xslt file
			XslTransform myXslTransform = new XslTransform();
			myXslTransform.Load(ColorsFile);

			//create the output stream
			FileStream fsRefresh = new FileStream(ColorASP, FileMode.Create, FileAccess.Write);
			try
			{
				//do the actual transform of Xml
				myXslTransform.Transform(PaletteDoc, null, fsRefresh);
			}
			finally
			{
				// Closing in finally releases the output file even when the transform throws,
				// though a partial file may remain.
				fsRefresh.Close();
			}
		}
	}
}
