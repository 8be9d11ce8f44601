/*
 * Holds one node of the portal's dashboard tree: its web parts, the zones they are grouped into,
 * and its child dashboards, all built recursively from XML and written back by GetXmlNode. Zones
 * are not written to the XML; the constructor rebuilds them from each part's zone number. Add and
 * Delete first change the in-memory lists, then insert or delete the matching row through a stored
 * procedure on a fresh connection to the current workspace's database. The Find methods search
 * depth-first, this node before its children, and return the first match.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Collections;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using MelraLin.Utils;


namespace MelraLin.Kernel
{
	public class Dashboard : Item
	{
		public const string	SharedDashboardID	= "__Shared__";
		public const string	ParkingDashboardID	= "__Parking__";
		public const string ModalDashboardID    = "__Modal__";

		/// <summary>
		/// Parts loaded from XML are also listed in the Zone with their number; Add and Move change
		/// only this list, not the zones.
		/// </summary>
		protected ArrayList _WebParts		=	new ArrayList();
		/// <summary>
		/// Zone objects in the order their numbers first appear among the loaded parts.
		/// </summary>
		protected ArrayList _Zones			=	new ArrayList();
		protected ArrayList _Dashboards		=	new ArrayList();
		/// <summary>
		/// Null for a top-level dashboard; Add(Dashboard) sends the parent's OID as the new row's
		/// parent ID.
		/// </summary>
		protected Dashboard _Parent;
		protected Portal	_Portal;
		
		protected string	_Icon;
		protected string	_URL;

		protected bool		_IsStandalone;
		protected bool		_IsCorporative;
		protected bool      _IsHideMenu;

		
		public ArrayList WebParts
		{
			set
			{
				_WebParts = value;
			}
			get
			{
				return _WebParts;
			}
		}
		public ArrayList Zones
		{
			set
			{
				_Zones = value;
			}
			get
			{
				return _Zones;
			}
		}
		public Dashboard Parent
		{
			set
			{
				_Parent = value;
			}
			get
			{
				return _Parent;
			}
		}
		public ArrayList Dashboards
		{
			set
			{
				_Dashboards = value;
			}
			get
			{
				return _Dashboards;
			}
		}
		public Portal Portal
		{
			set
			{
				_Portal = value;
			}
			get
			{
				return _Portal;
			}
		}
		public string Icon
		{
			set
			{
				_Icon = value;
			}
			get
			{
				return _Icon;
			}
		}
		public string URL
		{
			set
			{
				_URL = value;
			}
			get
			{
				return _URL;
			}
		}
		protected DashboardType _Type	=	DashboardType.General;
		public DashboardType Type
		{
			get
			{
				return _Type;
			}
			set
			{
				_Type = value;
			}
		}
		public bool IsStandalone
		{
			get
			{
				return _IsStandalone;
			}
			set
			{
				_IsStandalone = value;
			}
		}
		public bool IsCorporative
		{
			set
			{
				_IsCorporative = value;
			}
			get
			{
				return _IsCorporative;
			}
		}
		public bool IsHideMenu
		{
			set
			{
				_IsHideMenu = value;
			}
			get
			{
				return _IsHideMenu;
			}
		}		
		
		public Dashboard()
		{
			_ItemName				=	"Dashboard";
		}
		public Dashboard(XmlNode xnNode, Dashboard ParentDashboard, Portal Portal) : base(xnNode)
		{
			_Parent							=	ParentDashboard;
			_Portal							=	Portal;
			
			_Icon							=	CUtil.GetNodeValue(xnNode, "Icon");
			_URL							=	CUtil.GetNodeValue(xnNode, "URL");
			// Only the exact value "1" reads as true; "0", "true" or any other value gives false.
			_IsStandalone					=	CUtil.GetNodeAttribute(xnNode, "IsStandalone") == "1" ? true:false;
			try
			{
				_IsCorporative				=	CUtil.GetNodeAttribute(xnNode, "IsCorporative") == "1" ? true:false;
			}
			catch
			{
				;
			}
			_IsHideMenu					=	CUtil.GetNodeAttribute(xnNode, "IsHideMenu") == "1" ? true:false;
			try
			{
				// A missing or non-numeric type leaves the default DashboardType.General, because
				// the parse exception is swallowed.
				_Type						=	(DashboardType)int.Parse(CUtil.GetNodeAttribute(xnNode, "type"));
			}
			catch
			{
				;
			}
			

			//Load WebParts :
			XmlNodeList	xnlWebParts			=	xnNode.SelectNodes("WebPart");
			foreach(XmlNode	node in xnlWebParts)
			{
				WebPart			wpWebPart	=	new WebPart(node, this);
				_WebParts.Add(wpWebPart);

				// The first part with a given zone number creates that Zone and appends it; later
				// parts with the same number join it.
				Zone			zone		=	FindZone(wpWebPart.Zone);
				if(zone == null)
				{
					zone					=	new Zone(wpWebPart.Zone, this);
					_Zones.Add(zone);
				}

				zone.WebParts.Add(wpWebPart);
				// The zone's list is re-sorted with WebPartComparer after every insert, while
				// _WebParts keeps XML order.
				zone.WebParts.Sort(new WebPartComparer());
			}
			//. Load WebParts

			//Load Dashboards : Recursive method
			XmlNodeList	xnlDashboards		=	xnNode.SelectNodes("Dashboard");
			foreach(XmlNode	node in xnlDashboards)
			{
				// Children recurse through this same constructor, get this dashboard as parent and
				// share the same Portal.
				_Dashboards.Add(new Dashboard(node, this, _Portal));
			}
			//Load Dashboards

		}	

		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode	result		=	base.GetXmlNode (xdDocument);

			CUtil.SetNodeAttribute(result, "type", ((int)_Type).ToString());
			CUtil.SetNodeAttribute(result, "IsStandalone", _IsStandalone?"1":"0");
			CUtil.SetNodeAttribute(result, "IsCorporative", _IsCorporative?"1":"0");
			// IsHideMenu is written only when true; the constructor treats anything but "1" as
			// false, so the value still round-trips.
			if( _IsHideMenu ) CUtil.SetNodeAttribute(result, "IsHideMenu", "1");		
		
			CUtil.SetNodeValue(result, "Icon", _Icon, false);
			CUtil.SetNodeValue(result, "URL", _URL, false);
		
			//Save WebParts :
			foreach(WebPart wpWebPart in _WebParts)
			{
				// Only parts are written; their zone numbers let the constructor rebuild _Zones on
				// the next load.
				XmlNode	webPartNode		=	wpWebPart.GetXmlNode(xdDocument);
				result.AppendChild(webPartNode);
			}
			//.Save WebParts :		
			
			//Save Dashboards :
			foreach(Dashboard db in _Dashboards)
			{
				// Hidden children are left out unless the portal's _IsAddHidden is set, and
				// because the recursion happens inside the skipped call, their whole subtree is
				// dropped with them.
				if( ( !this.Portal._IsAddHidden )&&( db.Type == DashboardType.Hidden ) )
				{
					continue;
				}
				XmlNode	dashboardNode	=	db.GetXmlNode(xdDocument);
				result.AppendChild(dashboardNode);
			}
			//Save Dashboards :		
		
			return	result;
		}
		public void Add(WebPart newWebPart)
		{
			newWebPart.Dashboard		=	this;
			newWebPart.Name				=	CUtil.ClearFromSpecialSymbols(newWebPart.Name);
			// The ID is "WP_" plus the cleaned name plus a GenerateGUID(6) suffix; any dots in the
			// result then become underscores.
			newWebPart.ID				=	"WP_" + newWebPart.Name + CUtil.GenerateGUID(6);
			newWebPart.ID				=	newWebPart.ID.Replace(".", "_");
			// The part enters _WebParts before the insert runs, so an exception from the database
			// leaves it in the list with no OID; it is not added to any Zone here.
			_WebParts.Add(newWebPart);

			string						procedureName		=	"sp_AddAnObject";
			// Each call opens its own connection to the current workspace database and closes it
			// in finally, whether or not the command throws.
			SqlConnection				sqlConnection		=	new SqlConnection(Workspace.Current.Connection.String);
			sqlConnection.Open();
			try
			{
				SqlCommand					sqlCommand			=	new SqlCommand(procedureName, sqlConnection);
				sqlCommand.CommandType							=	CommandType.StoredProcedure;

				sqlCommand.Parameters.Add("@oObjectValue", SqlDbType.VarChar, 200).Value				=	newWebPart.ID;
				sqlCommand.Parameters.Add("@oName", SqlDbType.VarChar, 200).Value						=	newWebPart.Name;
				sqlCommand.Parameters.Add("@oDescription", SqlDbType.VarChar, 200).Value				=	newWebPart.Description;
				sqlCommand.Parameters.Add("@oObjectTypeID", SqlDbType.VarChar, 200).Value				=	2;/*Code for WP*/
				sqlCommand.Parameters.Add("@oWorkspaceID", SqlDbType.Int).Value							=	Workspace.Current.ID;
				sqlCommand.Parameters.Add("@oIsCorporative", SqlDbType.Bit).Value						=	false;
				sqlCommand.Parameters.Add("@oIsStandalone", SqlDbType.Bit).Value						=	0;
				sqlCommand.Parameters.Add("@oVisualType", SqlDbType.Int).Value							=	1;
			
				sqlCommand.Parameters.Add("@oZone", SqlDbType.Int).Value								=	newWebPart.Zone;
				sqlCommand.Parameters.Add("@oOrder", SqlDbType.Int).Value								=	newWebPart.Order;

				sqlCommand.Parameters.Add("@oTitle", SqlDbType.VarChar, 200).Value						=	newWebPart.Title;
				sqlCommand.Parameters.Add("@oURL", SqlDbType.VarChar, 200).Value						=	"";
				sqlCommand.Parameters.Add("@oStyleSheet", SqlDbType.VarChar, 200).Value					=	newWebPart.StyleSettings;			
			
				sqlCommand.Parameters.Add("@oIsHidden", SqlDbType.Bit).Value							=	!newWebPart.Visible;

				int dashID		=	0;
				if(newWebPart.Dashboard != null)
				{
					// Dashboard was set to this above, so this branch is always taken, and this
					// dashboard's OID must parse as an integer or int.Parse throws before the
					// insert.
					dashID			=	int.Parse(newWebPart.Dashboard.OID);
				}
				sqlCommand.Parameters.Add("@oParentID", SqlDbType.VarChar, 200).Value					=	dashID;

				sqlCommand.Parameters.Add("@oPath", SqlDbType.VarChar, 200).Value						=	newWebPart.Path;

				// The procedure's scalar result becomes the new OID as a string; a null or DBNull
				// result becomes an empty string.
				newWebPart.OID				=	Convert.ToString(sqlCommand.ExecuteScalar());
			}
			finally
			{
				sqlConnection.Close();
			}
		}
		public void Add(Dashboard newDashboard)
		{
			newDashboard.Parent			=	this;
			newDashboard.Portal			=	_Portal;			
			newDashboard.Name			=	CUtil.ClearFromSpecialSymbols(newDashboard.Name);
			// Same ID scheme as for parts, but with the "DB_" prefix and a GenerateGUID(3) suffix.
			newDashboard.ID				=	"DB_" + newDashboard.Name + CUtil.GenerateGUID(3);
			newDashboard.ID				=	newDashboard.ID.Replace(".", "_");
			_Dashboards.Add(newDashboard);
			
			string						procedureName		=	"sp_AddAnObject";
			SqlConnection				sqlConnection		=	new SqlConnection(Workspace.Current.Connection.String);
			sqlConnection.Open();
			try
			{
				SqlCommand					sqlCommand			=	new SqlCommand(procedureName, sqlConnection);
				sqlCommand.CommandType							=	CommandType.StoredProcedure;

				sqlCommand.Parameters.Add("@oObjectValue", SqlDbType.VarChar, 200).Value					=	newDashboard.ID;
				sqlCommand.Parameters.Add("@oName", SqlDbType.VarChar, 200).Value							=	newDashboard.Name;
				sqlCommand.Parameters.Add("@oDescription", SqlDbType.VarChar, 200).Value					=	newDashboard.Description;
				sqlCommand.Parameters.Add("@oObjectTypeID", SqlDbType.VarChar, 200).Value					=	1;/*Code for DB*/
				sqlCommand.Parameters.Add("@oWorkspaceID", SqlDbType.Int).Value								=	Workspace.Current.ID;
				sqlCommand.Parameters.Add("@oIsCorporative", SqlDbType.Bit).Value							=	newDashboard.IsCorporative;
				sqlCommand.Parameters.Add("@oIsStandalone", SqlDbType.Bit).Value							=	newDashboard.IsStandalone;
				sqlCommand.Parameters.Add("@oVisualType", SqlDbType.Int).Value								=	1;
			
				// Zone, order, style sheet and path have no meaning for a dashboard row and are
				// sent as 0 or empty.
				sqlCommand.Parameters.Add("@oZone", SqlDbType.Int).Value									=	0;
				sqlCommand.Parameters.Add("@oOrder", SqlDbType.Int).Value									=	0;

				sqlCommand.Parameters.Add("@oTitle", SqlDbType.VarChar, 200).Value							=	newDashboard.Title;
				sqlCommand.Parameters.Add("@oURL", SqlDbType.VarChar, 200).Value							=	newDashboard.URL;
				sqlCommand.Parameters.Add("@oStyleSheet", SqlDbType.VarChar, 200).Value						=	"";			
			
				sqlCommand.Parameters.Add("@oIsHidden", SqlDbType.Bit).Value								=	false;

				int dashID		=	0;
				if(newDashboard.Parent != null)
				{
					// The parent is this dashboard, so its OID becomes the parent ID; the new
					// row's OID returned below then lets grandchildren be added under it.
					dashID			=	int.Parse(newDashboard.Parent.OID);
				}
				sqlCommand.Parameters.Add("@oParentID", SqlDbType.VarChar, 200).Value						=	dashID;

				sqlCommand.Parameters.Add("@oPath", SqlDbType.VarChar, 200).Value							=	"";

				newDashboard.OID			=	Convert.ToString(sqlCommand.ExecuteScalar());
			}
			finally
			{
				sqlConnection.Close();
			}
		}

		public void Delete(WebPart oldWebPart)
		{
			if (oldWebPart == null) return;

			// The part is removed only from _WebParts, so a Zone that listed it keeps it. The
			// database delete runs even if the part was not in the list.
			_WebParts.Remove(oldWebPart);
			deleteObjectFromDB(oldWebPart);
		}
		public void Delete(Dashboard oldDashboard)
		{
			if (oldDashboard == null) return;
		
			// Only the direct child list is searched. The row is deleted by ID, and this code does
			// not touch the rows of the child's own parts and sub-dashboards.
			_Dashboards.Remove(oldDashboard);
			deleteObjectFromDB(oldDashboard);
		}

		/// <summary>
		/// The row is chosen by workspace ID and item.ID, not by OID. A null item does nothing.
		/// </summary>
		public static void deleteObjectFromDB(Item item)
		{
		    if (item == null) return;

            string procedureName = "sp_DeleteAnObject";
            SqlConnection sqlConnection = new SqlConnection(Workspace.Current.Connection.String);
            sqlConnection.Open();
            try
            {
                SqlCommand sqlCommand = new SqlCommand(procedureName, sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;

                sqlCommand.Parameters.Add("@oWorkspaceID", SqlDbType.Int).Value = Workspace.Current.ID;
                sqlCommand.Parameters.Add("@oObjectValue", SqlDbType.VarChar, 200).Value = item.ID;

                sqlCommand.ExecuteNonQuery();
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Order matters: the part is added to the target and re-pointed before it is removed
        /// from the source, so it is never in neither list. Its database record stays. Zone lists
        /// are not touched.
        /// </summary>
        public static void Move(Dashboard srcDashbaord, Dashboard trgDashboard, WebPart WebPart)
		{
			if( (srcDashbaord == null) || (trgDashboard == null) || (WebPart == null) )
			{
				return;
			}
			trgDashboard.WebParts.Add(WebPart);
			WebPart.Dashboard			=	trgDashboard;
			srcDashbaord.WebParts.Remove(WebPart);
		}
		
		//Searching:
		public Zone FindZone(int Number)
		{
			foreach(Zone zone in _Zones)
			{
				if (zone.Number == Number) 
					return zone;
			}

			return null;
		}
		/// <summary>
		/// Pre-order depth-first search: this node first, then each child subtree in list order;
		/// the first hit stops the loop, and null means no match anywhere below.
		/// </summary>
		public Dashboard FindDashboardByID(string ID)
		{
			Dashboard	dashboard		=	null;
			if(_ID == ID)
			{
				return this;
			}
			else
			{
				foreach(Dashboard db in _Dashboards)
				{
					dashboard					=	db.FindDashboardByID(ID);
					if(dashboard !=	null)
					{
						break;
					}
				}
			}
			return	dashboard;
		}
		/// <summary>
		/// Same search by name; names are not checked for uniqueness, so the first dashboard in
		/// pre-order wins.
		/// </summary>
		public Dashboard FindDashboardByName(string Name)
		{
			Dashboard	dashboard		=	null;
			if(_Name == Name)
			{
				return this;
			}
			else
			{
				foreach(Dashboard db in _Dashboards)
				{
					dashboard					=	db.FindDashboardByName(Name);
					if(dashboard !=	null)
					{
						break;
					}
				}
			}
			return	dashboard;
		}
		
		public WebPart FindWebPartByID(string ID)
		{
			WebPart		webpart			=	null;

			// This dashboard's own parts are checked before any child's, so a match higher in the
			// tree is found before one with the same ID deeper down.
			foreach(WebPart wp in _WebParts)
			{
				if ( wp.ID == ID ) 
					return wp;
			}
			foreach(Dashboard db in _Dashboards)
			{
				webpart						=	db.FindWebPartByID(ID);
				if(webpart	!=	null)
				{
					break;
				}
			}

			return webpart;
		}
		public WebPart FindWebPartByName(string Name)
		{
			WebPart	webpart		=	null;

			foreach(WebPart wp in _WebParts)
			{
				if ( wp.Name == Name ) 
					return wp;
			}
			foreach(Dashboard db in _Dashboards)
			{
				webpart							=	db.FindWebPartByName(Name);
				if(webpart	!=	null)
				{
					break;
				}
			}

			return webpart;
		}
		//. Searching

	}
}
