/*
 * Keeps a palette: a list of PaletteClass entries, each an id, a display name and a foreground and
 * background color, read from and written to XML. Load adds one entry per class element, Save
 * writes the list back in the same layout, and the AddClass, RemoveClass and Clear methods change
 * only the list in memory. Current builds a fresh Palette from the portal's palette file on every
 * access.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml;
using MelraLin.Kernel;

namespace MelraLin.Utils
{
	public class PaletteClass
	{
		protected string _ID;
		protected string _Name;
		protected string _Color;
		protected string _BGColor;

		public string ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string Color
		{
			get { return _Color; }
			set { _Color = value; }
		}

		public string BGColor
		{
			get { return _BGColor; }
			set { _BGColor = value; }
		}
	}

	public class Palette
	{
		#region Property

		private XmlDocument PaletteXml;

		protected string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>
		/// Exposed as the live list, so callers can add or remove entries directly; it is assigned
		/// only in the constructor and never replaced.
		/// </summary>
		protected ArrayList _Classes;
		public ArrayList Classes
		{
			get { return _Classes; }
		}

		#endregion

		/// <summary>
		/// Makes no check for an existing ID, so the same ID can be added twice; the shorter
		/// overloads leave Name, and then BGColor, empty.
		/// </summary>
		public void AddClass( string ClassName, string Description, string FGColor, string BGColor )
		{
			PaletteClass pClass = new PaletteClass();
			pClass.ID		= ClassName;
			pClass.Name		= Description;
			pClass.Color	= FGColor;
			pClass.BGColor	= BGColor;

			Classes.Add( pClass );
		}

		public void AddClass( string ClassName, string FGColor, string BGColor )
		{
			PaletteClass pClass = new PaletteClass();
			pClass.ID		= ClassName;
			pClass.Name		= "";
			pClass.Color	= FGColor;
			pClass.BGColor	= BGColor;

			Classes.Add( pClass );
		}

		public void AddClass( string ClassName, string FGColor )
		{
			PaletteClass pClass = new PaletteClass();
			pClass.ID		= ClassName;
			pClass.Name		= "";
			pClass.Color	= FGColor;
			pClass.BGColor	= "";

			Classes.Add( pClass );
		}

		/// <summary>
		/// If several entries share the ID, only the last one found is removed; with no match
		/// nothing is removed and false is returned.
		/// </summary>
		public bool RemoveClass( string ClassName )
		{
			bool Found = false;
			PaletteClass pClass = null;

			foreach ( PaletteClass p in Classes )
				if ( p.ID == ClassName )
				{
					Found = true;
					pClass = p;
				}

			Classes.Remove( pClass );

			return Found;
		} 

		public void Clear()
		{
			Classes.Clear();
		}

		#region Constructor

		public Palette()
		{
			PaletteXml = new XmlDocument();
			_Classes = new ArrayList();
		}

		/// <summary>
		/// Loads straight away, so file or XML errors from Load reach the caller.
		/// </summary>
		public Palette( string FileName ) : this()
		{
			Load( FileName );
		}

		#endregion

		#region Load Methods

		/// <summary>
		/// Adds to the entries already present instead of replacing them, so loading the same file
		/// twice lists each class twice. Returns true or throws, and every class element must carry
		/// an id attribute.
		/// </summary>
		public bool Load( string Path )
		{
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			PaletteXml.XmlResolver = null;
			PaletteXml.Load( Path );

			XmlNodeList nodeList = 
				PaletteXml.SelectNodes( "//class" );

			string ID;
			string Name;
			string FGColor;
			string BGColor;

			XmlNode nodeName;
			XmlNode nodeID;
			XmlNode nodeColor;
			XmlNode nodeBGColor;

			PaletteClass pClass;
	
			foreach (XmlNode node in nodeList) 
			{ 
				FGColor	= "";
				BGColor	= "";

				nodeName = node.SelectSingleNode("@name");
				nodeID = node.SelectSingleNode("@id");
				nodeColor = node.SelectSingleNode("item[@id=\"color\"]");
				nodeBGColor = node.SelectSingleNode("item[@id=\"background-color\"]");

				// A missing name attribute falls back to the id; an absent color item leaves that
				// color empty, and color text is trimmed.
				if ( nodeName == null )
					Name = nodeID.Value;
				else
					Name = nodeName.Value;

				ID = nodeID.Value;
				
				if ( nodeColor != null )
					FGColor = nodeColor.InnerText.Trim();
				if ( nodeBGColor != null )
					BGColor = nodeBGColor.InnerText.Trim();

				// ID receives the id attribute and Name the name (or the id), mirroring the
				// attributes that Save writes.
				pClass = new PaletteClass();
				pClass.ID		= ID;
				pClass.Color	= FGColor;
				pClass.Name		= Name;
				pClass.BGColor	= BGColor;
				
				_Classes.Add( pClass );
			}

			return true;
		}

		/// <summary>
		/// Builds a new document from Classes: a Palette root holding one class element per entry,
		/// with id and name attributes and two item children, one with id color and one with id
		/// background-color, whose text is the color. The palette's own Name is not written. Any
		/// save error returns false and keeps the previous document.
		/// </summary>
		public bool Save( string Path )
		{
			XmlDocument PaletteXml = new XmlDocument();
			PaletteXml.AppendChild( PaletteXml.CreateXmlDeclaration( "1.0", "UTF-8", "yes" ) );

			XmlElement paletteNode = PaletteXml.CreateElement( "Palette" );
			PaletteXml.AppendChild( paletteNode );

			XmlElement classNode;	
			XmlAttribute idAttribute;
			XmlAttribute nameAttribute;

			XmlElement colorNode;	
			XmlAttribute colorAttribute;

			XmlElement bgcolorNode;	
			XmlAttribute bgcolorAttribute;

			foreach ( PaletteClass pClass in Classes )
			{
				classNode = PaletteXml.CreateElement( "class" );
				idAttribute = PaletteXml.CreateAttribute( "id" );
				idAttribute.Value = pClass.ID;
				classNode.Attributes.Append( idAttribute );
				nameAttribute = PaletteXml.CreateAttribute( "name" );
				nameAttribute.Value = pClass.Name;
				classNode.Attributes.Append( nameAttribute );

				colorNode = PaletteXml.CreateElement( "item" );
				colorAttribute = PaletteXml.CreateAttribute( "id" );
				colorAttribute.Value = "color";
				colorNode.Attributes.Append( colorAttribute );

				colorNode.InnerText = pClass.Color;
				classNode.AppendChild( colorNode );

				bgcolorNode = PaletteXml.CreateElement( "item" );
				bgcolorAttribute = PaletteXml.CreateAttribute( "id" );
				bgcolorAttribute.Value = "background-color";
				bgcolorNode.Attributes.Append( bgcolorAttribute );

				bgcolorNode.InnerText = pClass.BGColor;
				classNode.AppendChild( bgcolorNode );

				paletteNode.AppendChild( classNode );
			}

			try
			{
				PaletteXml.Save( Path );
			}
			catch
			{
				return false;
			}

			this.PaletteXml = PaletteXml;

			return true;
		}

		public static Palette Current
		{
			get
			{
				// The path is the palettes folder, a backslash, the portal's palette name and
				// .xml, mapped to disk, so each access reads and parses the file again and needs a
				// current HTTP context.
				string Path = Settings.PalettesPath + "\\" + Portal.Current.PaletteName + ".xml";
				Path = HttpContext.Current.Server.MapPath( Path );

				return new Palette( Path );
			}
		}

		#endregion
	}
}
