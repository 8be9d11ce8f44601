/*
 * Base page for portal pages that show a dashboard. During OnInit it runs a fixed chain: subclass
 * hooks, a new-session step, language selection, picking the dashboard from the session or the
 * request, drawing it through DashboardLayout into phDashboard, and user hooks. Pre-render builds
 * the page title and a breadcrumb of links, and render runs Settings.RecurentImageParser over the
 * page before writing it. A web part command can switch the page to another dashboard and redraw
 * it, then forward the command to the target part's control.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using MelraLin.Utils;
using MelraLin.Layout.Container;

namespace MelraLin.Kernel
{
	public class DashboardLoader : Page
	{
		/// <summary>
		/// Both must be non-null when BasePageInit runs inside Page_Init: it clears phDashboard and
		/// hands PermissionLoader to DashboardLayout.
		/// </summary>
		public	IPermissionLoader	PermissionLoader;
		public	PlaceHolder			phDashboard;
		//-------------------------
		protected	Portal				_Portal;
		protected	DashboardLayout		_DashboardLayout;
		public	Portal Portal
		{
			set
			{
				_Portal				=	value;
			}
			get
			{
				return	_Portal;
			}
		}
		//-------------------------
		protected	SessionViewState	_SessionViewState;
		/// <summary>
		/// Stored in SessionViewState under "CurrentDashboardID"; once set, it overrides the
		/// dashboard named in the request.
		/// </summary>
		public	string CurrentDashboardID
		{
			get
			{
				return (string)_SessionViewState["CurrentDashboardID"];
			}
			set
			{
				_SessionViewState["CurrentDashboardID"]		=	value;
			}
		}
		//-------------------------
		public	string				Title				=	"";
		public  string              PortalKeywords      =   "";
		protected	string				TitleLinks			=	"";
		//-------------------------
		protected	bool				_IsLoaded;
		//-------------------------
		
		public DashboardLoader()
		{
			_SessionViewState		=	new SessionViewState(this);
			_IsLoaded				=	false;
		}
		protected void	Page_Init()
		{
			// Hook order matters. OnEarlyStart and OnStart run before _Portal is read from
			// Portal.Current, which overwrites any Portal value they set. CheckRequest must come
			// before BasePageInit, which draws the dashboard it chose.
			this.Trace.Write("[Kernel]", "[DashboardLoader] Page_Init");
			//On Early Start:
			OnEarlyStart();

			//On Start:
			OnStart();
			
			//Base Operations:
			_Portal					=	MelraLin.Kernel.Portal.Current;
			BaseInit();
			BaseLanguageInit();
			
			//Overriden LanguageInit:
			OnLanguageInit();
			
			//On External Modules load:
			OnExternalModulesInit();
			
			//Check Request:
			CheckRequest();

			//Init Page:
			BasePageInit();
			
			//Overriden PageInit:
			OnPageInit();
			
			//Base UserEnter:
			BaseUserEnter();

			//Overriden UserInit:
			OnUserEnter();
		}
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.Trace.Write("[Kernel]", "[DashboardLoader] Page_Load");
			try
			{
				// A request with no referrer makes UrlReferrer null; the resulting exception is
				// caught and only traced.
				Trace.Write("[UrlReferer]", HttpContext.Current.Request.UrlReferrer.AbsoluteUri);
			}
			catch(Exception)
			{
				Trace.Warn("UrlReferrer Null");
			}
			
			//Overriden PageLoad:
			OnPageLoad();
		}
		protected override void OnPreRender(EventArgs e)
		{
			this.Trace.Write("[Kernel]", "[DashboardLoader] Page_PreRender");
			
			//Base PagePreRender:
			BasePagePreRender();
			
			//Overriden PagePreRender:
			OnPagePreRender();
		}
		protected override void Render(HtmlTextWriter writer)
		{
			Trace.Write("[Kernel]", "[DashboardLoader] RecurentImageParser ... started");
			// The parser runs over the whole control tree just before output, after all pre-render
			// changes.
			Settings.RecurentImageParser(this);
			Trace.Write("[Kernel]", "[DashboardLoader] RecurentImageParser ... finished");
			
			base.Render(writer);
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Page_Init is called straight from OnInit, before base.OnInit raises the Init event,
			// so the dashboard is drawn early in the page life cycle.
			Page_Init();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		protected virtual void		OnEarlyStart()
		{
      	}

		protected virtual void		OnStart()
		{
		}

		protected virtual void		OnPageLoad()
		{
      	}

		protected virtual void		OnPageInit()
		{
		}


		protected virtual void		OnLanguageInit()
		{
		}
	

		protected virtual void		OnUserEnter()
		{
		}

	
		protected virtual void		OnPagePreRender()
		{
		}
		
		protected virtual void OnExternalModulesInit()
		{
		}
	    
		protected virtual void   TrustedObjects_Open()	
		{//Open objects from session
		}
		protected virtual void   TrustedObjects_Close()
		{//Close objects to session
		}  

		private void BaseInit()
		{
			// Runs only on a session's first request. Any exception from InstanceCreator is
			// ignored, and the visit trace is written either way.
			if(Session.IsNewSession)
			{
				try
				{
					InstanceCreator		ic		=	new InstanceCreator();
					ic.Open();
					ic.Close();
				}
				catch
					//disregard.
				{}
				try
				{
				}
				catch(Exception ex)
				{
					Trace.Warn("Kernel", "[Statistics] Site visit ... Error: " + ex.Message);
				}
				Trace.Warn("[Kernel]", "[Statistics] Site visit ... OK");
			}
		}
		private Dashboard GetDashboardByRequest()
		{
			// Keys are tried in order: ID, then name, then dbname, then wpID, which gives the
			// dashboard owning that part. A key that is present but matches nothing returns null
			// without trying later keys; e.g. ?ID=x&name=Home gives null when no dashboard has ID
			// x.
			string		dashReq		=		HttpContext.Current.Request["ID"];
			if(dashReq	!=	null)
			{
				return	_Portal.FindDashboardByID(dashReq);
			}
			else
			{
				dashReq				=		HttpContext.Current.Request["name"];
				if(dashReq == null)	dashReq	=	HttpContext.Current.Request["dbname"];
				if(dashReq	!=	null)
				{
					return	_Portal.FindDashboardByName(dashReq);
				}
				else
				{
					string	wpReq	=		HttpContext.Current.Request["wpID"];
					if(wpReq	!=	null)
					{
						WebPart	wp	=	_Portal.FindWebPartByID(wpReq);
						if(wp	!=	null)return	wp.Dashboard;
					}
				}
			}
			
			return null;
		}
		private void CheckRequest()
		{
			//Check request if it is from Portal (Control panel, etc):
			Trace.Write("[Kernel]", "CurrentDashboardID= " + CurrentDashboardID);
			// A dashboard chosen earlier in this session by a web part command beats the request.
			// A request naming no known dashboard leaves the user's DashboardID unchanged.
			if(CurrentDashboardID != null)
				MelraLin.Kernel.User.Current.DashboardID		=	CurrentDashboardID;
			else
			{
				Dashboard db	=	GetDashboardByRequest();
				if(db == null)	return;
				
				Trace.Write("[Kernel]", "[LoadDashboard from Request. '" + db.Name + "']");
				MelraLin.Kernel.User.Current.DashboardID		=	db.ID;
			}
		}

		private void BasePageInit()
		{
			// Clearing matters because OnWebPartCommand calls this again to redraw another
			// dashboard in the same request.
			this.phDashboard.Controls.Clear();

			Dashboard	db			=	_Portal.FindDashboardByID(MelraLin.Kernel.User.Current.DashboardID);
			if(db == null)
			{
				// An unknown or unset DashboardID falls back to the portal's first dashboard,
				// which is then stored for the user; the portal must hold at least one dashboard.
				db		=	(Dashboard)	_Portal.Dashboards[0];
				MelraLin.Kernel.User.Current.DashboardID		=	db.ID;
			}

			try
			{
			}
			catch(Exception ex)
			{
				Trace.Warn("Kernel", "[Statistics] User Hit ... Error: " + ex.Message);
			}		
			try
			{
				Trace.Write("[Kernel]", "[Statistics] Dashboard (" + db.ID + ") Hit ... OK");
			}
			catch(Exception ex)
			{
				Trace.Warn("Kernel", "[Statistics] Dashboard (" + db.ID + ") Hit ... Error: " + ex.Message);
			}
			_DashboardLayout		=	new DashboardLayout(this.Page);
			_DashboardLayout.Loader							=	this;
			_DashboardLayout.Dashboard						=	db;
			_DashboardLayout.PermissionLoader				=	PermissionLoader;

			
			_IsLoaded		=	_DashboardLayout.LoadDashboardContainer();
			if(_IsLoaded)	return;

			// LoadDashboardContainer returns false only when the dashboard is not readable; the
			// user is then sent here, and Response.Redirect ends the response.
			HttpContext.Current.Response.Redirect("default.aspx?ID=dash_SessionExpired");
		}
		private void BasePagePreRender()
		{
			Dashboard	db		=	_Portal.FindDashboardByID(MelraLin.Kernel.User.Current.DashboardID);
			// Title becomes "Parent/Child" for a nested dashboard. The breadcrumb joins Home, the
			// parent and the current dashboard with '>': "Reports" under "Sales" gives "You are
			// here: Home > Sales > Reports", and Home itself gives just "You are here: Home". Only
			// one parent level is shown.
			Title				=	db.Title;
			TitleLinks			=	"";
			string	youHere		=	Translation.Globale.Translate("You_are_here", "You are here:");
            
			Dashboard home		=	_Portal.FindDashboardByName("Home");
			if(home != null && db.ID != home.ID)
			{
				// IDs are URL-encoded for the query string and then HTML-encoded for the
				// attribute; titles are HTML-encoded.
				TitleLinks		=	"<a class='TitleLink' href='default.aspx?ID=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(home.ID)) + "' title='" + HttpUtility.HtmlEncode(home.Title) +  "'>" + HttpUtility.HtmlEncode(home.Title) + "</a>";
			}
			if(db.Parent != null)
			{
				Title			=	db.Parent.Title + "/" + db.Title;
				if(TitleLinks != "")TitleLinks	+=	" <label class='TitleLink'>&gt;</label> ";
				TitleLinks		+=	"<a class='TitleLink' href='default.aspx?ID=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(db.Parent.ID)) + "' title='" + HttpUtility.HtmlEncode(db.Parent.Title) +  "'>" + HttpUtility.HtmlEncode(db.Parent.Title) + "</a>";
			}
			if(TitleLinks != "")TitleLinks	+=	" <label class='TitleLink'>&gt;</label> ";
			TitleLinks			+=	"<a class='TitleLink' href='default.aspx?ID=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(db.ID)) + "' title='" + HttpUtility.HtmlEncode(db.Title) +  "'>" + HttpUtility.HtmlEncode(db.Title) + "</a>";
			TitleLinks			=	youHere + " " + TitleLinks;
		}
		private void BaseLanguageInit()
		{
			if(!SetCurrentLanguage())
				Trace.Warn("[Kernel]", "[Error in SetCurrentLanguage().]");
		}
		/// <summary>
		/// The Portal_CurrentLanguage cookie is used only when the workspace language set IsDriven.
		/// A missing cookie, a non-numeric value or an unknown ID is traced and falls back to the
		/// set's default. Returns false only when no language results, leaving the user's language
		/// and culture unchanged.
		/// </summary>
		protected bool SetCurrentLanguage()
		{
			Trace.Write("[Kernel]", "[Set Current Language And Culture] Started");
			
			Language	lang		=	null;
			bool		isOK		=	false;

			//1 Cookies:
			if(Workspace.Current.LanguageSet.IsDriven)
			{
				try
				{
					int		langID		=	int.Parse(Request.Cookies["Portal_CurrentLanguage"].Value);
					lang				=	Workspace.Current.LanguageSet.Find(langID);
					if(lang ==	null)			throw	new	Exception("Bad Language");
					isOK				=	true;
				}
				catch(Exception	ex)
				{
					Trace.Warn("[Kernel]", "[Read Language From Cookies] " + ex.Message);
				}
			}
			//1:.Cookies
			
			//2 Default:
			if(!isOK)
			{
				try
				{
					lang				=	Workspace.Current.LanguageSet.Default;
				}
				catch(Exception	ex)
				{
					Trace.Warn("[Kernel]", "[Set Current Language As Default] " + ex.Message);
				}
			}
			//2:.Default
		
			if (lang == null) return false;
		
			//5 Set Permanent Language and Culture for the whole User Session:
			MelraLin.Kernel.User.Current.Language	=	lang;
			Translation.SetCulture(lang);
			//5 :.Set Permanent Language and Culture for the whole User Session
			
			Trace.Write("[Kernel]", "[Set Current Language And Culture] Stopped");
			return true;
		}
		
		private void BaseUserEnter()
		{
		}
		
		
		////Web Parts Communication:
		public void OnWebPartCommand(object sender, WebPartEventArgs e)
		{
			// Resolves the target to a dashboard: directly for ID and dbName, and through the
			// owning dashboard for wpID and wpName. An unmatched target or any other TargetType
			// ends the call.
			TargetType	type		=	e.TargetType;
			string		target		=	e.Target;
			string		command		=	e.Command;
			object		argument	=	e.Argument;

			WebPart		wp			=	null;
			Dashboard	db			=	null;
			switch(type)
			{
				case TargetType.ID:
					db				=	_Portal.FindDashboardByID(target);
					break;
				case TargetType.dbName:
					db				=	_Portal.FindDashboardByName(target);
					break;
				case TargetType.wpID:
					wp				=	_Portal.FindWebPartByID(target);
					if(wp ==	null)		return;
					db				=	wp.Dashboard;
					break;
				case TargetType.wpName:
					wp				=	_Portal.FindWebPartByName(target);
					if(wp ==	null)		return;
					db				=	wp.Dashboard;
					break;
			}
			if(db == null)		return;
			if(db.ID != MelraLin.Kernel.User.Current.DashboardID)
			{
				Trace.Write("[Kernel]", "[LoadDashboard from WebPartCommand. '" + db.Name + "']");
				// The new ID goes into the session value, so it outlives this request and beats
				// request parameters in CheckRequest; BasePageInit then redraws the page.
				CurrentDashboardID				=	db.ID;
				Trace.Write("[Kernel]", "CurrentDashboardID= " + CurrentDashboardID);
				MelraLin.Kernel.User.Current.DashboardID		=	db.ID;
				BasePageInit();
			}
			// Commands are forwarded only for web part targets whose Control is set; dashboard
			// targets only switch the page.
			if(wp == null)	return;
			
			if(wp.Control	==	null)	return;

			wp.Control.HandleWebPartEvent(command, argument);
		}
	}
}
