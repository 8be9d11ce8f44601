using System;

using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

namespace MelraLin.Kernel
{
    /// <summary>
    /// Portal Content that held by Dashboard
    /// Has background image and header to control Position, Dimesions...
    /// </summary>
    public class WebPartContainer : System.Web.UI.UserControl
    {
        protected WebPart _WebPart;
        protected WebPartControl _WebPartControl;
        protected DashboardLayout _DashboardLayout;
        // <summary>
        // Header controls for WebPart
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.ImageButton ibOrganize;
        protected System.Web.UI.WebControls.ImageButton ibMinimize;
        protected System.Web.UI.WebControls.PlaceHolder phContent;
        // <summary>
        // Refrech Button
        protected System.Web.UI.WebControls.ImageButton ibRefresh;
        // <summary>
        // Div container
        protected System.Web.UI.HtmlControls.HtmlTableRow WPTitleZone;
        protected System.Web.UI.HtmlControls.HtmlTable WPZone;
        protected System.Web.UI.HtmlControls.HtmlTable WPContent;
        protected System.Web.UI.WebControls.Label lblStatus;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.HtmlControls.HtmlTableRow trStatus;
        protected System.Web.UI.HtmlControls.HtmlTableRow trError;

        protected WebPartStyleLoader _Style;

        internal PermissionItem Permission;
        protected bool _IsLoaded = false;
        internal bool IsExpandMode;
        private Portal Portal;
        // Serializes the writes to the shared error log.
        private static readonly object ErrorLogLock = new object();

        #region "Properties"
        

        /// <summary>
        /// The WebPart entity for this container
        /// </summary>
        public WebPart WebPart
        {
            get { return _WebPart; }
            set { _WebPart = value; }
        }

        /// <summary>
        /// WebPartControl (or Portlet)
        /// </summary>
        public WebPartControl WebPartControl
        {
            get { return _WebPartControl; }
            set { _WebPartControl = value; }
        }
        /// <summary>
        /// Get The DashboardLayout object that DashboardLayout belone to
        /// </summary>
        public DashboardLayout DashboardLayout
        {
            get { return _DashboardLayout; }
            set { _DashboardLayout = value; }
        }
        /// <summary>
        /// Get/Set the State (Minimized, Maximized) of WebPart
        /// </summary>
        public bool IsMinimized
        {
            get
            {
                try
                {
                    // If the content table is missing, the state reads as minimized.
                    return !WPContent.Visible;
                }
                catch
                { 
                    return true; 
                }
            }
            set { WPContent.Visible = !value; }
        }
        /// <summary>
        /// Get/Set the Visibility of WebPart
        /// </summary>
        public bool IsVisible
        {
            get
            {
                try
                {
                    return WPZone.Visible;
                }
                catch
                {
                    return true;
                }
            }
            set { WPZone.Visible = value; }
        }

