using System;
using System.Xml;
using System.Data.SqlClient;
using System.Threading;
using System.Web.Caching;
using System.Web;
using System.Globalization;

namespace MelraLin.Kernel
{
    /// <summary>
    /// Translation object to handle the translation of Keys or texts
    /// Translation data are stored in Xml file
    /// </summary>
    public class Translation
    {
        #region "Properties"
        // <summary>
        // Name of translation file without extension
        protected string _Name;
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        // <summary>
        // Culture Prefix anme example: en-Us, en-UK, fr-FR, ...
        protected string _CulturePrefix;
        /// <summary>
        /// Culture Prefix anme example: en-Us, en-UK, fr-FR, ...
        /// </summary>
        public string CulturePrefix
        {
            get { return _CulturePrefix; }
            set { _CulturePrefix = value; }
        }
        // <summary>
        // Default Culture prefix
        // Default Culture prefix anme example: en-Us, en-UK, fr-FR, ...
        protected string _DefaultCulturePrefix;
        /// <summary>
        /// Default Culture prefix anme example: en-Us, en-UK, fr-FR, ...
        /// </summary>
        public string DefaultCulturePrefix
        {
            get { return _DefaultCulturePrefix; }
            set { _DefaultCulturePrefix = value; }
        }
        //-----------------------------
        // <summary>
        // Translation XML file path
        protected string _Path;
        /// <summary>
        /// Translation XML file path
        /// </summary>
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
        // <summary>
        // IsRead
        // if file is read and loaded in Xml object
        protected bool _IsRead;
        /// <summary>
        /// IsRead
        /// if file is read and loaded in Xml object
        /// </summary>
        public bool IsRead
        {
            get { return _IsRead; }
            set { _IsRead = value; }
        }
        // <summary>
        // Xml object containg all Keys and Translation text
        protected XmlDocument _xdDocument;
        // Guards the lookups and the writes of every translation file.
        protected static readonly object _SyncRoot = new object();

        /// <summary>
        /// Xml object containg all Keys and Translation text
        /// </summary>
        public XmlDocument xdDocument
        {
            get
            {
                if (!_IsRead) ReadXml();
                return _xdDocument;
            }
            set { _xdDocument = value; }
        }
        #endregion
        #region "Constructor"

        /// <summary>
        /// Initilize Translation object by workspace name and return new instance of Translation object (using current culture to get prefix)
        /// </summary>
        /// <param name="wpName">Workspace name</param>
        public Translation(string wpName)
        {
            _IsRead = false;
            _Name = wpName;
            // TwoLetterISOLanguageName gives values such as "en" or "fr", and these are used as
            // child element names inside each Item.
            _DefaultCulturePrefix = Workspace.Current.LanguageSet.Default.SystemPrefix;
            _CulturePrefix = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            _Path = System.Web.HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.TranslationsPath + _Name + ".xml");
        }

