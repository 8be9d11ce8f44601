using System;
using System.Collections;
using System.Xml;

namespace MelraLin.Kernel
{
	/// <summary>
	/// What the portal, its dashboards and web parts share: identity, name, description and one
	/// title per language, keyed by the language's SystemPrefix.
	/// </summary>
	public class Item : IPortalItem
	{
		#region Members
		protected string _ItemName = "Item";
		protected string _ID = "";
		protected string _OID = "";
		protected string _Name = "";
		protected string _Description = "";
		protected Hashtable _Titles = new Hashtable();
		protected bool _AllowInheritablePermissions;
		#endregion

		#region Properties
		public string ItemName
		{
			get { return _ItemName; }
			set { _ItemName = value; }
		}

		public string ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		/// <summary>
		/// The object's number in the workspace database.
		/// </summary>
		public string OID
		{
			get { return _OID; }
			set { _OID = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>
		/// The title in the current user's language, else in the workspace's default language,
		/// else "".
		/// </summary>
		public string Title
		{
			get
			{
				string strTitle = null;
				try { strTitle = (string)_Titles[User.Current.Language.SystemPrefix]; }
				catch {}
				if (strTitle == null)
					try { strTitle = (string)_Titles[Workspace.Current.LanguageSet.Default.SystemPrefix]; }
					catch {}
				return (strTitle == null) ? "" : strTitle;
			}
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		public Hashtable Titles
		{
			get { return _Titles; }
			set { _Titles = value; }
		}

		public bool AllowInheritablePermissions
		{
			get { return _AllowInheritablePermissions; }
			set { _AllowInheritablePermissions = value; }
		}
		#endregion

		#region Constructors
		public Item()
		{
		}

		public Item(XmlNode xnItem)
		{
			_ItemName = xnItem.Name;
			_ID = CUtil.GetNodeAttribute(xnItem, "id");
			_OID = CUtil.GetNodeAttribute(xnItem, "oid");
			_Name = CUtil.GetNodeValue(xnItem, "Name");
			_Description = CUtil.GetNodeValue(xnItem, "Description");
			_AllowInheritablePermissions = CUtil.GetNodeAttribute(xnItem, "AllowInheritablePermissions") == "1";
			foreach (XmlNode xnTitle in xnItem.SelectNodes("Titles/Title"))
				_Titles[CUtil.GetNodeAttribute(xnTitle, "lang")] = xnTitle.InnerText;
		}
		#endregion

		/// <summary>
		/// Writes what the XML constructor reads; when the owning portal asks for default titles,
		/// the title resolved for the current language is added as a Title element.
		/// </summary>
		public virtual XmlNode GetXmlNode(XmlDocument xdDocument)
		{
			XmlNode xnItem = xdDocument.CreateElement(_ItemName);
			CUtil.SetNodeAttribute(xnItem, "id", _ID);
			CUtil.SetNodeAttribute(xnItem, "oid", _OID);
			if (_AllowInheritablePermissions) CUtil.SetNodeAttribute(xnItem, "AllowInheritablePermissions", "1");
			CUtil.SetNodeValue(xnItem, "Name", _Name);
			CUtil.SetNodeValue(xnItem, "Description", _Description);

			XmlNode xnTitles = xdDocument.CreateElement("Titles");
			foreach (DictionaryEntry Entry in _Titles)
			{
				XmlNode xnTitle = xdDocument.CreateElement("Title");
				CUtil.SetNodeAttribute(xnTitle, "lang", (string)Entry.Key);
				xnTitle.InnerText = (string)Entry.Value;
				xnTitles.AppendChild(xnTitle);
			}
			xnItem.AppendChild(xnTitles);

			Portal Portal = this as Portal;
			if (this is Dashboard) Portal = ((Dashboard)this).Portal;
			if (this is WebPart && ((WebPart)this).Dashboard != null) Portal = ((WebPart)this).Dashboard.Portal;
			if (Portal != null && Portal._IsAddDefaultTitle) CUtil.SetNodeValue(xnItem, "Title", Title);

			return xnItem;
		}
	}
}
