/*
 * Keeps the portal's settings and per-part data as XML files under a per-workspace root, and
 * builds the portal and dashboard model from a content file. PartStorage reads one file per web
 * part and language, holding its parameters in a Hashtable and a free-form Data element, and
 * writes them back when a Save or ChangeNode call is made. Portal.Current builds the portal from
 * the content file and caches it per workspace. Writing that file through Save evicts the cached
 * portal through its file dependency, while Add and Delete also call stored procedures.
 * SessionViewState and Settings supply session-scoped values, path defaults and image URL
 * rewriting.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;

namespace MelraLin.Kernel
{
	/// <summary>
	/// Holds one web part's stored XML, read from and written to a file named after the part's ID
	/// inside a folder named by a language prefix. A constructor sets the ID and prefix, loads or
	/// receives the root node, then runs Init, which fills the Data section and the Parameters
	/// table. Until Save, ChangeNode or Save(string) is called, parameter changes live only in
	/// memory.
	/// </summary>
	public class PartStorage
	{
		protected WebPart _WebPart;
		protected string _Prefix;
		/// <summary>
		/// Part ID, which becomes the file name; GetPath appends ".xml" to it.
		/// </summary>
		protected string _StoreID = "";
		private XmlNode _xnPartStorage;
		private XmlNode _xnParameters;
		/// <summary>
		/// Either the "Data" child of the loaded root, or a detached empty "Data" element when no
		/// file could be read.
		/// </summary>
		private XmlNode _xnDataSection;

		public string Prefix
		{
			get{ return _Prefix; }
		}

		public XmlNode xnPartStorage
		{
			get 
			{ 
				return _xnPartStorage; 
			}
			set
			{
				_xnPartStorage = value;
			}
		}

		internal XmlNode xnParameters
		{
			get
			{
				return _xnParameters;
			}
			set
			{
				_xnParameters = value;
			}
		}

		public XmlNode xnDataSection
		{
			get{ return this._xnDataSection; }
			set{ this._xnDataSection = value; }
		}

		/// <summary>
		/// Parameter objects keyed by name. Filled once by LoadParameters and edited through
		/// AddParam, UpdateParam and DeleteParam; only Save() writes this table back to disk.
		/// </summary>
		public Hashtable Parameters = new Hashtable();

		/// <summary>
		/// A multi-language part takes the current user's language and any other part takes the
		/// workspace default, so each language's copy lives in its own prefix folder.
		/// </summary>
		public PartStorage(WebPart WebPart)
		{
			Language Language =(WebPart.IsMultyPartStorage?User.Current.Language:Workspace.Current.LanguageSet.Default);
			_StoreID = WebPart.ID;
			_Prefix = Language.SystemPrefix;

			_xnPartStorage = GetXmlNode();
	
			Init();
		}

		public PartStorage( WebPart WebPart, 
							Language Language)
		{
			_StoreID = WebPart.ID;
			_Prefix = Language.SystemPrefix;
			
			_xnPartStorage = GetXmlNode();
	
			Init();
		}

		/// <summary>
		/// Uses the given node instead of reading the file. ChangeNode then saves that node's owner
		/// document to this part's path.
		/// </summary>
		public PartStorage( WebPart WebPart, 
							Language Language, 
							XmlNode xnPartStorage)
		{
			_StoreID = WebPart.ID;
			_Prefix = Language.SystemPrefix;
			
			_xnPartStorage = xnPartStorage;
	
			Init();
		}

		public PartStorage(string WebPartID,bool IsMultyPartStorage)
		{
			Language Language =(IsMultyPartStorage?User.Current.Language:Workspace.Current.LanguageSet.Default);
			_StoreID = WebPartID;
			_Prefix = Language.SystemPrefix;
			
			_xnPartStorage = GetXmlNode();
	
			Init();
		}

		/// <summary>
		/// Must run after _xnPartStorage is set: it finds the Data section in that node and loads
		/// parameters from it. A null node gives an empty Data element and no parameters.
		/// </summary>
		protected void Init()
		{
			if(_xnPartStorage!=null)
			{
				// get xmlnode Data
				_xnDataSection = _xnPartStorage.SelectSingleNode("Data");
			}
			else
			{
				// This element belongs to a throwaway document. GetXmlDocument imports it, so
				// Save() still writes an empty Data section.
				XmlDocument xdDocument = new XmlDocument();
				_xnDataSection = xdDocument.CreateElement("Data");
			}

			// Parameters are loaded after the Data section is chosen; both read the same
			// _xnPartStorage.
			LoadParameters();
		}

		/// <summary>
		/// Maps the folder for this prefix to a physical path. For example, workspace "Sales",
		/// PartStoragesPath "PartStorage/" and prefix "en" give "/Sales/PartStorage/en/" before
		/// mapping.
		/// </summary>
		public string GetFolderPath()
		{
			string FolderPath = Settings.WorkspaceRoot + Settings.PartStoragesPath + _Prefix + "/";

			return HttpContext.Current.Server.MapPath	(FolderPath);
		}

		public string GetPath()
		{
			return GetFolderPath()+_StoreID+".xml";
		}

		/// <summary>
		/// Returns the file's root element, or null when loading fails for any reason, such as a
		/// missing file or malformed XML. The failure is only written to the trace.
		/// </summary>
		protected XmlNode GetXmlNode()
		{
			XmlNode xnPartStorage = null;
			try
			{
				XmlDocument xdDocument = new XmlDocument();
				XmlTextReader viewReader = new XmlTextReader(GetPath());
				// With no resolver set, external DTDs and entities named in the file are not
				// fetched.
				viewReader.XmlResolver = null;
				try
				{
					xdDocument.Load(viewReader);
				}
				finally
				{
					// The reader is closed even when Load throws, so the file handle is not held
					// after a failed read.
					viewReader.Close();
				}
				xnPartStorage = xdDocument.DocumentElement;
			}
			catch(Exception err)
			{                
				HttpContext.Current.Trace.Warn("[PartStorage]","[Load] "+err.Message);
			}

			return xnPartStorage;
		}

		/// <summary>
		/// Replaces the Data child that has the same name as xnNode with a deep copy of it, then
		/// writes the whole loaded document to disk. When no file was loaded it returns without
		/// doing anything. Parameter edits in the Hashtable are not part of this write, because it
		/// saves the document as read.
		/// </summary>
		public void ChangeNode(XmlNode xnNode)
		{
			if(_xnPartStorage == null) return;
			
			string strNodeName = xnNode.Name;

			XmlDocument xdDocument = _xnPartStorage.OwnerDocument;
			// Only the first child with that name is removed, so one earlier duplicate is replaced
			// each call.
			XmlNode xnOldNode = _xnDataSection.SelectSingleNode(strNodeName);
			if(xnOldNode != null) _xnDataSection.RemoveChild(xnOldNode);

			// Importing is needed because xnNode usually belongs to another document; AppendChild
			// would reject a foreign node.
			XmlNode xnNewNode = xdDocument.ImportNode(xnNode, true);

			_xnDataSection.AppendChild(xnNewNode);

			Save(xdDocument);
		}

		/// <summary>
		/// Parses the XML text into its own document and passes its root on. The element name of
		/// the root chooses which Data child gets replaced.
		/// </summary>
		public void ChangeNode(string strXml)
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.XmlResolver = null;
			xdDocument.LoadXml(strXml);
			ChangeNode(xdDocument.DocumentElement);
		}

		/// <summary>
		/// Creates the prefix folder when it is missing. A failure there is only traced, and the
		/// following Save then throws if the folder still does not exist.
		/// </summary>
		private void Save(XmlDocument xdDocument)
		{
			string FolderPath = GetFolderPath();
			string strFile = GetPath();

			if(!Directory.Exists(FolderPath))
			{
				try
				{
					Directory.CreateDirectory(FolderPath);
				}
				catch(Exception err)
				{
					HttpContext.Current.Trace.Warn("[PartStorage]","[Save] "+err.Message);
				}
			}
			xdDocument.Save(strFile);
		}

		/// <summary>
		/// Wraps the given text in a PartStorage root and overwrites the file, so the text must be
		/// a well-formed sequence of elements. For example, "&lt;Data/&gt;" becomes
		/// "&lt;PartStorage&gt;&lt;Data/&gt;&lt;/PartStorage&gt;".
		/// </summary>
		public void Save(string Data)
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml("<PartStorage>" + Data + "</PartStorage>");
			Save(xdDocument);
		}

		/// <summary>
		/// Rebuilds the file from the in-memory Parameters table and Data section, replacing
		/// whatever the file held.
		/// </summary>
		public void Save()
		{
			XmlDocument xdDocument = GetXmlDocument();
			Save(xdDocument);
		}

		/// <summary>
		/// Builds a PartStorage root holding a Parameters element with one child per table entry,
		/// followed by a deep copy of the Data section.
		/// </summary>
		private XmlDocument GetXmlDocument()
		{
			XmlDocument xdDocument = new XmlDocument();
			XmlNode xnPartStorage = xdDocument.CreateElement("PartStorage");
			xdDocument.AppendChild(xnPartStorage);

			XmlNode xnParameters = xdDocument.CreateElement("Parameters");
			xnPartStorage.AppendChild(xnParameters);
			Parameter Parameter; 
			XmlNode xnParam;
			// Hashtable enumeration order is not defined, so the order of Param elements in the
			// written file can differ from the order they were loaded in.
			foreach (string strParamName in Parameters.Keys)
			{ 
				Parameter = (Parameter)Parameters[strParamName];
				xnParam = Parameter.GetXmlNode(xdDocument); 
				xnParameters.AppendChild(xnParam);
			}

			XmlNode xnData;
			if(_xnDataSection != null)
				xnData = xdDocument.ImportNode(_xnDataSection, true);
			else
				xnData = xdDocument.CreateElement("Data");
			xnPartStorage.AppendChild(xnData);

			return xdDocument;
		}

		/// <summary>
		/// Deletes only the file; the in-memory parameters and Data section stay as they were.
		/// </summary>
		public void Delete()
		{
			string strPath = GetPath();
			File.Delete(strPath);
		}

		/// <summary>
		/// GetSortedParameters returns parameters in descending type order. When two share a name,
		/// the first one in that order is kept and later ones are dropped.
		/// </summary>
		private void LoadParameters()
		{
			ArrayList alSortedParameters = GetSortedParameters(_xnPartStorage);
			foreach(Parameter Parameter in alSortedParameters)
				if ( Parameters.Contains(Parameter.Name))
				{
				}
				else
				Parameters.Add(Parameter.Name, Parameter);
		}

		/// <summary>
		/// Compares the parameter's type text with the short CLR type name. For example,
		/// Exists("Title", typeof(string)) is true only when the stored type renders as "String".
		/// </summary>
		public bool Exists(string strParamName, Type type)
		{
			if(!Parameters.Contains(strParamName)) 
				return false;

			Parameter Parameter = (Parameter)Parameters[strParamName];
			if(Parameter.Type.ToString() == type.Name)
				return true;
			else
				return false;

		}

		public bool Exists(string strParamName)
		{
			return Parameters.Contains(strParamName);
		}

		/// <summary>
		/// Returns null both for a missing name and for a parameter whose value is null.
		/// </summary>
		public object GetParam(string strName)
		{
			if(!Parameters.Contains(strName)) return null;	
			Parameter Parameter = (Parameter)Parameters[strName];
			return Parameter.Value;
		}

		/// <summary>
		/// A name not in the table is ignored silently; AddParam is the only way to create an
		/// entry.
		/// </summary>
		public void UpdateParam(string strName, object Value)
		{
			if(!Parameters.Contains(strName)) return;
			
			Parameter Parameter = (Parameter)Parameters[strName];
			Parameter.Value = Value;
		}

		/// <summary>
		/// Throws when the name is already present, unlike UpdateParam and DeleteParam, which
		/// ignore a missing name.
		/// </summary>
		public void AddParam(string strName, object Value)
		{
			if(Parameters.Contains(strName))
				throw(new Exception("This Parameter just exist in the PartStorage."));

			Parameters.Add(strName, new Parameter(strName, Value));			
		}
		
		public void DeleteParam(string strName)
		{
			if(!Parameters.Contains(strName)) return;
			Parameters.Remove(strName);
		}

		/// <summary>
		/// Matches on the parameter's type text exactly; the result order follows Hashtable
		/// enumeration.
		/// </summary>
		internal ArrayList GetParametersByType(string strType)
		{
			ArrayList alParameters = new ArrayList();
			Parameter Parameter;
			
			foreach(string strParamName in Parameters.Keys)
			{
				Parameter = (Parameter)Parameters[strParamName];
				if(Parameter.Type.ToString() == strType)
					alParameters.Add(Parameter);
			}

			return alParameters;
		}

		/// <summary>
		/// Reads every Parameters/Param element under the given node and wraps each in a Parameter.
		/// A null node gives an empty list.
		/// </summary>
		public static ArrayList GetSortedParameters(XmlNode xnNode)
		{
			//Set up Documents and NodeIterator for iteration
			ArrayList alResult = new ArrayList();

			if(xnNode == null) return alResult;
			XPathNavigator navigator = xnNode.CreateNavigator();
			XPathExpression expr = navigator.Compile("Parameters/Param");
			// Sorts by the type attribute as text, in descending order, so a type of "b" comes
			// before "a". Elements without the attribute sort as empty text.
			expr.AddSort("@type", XmlSortOrder.Descending, XmlCaseOrder.None, "", XmlDataType.Text);
			XPathNodeIterator ni = navigator.Select(expr);
	
			while (ni.MoveNext()) 
			{
				// Get XML node equivalent
				XmlNode xnParam = ((IHasXmlNode)ni.Current).GetNode();

				if(xnParam == null)
				{
				continue;
				}

				alResult.Add(new Parameter(xnParam));
			}			
			return alResult;
		}
	}

    #region old usage
    /// <summary>
    /// Permission settings object for workspace, portal, dashboards, and webparts.
    /// </summary>
    public class PermissionItem
    {
        public string ItemName = "";
        public string ID = "";

        protected bool _Create;
        protected bool _Read;
        protected bool _Update;
        protected bool _Delete;
        protected bool _Execute;

        private Item _ParentObject;

        public bool Create { get { return _Create; } set { _Create = value; } }
        public bool Read { get { return _Read; } set { _Read = value; } }
        public bool Update { get { return _Update; } set { _Update = value; } }
        public bool Delete { get { return _Delete; } set { _Delete = value; } }
        public bool Execute { get { return _Execute; } set { _Execute = value; } }

        public Item ParentObject { get { return _ParentObject; } set { _ParentObject = value; } }

        /// <summary>
        /// Copies the item's name and ID and keeps a reference to it as ParentObject.
        /// </summary>
        public PermissionItem(Item Item)
        {
            this.ItemName = Item.ItemName;
            ID = Item.ID;
            _ParentObject = Item;
        }

        /// <summary>
        /// Leaves every permission flag false and ParentObject null.
        /// </summary>
        public PermissionItem()
        {
            this.ItemName = "Undefined";
            ID = "Undefined";
        }
    }
    #endregion

    /// <summary>
    /// Description:Portal
    /// </summary>
    public class Portal : Item
	{
        protected string _StyleFrame = "";
		protected string _StyleSet = "";
		protected string _StyleSheet;
        protected string _HeaderStyle;
        protected string _HeaderPhoto;        
        protected string _WPStylePreset;
        protected string _MenuStyle;
        protected string _PaletteName;
        protected bool _IsLanguageDriven = true;
		protected ArrayList _Keywords = new ArrayList();
		protected ArrayList _Dashboards = new ArrayList();
		
        protected Hashtable _Attributes = new Hashtable();

		// Parking Lot for moving the Web Parts from Static to Ghost Web Parts
		protected Dashboard _SharedDashboard;
		protected Dashboard _ParkingDashboard;
		protected Dashboard _ModalDashboard;

		/// <summary>
		/// Read during serialisation and set by GetXmlDocument(bool, bool). _IsAddHidden starts
		/// true, so hidden dashboards are written by default.
		/// </summary>
		internal bool _IsAddDefaultTitle = false;
		internal bool _IsAddHidden = true;
		
		#region Properties

		public bool IsLanguageDriven
		{
			get{ return _IsLanguageDriven;}
			set{ _IsLanguageDriven = value;}
		}

		public string StyleFrame
		{
			get {return _StyleFrame;}
			set {_StyleFrame = value;}
		}
		
		public string StyleSet
		{
			get {return _StyleSet;}
			set {_StyleSet = value;}
		}

		public string StyleSheet
		{
			get {return _StyleSheet;}
			set {_StyleSheet = value;}
		}

        public string HeaderStyle
        {
            get { return _HeaderStyle; }
            set { _HeaderStyle = value; }
        }

        public string HeaderPhoto
        {
            get { return _HeaderPhoto; }
            set { _HeaderPhoto = value; }
        }
        
        public string WPStylePreset
		{
			get {return _WPStylePreset;}
			set {_WPStylePreset = value;}
		}

		public string MenuStyle
		{
			get {return _MenuStyle;}
			set {_MenuStyle = value;}
		}

		public string PaletteName
		{
			get {return _PaletteName;}
			set {_PaletteName = value;}
		}

		public string StyleFramePath;
		public string StyleSheetPath;
		
		/// <summary>
		/// Includes the workspace root, unlike StyleFramePath. Workspace "Sales" with frame "Blue"
		/// gives "/Sales/UI/PortalStyles/Blue/" when the default styles path is used.
		/// </summary>
		public string AbsoluteStyleSheetPath
		{
			get { return Settings.WorkspaceRoot + Settings.PortalStylesPath + _StyleFrame + "/"; }
		}
		
		public ArrayList Keywords
		{
			get { return _Keywords; }
			set { _Keywords = value; }
		}

		public ArrayList Dashboards
		{
			get {return _Dashboards; }
			set {_Dashboards = value;}
		}
		
		public Hashtable Attributes
		{
			get { return _Attributes; }
			set { _Attributes = value; }
		}

		// Special parting Dashboard.	
		public Dashboard SharedDashboard
		{
			get{ return _SharedDashboard;}
			set{ _SharedDashboard = value;}
		}

		public Dashboard ParkingDashboard
		{
			get{ return _ParkingDashboard;}
			set{ _ParkingDashboard = value;}
		}

		public Dashboard ModalDashboard
		{
			get{ return _ModalDashboard;}
			set{ _ModalDashboard = value;}
		}

		/// <summary>
		/// Gives the portal for the current workspace, cached under a key that contains the
		/// workspace name so workspaces do not share an instance. On a cache miss it builds the
		/// portal from uncached content and caches it against the content file.
		/// </summary>
		public static Portal Current
		{
			get
			{
				string cacheName = "MelraLin.Kernel.Portal."+CUtil.GetWorkspaceName();
				Portal obj = (Portal)HttpContext.Current.Cache[cacheName];
				if (obj == null) 
				{ 
					HttpContext.Current.Trace.Warn("Portal", "Reloading Portal Content");
					// load the portal image from file, create new collection
					XmlDocument UncachedDoc = CUtil.GetUncachedContent();
					obj = new Portal(UncachedDoc.DocumentElement);
					// Cache entry is dropped whenever the content file changes, so the next read
					// rebuilds the portal from disk.
					CacheDependency dep = new CacheDependency(HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot+Settings.PortalSettingsPath + Settings.PortalBuilderContentFile));
					HttpContext.Current.Cache.Insert(cacheName, obj, dep);
				}
				return obj;
			}
            // The assigned value is ignored; any assignment only removes this workspace's cache
            // entry, and FlushCache relies on that.
            set
            {
                string cacheName = "MelraLin.Kernel.Portal." + CUtil.GetWorkspaceName();
                HttpContext.Current.Cache.Remove(cacheName);
            }
		}

		#endregion

		/// <summary>
		/// Static, so the limit applies across all workspaces in the application.
		/// </summary>
		public static int MaxDashboardCount = int.MaxValue;
		public static DateTime ExpirationDate = DateTime.MaxValue;

        /// <summary>
        /// After base construction the item name is fixed to "Dashboards", then Load fills styles,
        /// keywords and dashboards from the same node.
        /// </summary>
        public Portal(XmlNode xnItem)
            : base(xnItem)
		{
			_ItemName = "Dashboards";

			this.Load(xnItem);
		}
			
		#region Transformation Methods

		private void Load(XmlNode xnNode)
		{
            _StyleFrame = CUtil.GetNodeValue(xnNode, "StyleFrame");
            _StyleSet = CUtil.GetNodeValue(xnNode, "StyleSet");
            _HeaderStyle = CUtil.GetNodeValue(xnNode, "HeaderStyle");
            // Any exception while reading HeaderPhoto is swallowed, which leaves _HeaderPhoto
            // null.
            try
            {
                _HeaderPhoto = CUtil.GetNodeValue(xnNode, "HeaderPhoto");
            }
            catch
            { }
            _MenuStyle = CUtil.GetNodeValue(xnNode, "MenuStyle");
            _StyleSheet = CUtil.GetNodeValue(xnNode, "StyleSheet");
            _WPStylePreset = CUtil.GetNodeValue(xnNode, "StyleSetting");
            _PaletteName = CUtil.GetNodeValue(xnNode, "PaletteName");
            _IsLanguageDriven = (CUtil.GetNodeValue(xnNode, "IsLanguageDriven") == "1");
            _Description = CUtil.GetNodeValue(xnNode, "Description");

            string Keys = CUtil.GetNodeValue(xnNode, "Keywords");
            // A value of "" splits into one empty entry, so Keywords then has a count of one, not
            // zero.
            string[] strKeys = Keys.Split(',');
            for (int i = 0; i < strKeys.Length; i++) _Keywords.Add(strKeys[i]);

            XmlNodeList xnDashboards = xnNode.SelectNodes("Dashboard");
            foreach (XmlNode xnDashboard in xnDashboards)
                this._Dashboards.Add(new Dashboard(xnDashboard, null, this));

            // Counts only the dashboards read from the file, before the hidden ones are added. The
            // load throws once that count reaches the limit, so with a limit of 5, five stored
            // dashboards already fail.
            if (_Dashboards.Count >= Portal.MaxDashboardCount)
            {
                HttpContext.Current.Trace.Warn("[Kernel]", "dc= " + this._Dashboards.Count);
                throw (new Exception("Dashboard Count has been reached maximum"));
            }

            // this is special case if it is just for admin system = to Portal Builder
            // load special parking dashboard
            _SharedDashboard = FindDashboardByID(Dashboard.SharedDashboardID);
            // Each special dashboard is created in memory only when the file lacks it and is
            // appended to the top-level list. Saving with hidden dashboards included writes it,
            // and the next load then finds it.
            if (_SharedDashboard == null)
            {
                _SharedDashboard = PrepareHiddenDashboard(Dashboard.SharedDashboardID, "MasterPage");
                _Dashboards.Add(_SharedDashboard);
            }

            _ParkingDashboard = FindDashboardByID(Dashboard.ParkingDashboardID);
            if (_ParkingDashboard == null)
            {
                _ParkingDashboard = PrepareHiddenDashboard(Dashboard.ParkingDashboardID, "ParkingPage");
                _Dashboards.Add(_ParkingDashboard);
            }

            _ModalDashboard = FindDashboardByID(Dashboard.ModalDashboardID);
            if (_ModalDashboard == null)
            {
                _ModalDashboard = PrepareHiddenDashboard(Dashboard.ModalDashboardID, "ModalPage");
                _Dashboards.Add(_ModalDashboard);
            }

            // These paths are relative and carry no workspace root.
            StyleFramePath = Settings.PortalStylesPath + StyleFrame;
            StyleSheetPath = Settings.WebPartStylesPath + StyleSheet;
        }

		/// <summary>
		/// Builds a bare hidden dashboard linked to this portal; it is not given a parent and is
		/// not registered in the database.
		/// </summary>
		protected Dashboard PrepareHiddenDashboard(string ID, string dbName)
		{
			Dashboard db = new Dashboard();
			db.Portal = this;
			db.ID = ID;
			db.Type = DashboardType.Hidden;
			db.Name = dbName;
			return db;
		}

		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnPortal = base.GetXmlNode(xdDocument);

			CUtil.SetNodeValue(xnPortal, "StyleFrame", _StyleFrame);
			CUtil.SetNodeValue(xnPortal, "StyleSet", _StyleSet);
			CUtil.SetNodeValue(xnPortal, "StyleSheet", _StyleSheet);
            CUtil.SetNodeValue(xnPortal, "HeaderStyle", _HeaderStyle);
            try
            {
                CUtil.SetNodeValue(xnPortal, "HeaderPhoto", _HeaderPhoto);
            }
            catch
            { }
            CUtil.SetNodeValue(xnPortal, "StyleSetting", _WPStylePreset);
			CUtil.SetNodeValue(xnPortal, "MenuStyle", _MenuStyle);
            CUtil.SetNodeValue(xnPortal, "PaletteName", _PaletteName);
            CUtil.SetNodeValue(xnPortal, "IsLanguageDriven", (_IsLanguageDriven?"1":"0"));
            CUtil.SetNodeValue(xnPortal, "Description", _Description);
			
			// Joins keywords with commas and no trailing comma; ["a","b"] becomes "a,b".
			string strKeys = "";
			int cnt = 0;
			int total = _Keywords.Count;
			foreach (string Key in _Keywords)
			{
				cnt++;
				strKeys += Key + ((cnt < total)?",":"");
			}
			CUtil.SetNodeValue(xnPortal, "Keywords", strKeys);

			XmlNode xnDashboard;
			// Hidden dashboards are left out only when _IsAddHidden is false, as set by
			// GetXmlDocument(bool, bool).
			foreach(Dashboard Dashboard in _Dashboards)
			
				if(!_IsAddHidden && Dashboard.Type == DashboardType.Hidden)
					continue;
				else
				{	xnDashboard = Dashboard.GetXmlNode(xdDocument);
					xnPortal.AppendChild(xnDashboard);
				}
			return xnPortal;
		}

		/// <summary>
		/// Stores both flags on the instance before serialising because GetXmlNode reads them from
		/// there; they stay set for later calls on the same cached portal. The portal is locked
		/// meanwhile, so a concurrent call with other flags waits.
		/// </summary>
		public XmlDocument GetXmlDocument(bool IsAddDefaultTitle, bool IsAddHidden)
		{
			lock (this)
			{
				this._IsAddDefaultTitle = IsAddDefaultTitle;
				this._IsAddHidden = IsAddHidden;
				
				XmlDocument xdDocument = new XmlDocument();
				XmlNode xnPortal = this.GetXmlNode(xdDocument);			
				xdDocument.AppendChild(xnPortal);
				return xdDocument;
			}
		}

		public XmlDocument GetXmlDocument()
		{
			return GetXmlDocument(false, true);
		}
		#endregion

		/// <summary>
		/// Writes the portal to the content file, which also drops the cached portal through its
		/// file dependency.
		/// </summary>
		public void Save()
		{
			GetXmlDocument().Save(HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.PortalSettingsPath + Settings.PortalBuilderContentFile));
		}

		/// <summary>
		/// Adds a top-level dashboard and registers it through a stored procedure, storing the
		/// returned object ID in OID. The limit check counts the hidden dashboards already in the
		/// list. The portal file is not written here, so Save must follow for the dashboard to
		/// survive a reload.
		/// </summary>
		public void Add(Dashboard newDashboard)
		{
			if(_Dashboards.Count >= Portal.MaxDashboardCount)
			{
				HttpContext.Current.Trace.Warn("[Kernel]", "dc= " + this._Dashboards.Count);
				throw (new Exception("Dashboard Count has been reached maximum"));
			}
			// Parent is cleared first, so parentID below is always 0 and the dashboard is stored
			// at the top level.
			newDashboard.Parent = null;
			newDashboard.Portal = this;
			newDashboard.Name = CUtil.ClearFromSpecialSymbols(newDashboard.Name);
			// The ID is "DB_", then the cleaned name, then a generated suffix. Any dot in the
			// result becomes an underscore, so "DB_a.b" turns into "DB_a_b".
			newDashboard.ID = "DB_"+newDashboard.Name+CUtil.GenerateGUID(3);
			newDashboard.ID = newDashboard.ID.Replace(".", "_");
			// The dashboard joins the in-memory list before the insert runs. An exception from the
			// database leaves it listed with no OID.
			_Dashboards.Add(newDashboard);

			//Database Version Only
			string strSQL = "sp_AddAnObject";
			SqlConnection cn = new SqlConnection(Workspace.Current.Connection.String);
			cn.Open();
			try
			{
				SqlCommand cmd = new SqlCommand(strSQL, cn);
				cmd.CommandType = CommandType.StoredProcedure;						
				cmd.Parameters.Add("@oObjectValue", SqlDbType.NVarChar, 200).Value = newDashboard.ID;
				cmd.Parameters.Add("@oName", SqlDbType.NVarChar, 200).Value = newDashboard.Name;
				cmd.Parameters.Add("@oDescription", SqlDbType.NVarChar, 200).Value = newDashboard.Description;
				cmd.Parameters.Add("@oObjectTypeID", SqlDbType.NVarChar, 200).Value = 1; // 1 stands for dashboard type.
				cmd.Parameters.Add("@oWorkspaceID", SqlDbType.Int, 4).Value = Workspace.Current.ID; 
				cmd.Parameters.Add("@oIsCorporative", SqlDbType.Bit).Value = newDashboard.IsCorporative;
				cmd.Parameters.Add("@oIsStandalone", SqlDbType.Bit).Value = newDashboard.IsStandalone;
				cmd.Parameters.Add("@oVisualType", SqlDbType.Int, 4).Value = 1; 
				cmd.Parameters.Add("@oZone", SqlDbType.Int, 4).Value = 0; 
				cmd.Parameters.Add("@oOrder", SqlDbType.Int, 4).Value = 0; 
				cmd.Parameters.Add("@oTitle", SqlDbType.NVarChar, 200).Value = newDashboard.Title; 
				cmd.Parameters.Add("@oURL", SqlDbType.NVarChar, 200).Value = newDashboard.URL; 
				cmd.Parameters.Add("@oStyleSheet", SqlDbType.NVarChar, 200).Value = ""; 
				cmd.Parameters.Add("@oIsHidden", SqlDbType.Bit).Value = false; 
				int parentID = 0; if(newDashboard.Parent != null) parentID = int.Parse(newDashboard.Parent.OID);
				cmd.Parameters.Add("@oParentID", SqlDbType.NVarChar, 200).Value = parentID; 
				cmd.Parameters.Add("@oPath", SqlDbType.NVarChar, 200).Value = ""; 
				// ExecuteScalar's first column is stored as text; a null result gives an empty
				// string.
				newDashboard.OID = Convert.ToString(cmd.ExecuteScalar());
			}
			finally
			{
				// The connection is closed even when the command throws.
				cn.Close();
			}
		}

		/// <summary>
		/// Deletes the database row first and removes the dashboard from the list only when that
		/// succeeds. Only the top-level list is searched, so a nested dashboard stays where it is.
		/// </summary>
		public void Delete(Dashboard oldDashboard)
		{
			if(oldDashboard == null) return;

			//Database Version Only
			string strSQL = "sp_DeleteAnObject";
			SqlConnection cn = new SqlConnection(Workspace.Current.Connection.String);
			cn.Open();
			try
			{
				SqlCommand cmd = new SqlCommand(strSQL, cn);
				cmd.CommandType = CommandType.StoredProcedure;						
				cmd.Parameters.Add("@oWorkspaceID", SqlDbType.Int, 4).Value = Workspace.Current.ID; 
				cmd.Parameters.Add("@oObjectValue", SqlDbType.NVarChar, 200).Value = oldDashboard.ID;
				cmd.ExecuteNonQuery();
			}
			finally
			{
				cn.Close();
			}

			_Dashboards.Remove(oldDashboard);
		}

		/// <summary>
		/// Delegates to each top-level dashboard's own search in list order and returns the first
		/// match. An empty ID gives null without searching.
		/// </summary>
		public Dashboard FindDashboardByID(string strID)
		{
			if(strID == "") return null;

			Dashboard Result = null;
			foreach(Dashboard Dashboard in _Dashboards)
			{
				Result = Dashboard.FindDashboardByID(strID);
				if (Result != null)
				{
					break;
				}
			}
			return Result;
		}       

		public Dashboard FindDashboardByName(string strName)
		{
			if(strName == "") return null;

			Dashboard Result = null;
			foreach(Dashboard Dashboard in _Dashboards)
			{
				Result = Dashboard.FindDashboardByName(strName);
				if (Result != null)
				{
					break;
				}
			}
			return Result;
		}

		public WebPart FindWebPartByID(string strID)
		{
			if(strID == "") return null;

			WebPart Result = null;
			foreach(Dashboard Dashboard in _Dashboards)
			{
				Result = Dashboard.FindWebPartByID(strID);
				if (Result != null)
				{
					break;
				}
			}
			return Result;
		}

		public WebPart FindWebPartByName(string strName)
		{
			if(strName == "") return null;

			WebPart Result = null;
			foreach(Dashboard Dashboard in _Dashboards)
			{
				Result = Dashboard.FindWebPartByName(strName);
				if (Result != null)
				{
					break;
				}
			}
			return Result;
		}
		/// <summary>
		/// Drops this workspace's cached portal so the next Current read rebuilds it from the file.
		/// </summary>
		public static void FlushCache()
		{
			Current = null;
		}
	}

	/// <summary>
	/// Stores per-control values in the session under the control's UniqueID. Reading on a first,
	/// non-postback request clears the value, so each fresh page load starts empty.
	/// </summary>
	public class SessionViewState
	{
		protected System.Web.UI.Control _Control;
		
		public SessionViewState(Control	Control)
		{
			this._Control = Control;
		}

		public Object this[string Name] 
		{
			get 
			{ 
				// A control with UniqueID "Grid1" and name "Sort" uses the session key
				// "Grid1:Sort".
				string FieldName = _Control.UniqueID+":"+Name;
				// Clearing happens on read, so a value set during the first load and read again in
				// that same request comes back null.
				if (!_Control.Page.IsPostBack)
					HttpContext.Current.Session[FieldName] = null;
				return HttpContext.Current.Session[FieldName]; 
			} 

			set 
			{ 
				string FieldName = _Control.UniqueID+":"+Name;
				HttpContext.Current.Session[FieldName] = value; 
			} 
		} 

		/// <summary>
		/// Indexes the session by position, not by control, so this indexer is shared by every
		/// control.
		/// </summary>
		public Object this[int Index] 
		{ 
			get 
			{ 
				if (!_Control.Page.IsPostBack)
					HttpContext.Current.Session[Index] = null;
				// The getter casts to string, so a value read this way must be a string or null.
				return (string)HttpContext.Current.Session[Index]; 
			} 
			set 
			{ 
                    HttpContext.Current.Session[Index] = value; 
			} 
		} 
	}

	/// <summary>
	/// Description:Settings
	/// </summary>
	public class Settings
	{
		public Settings()
		{}

        #region Default settings

		//Variables	
		protected static string _ZenbeTraPath = "UI/";
        /// <summary>
        /// These statics are shared by every request and workspace in the application; a setter
        /// changes them for all of them.
        /// </summary>
        protected static string _PartStoragesPath = "PartStorage/";
        protected static string _TranslationsPath = "Translations/";
        protected static string _ComponentsPath = "UI/Components/";
        protected static string _ComponentSettingsPath = "Content/";
        protected static string _PortalSettingsPath = "Settings/";
        protected static string _ResourcesPath = "UI/Resources/";
		protected static string _GlobalTranslationsFileName = "GlobalTranslations";
        protected static string _PortalBuilderContentFile = "content.xml";
        protected static string _PrivateKeyFile = "PrivateKey.xml";
        protected static string _PublicKeyFile = "PublicKey.xml";
        protected static string _PortalBuilderStyleSetsFile = "StyleSets.xml";
        protected static string _UserPagesPath = "Content/UserPages/";
        protected static string _UserImagesPath = "Content/UserImages/";
        protected static string _WebPartStylesPath = "UI/WPStyles/";
        protected static string _HeaderStylesPath = "UI/HeaderStyles/";
        protected static string _ComponentLibraryPath = "Settings/ComponentLibrary/";
        protected static string _WebPartGalleryPath = "Settings/WebPartGallery/";
        protected static string _WebServicePath = "UI/WebServices/";

		protected static bool	_TraceEnabled = true;

        /// <summary>
        /// Value is in minutes.
        /// </summary>
        protected static int _SessionTimeout = 20; // Minutes

		protected static string _HTMLPageComponentName = "HtmlViewer";
		protected static string _HTMLPageComponentPath = "HtmlViewer.ascx";

		protected static string _DBPageComponentName = "HtmlViewer";
		protected static string _DBPageComponentPath = "HtmlViewerFormDB.ascx";

		/// <summary>
		/// Fallbacks returned by the path properties below when their stored value is empty.
		/// </summary>
		public const string DefaultPortalStylesPath  = "UI/PortalStyles/";
		public const string DefaultPortalTemplatesPath  = "UI/PortalTemplates/";
		public const string DefaultMenuStylesPath  = "UI/MenuStyles/";
		public const string DefaultPalettesPath  = "UI/Palettes/";
		public const string DefaultWebPartPresetsPath	= "WPStyleSettings/";
		public const string DefaultWebPartStylesPath	= "UI/WPStyles/";
		public const string DefaultHeaderStylesPath	= "UI/HeaderStyles/";

		protected static string _PortalStylesPath;
		protected static string _PortalTemplatesPath;
		protected static string _MenuStylesPath;
		protected static string _PalettesPath;

		protected static string _WPStyleSettingsPath;

		protected static string _WorkspaceRoot = null;
        #endregion 

		#region Properties
		public static string ZenbeTraPath
		{ 
			get { return _ZenbeTraPath; } 
			set { _ZenbeTraPath = value; } 
		}

		public static string PartStoragesPath
		{ 
			get { return _PartStoragesPath; } 
			set { _PartStoragesPath = value; } 
		}

		public static string TranslationsPath
		{ 
			get { return _TranslationsPath; } 
			set { _TranslationsPath = value; } 
		}
		
		public static string ComponentsPath
		{ 
			get { return _ComponentsPath; } 
			set { _ComponentsPath = value; } 
		}
		
		public static string ComponentSettingsPath
		{ 
			get { return _ComponentSettingsPath; } 
			set { _ComponentSettingsPath = value; } 
		}

		public static string PortalSettingsPath
		{ 
			get { return _PortalSettingsPath; } 
			set { _PortalSettingsPath = value; } 
		}

		public static string ResourcesPath
		{ 
			get { return _ResourcesPath; } 
			set { _ResourcesPath = value; } 
		}

		public static string GlobalTranslationsFileName
		{ 
			get { return _GlobalTranslationsFileName; } 
			set { _GlobalTranslationsFileName = value; } 
		}

        public static string PortalBuilderContentFile
		{ 
			get { return _PortalBuilderContentFile; } 
			set { _PortalBuilderContentFile = value; } 
		}
        public static string PrivateKeyFile
        {
            get { return _PrivateKeyFile; }
            set { _PrivateKeyFile = value; }
        }
        public static string PublicKeyFile
        {
            get { return _PublicKeyFile; }
            set { _PublicKeyFile = value; }
        }
        public static string PortalBuilderStyleSetsFile
        {
            get { return _PortalBuilderStyleSetsFile; }
            set { _PortalBuilderStyleSetsFile = value; }
        }
        public static string UserPagesPath
		{ 
			get { return _UserPagesPath; } 
			set { _UserPagesPath = value; } 
		}
		
		public static string UserImagesPath
		{ 
			get { return _UserImagesPath; } 
			set { _UserImagesPath = value; } 
		}

		/// <summary>
		/// Returns the stored path, or DefaultPortalStylesPath when CUtil.IsEmptyString reports it
		/// empty. The next four properties follow the same pattern.
		/// </summary>
		public static string PortalStylesPath
		{ 
			get 
			{ 
				if(CUtil.IsEmptyString(ref _PortalStylesPath))
					return DefaultPortalStylesPath;
				else
					return _PortalStylesPath; 
			} 
			set { _PortalStylesPath = value; } 
		}
		
		public static string PortalTemplatesPath
		{ 
			get 
			{ 
				if(CUtil.IsEmptyString(ref _PortalTemplatesPath))
					return DefaultPortalTemplatesPath;
				else
					return _PortalTemplatesPath; 
			} 
			set { _PortalTemplatesPath = value; } 
		}

		public static string MenuStylesPath
		{ 
			get 
			{ 
				if(CUtil.IsEmptyString(ref _MenuStylesPath))
					return DefaultMenuStylesPath;
				else
					return _MenuStylesPath; 
			} 
			set { _MenuStylesPath = value; } 
		}

		public static string PalettesPath
		{ 
			get 
			{ 
				if(CUtil.IsEmptyString(ref _PalettesPath))
					return DefaultPalettesPath;
				else
					return _PalettesPath; 
			} 
			set { _PalettesPath = value; } 
		}

		public static string WPStyleSettingsPath
		{ 
			get 
			{ 
				if(CUtil.IsEmptyString(ref _WPStyleSettingsPath))
					return DefaultWebPartPresetsPath;
				else
					return _WPStyleSettingsPath; 
			} 
			set { _WPStyleSettingsPath = value; } 
		}

		public static string WebPartStylesPath 
		{ 
			get 
			{ 
				// This field starts with the same text as its default, so the fallback only
				// matters after the field is set to an empty value.
				if(CUtil.IsEmptyString(ref _WebPartStylesPath))
					return DefaultWebPartStylesPath;
				else
					return _WebPartStylesPath; 
			} 
			set { _WebPartStylesPath = value; } 
		}
		
		public static string HeaderStylesPath 
		{ 
			get 
			{ 
				if(CUtil.IsEmptyString(ref _HeaderStylesPath))
					return DefaultHeaderStylesPath;
				else
					return _HeaderStylesPath; 
			} 
			set { _HeaderStylesPath = value; } 
		}
		public static string ComponentLibraryPath 
		{ 
			get { return _ComponentLibraryPath; } 
			set { _ComponentLibraryPath = value; } 
		}

		public static string WebPartGalleryPath 
		{ 
			get { return _WebPartGalleryPath; } 
			set { _WebPartGalleryPath = value; } 
		}

		public static string WebServicePath 
		{ 
			get { return _WebServicePath; } 
			set { _WebServicePath = value; } 
		}

		public static bool TraceEnabled
		{ 
			get { return _TraceEnabled; } 
			set { _TraceEnabled = value; } 
		}
		
		public static int SessionTimeout
		{ 
			get { return _SessionTimeout; } 
			set { _SessionTimeout = value; } 
		}
		
		public static string HTMLPageComponentName 
		{ 
			get { return _HTMLPageComponentName; } 
		}

		public static string HTMLPageComponentPath
		{ 
			get { return _HTMLPageComponentPath; } 
		}

		public static string DBPageComponentName 
		{ 
			get { return _DBPageComponentName; } 
		}

		public static string DBPageComponentPath
		{ 
			get { return _DBPageComponentPath; } 
		}

		public static string WorkspaceRoot 
		{ 
			get
			{ 
				// Rebuilt from the current workspace name on every read, so the cached field never
				// goes stale; for workspace "Sales" this yields "/Sales/". The value returned is this
				// read's own, whatever another request writes to the field meanwhile.
				string strWorkspaceRoot = "/" + CUtil.GetWorkspaceName() + "/";
				_WorkspaceRoot= strWorkspaceRoot;
				return strWorkspaceRoot; 
			}
		}
        #endregion

		/// <summary>
		/// Points the current workspace at a local standalone database, logging in with the
		/// StandaloneUserName and StandalonePassword settings, and sets workspace and user ID to 1.
		/// </summary>
		public static void SetDefault()
		{
			//Database Inf for standalone
			Workspace.Current.Connection.ServerName = "(local)";
			Workspace.Current.Connection.DatabaseName = "IxdaTo";
			Workspace.Current.Connection.UserName = ConfigurationManager.AppSettings["StandaloneUserName"];
			Workspace.Current.Connection.Password = ConfigurationManager.AppSettings["StandalonePassword"];
			
			Workspace.Current.ID = 1;
			User.Current.ID = 1;
		}

		/// <summary>
		/// Walks the control tree depth-first and rewrites the URLs of server images, HTML images
		/// and HTML input images through ChangeImageUrl. It recurses into any child that has
		/// controls, so images nested at any depth are handled.
		/// </summary>
		public static void RecurentImageParser(Control Control)
		{
			// if the control passed into this function is an image
			// then we have reach leaf node
			// the type of image can be HTML or Server Image
			foreach(Control ctrl in Control.Controls)
			{
				System.Web.UI.WebControls.Image srvImg = ctrl as System.Web.UI.WebControls.Image;
				if (srvImg != null) srvImg.ImageUrl = ChangeImageUrl(srvImg.ImageUrl);

				System.Web.UI.HtmlControls.HtmlImage htmlImg = ctrl as System.Web.UI.HtmlControls.HtmlImage;
				if (htmlImg != null) htmlImg.Src = ChangeImageUrl(htmlImg.Src);

                System.Web.UI.HtmlControls.HtmlInputImage htmlInpImg = ctrl as System.Web.UI.HtmlControls.HtmlInputImage;
                if (htmlInpImg != null) htmlInpImg.Src = ChangeImageUrl(htmlInpImg.Src);

				// loop in each child control recursively when they have Controls
				// because childcontrol also have childcontrol
				if (ctrl.HasControls())
					RecurentImageParser(ctrl);
			}      
		}

		protected static string ChangeImageUrl(string Path)
		{
			// A colon anywhere in the path, not only after a scheme, makes it count as absolute.
			if (Path.IndexOf(":") != -1)
				return Path;
			else if(Path.StartsWith("/"))
				return Path;
			// An empty URL becomes the bare root, such as "/Sales/".
			return WorkspaceRoot + Path;
		}
	}
}