        /// <summary>
        /// Initilize Translation object by workspace name and Culture Prefix and return new instance of Translation object 
        /// </summary>
        /// <param name="wpName">Workspace name</param>
        /// <param name="CulturePrefix">Culture name</param>
        public Translation(string wpName, string CulturePrefix)
        {
            _IsRead = false;
            _Name = wpName;
            try
            {
                // Failure to read the workspace default leaves the default prefix null. A later
                // lookup of a missing key then throws on ToLower, and the empty catch returns the
                // default value.
                _DefaultCulturePrefix = Workspace.Current.LanguageSet.Default.SystemPrefix;
            }
            catch
            { }
            _CulturePrefix = CulturePrefix;
            _Path = System.Web.HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.TranslationsPath + _Name + ".xml");
        }
        #endregion
        #region "Global"
        /// <summary>
        /// Return the instance of Global Translation file with Culte to current thread culture
        /// </summary>
        public static Translation Globale
        {
            get
            {
                // The cache key carries the workspace ID and the culture, so each workspace holds
                // one shared instance of the global file per culture.
                string cacheKey ="MelraLin.Kernel.Translation"+Workspace.Current.ID+Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                
                Translation Item = (Translation)System.Web.HttpContext.Current.Cache[cacheKey];
                if (Item == null)
                {
                    Item = new Translation(Settings.GlobalTranslationsFileName, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                    CacheDependency Dependency = null;
                    // If the dependency cannot be built, the entry is cached with no file
                    // dependency and is not evicted when the file changes.
                    try { Dependency = new CacheDependency(Item.Path); }catch{}
                    HttpContext.Current.Cache.Insert(cacheKey, Item, Dependency);
                }
                // The cached instance is shared by the requests of its culture only, so this
                // writes the culture it already has.
                Item.CulturePrefix = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                return Item;
            }
        }
        #endregion
        #region "Methodes"
        /// <summary>
        /// Get Translation object by workspace name (Culture = current culture)
        /// </summary>
        /// <param name="wpName">Workspace or lcome name</param>
        public static Translation GetTranslation(string wpName)
        {
            Translation Item = new Translation(wpName);
            // This repeats the path and culture already set by the constructor, so both sources
            // must stay in sync.
            Item.Path = System.Web.HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.TranslationsPath + wpName + ".xml");
            Item.CulturePrefix = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            return Item;
        }
        /// <summary>
        /// Read xml file and load it in xmldocument
        /// </summary>
        protected void ReadXml()
        {
            // The flag is set before loading. A missing file is not read again: the document stays
            // null until a translation lookup replaces it with an empty "Items" root. A file that
            // is there but failed to load is read again on the next call.
            _IsRead = true;
            try
            {
                _xdDocument = new XmlDocument();
                // With the resolver set to null, DTDs and external entities in the file are not
                // fetched.
                _xdDocument.XmlResolver = null;
                _xdDocument.Load(_Path);
            }
            catch(Exception ex)
            {
                // For a missing file, a null document makes TranslateWithDefaultValue start a fresh
                // "Items" document, which the next unknown key saves at this path.
                _xdDocument = null;
                _IsRead = !System.IO.File.Exists(_Path);
                System.Web.HttpContext.Current.Trace.Warn("[Translation]", ex.Message);
            }
        }
        /// <summary>
        /// Get translated text of key (defaultvalue = emptystring by default)
        /// </summary>
        /// <param name="strKey">string key to translate</param>
        public string Translate(string strKey)
        {
            return TranslateWithDefaultValue(strKey, "");
        }
        /// <summary>
        /// Get translated text of key with default value strDefaultValue
        /// </summary>
        /// <param name="strKey">string key to translate</param>
        public string Translate(string strKey, string strDefaultValue)
        {
            return TranslateWithDefaultValue(strKey, strDefaultValue);
        }
        /// <summary>
        /// Translate string key
        /// </summary>
        /// <param name="strKey">string key to translate</param>
        /// <param name="strDefaultValue">if key not exist the will retrrun default vlaue passed</param>
        protected string TranslateWithDefaultValue(string strKey,string strDefaultValue)
        {
            string strTranslation = strDefaultValue;
            // An empty name means there is no file, so the default value is returned and nothing
            // is read or written.
            if (_Name == "") return strTranslation;
            // One lookup at a time: the document may be shared with other requests, and an
            // unknown key changes it and writes the file.
            lock (_SyncRoot)
            {
                try
                {
                    if (!_IsRead) ReadXml();
                    XmlNode xnItems;
                    if (_xdDocument == null)
                    {
                        // A file that failed to load is never saved over.
                        if (!_IsRead) return strTranslation;
                        _xdDocument = new XmlDocument();
                        xnItems = _xdDocument.CreateElement("Items");
                        _xdDocument.AppendChild(xnItems);
                    }
                    XmlNode xnItem;
                    // The key is placed inside a quoted XPath literal, in double quotes when it
                    // holds an apostrophe. A key holding both makes the expression invalid, and
                    // the catch then returns the default.
                    string strQuote = (strKey.IndexOf("'") == -1) ? "'" : "\"";
                    xnItem = _xdDocument.SelectSingleNode("//Item[@name = "+ strQuote + strKey + strQuote +"]");

                    // if item does not exist then add it with default value  into xml file
                    if (xnItem == null)
                    {
                        // Unknown keys are added under the default culture with the given default
                        // value and written to disk at once. Every new key therefore costs a file
                        // write.
                        xnItem = _xdDocument.CreateElement("Item");
                        CUtil.SetNodeAttribute(xnItem, "name", strKey);
                        CUtil.SetNodeValue(xnItem, _DefaultCulturePrefix .ToLower(), strDefaultValue);
                        _xdDocument.DocumentElement.AppendChild(xnItem);
                        Save();
                    }
                    else
                    { // fing the item tag with culture prefix tag
                        XmlNode xnItemValue = xnItem.SelectSingleNode(_CulturePrefix);
                        // if there is no tag of this culture in xml file then return default culture preix tag
                        if (xnItemValue == null) xnItemValue = xnItem.SelectSingleNode(_DefaultCulturePrefix.ToLower());
                        if (xnItemValue != null) strTranslation = xnItemValue.InnerText;
                    }
                    // An empty translation text counts as missing, so the caller's default value is
                    // used instead.
                    if (strTranslation == "") strTranslation = strDefaultValue;
                }
                catch
                {
                
                }
            }

            return strTranslation;
      }
        /// <summary>
        /// Save xml doc to xmlfile
        /// </summary>
        public void Save() { xdDocument.Save(_Path); }

        /// <summary>
        /// Set Culture To Thread by giving language object
        /// </summary>
        /// <param name="Language">Language Object</param>
        public static void SetCulture(Language Language)
        {
            // LCID 127 is the invariant culture, which is kept whenever the language identifier is
            // not a valid LCID.
            CultureInfo culture = new CultureInfo(127);
            // get Trace pipe line for the current page
            TraceContext trace = HttpContext.Current.Trace;
            // -- handling exception
            try
            {
                // get Identifier for Language in Am_tbLanguage
                int lngID = Language.Identifier;
                // -- instila culture object
                culture = new CultureInfo(lngID);

            }
            catch (Exception ex) { trace.Warn("[Kernel]", "[Set Culture For Current Language] " + ex.Message); }
            // Both cultures are set, so formatting and resource/translation lookup follow the same
            // language.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // write culture in trace
            trace.Write("[Kernel]", "[Current Language] " + Language.Name);
            trace.Write("[Kernel]", "[Current Culture] " + Thread.CurrentThread.CurrentCulture.ToString());
            trace.Write("[Kernel]", "[Current UI Culture] " + Thread.CurrentThread.CurrentUICulture.ToString());
        }
        #endregion
    }
}
