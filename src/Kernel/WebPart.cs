/*
 * Describes one part placed on a dashboard: its zone, order, size, style files, header-button
 * permissions and visibility, plus the URL of the user control that renders it. The XML
 * constructor reads all of these from a node and calls InferPathsFromName to derive the control,
 * folder and settings paths from the part name and its Path element. GetXmlNode writes the values
 * back to a node of the same shape. Flags are stored so that a written node reads back to the same
 * values, which is why elements matching the read-side default are left out. The Dashboard and
 * Control references are runtime links and are not written to XML.
 */
using System;
using System.Xml;
using System.Web.UI;

namespace MelraLin.Kernel
{
    /// <summary>
    /// Container Header settings for WebPart from XML
    /// </summary>
    public class WebPart : Item
    {
        #region "Members"
        protected string _ControlUrl;
        protected string _FolderPath;
        protected bool _ShowTitle;
        protected bool _AllowMinimize;
        protected bool _AllowExpand;
        protected bool _AllowOrganize;
        protected bool _DefaultState;
        protected bool _Visible;
        protected bool _Minimized;
        protected string _Height;
        protected string _Width;
        protected string _StyleTemplate;
        protected string _StyleSettings;
        /// <summary>
        /// Zone and order start at 0. The XML constructor keeps these values when the attribute is
        /// missing or not an integer, because int.Parse throws and the empty catch ignores the
        /// error.
        /// </summary>
        protected int _Zone = 0;
        protected int _Order;
        protected string _SettingsPath;
        protected bool _IsMultyPartStorage;
        protected Dashboard _Dashboard;
        protected WebPartControl _Control;
        #endregion

        #region "Properties"
        //Path of UserControl or Perose
        public string ControlUrl
        {
            get { return _ControlUrl; }
            set { _ControlUrl = value; }
        }
        public string FolderPath
        {
            get { return _FolderPath; }
            set { _FolderPath = value; }
        }
        public bool ShowTitle
        {
            get { return _ShowTitle; }
            set { _ShowTitle = value; }
        }
        public bool AllowMinimize
        {
            get { return _AllowMinimize; }
            set { _AllowMinimize = value; }
        }
        public bool AllowExpand
        {
            get { return _AllowExpand; }
            set { _AllowExpand = value; }
        }
        public bool AllowOrganize
        {
            get { return _AllowOrganize; }
            set { _AllowOrganize = value; }
        }
        public bool DefaultState
        {
            get { return _DefaultState; }
            set { _DefaultState = value; }
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }
        public bool Minimized
        {
            get { return _Minimized; }
            set { _Minimized = value; }
        }
        public string Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        public string Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        public string StyleTemplate
        {
            get { return _StyleTemplate; }
            set { _StyleTemplate = value; }
        }
        public string StyleSettings
        {
            get { return _StyleSettings; }
            set { _StyleSettings = value; }
        }
        public int Zone
        {
            get { return _Zone; }
            set { _Zone = value; }
        }
        public int Order
        {
            get { return _Order; }
            set { _Order = value; }
        }
        public string SettingsPath
        {
            get { return _SettingsPath; }
            set { _SettingsPath = value; }
        }
        public bool IsMultyPartStorage
        {
            get { return _IsMultyPartStorage; }
            set { _IsMultyPartStorage = value; }
        }
        // <summary>
        // The Dashboard object that DashboardLayout belone to
        public Dashboard Dashboard
        {
            get { return _Dashboard; }
            set { _Dashboard = value; }
        }
        // <summary>
        // WebPart Control (or Portlet)
        public WebPartControl Control
        {
            get { return _Control; }
            set { _Control = value; }
        }
        #endregion
        #region "Test Purpose"
        /// <summary>
        /// Path of the control relative to the part's component folder. It is read from and written
        /// to the "Path" element and combined with the name in InferPathsFromName.
        /// </summary>
        public string Path="";
        #endregion
        /// <summary>
        /// These defaults apply to a part built in code: the title is shown, the part is visible,
        /// and minimize and organize are allowed. They differ from the XML constructor, where
        /// ShowTitle and AllowMinimize are false unless their element is "1".
        /// </summary>
        public WebPart()
        {
            _ShowTitle = true;
            _Visible = true;
            _AllowMinimize = true;
            _AllowOrganize = true;
            _ItemName = "WebPart";
        }
        public WebPart(XmlNode xnItem, Dashboard Dashboard):base(xnItem)
        {
            // Get Dashboard
            _Dashboard = Dashboard;
            _StyleTemplate = CUtil.GetNodeValue(xnItem, "StyleSheet");
            _StyleSettings = CUtil.GetNodeValue(xnItem, "StyleSettings");
            // The ID comes from the node's "id" attribute, while style, size and flags come from
            // child elements.
            _ID = CUtil.GetNodeAttribute(xnItem, "id");
            try { _Zone = int.Parse(CUtil.GetNodeAttribute(xnItem, "zone")); }
            catch {}
            try { _Order = int.Parse(CUtil.GetNodeAttribute(xnItem, "order"));  }
            catch {} 
            _Width = CUtil.GetNodeValue(xnItem, "Width");
            _Height = CUtil.GetNodeValue(xnItem, "Height");
            // Most flags are opt-in: only the exact text "1" turns them on, so a missing element
            // gives false. AllowOrganize works the other way and is true unless its element is
            // "0". Visible is true unless IsHidden is "1".
            _ShowTitle = CUtil.GetNodeValue(xnItem,"ShowTitle") == "1";
            _AllowMinimize = CUtil.GetNodeValue(xnItem, "AllowMinimize") == "1";
            _AllowExpand = CUtil.GetNodeValue(xnItem, "AllowExpand") == "1";
            _AllowOrganize = CUtil.GetNodeValue(xnItem, "AllowOrganize") != "0";
            _DefaultState = CUtil.GetNodeValue(xnItem, "DefaultState") == "1";
            _Visible = CUtil.GetNodeValue(xnItem, "IsHidden") != "1";
            _IsMultyPartStorage = CUtil.GetNodeValue(xnItem, "IsMultyPartStorage") == "1";

            // InferPathsFromName must run after Path is read, because it builds the URLs from
            // Path.
            Path = CUtil.GetNodeValue(xnItem, "Path");   
            InferPathsFromName();    
        }

