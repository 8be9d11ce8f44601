using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using MelraLin.Layout.Container;

namespace MelraLin.Kernel {
/* LayoutLoader class instances are used to load a selected predefined layout of a
 * portal. This class is used by Portal class - when started.
 */
	public class LayoutLoader {
		protected LayoutContainer _LayoutContainer;

		public LayoutContainer LayoutContainer {
			get {return _LayoutContainer;}
			set {_LayoutContainer = value;}
		}

		public static LayoutLoader Current {
			get {
				// Get current instance from App Cache and return
				string Key = "MelraLin.Kernel.LayoutLoader" + CUtil.GetWorkspaceName();
				LayoutLoader Current = (LayoutLoader)HttpContext.Current.Cache[Key];
				if (Current == null) {
					// The loader is built before it is inserted, so concurrent first requests may
					// each build one and the last insert stays.
					Current = new LayoutLoader();
					// Create new dependency
					string File = HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.PortalSettingsPath + Settings.PortalBuilderContentFile);
					// Create cache dependency
					string RessourceFile = HttpContext.Current.Server.MapPath(Settings.PortalStylesPath + Portal.Current.StyleSet + ".xml");
					
					// The entry is dropped when the content file or the style file changes, and
					// the next access rebuilds it.
					CacheDependency Dependency = new CacheDependency(new string[] {File, RessourceFile});
					HttpContext.Current.Cache.Insert(Key, Current, Dependency);
				}
				
				return Current;
			}
		}
		
// Default Constructor - loads default portal layout file and style
		public LayoutLoader() {
			
			XmlDocument doc = new XmlDocument();
			doc.Load(HttpContext.Current.Server.MapPath(Settings.PortalStylesPath + Portal.Current.StyleSet + ".xml"));

			Init(doc.DocumentElement);
		}
		
// Loads from current xml node
		public LayoutLoader(XmlNode xnNode) {
			// Init rewrites the given node's inner XML in place.
			Init(xnNode);
		}
		
// Init Layout Root
		protected void Init(XmlNode xnNode) {
			// Set portal default values
			xnNode.InnerXml = xnNode.InnerXml.Replace("%portalstyle%", Portal.Current.StyleFrame);
			// Replacement values go in as raw XML text, so markup in a value becomes part of the
			// layout document.
			xnNode.InnerXml = xnNode.InnerXml.Replace("%headerstyle%", Portal.Current.HeaderStyle);
			xnNode.InnerXml = xnNode.InnerXml.Replace("%header%", Settings.WorkspaceRoot + Settings.UserImagesPath + "header.jpg");

			HttpContext.Current.Trace.Warn("[Kernel]", "Loading " + Portal.Current.HeaderStyle + " header.");
			// Create root container
			_LayoutContainer = new LayoutContainer(xnNode);
		}
	}
}