        /// <summary>
        /// WebPartStyleLoader
        /// </summary>
        public WebPartStyleLoader Style
        {
            get { return _Style; }
            set { _Style = value; }
        }
        #endregion
        #region "Methodes"
        /// <summary>
        /// Initialize container and web part control (or portlet) 
        /// </summary>
        public void Initialize()
        {
            Trace.Write("[Kernel]", "[WebPartContainer] Initialize WebPart ... " + _WebPart.ID);
            Portal = MelraLin.Kernel.Portal.Current;
            //
            // Initilize stylesheet
            //
            _Style = InitializeStyle();
            //
            // Clear existing webPart control from placeholder
            //
            phContent.Controls.Clear();
            //
            // Loading webpart control
            //
            
            ibOrganize.CausesValidation = false;
            try
            {

                // The control must derive from WebPartControl. A load or cast failure shows the
                // error text in place of the part and hides the command buttons.
                _WebPartControl = (WebPartControl)Page.LoadControl(WebPart.ControlUrl);
                _WebPartControl.Error += new EventHandler(HandleError) ;
                _WebPartControl.WebPart = this.WebPart;
                _WebPartControl.Permission = Permission;
            }
            catch (Exception ex)
            {
                ibRefresh.Visible = false;
                ibMinimize.Visible = false;
                ibOrganize.Visible = false;
                lblTitle.Text = _WebPart.Title;
                phContent.Controls.Add(new LiteralControl("Error Loading Control:<br> " + ex.Message));
                return;
            }
            // InitWebPartControl applies the configured visibility, so IsVisible below reflects
            // the XML IsHidden setting.
            InitWebPartControl();
            // --- 
            if (IsVisible)
            {
                // Hidden parts are not added to the placeholder. MakeLastChanges adds them later
                // if they become visible before PreRender.
                phContent.Controls.Add(_WebPartControl);
                _IsLoaded = true;
            }
            if (IsExpandMode)
            {
                ibRefresh.ImageUrl = "Images/Kernel/restore.gif";
                ibRefresh.ToolTip = "View All Dashboard";
            }else
                ibRefresh.ToolTip = "Expand WebPart Content on full page.";
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// Initialize WebPart Style with WebPart specific style settings
        /// </summary>
        /// <returns></returns>
        public WebPartStyleLoader InitializeStyle()
        {
            // This loader is built with null settings and is returned when the style files cannot
            // be read.
            WebPartStyleLoader styleLoader= new WebPartStyleLoader(null);
            try
            {
                //
                // Get Container Template Settings (style sheet dependencies)
                //
                string strStyleTempaltePath;
                if (WebPart.StyleTemplate != "")
                    strStyleTempaltePath = WebPart.StyleTemplate;
                else
                    strStyleTempaltePath = MelraLin.Kernel.Portal.Current.StyleSheet;
                //
                // Get Container Template Preset Settings
                //
                string strStyleSettingsPath;
                if (WebPart.StyleSettings != "")
                    strStyleSettingsPath = WebPart.StyleSettings;
                else
                    strStyleSettingsPath = MelraLin.Kernel.Portal.Current.WPStylePreset;

                //
                // Load User Control Style Settings
                //			
                string strXMLPresetPath = Server.MapPath(Settings.WPStyleSettingsPath) + @"\" + strStyleTempaltePath + @"\" + strStyleSettingsPath + ".xml";
                string strXMLTempaltePath = Server.MapPath(Settings.WebPartStylesPath) + @"\" + strStyleTempaltePath + ".xml";
                XmlDocument xdStyleSettings = new XmlDocument();
                xdStyleSettings.XmlResolver = null;
                // A preset file under the template folder takes priority over the template's own
                // file. If neither exists, the loader gets a null root element.
                if (File.Exists(strXMLPresetPath))
                    xdStyleSettings.Load(strXMLPresetPath);
                else if (File.Exists(strXMLTempaltePath))
                    xdStyleSettings.Load(strXMLTempaltePath);
                //
                // Load Loader
                //
                styleLoader = new WebPartStyleLoader(xdStyleSettings.DocumentElement);
            }
            catch (Exception ex)
            {
                Trace.Warn("[WPC]", "ex= " + ex.Message);
            }
            return styleLoader;
        }
        // <summary>
        // Initialize the web part content and set some properties fromSR settings
        private void InitWebPartControl()
        {
            
            _WebPart.Control = _WebPartControl;
            // Every part control gets the same ID "WP"; the containers keep the IDs unique because
            // each one is a separate naming container.
            _WebPartControl.ID = "WP";
            _WebPartControl.Title = _WebPart.Title;
            // An empty title falls back to the WebPart name.
            if (_WebPartControl.Title == "") _WebPartControl.Title = _WebPart.Name;
            _WebPartControl.WebPartContainer = this;
            IsVisible = _WebPart.Visible;
            _WebPartControl.ShowTitle = _WebPart.ShowTitle;
            // Attaching WebPart event
            _WebPartControl.OnWebPartEvent += new WebPartEventHandler(_DashboardLayout.Loader.OnWebPartCommand);
            WPZone.Visible = IsVisible;
        }

        // <summary>
        // Make Last changess to WebPartContainer and WebPartControl
        // Called from preRender
        internal void MakeLastChanges()
        {
            // Nothing is done when the control failed to load, because the error literal is
            // already in the placeholder.
            if (_WebPartControl == null) return ;
            lblTitle.Text = _WebPartControl.Title;
            //
            // to decide if show title or not 
            WPTitleZone.Visible = _WebPartControl.ShowTitle;
            //
            // Prepare Changes
            //
            WPZone.Width = "100%";
            if (_WebPart.Width != "")
                WPZone.Width = _WebPart.Width;
            WPZone.Height =_WebPart.Height;
            //
            // Initializ Minimized
            if (!Page.IsPostBack)
                IsMinimized = _WebPart.DefaultState;
            InitializeCommandBar();
            // the control is shown and not loaded before then add the control to the content container
           if (IsVisible && !_IsLoaded)
                phContent.Controls.Add(_WebPartControl);
        }
        internal void RedrawMessages()
        {
            //
            // Redraw message
            //
            if (trStatus != null)
                trStatus.Visible = _WebPartControl.StatusMessage != "";
            // The message rows are optional in the markup, but both labels are assumed to exist.
            if (trError != null)
                trError.Visible = _WebPartControl.ErrorMessage != "";

            lblStatus.Text = _WebPartControl.StatusMessage;
            lblError.Text = _WebPartControl.ErrorMessage;
        }
        // <summary>
        // OnPreRender 
        protected override void OnPreRender(EventArgs e)
        {
            MakeLastChanges();
            base.OnPreRender(e);
        }        
        /// <summary>
        /// Initialize CommandBar Buttons
        /// </summary>
        // <summary>
        // Setup settings button
        private void InitializeCommandBar()
        {
            if (_WebPartControl.ClientOrganizeScript != null)
                ibOrganize.Attributes["onclick"] = _WebPartControl.ClientOrganizeScript;
            ibOrganize.ToolTip = "Edit";
            //
            // Minimize/Hide configuration
            ibMinimize.Visible = _WebPart.AllowMinimize;
            ibRefresh.Visible = _WebPart.AllowExpand;
            // The minimize button icon and tooltip show the action that a click will perform.
            if (!IsMinimized)
            {
                ibMinimize.ToolTip = "Minimize";
                ibMinimize.ImageUrl = PortalConst.strImage_Minus;
            }
            else
            {
                ibMinimize.ToolTip = "Maximize";
                ibMinimize.ImageUrl = PortalConst.strImage_Plus;
            }
            //
            // User Settings Button Configruation
            // user is authorized then show settings button
            if (_WebPartControl.Permission.Update && _WebPart.AllowOrganize)
                ibOrganize.Visible = _WebPartControl.IsOrganizeOverrided;
            else
                ibOrganize.Visible = false;
        }

        protected void HandleError (object sender, EventArgs e)
        {
            Exception ex = Server.GetLastError();
            string strWarning;
            string strFc = "Sender= {0};Event= {1}; EventType={2};<br> Description={3}";
            strWarning = string.Format(strFc, sender.ToString(), e.ToString(), e.GetType().ToString(), ex.ToString());
            // Pipe Trace to webpartcontainer
            _WebPartControl.ErrorMessage += strWarning + "<br/>";
            // The error log is appended to a file in App_Data, which the site does not serve; the
            // lock keeps concurrent requests from opening it at once. Another write failure here
            // escapes the handler before ClearError runs.
            lock (ErrorLogLock)
            {
                using (StreamWriter s = new StreamWriter(Server.MapPath("~/App_Data/errros.txt"), true))
                {
                    s.WriteLine(ex.ToString());
                }
            }
            Server.ClearError();
            Trace.Warn("[WebPartContainer]", strWarning);
        }
        /// <summary>
        /// Add child control to container
        /// </summary>
        /// <param name="ctrl"></param>
        public void AddContentControl(Control ctrl)
        {
            phContent.Controls.Add(ctrl);
        }

        private void Control_Error (object sender, EventArgs e)
        {
            Exception ctlError = Server.GetLastError();
            Response.Clear();
            Response.Write(ctlError.ToString());
            Server.ClearError();
            // Response.End stops the whole page and shows only the exception text.
            Response.End();
        }
        /// <summary>
        /// OnInit
        /// </summary>
        /// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{			
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		//
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		//
        /// <summary>
        /// InitializeComponent
        /// </summary>
		private void InitializeComponent()
		{
            this.ibRefresh.Click += new System.Web.UI.ImageClickEventHandler(this.ibRefresh_Click);
            this.ibOrganize.Click += new System.Web.UI.ImageClickEventHandler(this.ibOrganize_Click);
            this.ibMinimize.Click += new System.Web.UI.ImageClickEventHandler(this.ibMinimize_Click);
            this.Load += new System.EventHandler(this.Page_Load);
            this.Error += new EventHandler(Control_Error);
		}

        private void ibOrganize_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // This calls the Organize override of the loaded control. If the control failed to
            // load, WebPart.Control is not set.
            WebPart.Control.Organize();
        }

