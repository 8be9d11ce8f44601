using System;
using System.Web;
using System.Xml;
using System.Text.RegularExpressions;

namespace MelraLin.Kernel
{
	/// <summary>
	/// XML node helpers and workspace lookups shared by the kernel classes.
	/// </summary>
	public class CUtil
	{
		#region Xml

		/// <summary>
		/// The attribute's value; an absent attribute reads as "".
		/// </summary>
		public static string GetNodeAttribute(XmlNode Node, string Name)
		{
			XmlAttribute xaAttribute = (Node.Attributes == null) ? null : Node.Attributes[Name];
			if (xaAttribute == null) return "";
			return xaAttribute.Value;
		}

		/// <summary>
		/// The text of the named child element; an absent element reads as "".
		/// </summary>
		public static string GetNodeValue(XmlNode Node, string Name)
		{
			XmlNode xnChild = Node.SelectSingleNode(Name);
			if (xnChild == null) return "";
			return xnChild.InnerText;
		}

		public static void SetNodeAttribute(XmlNode Node, string Name, string Value)
		{
			XmlAttribute xaAttribute = Node.OwnerDocument.CreateAttribute(Name);
			xaAttribute.Value = Value;
			Node.Attributes.SetNamedItem(xaAttribute);
		}

		/// <summary>
		/// Sets or replaces the named child element's text; a null value gives an empty element.
		/// </summary>
		public static void SetNodeValue(XmlNode Node, string Name, string Value)
		{
			SetNodeValue(Node, Name, Value, true);
		}

		/// <summary>
		/// With IsAddEmpty false an empty or null value writes no element, which the readers take
		/// back as "".
		/// </summary>
		public static void SetNodeValue(XmlNode Node, string Name, string Value, bool IsAddEmpty)
		{
			XmlNode xnChild = Node.SelectSingleNode(Name);
			if (!IsAddEmpty && IsEmptyString(ref Value))
			{
				if (xnChild != null) Node.RemoveChild(xnChild);
				return;
			}
			if (xnChild == null)
			{
				xnChild = Node.OwnerDocument.CreateElement(Name);
				Node.AppendChild(xnChild);
			}
			xnChild.InnerText = (Value == null) ? "" : Value;
		}
		#endregion

		#region Workspace

		/// <summary>
		/// The application's virtual directory without slashes: "Sales" for /Sales.
		/// </summary>
		public static string GetWorkspaceName()
		{
			return HttpRuntime.AppDomainAppVirtualPath.Trim('/');
		}

		/// <summary>
		/// Absolute URL of the workspace root, without a trailing slash.
		/// </summary>
		public static string GetWorkspaceUrl()
		{
			HttpRequest Request = HttpContext.Current.Request;
			return Request.Url.GetLeftPart(UriPartial.Authority) + Request.ApplicationPath.TrimEnd('/');
		}

		/// <summary>
		/// The workspace content file read from disk, past the cache.
		/// </summary>
		public static XmlDocument GetUncachedContent()
		{
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.XmlResolver = null;
			xdDocument.Load(HttpContext.Current.Server.MapPath(Settings.WorkspaceRoot + Settings.PortalSettingsPath + Settings.PortalBuilderContentFile));
			return xdDocument;
		}
		#endregion

		#region Strings

		public static bool IsEmptyString(ref string Value)
		{
			return Value == null || Value == "";
		}

		/// <summary>
		/// Keeps only the characters a control ID may hold: letters, digits and "_".
		/// </summary>
		public static string ClearFromSpecialSymbols(string Value)
		{
			if (Value == null) return "";
			return Regex.Replace(Value, "[^A-Za-z0-9_]", "");
		}

		public static string GenerateGUID(int Length)
		{
			return Guid.NewGuid().ToString("N").Substring(0, Length);
		}

		public static string CutLongString(string Value, int MaxLength, string Tail)
		{
			if (Value.Length <= MaxLength) return Value;
			return Value.Substring(0, MaxLength) + Tail;
		}
		#endregion
	}
}
