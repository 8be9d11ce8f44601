using System;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelraLin.Kernel.Component
{
	/// <summary>
	/// Base parameter class to describe A parameter
	/// </summary>
	public abstract class ParamDescription
	{
		private string _Name = "";
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		private string _Title = "";
		public string Title
		{
			get 
			{
				string strTitle = _Title;
				if (strTitle == "") strTitle = _Name;
				// Falls back from title to name, then to an HTML-marked placeholder, so callers
				// always get a non-empty string meant for HTML output.
				if (strTitle == "") strTitle = "<i>&lt;noname&gt;</i>";
				return strTitle; 
			}
			set { _Title = value; }
		}

		private string _Description = "";
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		private string _Type = "";
		public string Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		private string _Display = "";
		public string Display
		{
			get { return _Display; }
			set { _Display = value; }
		}

		private string _DialogUrl = "";
		public string DialogUrl
		{
			get { return _DialogUrl;}
			set { _DialogUrl = value;}
		}

		private bool _IsRequired = false;
		public bool IsRequired
		{
			get { return _IsRequired; }
			set { _IsRequired = value; }
		}

		public ParamDescription()
		{
		}

		public void Load(XmlNode xnItem)
		{
			_Name = CUtil.GetNodeAttribute(xnItem, "name");
			_Title = CUtil.GetNodeAttribute(xnItem, "title");
			_Type = CUtil.GetNodeAttribute(xnItem, "type");

			// A Description child element takes precedence; the description attribute is read only
			// when the element is missing or empty.
			_Description = CUtil.GetNodeValue(xnItem, "Description");
			if (_Description == "")
				_Description = CUtil.GetNodeAttribute(xnItem, "description");

			// Only the exact attribute value "1" marks a parameter required; "true" or any other
			// text reads as false.
			_IsRequired = (CUtil.GetNodeAttribute(xnItem, "required") == "1");
		}

		/// <summary>
		/// Builds the shared Param element; subclasses append their own children to the returned
		/// node.
		/// </summary>
		public XmlNode GetBaseXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnParam = xdDocument.CreateElement("Param");

			CUtil.SetNodeAttribute(xnParam, "name", _Name);
			CUtil.SetNodeAttribute(xnParam, "title", _Title);
			CUtil.SetNodeAttribute(xnParam, "type", _Type);
			CUtil.SetNodeAttribute(xnParam, "display", _Display);
			// Written as "1"/"0" to match what Load accepts.
			CUtil.SetNodeAttribute(xnParam, "required", (_IsRequired?"1":"0"));

			CUtil.SetNodeValue(xnParam, "Description", _Description);

			return xnParam;
		}

		/// <summary>
		/// Copy from another object of the same type with the same values
		/// </summary>
		/// <param name="pd">The object to copy</param>
		public void Copy(ParamDescription pd)
		{
			// Display and DialogUrl are not copied, so the target keeps the Display set by its own
			// constructor.
			_Name = pd.Name;
			// The field, not the Title getter, so an empty title stays empty.
			_Title = pd._Title;
			_Type = pd.Type;
			_Description = pd.Description;
			_IsRequired = pd.IsRequired;
		}

		// abstract members

		public abstract System.Xml.XmlNode GetXmlNode(System.Xml.XmlDocument xdDocument);
		public abstract void LoadFromXmlNode(XmlNode xnNode);
	}

	/// <summary>
	/// The textbox paramenter
	/// </summary>
	public class TextBox : ParamDescription
	{
		private string _DefaultValue = "";
		public string DefaultValue
		{
			get { return _DefaultValue; }
			set { _DefaultValue = value; }
		}

		public TextBox()
		{
			this.Display = DisplayConst.TextBox;
		}

		public override void LoadFromXmlNode(XmlNode xnItem)
		{
			this.Load(xnItem);
			_DefaultValue = CUtil.GetNodeValue(xnItem, "Value");
		}

		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnParam = this.GetBaseXmlNode(xdDocument);

			XmlNode xnValue = xdDocument.CreateElement("Value");
			xnValue.InnerText = _DefaultValue;
			xnParam.AppendChild(xnValue);

			return xnParam;
		}

	}

	/// <summary>
	/// the checkbox parameter
	/// </summary>
	public class CheckBox : ParamDescription
	{
		private bool _DefaultValue;
		public bool DefaultValue
		{
			get { return _DefaultValue; }
			set { _DefaultValue = value; }
		}

		public CheckBox()
		{
			this.Display = DisplayConst.CheckBox;
		}

		public override void LoadFromXmlNode(XmlNode xnItem)
		{
			this.Load(xnItem);
			string strValue = CUtil.GetNodeValue(xnItem, "Value");
			// Case-insensitive "true" or exactly "1" gives true; empty or anything else gives
			// false.
			_DefaultValue = (strValue.ToUpper() == "TRUE" || strValue == "1");
		}

		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnParam = this.GetBaseXmlNode(xdDocument);
			// Written as "1"/"0", which LoadFromXmlNode reads back.
			CUtil.SetNodeValue(xnParam, "Value", (_DefaultValue?"1":"0"));
			return xnParam;
		}
	}

	/// <summary>
	/// the colorbox parameter
	/// </summary>
	public class ColorBox : ParamDescription
	{
		private string _DefaultValue = "";
		public string DefaultValue
		{
			get { return _DefaultValue; }
			set { _DefaultValue = value; }
		}

		public ColorBox() 
		{
			this.Display = DisplayConst.ColorBox;
		}

		public override void LoadFromXmlNode(XmlNode xnItem)
		{
			this.Load(xnItem);
			_DefaultValue = CUtil.GetNodeValue(xnItem, "Value");
		}

		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnParam = this.GetBaseXmlNode(xdDocument);
			CUtil.SetNodeValue(xnParam, "Value", _DefaultValue);
			return xnParam;
		}
	}

	/// <summary>
	/// the cssbox parameter
	/// </summary>
	public class CSSBox : ParamDescription
	{
		private string _DefaultValue = "";
		public string DefaultValue
		{
			get { return _DefaultValue; }
			set { _DefaultValue = value; }
		}

		public CSSBox() 
		{
			this.Display = DisplayConst.CSSBox;
		}

		public override void LoadFromXmlNode(XmlNode xnItem)
		{
			this.Load(xnItem);
			_DefaultValue = CUtil.GetNodeValue(xnItem, "Value");
		}

		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnParam = this.GetBaseXmlNode(xdDocument);
			CUtil.SetNodeValue(xnParam, "Value", _DefaultValue);
			return xnParam;
		}
	}

	/// <summary>
	/// The data wrapper that contains parameters of the paramagram
	/// </summary>
	public class PartStorageWrapper
	{

		private System.Collections.ArrayList _Parameters = new System.Collections.ArrayList();
		public System.Collections.ArrayList Parameters
		{
			get { return _Parameters; }
			set { _Parameters = value; }
		}

		/// <summary>
		/// Builds one typed ParamDescription for each Parameters/Param child, in document order.
		/// </summary>
		public PartStorageWrapper(XmlNode xnItem)
		{
			if (xnItem == null) throw (new Exception("Node 'PartStorage' not found"));

			XmlNodeList xnlParams = xnItem.SelectNodes("Parameters/Param");
			foreach (XmlNode xnParam in xnlParams)
			{
				string strDisplay = CUtil.GetNodeAttribute(xnParam, "display");
				string strType = CUtil.GetNodeAttribute(xnParam, "type");
				// A Boolean param with no display attribute is shown as a checkbox; an explicit
				// display always wins.
				if (strDisplay == "" && strType == "Boolean")
					strDisplay = DisplayConst.CheckBox;

				// Any other param with an unknown or empty display is shown as a text box.
				ParamDescription pd = this.GetTypedParameter(strDisplay);
				if (pd == null) pd = new TextBox();
				pd.LoadFromXmlNode(xnParam);
		
				_Parameters.Add(pd);
			}
		}

		/// <summary>
		/// Maps a display name to a new empty parameter object; unknown names give null.
		/// </summary>
		public ParamDescription GetTypedParameter(string display)
		{
			ParamDescription pd = null;
			switch (display)
			{
				case DisplayConst.TextBox:
					pd = new TextBox();
					break;

				case DisplayConst.SelectGroup:
					pd = new SelectGroup();
					break;

				case DisplayConst.CheckBox:
					pd = new CheckBox();
					break;

				case DisplayConst.ColorBox:
					pd = new ColorBox();
					break;

				case DisplayConst.CSSBox:
					pd = new CSSBox();
					break;

				default:
					break;
			}
			return pd;
		}

		public PartStorageWrapper() {}

		public XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnRoot = xdDocument.CreateElement("PartStorage");
			XmlNode xnParameters = xdDocument.CreateElement("Parameters");

			foreach (ParamDescription pd in _Parameters)
				xnParameters.AppendChild(pd.GetXmlNode(xdDocument));
				
			xnRoot.AppendChild(xnParameters);

			return xnRoot;
		}

		/// <summary>
		/// Find ParamDescription object in the member _Parameters array
		/// </summary>
		/// <param name="Name">ParamDescription.Name</param>
		/// <returns>ParamDescription if found, Null if not found</returns>
		public ParamDescription GetParamByName(string Name)
		{
			// Linear search with a case-sensitive match; with duplicate names the first one added
			// wins.
			foreach(ParamDescription pd in _Parameters)
				if (pd.Name == Name) return pd;

			return null;
		}
	}

	/// <summary>
	/// Summary description for DisplayConst.
	/// </summary>
	public class DisplayConst
	{
		public const string TextBox = "TextBox";
		public const string CheckBox = "CheckBox";
		public const string SelectGroup = "SelectGroup";
		public const string ColorBox = "ColorBox";
		public const string CSSBox = "CSSBox";

		public DisplayConst()
		{
		}
	}

	/// <summary>
	/// A parameter with name/value pairs
	/// </summary>
	public class SelectGroup : ParamDescription
	{
		private int _SelectedIndex = 0;
		public int SelectedIndex
		{
			get { return _SelectedIndex; }
			set { _SelectedIndex = value; }
		}

		private string[] _Items = new string[0];		// Can use only values here
		public string[] Items
		{
			get { return _Items; }
			set { _Items = value; }
		}

		public SelectGroup()
		{
			this.Display = DisplayConst.SelectGroup;
		}

		public override void LoadFromXmlNode(XmlNode xnItem)
		{
			this.Load(xnItem);

			// Only direct Option children are read; their order defines the indices.
			XmlNodeList xnlOptions = xnItem.SelectNodes("Option");
			_Items = new String[xnlOptions.Count];
			for (int i = 0; i < xnlOptions.Count; i++)
			{
				_Items[i] = xnlOptions[i].InnerText;
				// Any non-empty selected attribute counts; if several options carry it, the last
				// one wins. With none, the index stays at its previous value.
				if (CUtil.GetNodeAttribute(xnlOptions[i], "selected") != "")
					_SelectedIndex = i;
			}
		}

		/// <summary>
		/// Create and return XML node from the current SelectGroup object
		/// </summary>
		/// <param name="xdDocument">The XML document to which a node to be added</param>
		/// <returns>XML node representing the object</returns>
		public override XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnParam = this.GetBaseXmlNode(xdDocument);
			if (_Items == null) return xnParam;

			for (int i = 0; i < _Items.Length; i++)
			{
				string strOption = _Items[i];
				// Skipped items shift later indices; the selected attribute goes on the option at
				// SelectedIndex.
				if (strOption == "") continue;		// empty Item, do not make it visible
						
				XmlNode xnOption = xdDocument.CreateElement("Option");
				xnOption.InnerText = strOption;
				if (i == _SelectedIndex) CUtil.SetNodeAttribute(xnOption, "selected", "1");
				xnParam.AppendChild(xnOption);
			}
			return xnParam;
		}
	}

	/// <summary>
	/// The Template object, representing a template
	/// </summary>
	public class Template
	{
		private string _Name = "";
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		private string _Description = "";
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		private string _MainControl = "";
		public string MainControl
		{
			get { return _MainControl; }
			set { _MainControl = value; }
		}

		private PartStorageWrapper _PartStorageWrapper;
		public PartStorageWrapper PartStorageWrapper
		{
			get { return _PartStorageWrapper; }
			set { _PartStorageWrapper = value; }
		}

		private string _Path = "";

		/// <summary>
		/// Reads a template from a Component-style node.
		/// </summary>
		public Template(XmlNode xnItem)
		{
			this.Load(xnItem);
		}

		public Template() 
		{
			_Description = "";
			_MainControl = "";

			_PartStorageWrapper = new PartStorageWrapper();
		}

		/// <summary>
		/// Initialize thet current Template object with the specified XML node
		/// </summary>
		/// <param name="xnItem">EXM node</param>
		public void Load(XmlNode xnItem)
		{
			_Description = CUtil.GetNodeValue(xnItem, "Description");
			_MainControl = CUtil.GetNodeValue(xnItem, "MainControl");

			// The "//" path searches the whole owning document, not just this node, and takes the
			// first PartStorage found; none found throws from the wrapper constructor.
			_PartStorageWrapper = new PartStorageWrapper(xnItem.SelectSingleNode("//PartStorage"));
		}

		/// <summary>
		/// Load Template object for the specified Name from file
		/// </summary>
		/// <param name="Name">A name of a template, e.g. "HtmlString"</param>
		/// <remarks>
		/// A template resides at a location specified by a name
		/// The location of the _Name value to the package root of the template
		/// </remarks>
		/// <returns>The Template object</returns>
		public static Template LoadFromWrapper(string Name)
		{
			// With no resolver, external entities and DTD references in the wrapper file are not
			// fetched.
			XmlDocument xdTemplate = new XmlDocument();
			xdTemplate.XmlResolver = null;
			string WrapperFile = System.Web.HttpContext.Current.Server.MapPath(
				Settings.WorkspaceRoot + Settings.ComponentsPath + Name + "/ControlWrapper.xml");

			// A missing wrapper file yields null instead of an exception; a file that exists but
			// is malformed still throws on load.
			if (! System.IO.File.Exists(WrapperFile)) return null;

			xdTemplate.Load(WrapperFile);

			Template template = new Template(xdTemplate.DocumentElement);
			template._Path = WrapperFile;
			template.Name = Name;

			return template;
		}

		public static Template LoadFromWebPart(WebPart webpart)
		{
			// Returns null when the web part holds no part storage node.
			PartStorage storage = new PartStorage(webpart);
			if (storage.xnPartStorage == null) return null;

			Template template = new Template(storage.xnPartStorage);
			template.Name = webpart.Name;

			return template;
		}

		/// <summary>
		/// returns the current object stored in the XML node
		/// </summary>
		/// <returns>XML node</returns>
		public XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			// Description and MainControl become child elements, matching what Load reads.
			XmlNode xnPortalComponent = xdDocument.CreateElement("Component");
			CUtil.SetNodeValue(xnPortalComponent, "Description", _Description);
			CUtil.SetNodeValue(xnPortalComponent, "MainControl", _MainControl);

			// Throws if PartStorageWrapper is null; both constructors set it, but the property
			// setter can clear it.
			XmlNode xnPartStorage = this.PartStorageWrapper.GetXmlNode(xdDocument);
			xnPortalComponent.AppendChild(xnPartStorage);

			return xnPortalComponent;
		}

		/// <summary>
		/// Save the similar package in the .\Controls folder
		/// </summary>
		/// 
		/// <remarks>Obsolete!</remarks>
		public void Save()
		{
			// create and save template
			string WrapperFile;

			// Overwrites ControlWrapper.xml in the folder named by _Name; _Name is the property
			// set by LoadFromWrapper, LoadFromWebPart or the caller.
			WrapperFile = System.Web.HttpContext.Current.Server.MapPath(
				Settings.WorkspaceRoot + Settings.ComponentsPath + _Name + "/ControlWrapper.xml");

			XmlDocument xdTemplate = new XmlDocument();
			xdTemplate.AppendChild(this.GetXmlNode(xdTemplate));
			xdTemplate.Save(WrapperFile);
		}

	}
}