        /// <summary>
        /// Builds the three derived paths from Name and Path. Call it again after changing either
        /// one, because these paths are not recomputed on their own. For example, with a
        /// ComponentsPath of "Components/", a Name of "News" and a Path of "Views/List.ascx",
        /// ControlUrl becomes "Components/News/Views/List.ascx".
        /// </summary>
        public void InferPathsFromName()
        {
            _ControlUrl = Settings.ComponentsPath + _Name + "/" + Path;
            // Keeps everything up to and including the last slash. The slash added after the name
            // guarantees there is one, so the example above gives "Components/News/Views/", and a
            // Path of "List.ascx" gives "Components/News/".
            _FolderPath = ControlUrl.Substring(0, _ControlUrl.LastIndexOf("/") + 1);
            _SettingsPath = Settings.ComponentSettingsPath +_Name ;
        }

        /// <summary>
        /// Write WebPart entity to XmlNode
        /// </summary>
        /// <param name="xdDocument">Document used to create the WebPart node</param>
        /// <returns>Created node</returns>
        public override XmlNode GetXmlNode(XmlDocument xdDocument)
        {
            // Starts from the node built by the base class, then adds the part's own attributes
            // and elements.
            XmlNode xnItem = base.GetXmlNode(xdDocument);
            CUtil.SetNodeAttribute(xnItem, "zone", _Zone.ToString());
            CUtil.SetNodeAttribute(xnItem, "order", _Order.ToString());
            CUtil.SetNodeValue(xnItem, "StyleSheet", _StyleTemplate);
            CUtil.SetNodeValue(xnItem, "StyleSettings", _StyleSettings);
            // Width and Height are written only when they are not the empty string, so an empty
            // size leaves no element and reads back as empty.
            if (_Width != "") CUtil.SetNodeValue(xnItem, "Width", _Width);
            if (_Height != "") CUtil.SetNodeValue(xnItem, "Height", _Height);
            CUtil.SetNodeValue(xnItem, "ShowTitle", _ShowTitle ? "1" : "0");
            // AllowMinimize, AllowExpand, AllowOrganize, DefaultState and IsMultyPartStorage are
            // written only when they differ from what the constructor assumes for a missing
            // element. A written node therefore reads back to the same values. ShowTitle and
            // IsHidden are always written.
            if (_AllowMinimize) CUtil.SetNodeValue(xnItem, "AllowMinimize", "1");
            if (_AllowExpand) CUtil.SetNodeValue(xnItem, "AllowExpand", "1");
            if (!_AllowOrganize) CUtil.SetNodeValue(xnItem, "AllowOrganize", "0");
            if (_DefaultState) CUtil.SetNodeValue(xnItem, "DefaultState", "1");
            CUtil.SetNodeValue(xnItem, "IsHidden", !_Visible ? "1" : "0");
            if (_IsMultyPartStorage) CUtil.SetNodeValue(xnItem, "IsMultyPartStorage", "1");
            CUtil.SetNodeValue(xnItem, "Path",Path );
            return xnItem;
        }       
    }
}