        private void ibMinimize_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            IsMinimized = !IsMinimized;
        }
        /// <summary>
        /// Search and replace in Content using stylesheet functions
        /// </summary>
        /// <param name="ParameterType">Style Type ex: Font, IMG, ...</param>
        /// <param name="Content">Content string</param>
        /// <param name="getStyle">Get Style Delegate fuction</param>
        protected void Replace(string ParameterType, ref string Content, GetStyle getStyle)
		{
			// search for style function
			string strPattern = @"<%=Style\." + ParameterType + "\\(&quot;(?<parameter>.*?)&quot;(,&quot;(?<title>.*?)&quot;)*\\)%>";
            // init regularexpression
			Regex r = new Regex(strPattern);
            // search for pattern
			MatchCollection myMatch = r.Matches(Content);
			// for each match get parameter pass to get style to get href/class/img , ...
			foreach(Match rMatch in myMatch)
			{
                Group g = rMatch.Groups["parameter"];
                // String.Replace swaps every copy of the matched text, so repeated identical calls
                // are resolved on the first pass.
                Content = Content.Replace(rMatch.Value, getStyle(g.Value, ""));
				
			}		
		
		}
        /// <summary>
        /// Used to parse content and replace some style functions
        /// </summary>
        /// <param name="output"></param>
        protected override void Render(HtmlTextWriter output)
        {
            StringWriter writer = new StringWriter();
            HtmlTextWriter htm = new HtmlTextWriter(writer);
            //
            // Normal Render
            //
            base.Render(htm);
            //
            // Getting Content
            //
            string Content = writer.ToString();
            //
            // Replace Style Images
            //
            Replace("IMG", ref Content, Style.IMG);
            //
            // Replace Style Fonts
            //
            Replace("Font", ref Content, Style.Font);
            //
            // Replace Style Images
            //
            Replace("IMGUrl", ref Content, Style.IMGUrl);
            //
            // Replace Style CSS Srtyles
            //
            Replace("CSSStyle", ref Content, Style.CSSStyle);
            //
            // Replace Style CSS class
            //
            Replace("CSSClass", ref Content, Style.CSSClass);
            //
            // Writing Content
            //
            output.Write(Content);
        }
        #endregion
        #region "Event Handlers"

        private void ibRefresh_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        #endregion
    }
}
