/*
 * Draws one dashboard into a page. It builds the current layout's HTML table, puts it in the
 * loader's placeholder, and loads a container control for each visible, readable web part into the
 * table cell of that part's zone. Dashboard, Loader and PermissionLoader must be set before
 * LoadDashboardContainer runs; DashboardLoader sets them right after construction. Read permission
 * is checked through the permission loader, first for the dashboard and then for each part. A part
 * that fails to load is replaced by an inline error table, so the rest of the page still draws.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using MelraLin.Kernel;
using MelraLin.Layout.Container;
using MelraLin.Utils;


namespace MelraLin.Kernel
{
	public class DashboardLayout
	{
		protected IPermissionLoader		_PermissionLoader;
		protected PermissionItem		_Permission;
		protected Dashboard				_Dashboard;
		protected DashboardLoader		_Loader;
		protected Control				_DashboardContainer;
		protected Portal				_Portal;
		protected MelraLin.Layout.Container.Layout	_CurrentLayout;
		
		public IPermissionLoader PermissionLoader
		{
			set
			{
				_PermissionLoader		=	value;
			}
			get
			{
				return _PermissionLoader;
			}
		}
		public PermissionItem Permission
		{
			set
			{
				_Permission			=	value;
			}
			get
			{
				return	_Permission;
			}
		}

		public Dashboard Dashboard
		{
			set
			{
				_Dashboard			=	value;
			}
			get
			{
				return	_Dashboard;
			}
		}
		public DashboardLoader Loader
		{
			set
			{
				_Loader				=	value;
			}
			get
			{
				return _Loader;
			}
		}
		public Control DashboardContainer
		{
			set
			{
				_DashboardContainer			=	value;
			}
			get
			{
				return	_DashboardContainer;
			}
		}
		protected Page		Page;
		protected System.Web.TraceContext	Trace;	
		public DashboardLayout(Page Page)
		{
			this.Page					=	Page;
			Trace						=	HttpContext.Current.Trace;
			_Portal		    			=	Portal.Current;
			// Portal and layout are captured once here; later changes to Portal.Current or
			// LayoutLoader.Current are not seen by this instance.
			this._CurrentLayout			=	LayoutLoader.Current.LayoutContainer.Layout;
		}
		
		/// <summary>
		/// The permission loader is opened and closed around the draw, also when the draw throws;
		/// an Open failure is only traced, and the load goes on.
		/// </summary>
		public bool LoadDashboardContainer()
		{
			bool isLoaded	=	false;
			try
			{
				_PermissionLoader.Open();
			}
			catch(Exception ex)
			{
				Trace.Warn("[Kernel]", "PermissionLoader: " + ex.Message);
			}
			
			try
			{
				LayoutLoader.Current.LayoutContainer.Mode	=	LayoutMode.Default;
				_DashboardContainer							=	_CurrentLayout.GetHtmlTable();
				_Loader.phDashboard.Controls.Add(_DashboardContainer);
				// The table is already in the placeholder at this point, so when the dashboard is
				// not readable it stays there, empty.
				isLoaded									=	LoadDashboard();
			}
			finally
			{
				_PermissionLoader.Close();
			}

			return isLoaded;
		}
		protected bool LoadDashboard()
		{
			//PERMISSION CHECK:
			Trace.Write("[Kernel]", "[Load Dashboard Control]");

			_Permission				=	new	PermissionItem(_Dashboard);
			_PermissionLoader.Load(Permission);
			
			// Returning false here makes DashboardLoader redirect to the session-expired page.
			if (!_Permission.Read) 
				return false;

			//Loading WebParts:
			DrawParts();

			return true;
		}
		protected void DrawParts()
		{
			Control container;
			Dashboard shDashboard = _Portal.SharedDashboard;

			// Shared parts are drawn first, so in each cell they come before the dashboard's own
			// parts; when the shown dashboard is the shared one, its parts are not drawn twice.
			if (shDashboard != null && shDashboard.ID != Dashboard.ID)
			{//Drawing Shared WebParts:
				foreach (Zone zone in shDashboard.Zones)
				{
					container	=	FindZoneContainer(zone);
					if (container == null) 
						continue;

					foreach (WebPart webpart in zone.WebParts)
					{
						Trace.Write("[Kernel]", "Shared WebPart: " + webpart.ID);
						LoadWebPart(container, webpart);
					}			
				}//. Drawing Shared WebParts.
			}
			//Loading Dashboard Content:
			foreach(Zone zone in _Dashboard.Zones)
			{
				container		=	FindZoneContainer(zone);
				// A zone with no usable container is skipped, and its parts are not shown.
				if (container == null) 
					continue;

				foreach(WebPart webpart in zone.WebParts)
				{
					Trace.Write("[Kernel]", "Private WebPart: " + webpart.ID);
					LoadWebPart(container, webpart);
				}
			}
		}
		//Layout Utilites
		protected Control FindZoneContainer(Zone Zone)
		{
			Cell cell				=	_CurrentLayout.FindCell(Zone.Number);
			if(cell == null || cell.Type != CellTypeEnum.Zone)
				return null;

			// Cells are found by the name "Cell_" plus the zone number, e.g. "Cell_3" for zone 3.
			// A zone cell in the layout with no such control falls back to the cell from
			// FindMaxCell.
			Control	result		=	_DashboardContainer.FindControl("Cell_" + Zone.Number);
				
			if(result	==	null)
			{
				result			=	FindLastZoneContainer();
			}
			return result;
		}
		//Layout Utilites
		protected Control FindLastZoneContainer()
		{
			Cell	cell			=	_CurrentLayout.FindMaxCell() ;
			if(cell == null)
				return null;

			Trace.Write("[Kernel]", "Max Zone Attempt: " + cell.Zone);
			return	_DashboardContainer.FindControl("Cell_" + cell.Zone);
		}
		protected void LoadWebPart(Control ZoneContainer, WebPart WebPart)
		{
			try
			{
				InnerLoadWebPart(ZoneContainer, WebPart);
			}
			catch(Exception ex)
			{
				// Title, ID and message are HTML-encoded. The visible message is cut to 50
				// characters with "...", and the full text sits in the cell's tooltip.
				string	result		=	"\r\n<table width=\"100%\" border=\"1\" style=\"border-collapse:collapse\">\r\n\t<tr>\r\n\t\t<td>Error Loading WebSnippet: <b>"+ HttpUtility.HtmlEncode(WebPart.Title) + "</b> (" + HttpUtility.HtmlEncode(WebPart.ID) + ")</td>\r\n\t</tr>\r\n\t<tr>\r\n\t\t<td title=\"" + HttpUtility.HtmlEncode(ex.Message) + "\"><b>Error</b>: "
									+ HttpUtility.HtmlEncode(CUtil.CutLongString(ex.Message, 50, "..."))
									+ "</td>\r\n\t</tr>\r\n</table>\r\n\t\t\t\t";
				ZoneContainer.Controls.Add(new LiteralControl(result));
			}
		}
		protected	void InnerLoadWebPart(Control ZoneContainer, WebPart WebPart)
		{
			if(WebPart	==	null)	return;
			// Hidden parts and parts without read permission are skipped silently, with no error
			// box.
			if(!WebPart.Visible) 	return;
			
			PermissionItem		wpp						=	new PermissionItem(WebPart);
			_PermissionLoader.Load(wpp);
			
			if (!wpp.Read) 
				return;

			WebPartContainer	wpContainer				=	LoadWebPartContainer(WebPart);
			// The container uses the part's ID as its control ID.
			wpContainer.ID								=	WebPart.ID;
			wpContainer.WebPart							=	WebPart;
			wpContainer.DashboardLayout					=	this;
			wpContainer.Permission						=	wpp;
			
			wpContainer.Initialize();
			ZoneContainer.Controls.Add(wpContainer);
		}
		protected WebPartContainer LoadWebPartContainer(WebPart WebPart)
		{
			string		containerName			=	"";
			// The part's own style template wins, and an empty one falls back to the portal style
			// sheet; e.g. "Blue" loads WebPartStylesPath + "Blue.ascx".
			if(WebPart.StyleTemplate != "")
				containerName			=	WebPart.StyleTemplate;
			else
				containerName			=	_Portal.StyleSheet;

			string		containerFile			=	Settings.WebPartStylesPath + containerName + ".ascx";
			try
			{
				return (WebPartContainer)Page.LoadControl(containerFile);
			}
			catch
			{
				// The load error is replaced by one naming the style sheet, which LoadWebPart then
				// shows in the error box.
				throw new Exception("Loading StyleSheet [" + containerName + "]");
			}
		}
	}
}
